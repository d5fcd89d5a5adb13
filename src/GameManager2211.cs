/*
 * Runs a Unity scene where a closed traverse is entered and computed. A bottom row of dot toggles
 * holds one TraverseHItem per point, in a static list shared through TraverseVItems, and a static
 * TraverseVItems panel holds the item being edited. Start looks up the UI, builds the scene and
 * settings popups, then fills the list from a named file or builds a new loop; when auto-save is
 * on and its file exists, the list is left empty. Calculating copies the points into a
 * TraverseCalculation and switches to result mode, where one scroll view shows one of three
 * content panels. Settings write into SettingParas, and saves write every item to XML under the
 * persistent data path.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using InterfaceClass;
using Algorithm;

/// <summary>
/// The scene has three SceneMode values: InputData shows verticalContent1 with the editing panel,
/// SmallResultOutput shows verticalContent2, and BigResultOutput shows verticalContent3. The add
/// button's sprite and click handler change with the mode, and setSceneMode, shrinkBtnClicked and
/// extendBtnClicked are the places that keep them in step.
/// </summary>
public class GameManager2211 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl, IAutoSaveCtrl, ISelectedCtrl
{
    // file
    private string currentName;

    //Go fields
    private SceneMode m_mode;

    private ScrollRect scrollRect;
    private Scrollbar horizontalBar;
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;
    private Transform horizontalContent;
    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;
    private Text traverseAngleLb;

    // UIs
    private Sprite[] sprites;

    // popItem
    private PopContainerItem[] popItems;

    //Calculation relative
    private TraverseCalculation cal;
    /// <summary>
    /// outputResultLb reads index 0 as the angular misclosure in radians, 1 as the total length, 2
    /// to 4 as fx, fy and f, and 5 as the relative misclosure T.
    /// </summary>
    private double[] outputs;
    /// <summary>
    /// Holds one fewer entry than hItems because the last item closes the loop on the first, so
    /// result rows for the last item reuse points[0].
    /// </summary>
    private TraversePoint[] points;
    /// <summary>
    /// Set by the alert in calculateBtnClicked just before calculate runs.
    /// </summary>
    private bool isInterior;

    // Result Setting
    private Text resultLb;

    // save&load
    private string m_typeStr;
    private string m_spriteStr;

    private List<GameObject> m_selectedItems;

    // properties
    public SceneMode mode
    {
        get { return m_mode; }
        set { m_mode = value; }
    }

    public string typeStr { get { return m_typeStr; } set { m_typeStr = value; } }

    public string spriteStr { get { return m_spriteStr; } set { m_spriteStr = value; } }

    /// <summary>
    /// Builds the same path as autoSaveFile and autoLoadFile; the three must stay identical.
    /// </summary>
    public bool isAutoFileExist
    {
        get
        {
            string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (File.Exists(path))
                return true;
            else
                return false;
        }
    }

    public List<GameObject> selectedItems { get { return m_selectedItems; } set { m_selectedItems = value; } }

    //get from TraverseVItems
    private TraverseVItems currentVItems
    {
        // Read from TraverseHItem's static field rather than stored here, so it reflects whatever
        // panel that class has made current.
        get { return TraverseHItem.currentVItems; }
    }

    private int pointsCount
    {
        // Counts the closing item as well, so the default loop of three distinct points gives 4.
        get { return hItems.Count; }
    }

    /// <summary>
    /// The list lives in a static field of TraverseVItems and is shared with the item classes. The
    /// setter empties the old list before swapping in the new one, so assigning the same list
    /// instance back would empty it.
    /// </summary>
    private List<TraverseHItem> hItems
    {
        get { return TraverseVItems.hItems; }
        set
        {
            if (TraverseVItems.hItems != null)
                TraverseVItems.hItems.Clear();
            TraverseVItems.hItems = value;
        }
    }


    // Use this for initialization
    void Start()
    {
        Umeng.Analytics.Event("闭合导线1");


        // Both the list and the counter are static, so they are reset here before any item is
        // created.
        hItems = new List<TraverseHItem>();
        TraverseHItem.Count = 0;


        currentName = "2211";
        sprites = new Sprite[3];
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        // These paths follow the scene hierarchy. A renamed object makes Find return null, and the
        // GetComponent call that follows then throws.
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        scrollRect = mainContainer.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = mainContainer.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = mainContainer.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = mainContainer.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = mainContainer.Find("ScrollRect/Content3").transform as RectTransform;
        TraverseHItem.setVerticalContent(verticalContent1);

        horizontalContent = mainContainer.Find("BottomContainer/ScrollRect/Content");
        calculateBtn = mainContainer.Find("CalculateBtn").GetComponent<Button>();
        addBtn = mainContainer.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = mainContainer.Find("BottomContainer/Button/Image").GetComponent<Image>();

        resultLb = mainContainer.Find("BottomContainer/ResultLb").GetComponent<Text>();

        // every file must have this
        GameSceneFactory.createGameScene("Xmls/" + currentName);

        // A named file wins. With no name, a new four-item loop is built, unless auto-save is on
        // and its file exists, in which case the list stays empty here.
        if (SettingParas.fileName != string.Empty)
            loadFile(SettingParas.fileName);
        else if (!SettingParas.isAutoSave || !isAutoFileExist)
            createNewFile();

        // Bound once here; setSceneMode and the shrink and extend handlers replace this listener
        // later.
        addBtn.onClick.AddListener(addBtnClicked);

        // popItems is only filled here, so autoLoadFile, which writes popItems[2], can only run
        // after Start has reached this point.
        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);

        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);

        popItems[1].setElement(SettingParas.isSexagesimalForAngle);
        popItems[1].addListener(settingsToggles2Changed);

        // Index 0 of this toggle means angles on the left of the direction of travel and 1 means
        // the right; settingsToggles3Changed and autoLoadFile use the same mapping.
        if (SettingParas.isTraverseLeft)
            popItems[2].setElement(0);
        else
            popItems[2].setElement(1);
        popItems[2].addListener(settingsToggles3Changed);

        // The number fields take text, so each value is turned into a string by concatenating it
        // with string.Empty.
        popItems[3].setElement(SettingParas.Decimal + string.Empty);
        popItems[3].addListener(settingsInputs1Ended);

        popItems[4].setElement(SettingParas.fb_allow + string.Empty);
        popItems[4].addListener(settingsInputs2Ended);

        popItems[5].setElement(SettingParas.T_allow + string.Empty);
        popItems[5].addListener(settingsInputs3Ended);
    }

    /* logic */
    /// <summary>
    ///  the event function of InterfaceClass.IReturnCtrl
    /// </summary>
    public void returnBtnClicked()
    {
        // In input mode the button leaves for MainScene after setting nodeID; from either result
        // mode it only returns to input.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "2211";
            SceneManager.LoadScene("MainScene");
        }
        else
            setSceneMode(SceneMode.InputData);
    }

    /// <summary>
    /// Adds the big-result header to verticalContent3 and keeps its Label2 for left and right
    /// updates. destroyContent3 spares only child 0, and loadFile writes traverseAngleLb, so this
    /// must run before a file is loaded.
    /// </summary>
    public void setInstructElements()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTTitle2") as GameObject);
        go.transform.SetParent(verticalContent3, false);
        traverseAngleLb = go.transform.Find("Label2").GetComponent<Text>();
        setTraverseAngleLb();

        // Relabels the coordinate columns of the small-result header.
        verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "X坐标";
        verticalContent2.Find("SmallTitle/Label3").GetComponent<Text>().text = "Y坐标";
    }

    /// <summary>
    ///  the event function of InterfaceClass.ICalculateCtrl
    /// </summary>
    public void calculateBtnClicked()
    {
        // The two buttons differ only in isInterior: the first treats the entered angles as
        // exterior, the second as interior, and both then run calculate.
        AlertWindow aw = new AlertWindow(true);
        aw.setElement("所输入转折角是否为\n闭合导线构成的多边形的内角？", "否，为外角", "是，为内角");
        aw.setLabelBigSize();
        aw.addListener1(delegate ()
        {
            isInterior = false;
            calculate();
        });
        aw.addListener2(delegate ()
        {
            isInterior = true;
            calculate();
        });
    }

    private void calculate()
    {
        // Called before hItems is read, here and in both save methods, so the open panel writes
        // into its point first.
        currentVItems.setTraversePoint();

        // The last item closes the loop on the first and is left out, so the default four items
        // give three points to the calculation.
        int totalPoints = hItems.Count - 1;

        points = new TraversePoint[totalPoints];
        for (int i = 0; i < totalPoints; i++)
        {
            // The axis swap below is applied to these clones, while saves read hItems[i].point
            // rather than this array.
            points[i] = hItems[i].point.Clone();
            // When isXYInChina is off, X and Y are exchanged so the calculation receives
            // coordinates in its own axis order.
            if (!SettingParas.isXYInChina)
            {
                double temp = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = temp;
            }
        }

        // The left or right side comes from SettingParas. settingsToggles3Changed only accepts
        // changes in input mode, so results on screen match the setting used here.
        cal = new TraverseCalculation(TraverseRouteType.Closed, points, SettingParas.isTraverseLeft);
        cal.isInteriorAngle = isInterior;
        outputs = cal.calculate();

        // Entering this mode builds the small result rows and the summary label from outputs.
        setSceneMode(SceneMode.SmallResultOutput);
    }

    /* UIs */
    /// <summary>
    ///  the event function of the add button in InputData's scene
    /// </summary>
    private void addBtnClicked()
    {
        // New items are of type 3 and get a fresh dot toggle in the bottom row.
        TraverseHItem hItem = new TraverseHItem(3, addHorizontalItem());
        // pointsCount is read before the insert, so the item lands just before the closing item.
        // From four items it goes to index 3; after the insert pointsCount is 5, so the sibling
        // index is also 3, and dot order matches list order.
        hItems.Insert(pointsCount - 1, hItem);
        hItem.toggle.transform.SetSiblingIndex(pointsCount - 2);

        hItem.toggle.isOn = true;

        // With more than five dots each added point shifts the bottom row left by one dot, 160
        // units, which brings the newly added dot into view.
        if (pointsCount > 5)
        {
            RectTransform rect = horizontalContent as RectTransform;
            rect.position = new Vector3(rect.position.x - 160f,
                rect.position.y, rect.position.z);
        }
    }

    /// <summary>
    /// Rebuilds the wide table: the add button becomes a shrink button, the other two panels are
    /// cleared, and verticalContent3 becomes the scroll content with horizontal scrolling. One row
    /// is added per item.
    /// </summary>
    public void extendBtnClicked()
    {
        mode = SceneMode.BigResultOutput;

        addBtnImage.sprite = sprites[2];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(shrinkBtnClicked);

        horizontalBar.gameObject.SetActive(true);

        destroyContent1();
        destroyContent2();
        verticalContent3.gameObject.SetActive(true);

        scrollRect.horizontal = true;
        scrollRect.horizontalScrollbar = horizontalBar;
        scrollRect.content = verticalContent3;

        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem resultItem = new ResultItem(addBigResultItem(), 10);

            // The closing item has no entry in points, so its row shows points[0]; each row also
            // gets the item's type.
            if (i == pointsCount - 1)
                resultItem.setLabelForBigResult2(hItems[i].typeIndex, points[0]);
            else
                resultItem.setLabelForBigResult2(hItems[i].typeIndex, points[i]);
        }
    }

    /// <summary>
    /// Builds the narrow table the same way as extendBtnClicked, with vertical scrolling only and
    /// the button set to extend. It does not clear verticalContent2 itself, so callers that rebuild
    /// it clear it first.
    /// </summary>
    public void shrinkBtnClicked()
    {
        mode = SceneMode.SmallResultOutput;
        addBtnImage.sprite = sprites[1];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(extendBtnClicked);

        horizontalBar.gameObject.SetActive(false);

        destroyContent1();
        destroyContent3();
        verticalContent2.gameObject.SetActive(true);

        scrollRect.horizontal = false;
        scrollRect.horizontalScrollbar = null;
        scrollRect.content = verticalContent2;

        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem resultItem = new ResultItem(addSmallResultItem(), 3);

            // Same closing-point rule as in extendBtnClicked.
            if (i == pointsCount - 1)
                resultItem.setLabelForSmallResult(points[0]);
            else
                resultItem.setLabelForSmallResult(points[i]);
        }
    }

    /* popItem functions */
    /// <summary>
    ///  the event function of settingsUI's first toggles
    /// </summary>
    private void settingsToggles1Changed(bool value)
    {
        // Shown results are rebuilt to apply the setting. Each branch clears its panel first,
        // because the rebuild method for that panel does not.
        SettingParas.isShowUnit = value;

        if (mode == SceneMode.InputData)
            currentVItems.setUnitLbActive();
        else if (mode == SceneMode.SmallResultOutput)
        {
            destroyContent2();
            shrinkBtnClicked();
        }
        else if (mode == SceneMode.BigResultOutput)
        {
            destroyContent3();
            extendBtnClicked();
        }

        new AlertContainer("参数设置成功", false);
    }

    /// <summary>
    /// Same refresh pattern as settingsToggles1Changed; in input mode only the open panel is
    /// changed.
    /// </summary>
    private void settingsToggles2Changed(bool value)
    {
        SettingParas.isSexagesimalForAngle = value;

        if (mode == SceneMode.InputData)
        {
            currentVItems.setAngleStyle();

            // For a type 5 panel, inputs[4] and sexagesInputs[1] show one angle in two forms.
            // Switching hides one, shows the other and copies the value across; unparsable decimal
            // text becomes 0.
            if (currentVItems.typeIndex == 5)
            {
                currentVItems.inputs[4].transform.parent.gameObject.SetActive(!SettingParas.isSexagesimalForAngle);
                currentVItems.sexagesInputs[1].setActive(SettingParas.isSexagesimalForAngle);

                if (SettingParas.isSexagesimalForAngle)
                {
                    double temp = 0;
                    double.TryParse(currentVItems.inputs[4].text, out temp);
                    currentVItems.sexagesInputs[1].setInputsForDeg(temp);
                }
                else
                {
                    currentVItems.inputs[4].text = currentVItems.sexagesInputs[1].outputDecimalDeg();
                }
            }
        }
        else if (mode == SceneMode.SmallResultOutput)
        {
            destroyContent2();
            shrinkBtnClicked();
        }
        else if (mode == SceneMode.BigResultOutput)
        {
            destroyContent3();
            extendBtnClicked();
        }

        new AlertContainer("参数设置成功", false);
    }

    /// <summary>
    ///  the event function of settingsUI's third toggles
    /// </summary>
    private void settingsToggles3Changed(int value)
    {
        // Outside input mode the change is rejected and the toggle put back. Listeners are
        // detached around setElement so a change event from the revert cannot reach this handler.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[2].removeAllListeners();

            // Flips the received value back: a request for 1 (right) restores 0, and a request for
            // 0 restores 1.
            if (value == 0)
                value = 1;
            else
                value = 0;
            popItems[2].setElement(value);
            popItems[2].addListener(settingsToggles3Changed);

            return;
        }

        // 0 selects left and any other value selects right, the same mapping Start uses.
        if (value == 0)
        {
            SettingParas.isTraverseLeft = true;
            new AlertContainer("参数设置成功，\n转折角在前进方向左侧", false);
            traverseAngleLb.text = "转折角(左)";
        }
        else
        {
            SettingParas.isTraverseLeft = false;
            new AlertContainer("参数设置成功，\n转折角在前进方向右侧", false);
            traverseAngleLb.text = "转折角(右)";
        }
    }

    /// <summary>
    ///  the event function of settingsUI's first inputField
    /// </summary>
    private void settingsInputs1Ended(string valueStr)
    {
        // Non-numeric text is ignored with no message and no reset. A number outside 0 to 10 is
        // rejected and the field restored.
        int value = 0;
        if (int.TryParse(valueStr, out value))
        {
            if (value >= 0 && value <= 10)
            {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功", false);

                // Shown results are rebuilt with the new number of decimals; in input mode nothing
                // else changes.
                if (mode == SceneMode.SmallResultOutput)
                {
                    destroyContent2();
                    shrinkBtnClicked();
                }
                else if (mode == SceneMode.BigResultOutput)
                {
                    destroyContent3();
                    extendBtnClicked();
                }
            }
            else
            {
                new AlertContainer("小数位限制在0~10", true);
                popItems[3].setElement(string.Empty + SettingParas.Decimal);
            }
        }
    }

    private void settingsInputs2Ended(string valueStr)
    {
        // Like the left and right setting, this is only accepted in input mode; elsewhere the
        // field is reset to the stored value.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement(string.Empty + SettingParas.fb_allow);
            return;
        }

        // The value must be strictly positive. 0 and negatives get a message and a reset, while
        // unparsable text leaves everything unchanged without a message.
        double value = 0;
        if (double.TryParse(valueStr, out value))
        {
            if (value > 0)
            {
                SettingParas.fb_allow = value;
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[4].setElement(string.Empty + SettingParas.fb_allow);
            }
        }
    }

    private void settingsInputs3Ended(string valueStr)
    {
        // Same rules as settingsInputs2Ended, for T_allow. outputResultLb prints the limit from 1
        // / T_allow, so 2000 becomes 0.0005 before formatting.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[5].setElement(string.Empty + SettingParas.T_allow);
            return;
        }

        double value = 0;
        if (double.TryParse(valueStr, out value))
        {
            if (value > 0)
            {
                SettingParas.T_allow = value;
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[5].setElement(string.Empty + SettingParas.T_allow);
            }
        }
    }

    /// <summary>
    /// Uses the same left and right text as settingsToggles3Changed and loadFile.
    /// </summary>
    private void setTraverseAngleLb()
    {
        if (SettingParas.isTraverseLeft)
            traverseAngleLb.text = "转折角(左)";
        else
            traverseAngleLb.text = "转折角(右)";
    }

    /// <summary>
    /// Removes the selected item. With fewer than five items it refuses, so the list never drops
    /// below the default four: the first item, two middle items and the closing one.
    /// </summary>
    public void deleteCurrentHItem()
    {
        if (pointsCount < 5)
        {
            new AlertContainer("删除失败，必须保证有两个未知点\n以构成一个闭合的多边形", true);
            return;
        }

        // index stops at the first item whose toggle is on; if none is on, it ends equal to the
        // count.
        int index = 0;
        foreach (TraverseHItem hItem in hItems)
        {
            if (hItem.toggle.isOn)
                break;
            index++;
        }
        if (index < 0) index = 0;

        // for auto set toggle isOn
        hItems[index].toggle.isOn = false;
        hItems[index - 1].toggle.isOn = true;

        // destroy removes the item's own objects; RemoveAt then drops it from the shared list.
        hItems[index].destroy();
        hItems.RemoveAt(index);
    }

    /// <summary>
    /// Stores the mode, then rebuilds the UI for it.
    /// </summary>
    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;

        switch (mode)
        {
            // Back to input: both result panels are cleared, the add button adds points again, the
            // calculate button and dot row are shown, and the first dot toggle is turned on.
            case SceneMode.InputData:
                destroyContent2();
                destroyContent3();
                verticalContent1.gameObject.SetActive(true);

                addBtnImage.sprite = sprites[0];
                addBtn.onClick.RemoveAllListeners();
                addBtn.onClick.AddListener(addBtnClicked);
                calculateBtn.gameObject.SetActive(true);
                resultLb.gameObject.SetActive(false);

                scrollRect.horizontal = false;
                scrollRect.horizontalScrollbar = null;
                scrollRect.content = verticalContent1;

                horizontalBar.gameObject.SetActive(false);
                horizontalContent.parent.gameObject.SetActive(true);

                hItems[0].toggle.isOn = true;

                break;
            // The dot row and calculate button hide while results show. The current dot is turned
            // off before shrinkBtnClicked clears verticalContent1 and its panel.
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);

                currentVItems.hItem.toggle.isOn = false;

                // Reads outputs and cal from the last calculate, after the table is built.
                shrinkBtnClicked();
                outputResultLb();

                break;
            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
        }
    }

    private void outputResultLb()
    {
        // Lines are appended one by one, and any limit that is exceeded goes through
        // SettingParas.alertStr. The comparisons come from cal.isFbInRange and cal.isTInRange; the
        // strings only display < or >.
        resultLb.text = "线路名：闭合导线控制测量";

        string fb = string.Empty;
        // outputs[0] is in radians and is converted to either degree form following the angle
        // setting; the limit is printed with a seconds mark.
        if (SettingParas.isSexagesimalForAngle)
            fb = MathTools.Rad2SexagesimalDegStr(outputs[0]);
        else
            fb = MathTools.Rad2DegStr(outputs[0], true);

        if (cal.isFbInRange(outputs))
            resultLb.text += "\n角度闭合差fβ：" + fb + " < " + SettingParas.fb_allow + "″";
        else
        {
            fb = "\n角度闭合差fβ：" + fb + ">" + SettingParas.fb_allow + "″";
            resultLb.text += SettingParas.alertStr(fb);
        }

        resultLb.text += "\n导线全长[D]：" + MathTools.SimplifyRoundStr(outputs[1]) + "m";
        resultLb.text += "\nfx=" + MathTools.SimplifyRoundStr(outputs[2]) + "m fy=" + MathTools.SimplifyRoundStr(outputs[3])
            + "m f=" + MathTools.SimplifyRoundStr(outputs[4]) + "m";

        if (cal.isTInRange(outputs))
            resultLb.text += "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[5]) + " < "
                + MathTools.FractionStr(1d / SettingParas.T_allow);
        else
        {
            // fb is reused here as scratch text for the T line.
            fb = "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[5]) + " > "
                + MathTools.FractionStr(1d / SettingParas.T_allow);
            resultLb.text += SettingParas.alertStr(fb);
        }
    }

    public GameObject addHorizontalItem()
    {
        // SetParent with worldPositionStays false keeps the prefab's local position and scale
        // under the new parent.
        GameObject go = Instantiate(Resources.Load("Prefabs/Others/DotToggleItem") as GameObject);
        go.transform.SetParent(horizontalContent, false);

        return go;
    }

    public GameObject addSmallResultItem()
    {
        // Same pattern as addHorizontalItem, for one row of the narrow table.
        GameObject go = Instantiate(Resources.Load("Prefabs/BigResultIems/SmallHLabelItem") as GameObject);
        go.transform.SetParent(verticalContent2, false);

        return go;
    }

    public GameObject addBigResultItem()
    {
        // Same pattern as addHorizontalItem, for one row of the wide table.
        GameObject go = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTLabelItem2") as GameObject);
        go.transform.SetParent(verticalContent3, false);

        return go;
    }

    /* destroy contents */
    private void destroyContent1()
    {
        // Destroys the open panel if there is one and hides verticalContent1; the dot toggles
        // stay.
        if (currentVItems != null)
            currentVItems.destroy();

        verticalContent1.gameObject.SetActive(false);
    }

    private void destroyContent2()
    {
        // Starts at 1 so child 0, the header row, survives. Destroy is deferred to the end of the
        // frame, so childCount does not change during the loop and every row is reached.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject go = verticalContent2.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent2.gameObject.SetActive(false);
    }

    private void destroyContent3()
    {
        // Same as destroyContent2: child 0 is kept and all later children are destroyed.
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject go = verticalContent3.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent3.gameObject.SetActive(false);
    }

    /* save&load */
    void OnDestroy()
    {
        // Runs first, while hItems and the current panel are still in place, before the static
        // resources are cleared.
        autoSaveFile();

        TraverseHItem.clearResources();
        TraverseVItems.clearResources();
    }

    public void saveFile(string fileName)
    {
        // Flushes the open panel first, as calculate does.
        currentVItems.setTraversePoint();

        XmlDocument xmlDoc = new XmlDocument();
        // ToFileTime gives a count of 100-nanosecond ticks, used as both the file name suffix and
        // the Date attribute. Each save therefore writes a new file such as 2211.<ticks>.xml.
        string time = DateTime.Now.ToFileTime().ToString();
        string path = Application.persistentDataPath + "//"
            + currentName + "." + time + ".xml";

        XmlElement header = xmlDoc.CreateElement("SaveFile");

        header.SetAttribute("FileName", fileName);
        header.SetAttribute("Type", currentName);
        header.SetAttribute("TypeStr", typeStr);
        header.SetAttribute("SpriteStr", spriteStr);
        header.SetAttribute("Date", time);
        header.SetAttribute("Scene", "GameScene_Surveying");
        // bool.ToString writes "True" or "False", and the loaders compare against "True" exactly.
        header.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(header);

        // Writes one Item element per hItem, closing item included. The loaders rebuild one
        // TraverseHItem per child node in the same order.
        foreach (TraverseHItem hItem in hItems)
        {
            XmlElement element = xmlDoc.CreateElement("Item");

            element.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            element.SetAttribute("ID", hItem.point.id);
            element.SetAttribute("X", hItem.point.actualCor.x.ToString());
            element.SetAttribute("Y", hItem.point.actualCor.y.ToString());
            element.SetAttribute("Distance", hItem.point.distance.ToString());
            element.SetAttribute("TraverseAngle", hItem.point.traverseAngle.ToString());
            element.SetAttribute("Azimuth", hItem.point.azimuth.ToString());

            header.AppendChild(element);
        }

        xmlDoc.Save(path);

        new AlertContainer("文件保存成功", false);
    }

    public void loadFile(string fileName)
    {
        // Setting XmlResolver to null stops the document from resolving external entities or DTDs
        // while loading.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        // fileName is appended straight to the data path, so it must start with a separator.
        string path = Application.persistentDataPath + fileName;

        xmlDoc.Load(path);

        XmlNode header = xmlDoc.SelectSingleNode("SaveFile");
        XmlNodeList nodeList = header.ChildNodes;

        // A file without IsTraverseLeft keeps the current setting; any value other than "True"
        // selects right.
        if (header.Attributes["IsTraverseLeft"] != null)
        {
            if (header.Attributes["IsTraverseLeft"].Value == "True")
            {
                SettingParas.isTraverseLeft = true;
                traverseAngleLb.text = "转折角(左)";
            }
            else
            {
                SettingParas.isTraverseLeft = false;
                traverseAngleLb.text = "转折角(右)";
            }
        }

        int count = nodeList.Count;
        // Assigning through the property clears the previous list first.
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        hItems.Add(new TraverseHItem(nodeList[i], addHorizontalItem()));

        // Links the first and last items as the two ends of the loop, as createNewFile does.
        hItems[0].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[0];

        new AlertContainer("文件已加载成功", false);

        // Opens the first item's panel once the list is complete.
        hItems[0].addVItems();
    }

    public void autoSaveFile()
    {
        // Does nothing when auto-save is off, even though OnDestroy calls it every time.
        if (!SettingParas.isAutoSave)
            return;

        currentVItems.setTraversePoint();

        XmlDocument xmlDoc = new XmlDocument();
        string time = DateTime.Now.ToFileTime().ToString();

        // This fixed path is overwritten on each save. The folder is created on first use, since
        // XmlDocument.Save needs it to exist.
        string folderPath = Application.persistentDataPath + "/Auto";
        string path = folderPath + "/" + currentName + ".xml";

        if (!Directory.Exists(folderPath))
            Directory.CreateDirectory(folderPath);

        XmlElement header = xmlDoc.CreateElement("SaveFile");

        // Same layout as saveFile minus FileName and SpriteStr, so both loaders parse either file
        // the same way.
        header.SetAttribute("Type", currentName);
        header.SetAttribute("TypeStr", typeStr);
        header.SetAttribute("Date", time);
        header.SetAttribute("Scene", "GameScene_Surveying");
        header.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(header);

        foreach (TraverseHItem hItem in hItems)
        {
            XmlElement element = xmlDoc.CreateElement("Item");

            element.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            element.SetAttribute("ID", hItem.point.id);
            element.SetAttribute("X", hItem.point.actualCor.x.ToString());
            element.SetAttribute("Y", hItem.point.actualCor.y.ToString());
            element.SetAttribute("Distance", hItem.point.distance.ToString());
            element.SetAttribute("TraverseAngle", hItem.point.traverseAngle.ToString());
            element.SetAttribute("Azimuth", hItem.point.azimuth.ToString());

            header.AppendChild(element);
        }

        xmlDoc.Save(path);
    }

    public void autoLoadFile()
    {
        // Mirrors loadFile with the fixed auto-save path, but pushes the left or right choice to
        // popItems[2] instead of traverseAngleLb, so popItems must already exist.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";

        xmlDoc.Load(path);

        XmlNode header = xmlDoc.SelectSingleNode("SaveFile");
        XmlNodeList nodeList = header.ChildNodes;

        if (header.Attributes["IsTraverseLeft"] != null)
        {
            if (header.Attributes["IsTraverseLeft"].Value == "True")
                SettingParas.isTraverseLeft = true;
            else
                SettingParas.isTraverseLeft = false;
            // Writes 0 for left and 1 for right.
            popItems[2].setElement(SettingParas.isTraverseLeft ? 0 : 1);
        }

        int count = nodeList.Count;
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        hItems.Add(new TraverseHItem(nodeList[i], addHorizontalItem()));

        hItems[0].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[0];

        new AlertContainer("文件已加载成功", false);

        hItems[0].addVItems();
    }

    public void createNewFile()
    {
        // Builds the smallest loop: a type 5 first item, two type 3 items and a type 6 closing
        // item, with both ends linked. deleteCurrentHItem never goes below these four, and the
        // first item's panel is opened at the end.
        TraverseHItem startItem = new TraverseHItem(5, addHorizontalItem());
        hItems.Add(startItem);

        TraverseHItem unknownItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(unknownItem);

        unknownItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(unknownItem);

        TraverseHItem closingItem = new TraverseHItem(6, addHorizontalItem());
        hItems.Add(closingItem);

        startItem.relevantHItem = closingItem;
        closingItem.relevantHItem = startItem;
        startItem.addVItems();
    }
}

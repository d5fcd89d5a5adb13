/*
 * Drives a Unity scene where a closed traverse is entered point by point, calculated and shown as
 * result tables. The point list is a static list reached through TraverseVItems.hItems, and each
 * entry owns a dot toggle in the bottom strip. Start fills that list from a saved file or from a
 * default five-item layout, and the save, auto-save and load methods write and read the same Item
 * attributes as XML. The calculate path clones every point except the last, runs
 * TraverseCalculation, then setSceneMode moves between input, small-result and big-result views.
 * One add button is reused in all three views, with its listener and sprite swapped by mode, and
 * the settings pop items write SettingParas and rebuild whichever result view is showing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Algorithm;
using InterfaceClass;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Xml;

public class GameManager2221 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl, IAutoSaveCtrl, ISelectedCtrl
{
    /// <summary>
    /// Settings controls from PopContainerFactory. Start relies on this order: 0 show units, 1
    /// sexagesimal angles, 2 angle side (0 left, 1 right), 3 decimal places, 4 fb_allow, 5 T_allow.
    /// </summary>
    private PopContainerItem[] popItems;

    /// <summary>
    /// 结果显示区的Text组件
    /// </summary>
    private Text resultLb;

    // 当前窗口的名称
    private string currentName;
    //场景模式
    private SceneMode m_mode;
    public SceneMode mode
    {
        get { return m_mode; }
        set { m_mode = value; }
    }
    /// <summary>
    /// Add-button images: 0 add, 1 extend, 2 shrink. The sprite shows the action the button will
    /// take next, e.g. the small-result view shows 1 because its listener is then extendBtnClicked.
    /// </summary>
    private Sprite[] sprites;
    /// <summary>
    /// Clones of every item's point except the last, filled by calculate. Result rows are rebuilt
    /// from these after a settings change, so formatting changes show without a new calculation.
    /// </summary>
    private TraversePoint[] points;
    /// <summary>
    /// 角度值是否为内角
    /// </summary>
    private bool isInterior = false;
    /// <summary>
    /// 需要保存的工程类型信息
    /// </summary>
    private string m_typeStr;
    public string typeStr { get { return m_typeStr; } set { m_typeStr = value; } }
    /// <summary>
    /// 需要保存的工程图片资源的信息
    /// </summary>
    private string m_spriteStr;
    public string spriteStr { get { return m_spriteStr; } set { m_spriteStr = value; } }

    List<GameObject> m_selectedItems;
    ScrollRect scrollRect;
    Scrollbar horizontalBar;
    RectTransform verticalContent1;
    RectTransform verticalContent2;
    RectTransform verticalContent3;
    Transform horizontalContent;

    Button calculateBtn;
    Button addBtn;
    Image addBtnImage;

    ///Bigparas界面的lb
    Text traverseAngleLb;


    /// <summary>
    /// Kept after calculate because outputResultLb asks it whether the closures are within the
    /// allowed limits.
    /// </summary>
    TraverseCalculation cal;
    /// <summary>
    /// Read by outputResultLb: index 0 is the angle closure in radians, 1 the total length, 2 to 4
    /// fx, fy and f, and 5 the relative closure T.
    /// </summary>
    double[] outputs;

    /// <summary>
    /// Static on TraverseHItem, so it follows whichever item is selected; it can be null, which
    /// destroyContent1 checks.
    /// </summary>
    private TraverseVItems currentVItems
    {
        get { return TraverseHItem.currentVItems; }
    }

    /// <summary>
    /// Counts every item, including the first two and the closing item, not only unknown points;
    /// the default layout gives 5.
    /// </summary>
    private int pointsCount
    {
        get { return hItems.Count; }
    }

    /// <summary>
    /// The list lives in a static field of TraverseVItems so the item classes share it with this
    /// manager. Assigning a new list first empties the old one, so any other reference to the old
    /// list then sees it empty.
    /// </summary>
    private List<TraverseHItem> hItems
    {
        get { return TraverseVItems.hItems; }
        set
        {
            if (TraverseVItems.hItems != null)
            {
                TraverseVItems.hItems.Clear();
            }
            TraverseVItems.hItems = value;
        }
    }

    void Start()
    {
        Umeng.Analytics.Event("闭合导线2");
        // The shared list has to exist before any TraverseHItem is created, and the static item
        // counter is reset because static fields keep their values across scene loads.
        hItems = new List<TraverseHItem>();

        TraverseHItem.Count = 0;

        currentName = "2221";

        sprites = new Sprite[3];
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        scrollRect = mainContainer.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = mainContainer.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = mainContainer.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = mainContainer.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = mainContainer.Find("ScrollRect/Content3").transform as RectTransform;
        TraverseHItem.setVerticalContent(verticalContent1);
        horizontalContent = mainContainer.Find("BottomContainer/ScrollRect/Content").transform;

        calculateBtn = mainContainer.Find("CalculateBtn").GetComponent<Button>();
        addBtn = mainContainer.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = mainContainer.Find("BottomContainer/Button/Image").GetComponent<Image>();
        resultLb = mainContainer.Find("BottomContainer/ResultLb").GetComponent<Text>();


        // traverseAngleLb is assigned only in setInstructElements, so that must have run before
        // loadFile below writes to it.
        GameSceneFactory.createGameScene("Xmls/" + currentName);

        // A named file comes first. With no name, the default layout is built unless auto-save is
        // on and the auto file exists; in that case no items are created here.
        if (SettingParas.fileName != string.Empty)
        {
            loadFile(SettingParas.fileName);
        }
        else if (!SettingParas.isAutoSave || !isAutoFileExist)
        {
            createNewFile();
        }
        addBtn.onClick.AddListener(addBtnClicked);



        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(SettingParas.isSexagesimalForAngle);
        popItems[1].addListener(settingsToggles2Changed);
        // Angle side maps to index 0 for left and 1 for right, the same mapping
        // settingsToggles3Changed and autoLoadFile use.
        if (SettingParas.isTraverseLeft)
        {
            popItems[2].setElement(0);
        }
        else
        {
            popItems[2].setElement(1);
        }
        popItems[2].addListener(settingsToggles3Changed);
        popItems[3].setElement(SettingParas.Decimal + string.Empty);
        popItems[3].addListener(settingsInputs1Ended);
        popItems[4].setElement(SettingParas.fb_allow + string.Empty);
        popItems[4].addListener(settingsInputs2Ended);
        popItems[5].setElement(SettingParas.T_allow + string.Empty);
        popItems[5].addListener(settingsInputs3Ended);
    }

    /// <summary>
    /// 在输入模式下，点击返回键切换回审核界面
    /// 否则，点击返回到输入模式
    /// </summary>
    public void returnBtnClicked()
    {
        // From input the scene is left after MainManager.nodeID is set to this scene's name. From
        // either result view it only goes back to input, and the entered points are kept.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "2221";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
    }
    /// <summary>
    /// 设定大表格的标题区
    /// </summary>
    public void setInstructElements()
    {
        // The title row becomes the first child of content3. destroyContent3 keeps index 0, so
        // this title survives every table rebuild.
        GameObject titleGb = GameObject.Instantiate(Resources.Load("Prefabs/BigResultIems/BigTTitle2") as GameObject);
        titleGb.transform.SetParent(verticalContent3, false);
        traverseAngleLb = titleGb.transform.Find("Label2").GetComponent<Text>();

        setTraverseAngleLb();

        verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "X坐标";
        verticalContent2.Find("SmallTitle/Label3").GetComponent<Text>().text = "Y坐标";
    }

    public void calculateBtnClicked()
    {
        // Listener 1 (exterior) and listener 2 (interior) differ only in isInterior; the
        // calculation is started only from this dialog.
        AlertWindow calculateAlert = new AlertWindow(true);
        calculateAlert.setElement("所输入转折角是否为\n闭合导线构成的多边形的内角？", "否，为外角", "是，为内角");
        calculateAlert.setLabelBigSize();
        calculateAlert.addListener1(
            delegate
            {
                isInterior = false;
                calculate();
            }
            );
        calculateAlert.addListener2(
            delegate
            {
                isInterior = true;
                calculate();
            }
            );
    }
    private void calculate()
    {
        /*闭合导线中未知点与起始和落脚点等价*/
        currentVItems.setTraversePoint();
        // The last item is left out. With the default five items, count is 4 and points holds
        // items 0 to 3; the result views later use points[1] for that missing last row.
        int count = hItems.Count - 1;
        points = new TraversePoint[count];
        for (int i = 0; i < count; i++)
        {
            // Cloned so the swap below never touches the stored items, which are saved with their
            // coordinates unswapped.
            points[i] = hItems[i].point.Clone();
            // When isXYInChina is false, x and y are exchanged in each clone before calculation,
            // e.g. (100, 250) goes in as (250, 100).
            if (!SettingParas.isXYInChina)
            {
                double value = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = value;
            }
        }
        // The angle side is read at this moment; settingsToggles3Changed refuses changes outside
        // input mode, so shown results match the side they were computed with.
        cal = new TraverseCalculation(TraverseRouteType.closedTraverse, points, SettingParas.isTraverseLeft);
        cal.isInteriorAngle = isInterior;
        outputs = cal.calculate();

        setSceneMode(SceneMode.SmallResultOutput);
    }

    /// <summary>
    /// horizonCotainer的指向性变换
    /// </summary>
    private void addBtnClicked()
    {
        // A new type-3 item is inserted just before the last item, which stays the closing item.
        // pointsCount is read before and after the insert: with 5 items it goes in at index 4,
        // then with 6 items its dot moves to sibling index 4 to match its list position, and it is
        // selected.
        TraverseHItem newHItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Insert(pointsCount - 1, newHItem);
        newHItem.toggle.transform.SetSiblingIndex(pointsCount - 2);
        newHItem.toggle.isOn = true;
        if (pointsCount > 5)
        {
            RectTransform rt = horizontalContent as RectTransform;
            // With more than five points, each added point shifts the bottom strip left by one dot,
            // 160 units, so that the new dot can be seen.
            rt.position = new Vector3(rt.position.x - 160f, rt.position.y, rt.position.z);
        }
    }
    /// <summary>
    /// 在输入模式下，点击进入结果模式，
    /// 即输出大表格
    /// </summary>
    public void extendBtnClicked()
    {
        // Needs points from calculate. The add button becomes the shrink button, and both other
        // content areas are cleared before the wide table is built.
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


        // One row per item. With 5 items, rows 0 to 3 use points[0] to points[3] and row 4 uses
        // points[1].
        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem item = new ResultItem(addBigResultItem(), 10);
            if (i == pointsCount - 1)
            {
                ///特殊处理一下：最后一行用落脚点计算的结果替代未知点的
                item.setLabelForBigResult2(hItems[i].typeIndex, points[1]);
            }
            else
            {
                item.setLabelForBigResult2(hItems[i].typeIndex, points[i]);
            }
        }
    }
    /// <summary>
    /// 在结果模式下，点击切换到小结果表示模式
    /// </summary>
    public void shrinkBtnClicked()
    {
        // Content2 itself is not cleared here, so callers that redraw this view call
        // destroyContent2 first; otherwise the old rows would stay next to the new ones.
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

        // Same row mapping as extendBtnClicked: the last row repeats points[1].
        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem item = new ResultItem(addSmallResultItem(), 3);
            if (i == pointsCount - 1)
            {
                ///特殊处理一下：最后一行用落脚点计算的结果替代未知点的
                item.setLabelForSmallResult(points[1]);
            }
            else
            {
                item.setLabelForSmallResult(points[i]);
            }
        }
    }


    /// <summary>
    /// In input mode only the unit labels change. In a result mode the visible table is cleared and
    /// rebuilt from the stored points.
    /// </summary>
    private void settingsToggles1Changed(bool value)
    {
        SettingParas.isShowUnit = value;
        if (mode == SceneMode.InputData)
        {
            currentVItems.setUnitLbActive();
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
    private void settingsToggles2Changed(bool value)
    {
        SettingParas.isSexagesimalForAngle = value;
        if (mode == SceneMode.InputData)
        {
            currentVItems.setAngleStyle();
            // Type 5 items have a decimal angle field inputs[4] and a sexagesimal input
            // sexagesInputs[1], and only one is shown. The value is carried across: switching on
            // parses inputs[4], and text that does not parse gives 0; switching off writes the
            // decimal degrees back.
            if (currentVItems.typeIndex == 5)
            {
                currentVItems.inputs[4].gameObject.SetActive(!SettingParas.isSexagesimalForAngle);
                currentVItems.sexagesInputs[1].setActive(SettingParas.isSexagesimalForAngle);
                if (SettingParas.isSexagesimalForAngle)
                {
                    double angle = 0;
                    double.TryParse(currentVItems.inputs[4].text, out angle);
                    currentVItems.sexagesInputs[1].setInputsForDeg(angle);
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
    /// Outside input mode the change is undone. Listeners are removed while the toggle is set back,
    /// so this handler cannot be reached from that, then re-added; 0 flips to 1 and 1 to 0.
    /// </summary>
    private void settingsToggles3Changed(int value)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[2].removeAllListeners();
            if (value == 0)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            popItems[2].setElement(value);
            popItems[2].addListener(settingsToggles3Changed);
        }
        else if (value == 0)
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
    private void settingsInputs1Ended(string valueStr)
    {
        // Text that is not an integer is ignored with no message or reset. Values 0 to 10 are
        // stored and the visible table is redrawn; e.g. 11 is refused and the field shows the
        // stored value again.
        int value = 0;
        if (int.TryParse(valueStr, out value))
        {
            if (value >= 0 && value <= 10)
            {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功", false);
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
        // Accepted only in input mode, and the value must be above zero; non-numeric text is
        // ignored without a message.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement(string.Empty + SettingParas.fb_allow);
        }
        else
        {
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
    }
    private void settingsInputs3Ended(string valueStr)
    {
        // Same rules as settingsInputs2Ended, for T_allow, which outputResultLb shows as the
        // fraction 1 / T_allow.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[5].setElement(string.Empty + SettingParas.T_allow);
        }
        else
        {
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
    }
    /// <summary>
    /// 根据设置设定条目的标注
    /// </summary>
    private void setTraverseAngleLb()
    {
        // Needs traverseAngleLb, which is set in setInstructElements.
        if (SettingParas.isTraverseLeft)
        {
            traverseAngleLb.text = "转折角(左)";
        }
        else
        {
            traverseAngleLb.text = "转折角(右)";
        }
    }
    /// <summary>
    /// 用droplist添加的条目，也可能从该项目中被删去，
    /// 可以被删除的条目为最后添加的剩余条目
    /// </summary>
    public void deleteCurrentHItem()
    {
        // The default layout has five items with two unknown points, so below six items a deletion
        // would leave fewer than two unknowns and is refused.
        if(pointsCount<6)
        {
            new AlertContainer("删除失败，必须保证有两个未知点\n以构成一个闭合的多边形", true);
            return;
        }
        // Index of the first item whose toggle is on.
        int selectedIndex = 0;
        foreach (TraverseHItem item in hItems)
        {
            if (item.toggle.isOn)
            {
                break;
            }
            selectedIndex++;
        }
        if (selectedIndex < 0)
        {
            selectedIndex = 0;
        }

        // Selection moves to the previous item before the selected one is destroyed and removed,
        // so an item stays selected.
        hItems[selectedIndex].toggle.isOn = false;
        hItems[selectedIndex - 1].toggle.isOn = true;
        hItems[selectedIndex].destroy();
        hItems.RemoveAt(selectedIndex);

    }
    /// <summary>
    /// 设定gameManager不同模式下应有的配置
    /// </summary>
    /// <param name="newMode"></param>
    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;
        switch (mode)
        {
            // Back to input: both result tables are cleared, the add button gets its add sprite
            // and listener again, and the first item is selected.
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
            // Reached after calculate. The current item's toggle is turned off before
            // shrinkBtnClicked clears the input area and builds the rows, then the summary text is
            // written.
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                currentVItems.hItem.toggle.isOn=false;
                shrinkBtnClicked();
                outputResultLb();
                break;
            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
        }
    }
    /// <summary>
    /// Builds the summary text from outputs. Each limit check comes from cal, and a failed line is
    /// passed through SettingParas.alertStr before it is appended.
    /// </summary>
    private void outputResultLb()
    {
        resultLb.text = "线路名：闭合导线控制测量";
        string valuestr = string.Empty;
        // Angle closure is given in radians and formatted as sexagesimal or decimal degrees, then
        // compared with fb_allow shown in seconds.
        if (SettingParas.isSexagesimalForAngle)
        {
            valuestr = MathTools.Rad2SexagesimalDegStr(outputs[0]);
        }
        else
        {
            valuestr = MathTools.Rad2DegStr(outputs[0], true);
        }
        if (cal.isFbInRange(outputs))
        {
            resultLb.text += "\n角度闭合差fβ：" + valuestr + " < " + SettingParas.fb_allow + "″";
        }
        else
        {
            valuestr = "\n角度闭合差fβ：" + valuestr + ">" + SettingParas.fb_allow + "″";
            resultLb.text += SettingParas.alertStr(valuestr);
        }
        resultLb.text += "\n导线全长[D]：" + outputs[1].SimplifyRoundStr() + "m";
        resultLb.text += "\nfx=" + outputs[2].SimplifyRoundStr() + "m fy=" + outputs[3].SimplifyRoundStr() + "m f=" + outputs[4].SimplifyRoundStr() + "m";
        // T is shown as a fraction against 1 / T_allow; e.g. T_allow 2000 is shown through
        // FractionStr of 0.0005.
        if (cal.isTInRange(outputs))
        {
            resultLb.text += "\n导线全长相对闭合差T：" + outputs[5].FractionStr() + " < " + (1 / SettingParas.T_allow).FractionStr();
        }
        else
        {
            valuestr = "\n导线全长相对闭合差T：" + outputs[5].FractionStr() + " > " + (1 / SettingParas.T_allow).FractionStr();
            resultLb.text += SettingParas.alertStr(valuestr);
        }
    }

    /// <summary>
    /// 添加一个横轴滚动条上的btn
    /// </summary>
    public GameObject addHorizontalItem()
    {
        // Dots are appended in creation order, so sibling index equals list index unless moved, as
        // addBtnClicked does.
        GameObject btn = GameObject.Instantiate(Resources.Load("Prefabs/Others/DotToggleItem") as GameObject);
        btn.transform.SetParent(horizontalContent, false);
        return btn;
    }
    /// <summary>
    /// 添加一个结果形式为SmallResultMode的Item
    /// </summary>
    public GameObject addSmallResultItem()
    {
        // Rows are appended after the title row that destroyContent2 keeps.
        GameObject resultItem = GameObject.Instantiate(Resources.Load("Prefabs/BigResultIems/SmallHLabelItem") as GameObject);
        resultItem.transform.SetParent(verticalContent2, false);
        return resultItem;
    }
    /// <summary>
    /// 添加一个传入参数的大数据条目
    /// </summary>
    public GameObject addBigResultItem()
    {
        GameObject resultItem = GameObject.Instantiate(Resources.Load("Prefabs/BigResultIems/BigTLabelItem2") as GameObject);
        resultItem.transform.SetParent(verticalContent3, false);
        return resultItem;
    }
    /// <summary>
    /// Only the current item's detail inputs are destroyed; the items and their dots stay, so input
    /// mode can show them again.
    /// </summary>
    private void destroyContent1()
    {
        if (currentVItems != null)
        {
            currentVItems.destroy();
        }
        verticalContent1.gameObject.SetActive(false);
    }
    private void destroyContent2()
    {
        // Starts at 1 to keep the title row at index 0. Object.Destroy removes objects later in
        // the frame, so childCount does not change during the loop.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject child = verticalContent2.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(child);
        }
        verticalContent2.gameObject.SetActive(false);
    }
    private void destroyContent3()
    {
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject child = verticalContent3.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(child);
        }
        verticalContent3.gameObject.SetActive(false);
    }
    private void OnDestroy()
    {
        // Auto-save runs before the clearResources calls, while the items are still in place.
        autoSaveFile();
        TraverseHItem.clearResources();
        TraverseVItems.clearResources();
    }

    public void saveFile(string fileName)
    {
        currentVItems.setTraversePoint();

        XmlDocument doc = new XmlDocument();


        // ToFileTime gives a tick count, so each save normally gets its own file, e.g.
        // 2221.<ticks>.xml; the same value is written to Date.
        string dateName = System.DateTime.Now.ToFileTime().ToString();
        string path = Application.persistentDataPath + "//" + currentName + "." + dateName + ".xml";

        XmlElement root = doc.CreateElement("SaveFile");
        root.SetAttribute("FileName", fileName);
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", m_typeStr);
        root.SetAttribute("SpriteStr", m_spriteStr);
        root.SetAttribute("Date", dateName);
        root.SetAttribute("Scene", "GameScene_Surveying");
        // bool plus "" gives "True" or "False", which loadFile and autoLoadFile compare with
        // "True".
        root.SetAttribute("IsTraverseLeft", "" + SettingParas.isTraverseLeft);
        doc.AppendChild(root);
        // One Item per entry in list order with unswapped coordinates; loading rebuilds in the
        // same order, so the known and closing items keep their positions.
        foreach (TraverseHItem item in hItems)
        {
            XmlElement node = doc.CreateElement("Item");
            node.SetAttribute("TypeIndex", item.typeIndex + "");
            node.SetAttribute("ID", item.point.id);
            node.SetAttribute("X", item.point.actualCor.x + "");
            node.SetAttribute("Y", item.point.actualCor.y + "");
            node.SetAttribute("Distance", item.point.distance + "");
            node.SetAttribute("TraverseAngle", item.point.traverseAngle + "");
            node.SetAttribute("Azimuth", item.point.azimuth + "");
            root.AppendChild(node);
        }
        doc.Save(path);
        new AlertContainer("文件保存成功", false);
    }
    public void loadFile(string fileName)
    {
        XmlDocument doc = new XmlDocument();
        // fileName is appended without a separator, so it has to begin with one.
        string path = Application.persistentDataPath + fileName;
        doc.Load(path);
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList nodeList = root.ChildNodes;
        // A file without IsTraverseLeft leaves the current angle side unchanged.
        if (root.Attributes["IsTraverseLeft"] != null)
        {
            if (root.Attributes["IsTraverseLeft"].Value == "True")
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
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            // Each Item node becomes an item with a new dot, in file order; the links below need
            // at least two nodes.
            hItems.Add(new TraverseHItem(nodeList[i], addHorizontalItem()));
        }
        // Pairs the item at index 1 with the last item, as createNewFile does, then shows the
        // first item's inputs.
        hItems[1].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[1];
        new AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }

    public bool isAutoFileExist
    {
        get
        {
            // Same path autoSaveFile writes to.
            string autoPath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (File.Exists(autoPath))
            {
                return true;
            }
            return false;
        }
    }
    public List<GameObject> selectedItems { get { return m_selectedItems; } set { m_selectedItems = value; } }

    public void autoSaveFile()
    {
        // Does nothing when auto-save is off. Otherwise it always writes the fixed file
        // Auto/2221.xml, replacing the earlier one, and creates the Auto folder first; FileName
        // and SpriteStr are not written.
        if (!SettingParas.isAutoSave)
            return;

        currentVItems.setTraversePoint();

        XmlDocument doc = new XmlDocument();
        string dateName = System.DateTime.Now.ToFileTime().ToString();
        string autopath = Application.persistentDataPath + "/Auto";
        string path = autopath + "/" + currentName + ".xml";
        if (!Directory.Exists(autopath))
            Directory.CreateDirectory(autopath);

        XmlElement root = doc.CreateElement("SaveFile");
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", m_typeStr);
        root.SetAttribute("Date", dateName);
        root.SetAttribute("Scene", "GameScene_Surveying");
        root.SetAttribute("IsTraverseLeft", "" + SettingParas.isTraverseLeft);
        doc.AppendChild(root);
        foreach (TraverseHItem item in hItems)
        {
            XmlElement node = doc.CreateElement("Item");
            node.SetAttribute("TypeIndex", item.typeIndex + "");
            node.SetAttribute("ID", item.point.id);
            node.SetAttribute("X", item.point.actualCor.x + "");
            node.SetAttribute("Y", item.point.actualCor.y + "");
            node.SetAttribute("Distance", item.point.distance + "");
            node.SetAttribute("TraverseAngle", item.point.traverseAngle + "");
            node.SetAttribute("Azimuth", item.point.azimuth + "");
            root.AppendChild(node);
        }
        doc.Save(path);
    }

    public void autoLoadFile()
    {
        // Same rebuild as loadFile, but from the fixed auto file, and the angle side is pushed to
        // popItems[2] rather than to traverseAngleLb.
        XmlDocument doc = new XmlDocument();
        string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
        doc.Load(path);
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList nodeList = root.ChildNodes;
        if (root.Attributes["IsTraverseLeft"] != null)
        {
            if (root.Attributes["IsTraverseLeft"].Value == "True")
            {
                SettingParas.isTraverseLeft = true;
            }
            else
            {
                SettingParas.isTraverseLeft = false;
            }
            popItems[2].setElement(SettingParas.isTraverseLeft ? 0 : 1);
        }
        int count = nodeList.Count;
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(nodeList[i], addHorizontalItem()));
        }
        hItems[1].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[1];
        new AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }

    public void createNewFile()
    {
        /// 默认添加一个带有默认参数和两个未知点的Item
        TraverseHItem itemA = new TraverseHItem(12, addHorizontalItem());
        hItems.Add(itemA);
        TraverseHItem itemB = new TraverseHItem(13, addHorizontalItem());
        hItems.Add(itemB);
        TraverseHItem unknownItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(unknownItem);
        unknownItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(unknownItem);
        TraverseHItem closingItem = new TraverseHItem(14, addHorizontalItem());
        hItems.Add(closingItem);
        itemB.relevantHItem = closingItem;
        closingItem.relevantHItem = itemB;
        itemA.addVItems();
    }
}

/*
 * Runs one levelling scene whose route leaves a known point and returns to it. The points
 * (HeightHItem) are kept in hItems and shown as toggles in a bottom strip, and the input fields
 * edit the selected point's LevelPoint. The calculate button copies the points, gives the closing
 * point the starting height and runs LevelCalculation. It then shows a small result table with a
 * summary label, and the add button switches between that table and a wide one. Settings controls
 * write SettingParas, and most of them may change only during data entry. Points are saved to
 * timestamped XML files and to one auto-save file per scene, which OnDestroy rewrites.
 */
using Algorithm;
using InterfaceClass;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager3121 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl,
    IExtendCtrl, ISaveCtrl, IAutoSaveCtrl, ISelectedCtrl
{
    /// <summary>
    /// Settings controls built in Start, by index: 0 unit display, 1 distance input, 2 decimal
    /// places, 3 sights count, 4 allowed closure. autoLoadFile writes to 1 and 3.
    /// </summary>
    private PopContainerItem[] popItems;
    Text resultLb;
    string currentName;
    /// <summary>
    /// One of InputData, SmallResultOutput or BigResultOutput. The settings handlers check it to
    /// decide whether to rebuild the result rows or to refuse a change.
    /// </summary>
    SceneMode m_mode;

    public SceneMode mode
    {
        get { return m_mode; }
        set { m_mode = value; }
    }
    private string m_typeStr;
    public string typeStr
    {
        get { return m_typeStr; }
        set { m_typeStr = value; }
    }

    private string m_spriteStr;
    public string spriteStr
    {
        get { return m_spriteStr; }
        set { m_spriteStr = value; }
    }

    public bool isAutoFileExist
    {
        get
        {
            // Same path that autoSaveFile writes and autoLoadFile reads: one file per scene name
            // under the Auto folder.
            string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (File.Exists(path)) { return true; }
            return false;
        }
    }
    //sprites
    Sprite[] sprites;
    //P点坐标
    LevelPoint[] points;
    //选中项
    List<GameObject> m_selectedItems;
    public List<GameObject> selectedItems
    {
        get { return m_selectedItems; }
        set { m_selectedItems = value; }
    }
    /// <summary>
    /// Result of the last calculation. extendBtnClicked, shrinkBtnClicked and outputResultLb read
    /// it together with points, so they need calculateBtnClicked to have filled both first.
    /// </summary>
    Algorithm.LevelCalculation cal;
    //承载组件
    ScrollRect scrollRect;
    Scrollbar horizontalBar;
    /// <summary>
    /// Content1 holds the input fields, content2 the small result rows and content3 the wide ones.
    /// Each mode switch leaves only one of them active and sets it as scrollRect.content.
    /// </summary>
    RectTransform verticalContent1;
    RectTransform verticalContent2;
    RectTransform verticalContent3;
    Transform horizontalContent;
    Button calculateBtn;
    Button addBtn;
    Image addBtnImage;

    /// <summary>
    /// Points in route order. Index 0 is the known start and the last item is the closing return
    /// point, and new points go between them.
    /// </summary>
    List<HeightHItem> hItems = new List<HeightHItem>();
    /// <summary>
    /// Input fields of the selected point, held statically by HeightHItem, so this class and every
    /// item share one set.
    /// </summary>
    HeightVItems currentVItems { get { return HeightHItem.currentVItems; } }

    int sightsCount { get { return SettingParas.sightsCount; } }
    int distanceCount { get { return SettingParas.isInputDistance ? 1 : 0; } }
    int pointsCount { get { return hItems.Count; } }

    //runonce
    void Start()
    {
        Umeng.Analytics.Event("往返支水准路线");
        // Resets HeightHItem's static counter before any item of this scene is created.
        HeightHItem.Count = 0;
        currentName = "3121";

        //load spritess
        sprites = new Sprite[3];
        // Index 0 is the add icon used in data entry, 1 the extend icon and 2 the shrink icon.
        // Mode switches swap addBtnImage between them.
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");
        //寻找场景元素
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        scrollRect = mainContainer.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = mainContainer.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = mainContainer.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = mainContainer.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = mainContainer.Find("ScrollRect/Content3").transform as RectTransform;
        HeightHItem.setVerticalContent(verticalContent1);
        horizontalContent = mainContainer.Find("BottomContainer/ScrollRect/Content").transform;
        calculateBtn = mainContainer.Find("CalculateBtn").GetComponent<Button>();
        addBtn = mainContainer.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = mainContainer.Find("BottomContainer/Button/Image").GetComponent<Image>();
        resultLb = mainContainer.Find("BottomContainer/ResultLb").GetComponent<Text>();
        //加载父类场景元素
        GameSceneFactory.createGameScene("Xmls/" + currentName);
        //加载文件
        if (SettingParas.fileName != string.Empty)
        {
            // A chosen save file takes priority. Its settings reach SettingParas before popItems
            // are built below, so the controls show the loaded values.
            loadFile(SettingParas.fileName);
        }
        //创建新文件
        else if (!SettingParas.isAutoSave || !isAutoFileExist)
        {
            // When auto-save is on and its file exists, nothing is loaded or created here and
            // hItems stays empty. autoLoadFile is the method that fills it from that file.
            createNewFile();
        }
        //按钮事件
        addBtn.onClick.AddListener(addBtnClicked);

        //初始化popItems
        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
        // Each control is filled before its listener is added, so the initial value never reaches
        // a handler.
        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[1].addListener(settingsToggles2Changed);
        popItems[2].setElement(SettingParas.Decimal + string.Empty);
        popItems[2].addListener(settingsInputs1Ended);
        popItems[3].setElement(SettingParas.sightsCount + string.Empty);
        popItems[3].addListener(settingsInputs2Ended);
        popItems[4].setElement(SettingParas.fh_allow + string.Empty);
        popItems[4].addListener(settingsInputs3Ended);
    }

    //return
    public void returnBtnClicked()
    {
        // From data entry the button leaves for the main scene. From either result view it only
        // returns to data entry, and the points are kept.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "312";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
    }

    public void setInstructElements()
    {
        //SmallTitle，两行。修改SmallTitle/Label2为改正后高差
        GameObject bigTitle = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHTitle2"));
        bigTitle.transform.SetParent(verticalContent3, false);
        Text smallTitleLabel = verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>();
        smallTitleLabel.text = "改正后高差";
    }

    public void calculateBtnClicked()
    {
        //读取输入值
        currentVItems.setLevelPoint();
        int length = hItems.Count;
        points = new LevelPoint[length];
        for (int i = 0; i < length; i++)
        {
            points[i] = hItems[i].levelPoint.Clone();
        }
        // The route ends on its start point, so the closing copy gets the known starting height.
        // With P0, P1, P0 the entry at index 2 takes P0's height. This is set on the copied array,
        // which is what the calculation receives.
        points[length - 1].height = points[0].height;
        cal = new LevelCalculation(LevelRouteType.spurThereAndBack, points, SettingParas.isInputDistance);
        cal.calculate();
        //结果
        setSceneMode(SceneMode.SmallResultOutput);
    }

    private void addBtnClicked()
    {
        HeightHItem hItem = new HeightHItem(2, addHorizontalItem());
        // Inserts just before the closing point. With [P0, P1, P0'] the new item lands at index 2
        // and the count becomes 4. pointsCount - 2 is then 2, so its toggle also sits just left of
        // the closing toggle.
        hItems.Insert(pointsCount - 1, hItem);
        hItem.toggle.transform.SetSiblingIndex(pointsCount - 2);
        hItem.toggle.isOn = true;

        // Past five toggles each added point shifts the strip left by one toggle, 160 units, so
        // the new toggle comes into view.
        if (pointsCount > 5)
        {
            (horizontalContent as RectTransform).position -= new Vector3(160, 0, 0);
        }
    }

    /// <summary>
    /// Builds the wide table from points and cal, so it depends on a prior calculateBtnClicked.
    /// </summary>
    public void extendBtnClicked()
    {
        mode = SceneMode.BigResultOutput;
        addBtnImage.sprite = sprites[2];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(shrinkBtnClicked);
        horizontalBar.gameObject.SetActive(true);

        // The input fields and small rows are torn down so that only content3 is shown.
        destroyContent1();
        destroyContent2();

        verticalContent3.gameObject.SetActive(true);
        scrollRect.horizontal = true;
        scrollRect.horizontalScrollbar = horizontalBar;
        scrollRect.content = verticalContent3;
        // Each inner point gives two rows: one with station i - 1 and one with station i. The
        // first and last points give one row each. With four points that is 1 + 2 + 2 + 1 = 6 rows
        // using stations 0, 0, 1, 1, 2, 2, so cal.stations needs pointsCount - 1 entries.
        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem rItem = new ResultItem(addBigResultItem(), 7);

            if (i == 0)
            {
                rItem.setLabelForBigResult2((int)LevelType.stationFirstPoint, 0, points[i], cal.stations[i]);
            }
            else if (i == pointsCount - 1)
            {
                rItem.setLabelForBigResult2((int)LevelType.stationPointNonCalFlag, i - 1, points[i], cal.stations[i - 1]);
            }
            else
            {
                rItem.setLabelForBigResult2((int)LevelType.stationPoint, i - 1, points[i], cal.stations[i - 1]);
                rItem = new ResultItem(addBigResultItem(), 7);
                rItem.setLabelForBigResult2((int)LevelType.changePoint, i, points[i], cal.stations[i]);
            }
        }
    }

    /// <summary>
    /// Builds the compact table with one row per point. Row i &gt; 0 pairs point i with station i -
    /// 1.
    /// </summary>
    public void shrinkBtnClicked()
    {
        mode = SceneMode.SmallResultOutput;
        addBtnImage.sprite = sprites[1];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(extendBtnClicked);
        horizontalBar.gameObject.SetActive(false);

        // Content2 is not cleared here, so callers that rebuild this view call destroyContent2
        // first, as the settings handlers do.
        destroyContent1();
        destroyContent3();

        verticalContent2.gameObject.SetActive(true);
        scrollRect.horizontal = false;
        scrollRect.horizontalScrollbar = null;
        scrollRect.content = verticalContent2;
        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem rItem = new ResultItem(addSmallResultItem(), 3);
            if (i == 0)
            {
                rItem.setLabelForSmallResult1(points[i]);
            }
            else
            {
                rItem.setLabelForSmallResult2(points[i], cal.stations[i - 1]);
            }
        }
    }
    //Settings
    private void settingsToggles1Changed(bool value)
    {
        // Unit display may change in any mode. The result views are rebuilt so that their labels
        // pick up the new setting.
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
        // The distance setting changes which input fields exist, so it is refused outside data
        // entry.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            // The listener is taken off while the toggle is set back to its old value, so the
            // revert does not run this handler again.
            popItems[1].removeAllListeners();
            popItems[1].setElement(!value);
            popItems[1].addListener(settingsToggles2Changed);
            return;
        }
        SettingParas.isInputDistance = value;
        currentVItems.setDistanceInputActive();
        new AlertContainer("参数设置成功", false);
    }
    private void settingsInputs1Ended(string valueStr)
    {
        int value = 0;
        // Text that is not an integer is ignored: no alert is shown and the control is not reset.
        if (int.TryParse(valueStr, out value))
        {
            // Accepts 0 to 10 inclusive. Out of range, the control is reset to the stored value.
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
                popItems[2].setElement(string.Empty + SettingParas.Decimal);
            }
        }
    }
    private void settingsInputs2Ended(string valueStr)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[3].setElement(string.Empty + SettingParas.sightsCount);
            return;
        }

        int value = 0;
        if (int.TryParse(valueStr, out value))
        {
            if (value >= 1 && value <= 3)
            {
                //记录当前数值,使输入组件重新加载
                currentVItems.setLevelPoint();
                SettingParas.sightsCount = value;
                foreach (HeightHItem hItem in hItems)
                {
                    // The typed values were committed just above, so each item can be rebuilt for
                    // the new count without losing them.
                    hItem.sightsCountChanged();
                }
                // Drops the current fields without writing them back, because setLevelPoint
                // already did that.
                currentVItems.destroyWithoutSaving();
                // The new fields are added a short time later, after the old ones removed by
                // destroyWithoutSaving have been cleared.
                Invoke("addNewVItems", 0.05f);
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("观测次数限制在1~3", true);
                popItems[3].setElement(string.Empty + SettingParas.sightsCount);
            }
        }
    }
    private void settingsInputs3Ended(string valueStr)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement(string.Empty + SettingParas.fh_allow);
            return;
        }
        double value = 0;
        // Any positive double is accepted. Zero or a negative value is rejected and the control
        // restored, and unparsable text is ignored.
        if (double.TryParse(valueStr, out value))
        {
            if (value > 0)
            {
                SettingParas.fh_allow = value;
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[4].setElement(string.Empty + SettingParas.fh_allow);
            }
        }
    }


    //删除当前项
    public void deleteCurrentHItem()
    {
        // index counts the items before the first toggle that is on.
        int index = 0;
        foreach (HeightHItem hItem in hItems)
        {
            if (hItem.toggle.isOn) { break; }
            index++;
        }
        // Index 0 is the known start point and is never removed: if it is selected, the item at 1
        // is deleted instead. If index 2 is selected, the selection moves to 1 and then item 2 is
        // destroyed and removed.
        if (index < 1) { index = 1; }
        hItems[index].toggle.isOn = false;
        hItems[index - 1].toggle.isOn = true;
        hItems[index].destroy();
        hItems.RemoveAt(index);
    }

    //set scene mode,change VItems
    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;

        switch (mode)
        {
            // Back to data entry: the result rows are removed, the add button adds points again
            // and point 0 is selected.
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
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                // The selected toggle is switched off so that no point is current while results
                // show.
                currentVItems.hItem.toggle.isOn = false;
                shrinkBtnClicked();
                // The summary needs cal, which calculateBtnClicked sets before switching to this
                // mode.
                outputResultLb();
                break;
            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
            default:
                break;
        }
    }

    private void outputResultLb()
    {
        resultLb.text = "线路名：往返支水准路线";
        resultLb.text += "\n已知高程：" + hItems[0].levelPoint.id + " " + MathTools.RoundStr(hItems[0].levelPoint.height, false) + "m";
        // isfhInRange chooses the line. fh is multiplied by 1000 to show it in mm next to
        // fh_allow, so 0.0042 is formatted from 4.2. Out of range the line is wrapped in a red
        // rich-text color tag.
        if (cal.isfhInRange())
        {
            resultLb.text += "\n闭合差：" + MathTools.SimplifyRoundStr(cal.fh * 1000) + " < " + SettingParas.fh_allow + "mm";
        }
        else
        {
            resultLb.text += "\n<color=#ff0000ff>闭合差：" + MathTools.SimplifyRoundStr(cal.fh * 1000) + " > " + SettingParas.fh_allow + "mm</color>";
        }
        // With distances entered, the total length is shown. Otherwise the station count,
        // cal.stations.Length, is shown.
        if (SettingParas.isInputDistance)
        {
            resultLb.text += "\n各测段总长度：" + MathTools.SimplifyRoundStr(cal.distance_sum);
        }
        else
        {
            resultLb.text += "\n总测站数：" + cal.stations.Length + "个";
        }
    }

    //Instantiate items
    public GameObject addHorizontalItem()
    {
        // SetParent with false keeps the prefab's local layout instead of its world position. The
        // two row builders below rely on the same call.
        GameObject toggle = Instantiate((GameObject)Resources.Load("Prefabs/Others/DotToggleItem"));
        toggle.transform.SetParent(horizontalContent, false);
        return toggle;
    }
    public GameObject addSmallResultItem()
    {
        GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/SmallHLabelItem"));
        item.transform.SetParent(verticalContent2, false);
        return item;
    }
    public GameObject addBigResultItem()
    {
        GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHLabelItem2"));
        item.transform.SetParent(verticalContent3, false);
        return item;
    }

    //Vitem regenerate
    private void addNewVItems()
    {
        currentVItems.addNewItems();
    }

    //destroy vItems
    private void destroyContent1()
    {
        if (currentVItems != null)
        {
            currentVItems.destroy();
        }
        verticalContent1.gameObject.SetActive(false);
    }

    //NOTE res destroy
    private void destroyContent2()
    {
        // Starts at child 1, so child 0 stays. Destroy takes effect at the end of the frame, so
        // childCount does not shrink during the loop and every later child is reached.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject go = verticalContent2.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent2.gameObject.SetActive(false);
    }
    private void destroyContent3()
    {
        // Same rule as destroyContent2: child 0 is kept and later children are destroyed.
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject go = verticalContent3.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent3.gameObject.SetActive(false);
    }

    //OnDestroy
    void OnDestroy()
    {
        // Saves before HeightHItem's static data is cleared, because autoSaveFile reads
        // currentVItems and every item.
        autoSaveFile();
        HeightHItem.clearResources();
    }

    public void saveFile(string fileName)
    {
        // Typed values are committed first; without this the latest edit would be missing from the
        // file.
        currentVItems.setLevelPoint();
        XmlDocument doc = new XmlDocument();
        // ToFileTime counts 100-nanosecond ticks, so each save gets its own file name of the form
        // scene name, ticks, .xml. The user's name goes into the FileName attribute.
        string fileTime = DateTime.Now.ToFileTime().ToString();
        Debug.Log(Application.persistentDataPath);
        string path = Application.persistentDataPath + "//" + currentName + "." + fileTime + ".xml";
        XmlElement elmRoot = doc.CreateElement("SaveFile");
        //tool data
        elmRoot.SetAttribute("FileName", fileName);
        elmRoot.SetAttribute("Type", currentName);
        elmRoot.SetAttribute("TypeStr", typeStr);
        elmRoot.SetAttribute("SpriteStr", spriteStr);
        elmRoot.SetAttribute("Date", fileTime);
        elmRoot.SetAttribute("Scene", "GameScene_Surveying");
        elmRoot.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
        elmRoot.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
        doc.AppendChild(elmRoot);
        foreach (HeightHItem hItem in hItems)
        {
            XmlElement elmEle = doc.CreateElement("Item");
            elmEle.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            elmEle.SetAttribute("ID", hItem.levelPoint.id);
            // Attributes are numbered per observation. With sightsCount 2 they are BackSight0,
            // ForeSight0, BackSight1 and ForeSight1.
            for (int i = 0; i < sightsCount; i++)
            {
                elmEle.SetAttribute("BackSight" + i, hItem.levelPoint.backSights[i].ToString());
                elmEle.SetAttribute("ForeSight" + i, hItem.levelPoint.foreSights[i].ToString());
            }
            elmEle.SetAttribute("Distance", hItem.levelPoint.distance.ToString());
            elmEle.SetAttribute("Height", hItem.levelPoint.height.ToString());
            elmRoot.AppendChild(elmEle);
        }
        doc.Save(path);

        new AlertContainer("文件保存成功", false);
    }

    public void loadFile(string fileName)
    {
        XmlDocument doc = new XmlDocument();
        // No separator is added, so fileName must begin with one.
        string path = Application.persistentDataPath + fileName;
        doc.Load(path);
        // NOTE load xmlsetting
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList itemList = root.ChildNodes;
        // A count outside 1 to 3, or text that does not parse (TryParse then yields 0), leaves the
        // current setting unchanged.
        if (root.Attributes["SightsCount"] != null)
        {
            int tempSightsCount = 0;
            int.TryParse(root.Attributes["SightsCount"].Value, out tempSightsCount);
            if (tempSightsCount > 0 && tempSightsCount < 4)
            {
                SettingParas.sightsCount = tempSightsCount;
            }
        }
        if (root.Attributes["IsInputDistance"] != null)
        {
            // Compared with "True", the text that bool.ToString writes on save. Any other value
            // turns distance input off.
            if (root.Attributes["IsInputDistance"].Value == "True")
            {
                SettingParas.isInputDistance = true;
            }
            else
            {
                SettingParas.isInputDistance = false;
            }
        }

        int length = itemList.Count;
        hItems = new List<HeightHItem>();
        for (int i = 0; i < length; i++)
        {
            // Every child of the root becomes a point, in file order.
            hItems.Add(new HeightHItem(itemList[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功", false);
        // The first and last points are linked to each other as the start and return of the route,
        // matching createNewFile.
        hItems[0].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[0];

        hItems[0].addVItems();
    }

    //IAutoSaveCtrl
    public void autoSaveFile()
    {
        // With auto-save off this returns before touching currentVItems.
        if (!SettingParas.isAutoSave) { return; }
        currentVItems.setLevelPoint();

        XmlDocument doc = new XmlDocument();
        string fileTime = DateTime.Now.ToFileTime().ToString();
        //创建文件夹
        string folderPath = Application.persistentDataPath + "/Auto";
        // One fixed file per scene, overwritten on each call. FileName and SpriteStr are not
        // written here, unlike saveFile.
        string path = folderPath + "/" + currentName + ".xml";
        if (!System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        }

        XmlElement elmRoot = doc.CreateElement("SaveFile");
        //tool data
        elmRoot.SetAttribute("Type", currentName);
        elmRoot.SetAttribute("TypeStr", typeStr);
        elmRoot.SetAttribute("Date", fileTime);
        elmRoot.SetAttribute("Scene", "GameScene_Surveying");
        elmRoot.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
        elmRoot.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
        doc.AppendChild(elmRoot);
        foreach (HeightHItem hItem in hItems)
        {
            XmlElement elmEle = doc.CreateElement("Item");
            elmEle.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            elmEle.SetAttribute("ID", hItem.levelPoint.id);
            for (int i = 0; i < sightsCount; i++)
            {
                elmEle.SetAttribute("BackSight" + i, hItem.levelPoint.backSights[i].ToString());
                elmEle.SetAttribute("ForeSight" + i, hItem.levelPoint.foreSights[i].ToString());
            }
            elmEle.SetAttribute("Distance", hItem.levelPoint.distance.ToString());
            elmEle.SetAttribute("Height", hItem.levelPoint.height.ToString());
            elmRoot.AppendChild(elmEle);
        }
        doc.Save(path);
    }

    public void autoLoadFile()
    {
        XmlDocument doc = new XmlDocument();
        string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
        doc.Load(path);
        // NOTE load xmlsetting
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList itemList = root.ChildNodes;
        if (root.Attributes["SightsCount"] != null)
        {
            int tempSightsCount = 0;
            int.TryParse(root.Attributes["SightsCount"].Value, out tempSightsCount);
            if (tempSightsCount > 0 && tempSightsCount < 4)
            {
                SettingParas.sightsCount = tempSightsCount;
            }
        }
        if (root.Attributes["IsInputDistance"] != null)
        {
            if (root.Attributes["IsInputDistance"].Value == "True")
            {
                SettingParas.isInputDistance = true;
            }
            else
            {
                SettingParas.isInputDistance = false;
            }
        }
        // This reads popItems, so it must run after Start has built them. The controls are updated
        // to the settings just loaded.
        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[3].setElement(SettingParas.sightsCount + string.Empty);

        int length = itemList.Count;
        hItems = new List<HeightHItem>();
        for (int i = 0; i < length; i++)
        {
            hItems.Add(new HeightHItem(itemList[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功", false);
        hItems[0].relevantHItem = hItems[pointsCount - 1];
        hItems[pointsCount - 1].relevantHItem = hItems[0];

        hItems[0].addVItems();
    }

    public void createNewFile()
    {
        // A new route has three items: the start (type index 1), one middle point (2) and the
        // closing point (4). The start and closing point are linked through relevantHItem, and
        // addBtnClicked inserts further type 2 items before the last.
        HeightHItem hItem_P0 = new HeightHItem(1, addHorizontalItem());
        hItems.Add(hItem_P0);
        HeightHItem hItem_P1 = new HeightHItem(2, addHorizontalItem());
        hItems.Add(hItem_P1);
        HeightHItem hItem_P0_2 = new HeightHItem(4, addHorizontalItem());
        hItems.Add(hItem_P0_2);
        hItem_P0_2.relevantHItem = hItem_P0;
        hItem_P0.relevantHItem = hItem_P0_2;

        hItems[0].addVItems();
    }
}

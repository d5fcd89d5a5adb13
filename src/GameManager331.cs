/*
 * Runs a Unity scene for an attached levelling route. The user enters readings for each point in a
 * list of HeightHItem entries, which appear as toggles in a bottom bar, then calculates and views
 * the results in a compact or expanded table. Start builds the scene from an XML layout, then
 * either opens a chosen file or creates a default three-item route, and wires up the add button
 * and the five settings pop items. The scene moves between the InputData, SmallResultOutput and
 * BigResultOutput modes; each mode switches which of three vertical contents the shared scroll
 * rect shows and what the bottom button does. Data is kept in the static SettingParas and is
 * persisted as XML by the save, load and auto-save methods.
 */
using Algorithm;
using InterfaceClass;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Implements the return, settings, help, calculate, delete, extend, save, auto-save and selection
/// control interfaces, so shared UI widgets can call into this scene.
/// </summary>
public class GameManager331 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl,IAutoSaveCtrl, ISelectedCtrl {

    #region 界面元素

    // 设置菜单
    private PopContainerItem[] popItems;

    // 结果列表
    private Text resultLb;

    // 一些基本元素·

    private string currentName;

    /// <summary>
    /// Current screen state. setSceneMode and the shrink/extend handlers write it; the settings
    /// handlers read it to decide whether a change is allowed now and which table to rebuild.
    /// </summary>
    private SceneMode m_mode;

    /// <summary>
    /// Bottom-button images: index 0 is the add image used in input mode, 1 is the extend image
    /// shown with the compact table, and 2 is the shrink image shown with the expanded table.
    /// </summary>
    private Sprite[] sprites;

    /// <summary>
    /// Snapshot of each item's LevelPoint, taken in calculateBtnClicked. Both result tables index
    /// it alongside cal.stations, so it is null until a calculation has run.
    /// </summary>
    private LevelPoint[] points;

    /// <summary>
    /// Written into save files as the TypeStr attribute; it is only assigned through the typeStr
    /// property.
    /// </summary>
    private String m_typeStr;

    /// <summary>
    /// Written only by saveFile, as the SpriteStr attribute; it is only assigned through the
    /// spriteStr property.
    /// </summary>
    private String m_spriteStr;

    #endregion

    #region 属性

    public SceneMode mode
    {
        get 
        {
            return m_mode;
        }

        set
        {
            m_mode = value;
        }
    }
    
    public string typeStr
    {
        get
        {
            return m_typeStr;
        }

        set
        {
            m_typeStr = value;
        }
    }

    public string spriteStr
    {
        get
        {
            return m_spriteStr;
        }

        set
        {
            m_spriteStr = value;
        }
    }

    /// <summary>
    /// 检查是否存在自动存储的文件
    /// </summary>
    public bool isAutoFileExist
    {
        get
        {
            // This is the same path that autoSaveFile writes and autoLoadFile reads, i.e.
            // persistentDataPath/Auto/331.xml once Start has set currentName.
            String autoSaveFilePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";

            if (System.IO.File.Exists(autoSaveFilePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
    }

    /// <summary>
    /// 检查已选中的输入框，以实现转移焦点等功能
    /// </summary>
    public List<GameObject> selectedItems
    {
        set
        {
            m_selectedItems = value;
        }

        get
        {
            return m_selectedItems;
        }
    }

    /// <summary>
    /// 测段列表
    /// </summary>
    private List<HeightHItem> hItems = new List<HeightHItem>();//未作改正的原始数据列表。

    private List<GameObject> m_selectedItems;

    /// <summary>
    /// All three vertical contents share one ScrollRect. Content holds the input rows, Content2 the
    /// compact result table and Content3 the expanded table; only the one for the current mode is
    /// active and assigned as scrollRect.content.
    /// </summary>
    private ScrollRect scrollRect;
    private Scrollbar horizontalBar;
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;
    private Transform horizontalContent;

    /// <summary>
    /// The bottom button is reused across modes. Its image and its single listener are swapped
    /// between adding a segment, expanding and shrinking.
    /// </summary>
    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;



    /// <summary>
    /// 当前测段列垂直测段列表
    /// </summary>
    private HeightVItems currentVItems
    {
        get
        {
            // Reads a static on HeightHItem, so it is whichever vertical row list was last shown.
            // It is shared across all items and can be null before any rows exist.
            return HeightHItem.currentVItems;
        }
    }

    /// <summary>
    /// 每测段观测次数
    /// </summary>
    private int sightsCount
    {
        get
        {
            return SettingParas.sightsCount;
        }
    }

    /// <summary>
    /// 各测段是否输入路线长度
    /// </summary>
    private int distanceCount
    {
        get
        {
            // Turns the distance-input flag into a count of 0 or 1.
            if (SettingParas.isInputDistance)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// 点位数
    /// </summary>
    private int pointsCount
    {
        get
        {
            // Counts every entry in hItems, including the first and last known points, so a new
            // default route starts at 3.
            return hItems.Count;
        }
    }

    /// <summary>
    /// 计算类对象
    /// </summary>
    private LevelCalculation cal;

    #endregion

    #region 生命周期

	// Use this for initialization
	void Start () {

        // Reports an analytics event each time the scene starts.
        Umeng.Analytics.Event("附合水准路线");
        //初始化

        HeightHItem.Count = 0;

        // "331" serves three purposes: the layout name under Xmls/, the prefix of saved file
        // names, and the auto-save file name.
        currentName = "331";

        // Bottom-button images, indexed as described on the sprites field.
        sprites = new Sprite[3];
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        // Every control below is found by its path under this container. Renaming a child in the
        // scene makes Find return null and breaks Start.
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;

        // 从场景中获取重要控件对象
        scrollRect = mainContainer.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = mainContainer.Find("HorizontalBar").GetComponent<Scrollbar>();

        verticalContent1 = mainContainer.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = mainContainer.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = mainContainer.Find("ScrollRect/Content3").transform as RectTransform;

        // Must run before any HeightHItem is created below, so that their vertical rows are placed
        // into the input content.
        HeightHItem.setVerticalContent(verticalContent1);

        horizontalContent = mainContainer.Find("BottomContainer/ScrollRect/Content").transform;

        calculateBtn = mainContainer.Find("CalculateBtn").GetComponent<Button>();
        addBtn = mainContainer.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = mainContainer.Find("BottomContainer/Button/Image").GetComponent<Image>();
        
        resultLb = mainContainer.Find("BottomContainer/ResultLb").GetComponent<Text>();

        // 建立且初始化界面

        GameSceneFactory.createGameScene("Xmls/" + currentName);

        // A non-empty SettingParas.fileName means a saved file was picked to open. Otherwise a
        // default route is made, unless auto-save is on and an auto-save file exists, in which
        // case hItems stays empty here.
        if (SettingParas.fileName != string.Empty)
        {
            loadFile(SettingParas.fileName);
        }
        else if (!SettingParas.isAutoSave || !isAutoFileExist)
        {
            createNewFile();
        }

        // Input mode starts with the bottom button adding segments. setSceneMode restores this
        // listener when returning to input.
        addBtn.onClick.AddListener(addBtnClicked);

        // Items 0 to 4 are bound to show-unit, input-distance, decimals, sights count and allowed
        // misclosure. Each one gets the current setting before its handler is attached.
        popItems = PopContainerFactory.createPopItems("Xmls/"+currentName);
        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[1].addListener(settingsToggles2Changed);
        popItems[2].setElement("" + SettingParas.Decimal);
        popItems[2].addListener(settingsInputs1Ended);
        popItems[3].setElement("" + SettingParas.sightsCount);
        popItems[3].addListener(settingsInputs2Ended);
        popItems[4].setElement("" + SettingParas.fh_allow);
        popItems[4].addListener(settingsInputs3Ended);

    }

    #endregion

    #region 界面控制

    /// <summary>
    /// 从InputUI返回。
    /// </summary>
    public void returnBtnClicked()
    {

        // From input mode this leaves for MainScene with nodeID "33"; from either result mode it
        // only goes back to input.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "33";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
        
    }

    /// <summary>
    /// 显示计算过程
    /// </summary>
    public void setInstructElements()
    {
        // Adds a title row to the expanded table and relabels the compact table's second header
        // column.
        GameObject topItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHTitle2"));
        topItem.transform.SetParent(verticalContent3, false);
 
        Text subLabel = verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>();
        subLabel.text = "改正后高差";
    }

    public void extendBtnClicked()
    {
        // Builds the expanded table. The button then shrinks, the input rows and compact rows are
        // removed, and horizontal scrolling is turned on for the wider rows.
        this.mode = SceneMode.BigResultOutput;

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

        // The first and last points get one row each, and every middle point gets two rows. With 4
        // points (A, P1, P2, B): A uses station 0; P1 uses station 0 then station 1; P2 uses
        // station 1 then station 2; B uses station 2. That gives 6 rows, and cal.stations needs
        // pointsCount - 1 entries.
        for (int i = 0; i < pointsCount; i++)
        {
            // Each row is wrapped in a ResultItem with 7 columns.
            ResultItem item = new ResultItem(addBigResultItem(), 7);
            if (i == 0)
            {
                item.setLabelForBigResult2((int)LevelType.stationFirstPoint, 0, points[i], cal.stations[i]);
            }
            else if (i == pointsCount - 1)
            {
                item.setLabelForBigResult2((int)LevelType.stationPointNonCalFlag, i - 1, points[i], cal.stations[i - 1]);
            }
            else
            {
                item.setLabelForBigResult2((int)LevelType.stationPoint, i - 1, points[i], cal.stations[i - 1]);
                item = new ResultItem(addBigResultItem(), 7);
                item.setLabelForBigResult2((int)LevelType.changePoint, i, points[i], cal.stations[i]);
            }
        }
    }

    public void shrinkBtnClicked()
    {
        // Builds the compact table, one row per point. The first point shows only its own values,
        // and point i shows station i-1, so 4 points give 4 rows.
        this.mode = SceneMode.SmallResultOutput;
        addBtnImage.sprite = sprites[1];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(extendBtnClicked);

        horizontalBar.gameObject.SetActive(false);
        destroyContent1();
        // Content2 is not cleared here, so callers that rebuild the compact table call
        // destroyContent2 first to avoid duplicate rows.
        destroyContent3();

        verticalContent2.gameObject.SetActive(true);
        scrollRect.horizontal = false;
        scrollRect.horizontalScrollbar = null;
        scrollRect.content = verticalContent2;

        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem item = new ResultItem(addSmallResultItem(), 3);
            if (i == 0)
            {
                item.setLabelForSmallResult1(points[i]);
            }
            else
            {
                item.setLabelForSmallResult2(points[i], cal.stations[i-1]);
            }
        }
    }

    /// <summary>
    /// A unit change applies in every mode. In input mode the unit labels are toggled; in a result
    /// mode the visible table is cleared and rebuilt with the new setting.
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
        new AlertContainer("参数设置成功");
    }

    private void settingsToggles2Changed(bool value)
    {
        //开关必须在输入界面设置
        if (mode != SceneMode.InputData)
        {
            // The toggle is put back to its old value with its listeners detached, so the reset is
            // not handled as a new change.
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[1].removeAllListeners();
            popItems[1].setElement(!value);
            popItems[1].addListener(settingsToggles2Changed);
            return;
        }

        // The flag is changed first, and then the visible input rows show or hide their distance
        // field according to it.
        SettingParas.isInputDistance = value;
        currentVItems.setDistanceInputActive();
        new AlertContainer("参数设置成功");
    }

    private void settingsInputs1Ended(String valueStr)
    {
        int value = 0;
        // Text that does not parse is ignored, with no message and no reset of the field.
        if (int.TryParse(valueStr, out value))
        {
            // Only 0 to 10 decimals are accepted. In input mode nothing is redrawn; in a result
            // mode the shown table is rebuilt using the new rounding.
            if (value >= 0 && value <= 10)
            {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功");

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
                popItems[2].setElement("" + SettingParas.Decimal);
            }
        }
    }

    /// <summary>
    /// The sight count can only change in input mode, because the rows and every item's readings
    /// depend on it.
    /// </summary>
    private void settingsInputs2Ended(String valueStr)
    {
        //次数必须在输入界面设置
        if(mode != SceneMode.InputData) {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[3].setElement("" + SettingParas.sightsCount);
            return;
        }

        int value = 0;
        if (int.TryParse(valueStr,out value))
        {
            // 1 to 3 sights are accepted; unparsable text is ignored.
            if (value >= 1 && value <= 3)
            {
                // Writes the visible rows into the current item before the count changes, so that
                // destroyWithoutSaving below can drop the rows without losing edits.
                currentVItems.setLevelPoint();

                SettingParas.sightsCount = value;

                // Every item is told about the new count before the rows are rebuilt.
                foreach (HeightHItem hItem in hItems)
                {
                    hItem.sightsCountChanged();
                }
                currentVItems.destroyWithoutSaving();

                Invoke("addNewVItems", 0.05f);  //虽然destroy执行了，但本帧还没有更新，find到的物体还是原来的。所以要延长updata多次才行。
                new AlertContainer("参数设置成功");
            }
            else
            {
                new AlertContainer("观测次数限制在1~3", true);
                popItems[3].setElement("" + SettingParas.sightsCount);
            }
        }
    }

    private void settingsInputs3Ended(String valueStr)
    {
        //闭合差必须在输入界面设置
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement("" + SettingParas.fh_allow);
            return;
        }

        double value = 0;
        // The allowed misclosure must be strictly positive; unparsable text is ignored.
        if(double.TryParse(valueStr,out value))
        {
            if (value > 0)
            {
                SettingParas.fh_allow = value;
                new AlertContainer("参数设置成功");
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[4].setElement("" + SettingParas.fh_allow);
            }
        }
    }

    #endregion

    #region 界面功能

    /// <summary>
    /// 添加新的水准测段
    /// </summary>
    private void addBtnClicked()
    {
        // The new item is inserted before the last entry, so the closing known point stays at the
        // end. With 3 items it goes to index 2 (count 3 minus 1). Once the count is 4, its toggle
        // is moved to sibling index 2, just before the last toggle.
        HeightHItem newHItem = new HeightHItem(2, addHorizontalItem());
        hItems.Insert(pointsCount - 1, newHItem);
        newHItem.toggle.transform.SetSiblingIndex(pointsCount - 2);
        // Switching the new toggle on selects the new segment for editing.
        newHItem.toggle.isOn = true;

        // 恰当地移动背景
        if (pointsCount > 5)
        {
            // Once more than five items exist each added item shifts the bottom bar left by one
            // toggle, 160 units, so the new toggle comes into view.
            (horizontalContent as RectTransform).position -= new Vector3(160, 0, 0);
        }
    }

    /// <summary>
    /// 删除当前测段列
    /// </summary>
    public void deleteCurrentHItem()
    {
        // Finds the first item whose toggle is on; if none is on, index ends equal to
        // hItems.Count.
        int index = 0;
        // 找到下标
        foreach (HeightHItem item in hItems)
        {
            if (item.toggle.isOn)
            {
                break;
            }
            index++;
        }
        if (index < 0) index = 0;
        

        // 设定选中上一项
        hItems[index].toggle.isOn = false;
        // The selection is moved to the previous item before the chosen item is destroyed and
        // removed from hItems.
        hItems[index-1].toggle.isOn = true;

        // 删除项，并在hItems中删除
        hItems[index].destroy();
        hItems.RemoveAt(index);
    }

    /// <summary>
    /// 要点列表转换为结果列表
    /// </summary>
    public void calculateBtnClicked()
    {
        // Stores the visible rows into the current item's LevelPoint; without this, the latest
        // edits would not be part of the calculation.
        currentVItems.setLevelPoint();

        // 将数据复制进cal类当中
        int size = hItems.Count;
        // points is rebuilt from every item's levelPoint on each calculation, and the result
        // tables read this array together with cal.stations.
        points = new LevelPoint[size];
        for( int i = 0; i < size; i++)
        {
            points[i] = hItems[i].levelPoint.Clone();
        }


        cal = new LevelCalculation(LevelRouteType.attached, points, SettingParas.isInputDistance);
        
        cal.calculate();

        // The compact table is shown first after each calculation.
        setSceneMode(SceneMode.SmallResultOutput);
    }

    private void setSceneMode(SceneMode newMode)
    {
        this.mode = newMode;

        // Each case sets the full layout for its mode, so any mode can be entered from any other.
        switch (mode)
        {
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

                // Switching the first item on selects it and brings back input rows, since the
                // result modes removed them.
                hItems[0].toggle.isOn = true;
                break;

            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);

                // The current item's toggle is switched off before shrinkBtnClicked, which then
                // destroys the input rows.
                currentVItems.hItem.toggle.isOn = false;
                shrinkBtnClicked();
                outputResultLb();
                break;

            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
        }
    }

    /// <summary>
    /// 在一行屏幕上输出结果的下方结果行
    /// </summary>
    private void outputResultLb()
    {
        // Builds the summary under the compact table: route name, the heights of the first and
        // last known points, the misclosure, then either the total length or the station count.
        resultLb.text = "线路名：附合水准路线";
        resultLb.text += "\n已知高程：" + hItems[0].levelPoint.id + " " + MathTools.RoundStr(hItems[0].levelPoint.height,false) + "m";
        int lastIndex = pointsCount - 1;
        resultLb.text += " ; " + hItems[lastIndex].levelPoint.id + " " + MathTools.RoundStr(hItems[lastIndex].levelPoint.height,false) + "m";
        // cal.fh is multiplied by 1000 to get millimetres for display; for example, 0.012 becomes
        // 12, shown as "12 < 20mm" when the allowance is 20. Out-of-range values are shown in red
        // using a rich-text color tag.
        if (cal.isfhInRange())
        {
            resultLb.text += "\n闭合差：" + MathTools.SimplifyRoundStr(cal.fh * 1000.0) + " < " + SettingParas.fh_allow + "mm";
        }
        else
        {
            resultLb.text += "\n<color=#ff0000ff>闭合差：" + MathTools.SimplifyRoundStr(cal.fh * 1000.0) + " > " + SettingParas.fh_allow + "mm</color>";
        }
        if (SettingParas.isInputDistance)
        {
            resultLb.text += "\n各测段总长度：" + MathTools.SimplifyRoundStr(cal.distance_sum) + "m";
        }
        else
        {
            resultLb.text += "\n总测站数：" + cal.stations.Length + "个";
        }
    }

    

    #endregion

    #region 界面IO

    /// <summary>
    /// 创建一个切换开关元素，用于在屏幕下方状态栏添加一个测段
    /// </summary>
    /// <returns></returns>
    public GameObject addHorizontalItem()
    {
        // The new toggle is appended at the end of the bottom bar; addBtnClicked then moves it
        // into place.
        GameObject newItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Others/DotToggleItem"));
        newItem.transform.SetParent(horizontalContent, false);
        return newItem;
    }

    public GameObject addSmallResultItem()
    {
        // Compact rows are appended after the header child, which destroyContent2 keeps.
        GameObject newItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/SmallHLabelItem"));
        newItem.transform.SetParent(verticalContent2, false);//挂到垂直容器下面
        return newItem;
    }

    public GameObject addBigResultItem()
    {
        GameObject newItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHLabelItem2"));
        newItem.transform.SetParent(verticalContent3, false);
        return newItem;
    }

    /// <summary>
    /// Called by name through Invoke in settingsInputs2Ended, so renaming this method breaks that
    /// string-based call.
    /// </summary>
    private void addNewVItems()
    {
        currentVItems.addNewItems();
    }

    private void destroyContent1()
    {
        // 删除垂直stackcontainer的选中项
        if (currentVItems != null)
        {
            currentVItems.destroy();
        }

        verticalContent1.gameObject.SetActive(false);
    }

    private void destroyContent2()
    {
        // 删除垂直结果行
        for( int i=1;i<verticalContent2.childCount;i++ )
        {
            GameObject row = verticalContent2.GetChild(i).gameObject;
            Destroy(row);
        }

        verticalContent2.gameObject.SetActive(false);
    }

    /// <summary>
    /// 删除当前屏幕内容
    /// </summary>
    private void destroyContent3()
    {
        // 删除垂直结果行
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject row = verticalContent3.GetChild(i).gameObject;
            Destroy(row);                                    //destroy会在生命周期的最后执行。
        }

        verticalContent3.gameObject.SetActive(false);
    }

    /// <summary>
    /// Auto-saves before clearing HeightHItem's static resources, because autoSaveFile reads
    /// currentVItems, which is a static on HeightHItem.
    /// </summary>
    private void OnDestroy()
    {
        autoSaveFile();
        HeightHItem.clearResources();
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="fileName"></param>
    public void saveFile(String fileName)
    {
        currentVItems.setLevelPoint();
        XmlDocument doc = new XmlDocument();
        // The file time is used both in the file name and as the Date attribute.
        String fileTime = System.DateTime.Now.ToFileTime() + "";
        Debug.Log(Application.persistentDataPath);
        String filePath = Application.persistentDataPath + "//" + currentName + "." + fileTime + ".xml";

        XmlElement root = doc.CreateElement("SaveFile");
        root.SetAttribute("FileName", fileName);
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", m_typeStr);
        root.SetAttribute("SpriteStr", m_spriteStr);
        root.SetAttribute("Date", fileTime);
        root.SetAttribute("Scene", "GameScene_Surveying");
        root.SetAttribute("SightsCount", SettingParas.sightsCount+"");
        root.SetAttribute("IsInputDistance", SettingParas.isInputDistance + "");
        doc.AppendChild(root);

        foreach (HeightHItem item in hItems)
        {
            XmlElement node = doc.CreateElement("Item");
            node.SetAttribute("TypeIndex", item.typeIndex + "");
            node.SetAttribute("ID", item.levelPoint.id);
            for (int i = 0; i < sightsCount; i++)
            {
                // Each item's backSights and foreSights must hold at least sightsCount values.
                node.SetAttribute("BackSight" + i, item.levelPoint.backSights[i] + "");
                node.SetAttribute("ForeSight" + i, item.levelPoint.foreSights[i] + "");
            }
            node.SetAttribute("Distance", item.levelPoint.distance + "");
            node.SetAttribute("Height", item.levelPoint.height + "");
            root.AppendChild(node);
        }

        doc.Save(filePath);

        new AlertContainer("文件保存成功");
    }

    public void loadFile(String fileName)
    {
        XmlDocument doc = new XmlDocument();
        // fileName is appended directly to persistentDataPath, so it has to carry its own leading
        // separator.
        String filePath = Application.persistentDataPath + fileName;
        doc.Load(filePath);

        // 选出所有item
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList nodes = root.ChildNodes;

        if(root.Attributes["SightsCount"] != null)
        {
            int sightsCount = 0;
            int.TryParse(root.Attributes["SightsCount"].Value, out sightsCount);
            // A stored sight count is applied only when it is 1 to 3; a missing or bad value
            // leaves the current setting unchanged.
            if (sightsCount > 0 && sightsCount < 4)
            {
                SettingParas.sightsCount = sightsCount;
            }
        }

        if (root.Attributes["IsInputDistance"] != null)
        {
            // Matches the "True" text that bool-to-string writes when saving; any other value
            // turns distance input off.
            if(root.Attributes["IsInputDistance"].Value == "True")
            {
                SettingParas.isInputDistance = true;
            }
            else
            {
                SettingParas.isInputDistance = false;
            }
        }

        int size = nodes.Count;
        // hItems is replaced, and every child node of the root becomes a HeightHItem with a new
        // toggle in the bottom bar.
        hItems = new List<HeightHItem>();
        for (int i = 0; i < size; i++)
        {
            hItems.Add(new HeightHItem(nodes[i], addHorizontalItem()));
        }

        new AlertContainer("文件已加载成功");

        // 绘图
        hItems[0].addVItems();
    }

    /// <summary>
    /// 自动保存文件
    /// </summary>
    public void autoSaveFile()
    {
        // Does nothing unless auto-save is enabled in SettingParas.
        if (!SettingParas.isAutoSave)
        {
            return;
        }

        currentVItems.setLevelPoint();
        XmlDocument doc = new XmlDocument();
        String fileTime = System.DateTime.Now.ToFileTime() + "";
        String folderPath = Application.persistentDataPath + "/Auto";
        // The fixed path overwrites the previous auto-save each time. Unlike saveFile, no FileName
        // or SpriteStr attribute is written.
        String filePath = folderPath +  "/" + currentName + ".xml";

        // Creates the Auto folder on first use so that doc.Save can write into it.
        if (!System.IO.Directory.Exists(folderPath))
        {
            System.IO.Directory.CreateDirectory(folderPath);
        }

        XmlElement root = doc.CreateElement("SaveFile");
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", m_typeStr);
        root.SetAttribute("Date", fileTime);
        root.SetAttribute("Scene", "GameScene_Surveying");
        root.SetAttribute("SightsCount", SettingParas.sightsCount + "");
        root.SetAttribute("IsInputDistance", SettingParas.isInputDistance + "");
        doc.AppendChild(root);

        foreach (HeightHItem item in hItems)
        {
            XmlElement node = doc.CreateElement("Item");
            node.SetAttribute("TypeIndex", item.typeIndex + "");
            node.SetAttribute("ID", item.levelPoint.id);
            for (int i = 0; i < sightsCount; i++)
            {
                node.SetAttribute("BackSight" + i, item.levelPoint.backSights[i] + "");
                node.SetAttribute("ForeSight" + i, item.levelPoint.foreSights[i] + "");
            }
            node.SetAttribute("Distance", item.levelPoint.distance + "");
            node.SetAttribute("Height", item.levelPoint.height + "");
            root.AppendChild(node);
        }

        doc.Save(filePath);
    }

    /// <summary>
    /// Reads the fixed auto-save file in the same format as loadFile.
    /// </summary>
    public void autoLoadFile()
    {
        XmlDocument doc = new XmlDocument();
        String filePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
        doc.Load(filePath);

        // 选出所有item
        XmlNode root = doc.SelectSingleNode("SaveFile");
        XmlNodeList nodes = root.ChildNodes;

        if (root.Attributes["SightsCount"] != null)
        {
            int sightsCount = 0;
            int.TryParse(root.Attributes["SightsCount"].Value, out sightsCount);
            if (sightsCount > 0 && sightsCount < 4)
            {
                SettingParas.sightsCount = sightsCount;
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
        // Also syncs the distance toggle and the sight-count field to the loaded settings, so
        // popItems must already exist when this runs.
        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[3].setElement("" + SettingParas.sightsCount);

        int size = nodes.Count;
        hItems = new List<HeightHItem>();
        for (int i = 0; i < size; i++)
        {
            hItems.Add(new HeightHItem(nodes[i], addHorizontalItem()));
        }

        new AlertContainer("文件已加载成功");

        // 绘图
        hItems[0].addVItems();
    }

    /// <summary>
    /// 新建原始数据文件
    /// </summary>
    public void createNewFile()
    {
        // The default route has three items with type indexes 1, 2 and 5; only the first one gets
        // its input rows drawn.
        HeightHItem item1 = new HeightHItem(1, addHorizontalItem());
        hItems.Add(item1);

        HeightHItem item2 = new HeightHItem(2, addHorizontalItem());
        hItems.Add(item2);

        HeightHItem item3 = new HeightHItem(5, addHorizontalItem());
        hItems.Add(item3);
        
        hItems[0].addVItems();
    }

    #endregion



}

/*
 * Runs the Unity scene where a spur levelling route with no return leg is entered, computed and
 * shown. Start finds the widgets by path and builds the scene from an XML description. It then
 * loads a named save, does nothing when auto save is on and an auto file exists, or else creates a
 * two-point route, and it wires the four settings pop items. The mode field switches between data
 * input, a small result table and a big result table, and the add button's listener is swapped to
 * match. Both tables are drawn from points and cal, which only calculateBtnClicked fills. Saves
 * write every point plus two shared settings to XML, and OnDestroy writes the auto save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Algorithm;
using DG.Tweening;
using InterfaceClass;
using Umeng;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

///<summary>
///无往返支水准路线
///</summary>
public class GameManager3111 : MonoBehaviour, InterfaceClass.IReturnCtrl, InterfaceClass.ISetCtrl, InterfaceClass.IHelpCtrl,
                        InterfaceClass.ICalculateCtrl, InterfaceClass.IDeleteItemCtrl, InterfaceClass.IExtendCtrl,
                        InterfaceClass.ISaveCtrl, InterfaceClass.IAutoSaveCtrl, InterfaceClass.ISelectedCtrl
{
    #region 字段

    /// <summary>
    /// Created in Start from the same XML name as the scene. Indices 0 to 3 are the show-unit
    /// toggle, the distance toggle, the decimal-places input and the sights-count input, as wired
    /// there.
    /// </summary>
    private InterfaceClass.PopContainerItem[] popItems;
    private Text resultLb;
    private string currentName;

    /// <summary>
    /// Route points in order, each paired with a toggle in the bottom strip. Start and
    /// createNewFile give index 0 type 1 and the last point type 3.
    /// </summary>
    private List<HeightHItem> hItems = new List<HeightHItem>();
    private SceneMode m_mode;

    /// <summary>
    /// Icons for the add button: 0 is add, 1 is extend and 2 is shrink, chosen by the mode being
    /// entered.
    /// </summary>
    private Sprite[] sprites;
    /// <summary>
    /// Filled from each point's levelPoint.Clone() when the calculate button is pressed. The result
    /// tables read this array together with cal, so both must be set before either result mode is
    /// entered.
    /// </summary>
    private LevelPoint[] points;

    //保存属性
    private string m_typeStr;
    private string m_spriteStr;
    #endregion

    #region 属性
    public SceneMode mode { get { return m_mode; } set { m_mode = value; } }
    public string typeStr { get { return m_typeStr; } set { m_typeStr = value; } }
    public string spriteStr { get { return m_spriteStr; } set { m_spriteStr = value; } }
    /// <summary>
    /// True when an auto save exists at the same path that autoSaveFile writes,
    /// persistentDataPath/Auto/3111.xml.
    /// </summary>
    public bool isAutoFileExist
    {
        get
        {
            string autoSaveFilePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (File.Exists(autoSaveFilePath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public List<GameObject> selectedItems { get { return m_selectedItems; } set { m_selectedItems = value; } }
    #endregion
    #region 私有属性

    /// <summary>
    /// Read from a static on HeightHItem, so this is shared state rather than a field this manager
    /// owns.
    /// </summary>
    private HeightVItems currentVItems { get { return InterfaceClass.HeightHItem.currentVItems; } }
    //观测次数
    private int sightsCount { get { return InterfaceClass.SettingParas.sightsCount; } }
    //是否输入距离
    private int distanceCount { get { return InterfaceClass.SettingParas.isInputDistance ? 1 : 0; } }
    //点的个数
    private int pointsCount { get { return hItems.Count; } }

    #endregion

    #region 计算相关字段
    /// <summary>
    /// Assigned only in calculateBtnClicked. Its stations array has one entry per segment, so it
    /// has one fewer entry than there are points.
    /// </summary>
    private LevelCalculation cal;
    #endregion

    #region 横轴控件
    private List<GameObject> m_selectedItems;
    private ScrollRect scrollRect;
    private Scrollbar horizontalBar;
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;
    private Transform horizontalContent;
    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;
    #endregion


    private void Start()
    {
        //加载友盟数据统计
        Umeng.Analytics.Event("无往返支水准路线");

        // Resets HeightHItem's static Count before this scene makes any point, so a value left
        // over from an earlier scene does not carry into this one.
        HeightHItem.Count = 0;
        currentName = "3111";

        sprites = new Sprite[3];
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        //根据路径找到控件
        Transform trans = GameObject.Find("Canvas/MainContainer").transform;

        scrollRect = trans.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = trans.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = trans.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = trans.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = trans.Find("ScrollRect/Content3").transform as RectTransform;
        // The input container is handed to HeightHItem statically before loadFile or createNewFile
        // below makes any point.
        HeightHItem.setVerticalContent(verticalContent1);
        horizontalContent = trans.Find("BottomContainer/ScrollRect/Content").transform;
        calculateBtn = trans.Find("CalculateBtn").GetComponent<Button>();
        addBtn = trans.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = trans.Find("BottomContainer/Button/Image").GetComponent<Image>();
        resultLb = trans.Find("BottomContainer/ResultLb").GetComponent<Text>();

        //创建场景
        GameSceneFactory.createGameScene("Xmls/" + currentName);
        // A non-empty file name wins. If auto save is on and the auto file exists, nothing is
        // built here. Otherwise a new two-point route is made.
        if (SettingParas.fileName != "")
        {
            loadFile(SettingParas.fileName);
        }
        else if (SettingParas.isAutoSave && isAutoFileExist)
        {
            //不操作
        }
        else
        {
            createNewFile();
        }

        addBtn.onClick.AddListener(addBtnClicked);//增删

        // Each item is given its current value before its listener is attached, so any change
        // event raised by setElement reaches no handler.
        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);//设置界面

        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);

        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[1].addListener(settingsToggles2Changed);

        popItems[2].setElement(SettingParas.Decimal + "");
        popItems[2].addListener(settingsInputs1Ended);

        popItems[3].setElement(SettingParas.sightsCount + "");
        popItems[3].addListener(settingsInputs2Ended);

    }

    #region 返回按钮
    //返回按钮
    public void returnBtnClicked()
    {
        // In input mode Back leaves for the main scene with node id 311. In either result mode it
        // only returns to data input.
        if (mode == SceneMode.InputData)
        {

            MainManager.nodeID = "311";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
    }
    #endregion

    #region 帮助

    /// <summary>
    /// Adds the big-table help title under the third container and renames the second column of the
    /// small-table title.
    /// </summary>
    public void setInstructElements()
    {
        //设置帮助面板的特殊组件
        //大表帮助面板
        GameObject title = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHTitle1"));//大表帮助
        title.transform.SetParent(verticalContent3, false);
        //处理简表标题
        verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "平均高差";
    }

    #endregion

    #region 计算
    //计算按钮
    public void calculateBtnClicked()
    {
        //记录当前数据
        currentVItems.setLevelPoint();
        //开始计算前获取levelPoint数据
        int count = hItems.Count;
        points = new LevelPoint[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = hItems[i].levelPoint.Clone();
        }

        //计算
        cal = new LevelCalculation(LevelRouteType.spur, points, SettingParas.isInputDistance);
        cal.calculate();
        setSceneMode(SceneMode.SmallResultOutput);
    }


    #endregion

    #region 增删点

    private void addBtnClicked()
    {
        // A new point gets type 3, and the previous last point becomes type 2 unless it is the
        // start. For example, [1,3] becomes [1,2,3]. When the list had only one point, the new
        // count is 2, so the start keeps type 1.
        HeightHItem h = new HeightHItem(3, addHorizontalItem());
        hItems.Add(h);
        h.toggle.isOn = true;
        if (pointsCount != 2) hItems[pointsCount - 2].typeIndex = 2;
        // Once there are more than five points, each added point shifts the strip left by one
        // dot, 160 units.
        if (pointsCount > 5)
        {
            (horizontalContent as RectTransform).position -= new Vector3(160, 0, 0);
        }
    }
    /// <summary>
    /// Clears the input panel and the small table, turns on horizontal scrolling, then writes the
    /// big-table rows. Point 0 gives one row with station 0. The last point gives one row with
    /// station i-1. Each middle point gives two rows: one with station i-1 and one as a change
    /// point with station i. Four points give 6 rows using stations 0,0,1,1,2,2.
    /// </summary>
    public void extendBtnClicked()
    {
        mode = SceneMode.BigResultOutput;
        addBtnImage.sprite = sprites[2];
        // Listeners are removed first so a click runs only the shrink handler.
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
            ResultItem result = new ResultItem(addBigResultItem(), 6);
            if (i == 0)
            {
                result.setLabelForBigResult1((int)LevelType.stationFirstPoint, 0, points[i], cal.stations[i]);
            }
            else if (i == pointsCount - 1)
            {
                result.setLabelForBigResult1((int)LevelType.stationFirstPointNonCalFlag, i - 1, points[i], cal.stations[i - 1]);
            }
            else
            {
                result.setLabelForBigResult1((int)LevelType.stationPoint, i - 1, points[i], cal.stations[i - 1]);
                result = new ResultItem(addBigResultItem(), 6);
                result.setLabelForBigResult1((int)LevelType.changePoint, i, points[i], cal.stations[i]);
            }
        }
    }
    /// <summary>
    /// Rebuilds the small table with one row per point. Point 0 has no station, and every later
    /// point i is shown with station i-1, the segment ending at it.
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
            ResultItem result = new ResultItem(addSmallResultItem(), 3);
            if (i == 0)
            {
                result.setLabelForSmallResult1(points[i]);
            }
            else
            {
                result.setLabelForSmallResult1(points[i], cal.stations[i - 1]);
            }
        }
    }

    #endregion

    #region 设置界面

    /// <summary>
    /// The show-unit setting is allowed in any mode. Whichever view is open is redrawn so the
    /// change shows at once.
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

    /// <summary>
    /// The distance setting may only change during data input. Otherwise the toggle is set back
    /// with its listener detached, so restoring the old value does not call this handler again.
    /// </summary>
    private void settingsToggles2Changed(bool value)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[1].removeAllListeners();
            popItems[1].setElement(!value);
            popItems[1].addListener(settingsToggles2Changed);
            return;
        }
        SettingParas.isInputDistance = value;
        currentVItems.setDistanceInputActive();

        new AlertContainer("参数设置成功");

    }

    /// <summary>
    /// Input that is not a number is ignored with no message. Values from 0 to 10 are stored and
    /// any open result table is rebuilt. Other values are refused and the input is reset to the
    /// stored value.
    /// </summary>
    private void settingsInputs1Ended(string valueStr)
    {
        int value = 0;
        if (int.TryParse(valueStr, out value))
        {
            //用户设置的数字在范围内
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
            //用户设置的数字在范围外
            else
            {
                new AlertContainer("小数位限制在0~10", true);
                popItems[2].setElement("" + SettingParas.Decimal);
            }
        }
    }

    /// <summary>
    /// The sights count may only change during data input and only to 1, 2 or 3, because the point
    /// rows change shape with it.
    /// </summary>
    private void settingsInputs2Ended(string valueStr)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[3].setElement("" + SettingParas.sightsCount);
            return;
        }

        int value = 0;
        if (int.TryParse(valueStr, out value))
        {
            if (value >= 1 && value <= 3)
            {

                // The open panel is saved under the old count before every point is told the count
                // has changed.
                currentVItems.setLevelPoint();
                SettingParas.sightsCount = value;
                foreach (var item in hItems)
                {
                    item.sightsCountChanged();
                }
                //保留测站数
                currentVItems.destroyWithoutSaving();
                // Unity's Destroy takes effect at the end of the frame, and this rebuild is
                // delayed 0.05 s by Invoke. Invoke finds the method by its name string, so
                // renaming addNewVItems would make it silently do nothing.
                Invoke("addNewVItems", 0.05f);

                new AlertContainer("参数设置成功");
            }
            else
            {
                new AlertContainer("观测次数限制在1~3", true);
                popItems[3].setElement("" + SettingParas.sightsCount);
            }
        }
    }

    #endregion

    #region 辅助

    /// <summary>
    /// Finds the first point whose toggle is on by counting up from 0. It moves the selection to
    /// the point before it, then destroys that point's UI and removes it from hItems.
    /// </summary>
    public void deleteCurrentHItem()
    {
        int selectedIndex = 0;
        foreach (var item in hItems)
        {
            if (item.toggle.isOn) break;
            selectedIndex++;
        }
        if (selectedIndex < 0) selectedIndex = 0;
        // Deleting the last point passes the end-point type 3 to the point before it, unless that
        // is the start point.
        if (selectedIndex == hItems.Count - 1 && selectedIndex > 1)
        {
            hItems[selectedIndex - 1].typeIndex = 3;
        }
        // Turns off the deleted point's toggle and turns on the previous one before the deleted
        // point is destroyed.
        hItems[selectedIndex].toggle.isOn = false;
        hItems[selectedIndex - 1].toggle.isOn = true;
        hItems[selectedIndex].destroy();
        hItems.RemoveAt(selectedIndex);
    }

    #region 设置场景模式

    /// <summary>
    /// Stores the new mode first, because the handlers called below read mode when they redraw.
    /// </summary>
    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;
        switch (mode)
        {
            //输入模式得设置的代码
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
                // Going back to data input always selects the start point.
                hItems[0].toggle.isOn = true;

                break;
            //简表模式得设置的代码
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                // The open point's toggle is turned off before the small table is drawn.
                currentVItems.hItem.toggle.isOn = false;
                // Draws the small table and swaps the add button to extend.
                shrinkBtnClicked();

                outputResultLb();
                break;
            //详表模式得设置的代码
            case SceneMode.BigResultOutput:
                // Big mode only calls extendBtnClicked, so the calculate button and the result
                // label stay as small mode left them.
                extendBtnClicked();
                break;
        }
    }

    /// <summary>
    /// The summary shows the route name and the start point's id and known height. Then, depending
    /// on the distance setting, it shows either the total length from cal.distance_sum or the
    /// station count from cal.stations.Length.
    /// </summary>
    private void outputResultLb()
    {

        resultLb.text = "线路名：无往返支水准路线";

        resultLb.text += "\n已知高程：" + hItems[0].levelPoint.id + " " + MathTools.SimplifyRoundStr(hItems[0].levelPoint.height) + "m";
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

    #region 添加元素
    //添加横轴元素
    public GameObject addHorizontalItem()
    {
        GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/Others/DotToggleItem"));
        item.transform.SetParent(horizontalContent, false);
        return item;
    }
    //简表的行
    public GameObject addSmallResultItem()
    {
        GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/SmallHLabelItem"));//简表的数据
        item.transform.SetParent(verticalContent2, false);
        return item;
    }
    //详表的行
    public GameObject addBigResultItem()
    {
        GameObject item = Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigHLabelItem1"));
        item.transform.SetParent(verticalContent3, false);
        return item;
    }
    #endregion

    #region 新增测站
    private void addNewVItems()
    {
        currentVItems.addNewItems();
    }
    #endregion

    #region 删除UI
    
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
        // The loop starts at 1, so the first child is kept. Destroy is deferred to the end of the
        // frame, so childCount does not shrink while the loop runs.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject item = verticalContent2.GetChild(i).gameObject;
            Destroy(item);
        }
        verticalContent2.gameObject.SetActive(false);
    }
    private void destroyContent3()
    {
        // Same as destroyContent2: the first child is kept and the other rows are removed.
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject item = verticalContent3.GetChild(i).gameObject;
            Destroy(item);
        }
        verticalContent3.gameObject.SetActive(false);
    }
    #endregion


    #endregion

    #region 读档写档
    /// <summary>
    /// The auto save runs before the statics are cleared, because it reads currentVItems through
    /// HeightHItem.
    /// </summary>
    private void OnDestroy()
    {
        autoSaveFile();
        HeightHItem.clearResources();
    }
    //存档
    public void saveFile(string fileName)
    {
        currentVItems.setLevelPoint();//记录当前的内容
        XmlDocument dom = new XmlDocument();
        string dateStr = DateTime.Now.ToFileTime().ToString();//保存时间
        Debug.Log(Application.persistentDataPath);
        string filePath = Application.persistentDataPath + "//" + currentName + "." + dateStr + ".xml";//保存路径
        //创建节点
        XmlElement rootElement = dom.CreateElement("SaveFile");//创建根节点
        rootElement.SetAttribute("FileName", fileName);
        rootElement.SetAttribute("Type", currentName);
        rootElement.SetAttribute("TypeStr", m_typeStr);//3111类型
        rootElement.SetAttribute("SpriteStr", m_spriteStr);
        rootElement.SetAttribute("Date", dateStr);//保存时间
        rootElement.SetAttribute("Scene", "GameScene_Surveying");//场景
        rootElement.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
        rootElement.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
        dom.AppendChild(rootElement);

        foreach (var item in hItems)
        {
            //创建节点
            XmlElement element = dom.CreateElement("Item");
            element.SetAttribute("TypeIndex", item.typeIndex.ToString());
            element.SetAttribute("ID", item.levelPoint.id);
            // Only the first sightsCount back and fore sights are written, as BackSight0,
            // ForeSight0 and so on, so the saved count must be read back before these are used.
            for (int i = 0; i < sightsCount; i++)
            {
                element.SetAttribute("BackSight" + i, item.levelPoint.backSights[i].ToString());
                element.SetAttribute("ForeSight" + i, item.levelPoint.foreSights[i].ToString());
            }
            element.SetAttribute("Distance", item.levelPoint.distance.ToString());
            element.SetAttribute("Height", item.levelPoint.height.ToString());
            rootElement.AppendChild(element);

        }
        dom.Save(filePath);
        new AlertContainer("文件保存成功");
    }
    //读档
    public void loadFile(string fileName)
    {
        //获取数据
        XmlDocument dom = new XmlDocument();
        // With a null XmlResolver, external entities and DTDs referenced by the file are not
        // fetched.
        dom.XmlResolver = null;
        // The name is added straight onto persistentDataPath with no separator, so the caller's
        // name must already begin with one.
        string filePath = Application.persistentDataPath + fileName;//保存路径
        dom.Load(filePath);//加载文件
        XmlNode node = dom.SelectSingleNode("SaveFile");//获取根节点
        XmlNodeList elements = node.ChildNodes;//获取子节点
        if (node.Attributes["SightsCount"] != null)
        {
            int sightsCount = 0;
            int.TryParse(node.Attributes["SightsCount"].Value, out sightsCount);
            // A stored count outside 1 to 3, or one that cannot be parsed, leaves the current
            // setting as it is.
            if (sightsCount > 0 && sightsCount < 4) SettingParas.sightsCount = sightsCount;
        }
        if (node.Attributes["IsInputDistance"] != null)
        {
            // The comparison is with "True", which is what bool.ToString writes when saving. Any
            // other text reads as false.
            if (node.Attributes["IsInputDistance"].Value == "True")
            {
                SettingParas.isInputDistance = true;
            }
            else
            {
                SettingParas.isInputDistance = false;
            }
        }
        int n = elements.Count;//子节点个数
        // Replaces the list, and each child node of the root becomes one point with its own
        // toggle.
        hItems = new List<HeightHItem>();
        for (int i = 0; i < n; i++)
        {
            hItems.Add(new HeightHItem(elements[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功");
        // Opens the first point's panel, which makes it the current panel for later calls.
        hItems[0].addVItems();
    }
    //自动存档
    public void autoSaveFile()
    {
        if (!SettingParas.isAutoSave)
            return;
        currentVItems.setLevelPoint();//记录当前的内容
        XmlDocument dom = new XmlDocument();
        string dateStr = DateTime.Now.ToFileTime().ToString();//保存时间
        string dataPath = Application.persistentDataPath + "/Auto";
        string filePath = dataPath + "/" + currentName + ".xml";//保存路径
        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }
        //创建节点
        XmlElement rootElement = dom.CreateElement("SaveFile");//创建根节点
        rootElement.SetAttribute("Type", currentName);
        rootElement.SetAttribute("TypeStr", typeStr);//3111
        rootElement.SetAttribute("Date", dateStr);//保存时间
        rootElement.SetAttribute("Scene", "GameScene_Surveying");//场景
        rootElement.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
        rootElement.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
        dom.AppendChild(rootElement);

        foreach (var item in hItems)
        {
            //创建节点
            XmlElement element = dom.CreateElement("Item");
            element.SetAttribute("TypeIndex", item.typeIndex.ToString());
            element.SetAttribute("ID", item.levelPoint.id);
            for (int i = 0; i < sightsCount; i++)
            {
                element.SetAttribute("BackSight" + i, item.levelPoint.backSights[i].ToString());
                element.SetAttribute("ForeSight" + i, item.levelPoint.foreSights[i].ToString());
            }
            element.SetAttribute("Distance", item.levelPoint.distance.ToString());
            element.SetAttribute("Height", item.levelPoint.height.ToString());
            rootElement.AppendChild(element);

        }
        dom.Save(filePath);
    }

    //自动读档
    public void autoLoadFile()
    {
        //获取数据
        XmlDocument dom = new XmlDocument();
        dom.XmlResolver = null;
        // Reads the file that autoSaveFile writes, with the same root and Item layout and the same
        // settings checks as loadFile.
        string filePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";//保存路径
        dom.Load(filePath);//加载文件
        XmlNode node = dom.SelectSingleNode("SaveFile");//获取根节点
        XmlNodeList elements = node.ChildNodes;//获取子节点
        if (node.Attributes["SightsCount"] != null)
        {
            int sightsCount = 0;
            int.TryParse(node.Attributes["SightsCount"].Value, out sightsCount);
            if (sightsCount > 0 && sightsCount < 4) SettingParas.sightsCount = sightsCount;
        }
        if (node.Attributes["IsInputDistance"] != null)
        {
            if (node.Attributes["IsInputDistance"].Value == "True")
            {
                SettingParas.isInputDistance = true;
            }
            else
            {
                SettingParas.isInputDistance = false;
            }
        }
        // Pushes the loaded settings into the two pop items, so this needs Start to have created
        // popItems first.
        popItems[1].setElement(SettingParas.isInputDistance);
        popItems[3].setElement(SettingParas.sightsCount + "");
        int n = elements.Count;//子节点个数
        hItems = new List<HeightHItem>();
        for (int i = 0; i < n; i++)
        {
            hItems.Add(new HeightHItem(elements[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功");
        hItems[0].addVItems();
    }

    /// <summary>
    /// A new route has a start of type 1 and an end of type 3, and the start point's panel is
    /// opened.
    /// </summary>
    public void createNewFile()
    {
        HeightHItem h = new HeightHItem(1, addHorizontalItem());
        hItems.Add(h);
        h = new HeightHItem(3, addHorizontalItem());
        hItems.Add(h);
        hItems[0].addVItems();
    }
    #endregion
}

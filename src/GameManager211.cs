/*
 * Drives the open traverse survey screen. Start finds the UI, builds or loads a list of
 * TraverseHItem points and wires the settings pop-ups. The user edits points, then calculate
 * clones them into points for TraverseCalculation, and the screen switches between the input
 * panel, a small result table and a wide result table. The point list is static state held in
 * TraverseVItems.hItems, and the selected point's editor is TraverseHItem.currentVItems.
 * calculateBtnClicked must run before either result view, because both read points and outputs.
 * Points are saved to and loaded from XML under Application.persistentDataPath, and an auto-save
 * is written when the object is destroyed.
 */
using InterfaceClass;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Algorithm;
using UnityEngine.UI;

public class GameManager211 : MonoBehaviour,IReturnCtrl,ISetCtrl,IHelpCtrl,ICalculateCtrl,IDeleteItemCtrl,IExtendCtrl,ISaveCtrl,IAutoSaveCtrl,ISelectedCtrl
{
    #region 私有成员

    /// <summary>
    /// Settings pop-ups: index 0 toggles unit labels, 1 toggles sexagesimal angles, 2 picks the
    /// turning-angle side (0 left, 1 right), 3 takes the decimal count.
    /// </summary>
    private PopContainerItem[] popItems;
    private Text resultLb;
    private string currentName;

    private SceneMode m_mode;
    /// <summary>
    /// Index 0 is the add icon, 1 the extend icon and 2 the shrink icon; the add button swaps among
    /// them as the view changes.
    /// </summary>
    private Sprite[] sprites;
    //输出用
    private TraversePoint[] points;
    private string m_typeStr;
    private string m_spriteStr;
    private List<GameObject> m_selectedItems;



    //游戏界面组件
    private ScrollRect scrollRect;
    private Scrollbar horizontalBar;
    /// <summary>
    /// Content1 holds the input editor, Content2 the small result table and Content3 the wide
    /// result table; only one is active and set as scrollRect.content at a time.
    /// </summary>
    private RectTransform verticalContent1, verticalContent2, verticalContent3;
    /// <summary>
    /// The bottom strip of dot toggles, one per point, used to pick which point is being edited.
    /// </summary>
    private Transform horizontalContent;
    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;
    private Text traverseAngleLb;
    //计算用
    private TraverseCalculation cal;
    /// <summary>
    /// Filled by TraverseCalculation.calculate; outputResultLb reads index 0 as the total traverse
    /// length.
    /// </summary>
    private double[] outputs;
    #endregion

    #region 属性

    //控制使用ISetCtrl
    public SceneMode mode
    {
        get { return m_mode; }
        set { m_mode = value; }
    }
    //ISaveCtrl
    public string typeStr
    {
        get { return m_typeStr; }
        set { m_typeStr = value; }
    }
    public string spriteStr {
        get
        {
            return m_spriteStr;
        }

        set
        {
            m_spriteStr = value;
        }
    }

    public bool isAutoFileExist {
        get
        {
            // The auto-save path is fixed per screen, so there is at most one auto file,
            // Auto/211.xml, and autoSaveFile overwrites it.
            string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (System.IO.File.Exists(path)) {
                return true;
            }
            return false;
        }
    }

    public List<GameObject> selectedItems
    {
        get{
            return m_selectedItems;
        }

        set
        {
            m_selectedItems = value;
        }
    }

    private TraverseVItems currentVItems { get { return TraverseHItem.currentVItems; } }
    private int pointsCount { get { return hItems.Count; } } 
    private List<TraverseHItem> hItems { 
        // Shared static list, so every class that reads TraverseVItems.hItems sees the same points
        // as this screen.
        get
        {
            return TraverseVItems.hItems;
        }
        set
        {
            // The old list object is emptied before it is replaced, so any other reference still
            // holding it sees an empty list, not stale points.
            if (TraverseVItems.hItems != null)
            {
                TraverseVItems.hItems.Clear();
            }
            TraverseVItems.hItems = value;
        }
    }
    #endregion

    #region 功能

    void Start()
    {
        // 支导线
        Umeng.Analytics.Event("支导线");
              

        //hItems初始化
        hItems = new List<TraverseHItem>();
        TraverseHItem.Count = 0;
        currentName = "211";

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

        GameSceneFactory.createGameScene("Xmls/" + currentName);

        // When a file name is set it is loaded. Otherwise a fresh three-point traverse is created,
        // unless auto-save is on and the auto file exists. In that case this method leaves hItems
        // empty, and autoLoadFile is the method that fills it from the auto file.
        if (SettingParas.fileName != string.Empty)
        {
            // loadFile writes traverseAngleLb, which is assigned only in setInstructElements, so
            // that has to have run by this point.
            loadFile(SettingParas.fileName);
        }
        else {
            if (!SettingParas.isAutoSave || !isAutoFileExist)
            {
                createNewFile();
            }

        }

        addBtn.onClick.AddListener(addBtnClicked);
        // The pop-ups are built after loading. loadFile therefore cannot sync popItems[2], while
        // autoLoadFile, which does, needs Start to have finished first.
        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(SettingParas.isSexagesimalForAngle);
        popItems[1].addListener(settingsToggles2Changed);


        if (SettingParas.isTraverseLeft)
        {
            popItems[2].setElement(0);
        }
        else
        {
            popItems[2].setElement(1);
        }

        popItems[2].addListener(settingsToggles3Changed);


        popItems[3].setElement(SettingParas.Decimal + "");
        popItems[3].addListener(settingsInputs1Ended);
    }

    public void returnBtnClicked()
    {
        // In input mode this leaves for the main scene; in either result mode it only returns to
        // the input view.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "21";
            SceneManager.LoadScene("MainScene");
        }
        else {
            setSceneMode(SceneMode.InputData);
        }
    }

    //ISetCtrl
    public void setInstructElements()
    {
        GameObject bigTtitle = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTTitle1")) as GameObject;
        bigTtitle.transform.SetParent(verticalContent3, false);
        traverseAngleLb = bigTtitle.transform.Find("Label2").GetComponent<Text>();
        if (SettingParas.isTraverseLeft)
        {
            traverseAngleLb.text = "转折角(左)";
        }
        else
        {
            traverseAngleLb.text = "转折角(右)";
        }
        verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "X坐标";
        verticalContent2.Find("SmallTitle/Label3").GetComponent<Text>().text = "Y坐标";

    }
    //ICalculateCtrl
    public void calculateBtnClicked()
    {
        // Copies the values in the open editor into the selected item's point first, so edits not
        // yet committed are part of the calculation.
        currentVItems.setTraversePoint();
        points = new TraversePoint[pointsCount];

        for (int i = 0; i < pointsCount; i++)
        {
            points[i] = hItems[i].point.Clone();
            //反算Y，X
            if (!SettingParas.isXYInChina)
            {
                var temp = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = temp;
            }
        }

        cal = new TraverseCalculation(TraverseRouteType.open, points, SettingParas.isTraverseLeft);
        outputs = cal.calculate();

        // Results are shown only after outputs is filled, because the small view and the result
        // label read points and outputs.
        setSceneMode(SceneMode.SmallResultOutput);
    }


    //添加导线项
    private void addBtnClicked()
    {
        // A new point always enters as the end point (type 4) and is selected at once.
        TraverseHItem newHItem = new TraverseHItem(4, addHorizontalItem());
        hItems.Add(newHItem);
        newHItem.toggle.isOn = true;

        // The item that was last until now becomes a middle item (type 3), and the new item takes
        // the end type 4. The known points at index 0 (type 1) and index 1 (type 2) are never
        // retyped, even after the end point was deleted. For example, going from 3 to 4 items
        // retypes index 2.
        if (pointsCount - 2 >= 2)
        {
            hItems[pointsCount - 2].typeIndex = 3;
        }

        if (pointsCount > 5)
        {
            RectTransform r = horizontalContent as RectTransform;
            // Past 5 points, each added point shifts the strip left by one dot, 160 units.
            r.position = new Vector3(r.position.x - 160, r.position.y, r.position.z);
        }
    }
    //IExtendCtrl
    public void extendBtnClicked()
    {
        mode = SceneMode.BigResultOutput;

        // The add button becomes the shrink button while the wide table is shown; shrinkBtnClicked
        // reverses this.
        addBtnImage.sprite = sprites[2];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(shrinkBtnClicked);
        horizontalBar.gameObject.SetActive(true);
        // Both other panels are cleared so only the wide table remains, and it gets horizontal
        // scrolling because its rows are wider than the screen.
        destroyContent1();
        destroyContent2();
        verticalContent3.gameObject.SetActive(true);
        scrollRect.horizontal = true;
        scrollRect.horizontalScrollbar = horizontalBar;
        scrollRect.content = verticalContent3;

        for (int i = 0; i < pointsCount; i++)
        {
            // One wide row per point, labelled from the item's type and the cloned point; the loop
            // assumes points still has as many entries as hItems.
            ResultItem r = new ResultItem(addBigResultItem(), 8);
            r.setLabelForBigResult1(hItems[i].typeIndex, points[i]);
        }

    }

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

        // One small row per point, showing the calculated coordinates from points.
        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem r = new ResultItem(addSmallResultItem(), 3);
            r.setLabelForSmallResult(points[i]);
        }
    }

    //settings事件

    private void settingsToggles1Changed(bool value)
    {
        SettingParas.isShowUnit = value;
        if (mode == SceneMode.InputData)
        {
            currentVItems.setUnitLbActive();
        }
        else if (mode == SceneMode.SmallResultOutput)
        {
            // shrinkBtnClicked clears Content1 and Content3 but not Content2, so without this call
            // the rebuilt rows would be added below the old ones. The same holds for
            // destroyContent3 before extendBtnClicked.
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

    private void settingsToggles3Changed(int value)
    {
        // Outside input mode the change is refused and the toggle is flipped back (0 to 1, 1 to
        // 0). Listeners are removed around setElement so the revert cannot trigger this handler
        // again.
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
        else
        {
            // 0 means the turning angle lies on the left of the direction of travel, 1 on the
            // right. The setting and the column title are updated together.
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

    }

    private void settingsInputs1Ended(string valueStr)
    {
        int decimals;
        // Text that is not an integer is ignored without an alert. An integer outside 0 to 10 is
        // rejected, and the field is reset to the current setting.
        if (int.TryParse(valueStr, out decimals))
        {
            if (decimals >= 0 && decimals <= 10)
            {
                SettingParas.Decimal = decimals;
                new AlertContainer("参数设置成功", false);
               // In input mode nothing is redrawn; result views are rebuilt so the new decimal
               // count applies.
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
                popItems[3].setElement("" + SettingParas.Decimal);
            }
        }
    }

    public void deleteCurrentHItem()
    {
        int i = 0;
        // Finds the index of the first selected point in the bottom strip.
        foreach (TraverseHItem t in hItems)
        {
            if (t.toggle.isOn)
            {
                break;
            }
            i++;
        }

        if (i < 0)
        {
            i = 0;
        }

        hItems[i].toggle.isOn = false;
        //移除视图
        if (i == pointsCount - 1 && pointsCount > 3)
        {
            hItems[i - 1].typeIndex = 4;
        }
        // Selection moves to the previous point before the deleted one's views are destroyed and
        // it is taken out of the list.
        hItems[i - 1].toggle.isOn = true;
        hItems[i].destroy();
        //删除元素
        hItems.RemoveAt(i);

    }

    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;

        switch (mode)
        {
            // Restores the input layout: the result panels are cleared, the add button gets its
            // add role back, and the calculate button and bottom strip are shown again.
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

                // Reselects the first point, so the input view always reopens on point 0.
                hItems[0].toggle.isOn = true;
                break;
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                // Deselects the point being edited before the small table and the summary label
                // are shown.
                currentVItems.hItem.toggle.isOn = false;

                shrinkBtnClicked();
                outputResultLb();
                break;
            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
            default:
                break;
        }
    }
    //输出结果
    private void outputResultLb()
    {
        resultLb.text = "线路名：支导线控制测量";
        // outputs[0] is shown as the total length D in metres, rounded by MathTools.Round.
        resultLb.text += "\n导线全长[D]："+MathTools.Round(outputs[0])+"m";
    }



    //动态添加元素

    public GameObject addHorizontalItem()
    {
        GameObject item = Instantiate(Resources.Load("Prefabs/Others/DotToggleItem")) as GameObject;
        // Passing false keeps the prefab's local layout instead of its world position, so it fits
        // the layout group it joins.
        item.transform.SetParent(horizontalContent, false);
        return item;
    }

    public GameObject addSmallResultItem()
    {
        GameObject item = Instantiate(Resources.Load("Prefabs/BigResultIems/SmallHLabelItem")) as GameObject;
        item.transform.SetParent(verticalContent2, false);
        return item;
    }

    public GameObject addBigResultItem()
    {
        GameObject item = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTLabelItem1")) as GameObject;
        item.transform.SetParent(verticalContent3, false);
        return item;
    }


    #region 扩充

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
        // Starts at index 1 to keep the first child, the header row. Unity's Destroy takes effect
        // only after the current update, so childCount stays fixed during the loop.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject child = verticalContent2.GetChild(i).gameObject;
            Destroy(child);
        }
        verticalContent2.gameObject.SetActive(false);
    }

    private void destroyContent3()
    {
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject child = verticalContent3.GetChild(i).gameObject;
            Destroy(child);
        }
        verticalContent3.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // autoSaveFile reads the static item list and the current editor, so it runs before those
        // static resources are cleared.
        autoSaveFile();
        TraverseHItem.clearResources();
        TraverseVItems.clearResources();
    }


    //存储和读取
    //ISaveCtrl
    public void saveFile(string fileName)
    {

        // Commits the open editor's values first so the saved file includes unsaved edits.
        currentVItems.setTraversePoint();
        //创建XML文档对象
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

        //获取当前日期时间
        string date = System.DateTime.Now.ToFileTime().ToString();
        //声明文件路径
        string filePath = Application.persistentDataPath + "//" + currentName + "." + date + ".xml";
        //创建父节点
        System.Xml.XmlElement saveFile = xmlDoc.CreateElement("SaveFile");
        // The user's file name is only an attribute; the file on disk is named by type and time.
        saveFile.SetAttribute("FileName", fileName);
        saveFile.SetAttribute("Type", currentName);
        saveFile.SetAttribute("TypeStr", typeStr);
        saveFile.SetAttribute("SpriteStr", spriteStr);
        saveFile.SetAttribute("Date", date);
        saveFile.SetAttribute("Scene", "GameScene_Surveying");
        saveFile.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(saveFile);
        //添加子节点
        foreach (TraverseHItem t in hItems)
        {
            System.Xml.XmlElement itemNode = xmlDoc.CreateElement("Item");
            // Each point is written as one Item element, in list order, which is the order loading
            // rebuilds them in.
            itemNode.SetAttribute("TypeIndex", t.typeIndex + "");
            itemNode.SetAttribute("ID", t.point.id);
            itemNode.SetAttribute("X", t.point.actualCor.x + "");
            itemNode.SetAttribute("Y", t.point.actualCor.y + "");
            itemNode.SetAttribute("Distance", t.point.distance + "");
            itemNode.SetAttribute("TraverseAngle", t.point.traverseAngle + "");
            saveFile.AppendChild(itemNode);
        }
        xmlDoc.Save(filePath);

        new AlertContainer("文件保存成功", false);
    }



    //Load
    public void loadFile(string fileName)
    {
        //创建XML文档对象
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // With no resolver, the parser does not fetch external resources that the file refers to.
        xmlDoc.XmlResolver = null;
        // fileName is appended without a separator, so it must begin with one.
        string filePath = Application.persistentDataPath + fileName;


        xmlDoc.Load(filePath);
        System.Xml.XmlNode saveFile = xmlDoc.SelectSingleNode("SaveFile");
        System.Xml.XmlNodeList itemNodes = saveFile.ChildNodes;
        //导线左右转折角
        if (saveFile.Attributes["IsTraverseLeft"] != null)
        {
            if (saveFile.Attributes["IsTraverseLeft"].Value == "True")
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

        int count = itemNodes.Count;
        // Every child of SaveFile becomes one point, in file order, each with a new dot in the
        // bottom strip.
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功", false);
        // Opens the editor for the first point, so the loaded traverse is shown from point 0.
        hItems[0].addVItems();
    }

    #endregion

    //自动保存
    public void autoSaveFile()
    {
        // Does nothing when auto-save is off, so OnDestroy can call it unconditionally.
        if (!SettingParas.isAutoSave)
        {
            return;
        }
        currentVItems.setTraversePoint();
        //创建XML文档对象
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

        //获取当前日期时间
        string date = System.DateTime.Now.ToFileTime().ToString();
        //声明文件路径
        string dir = Application.persistentDataPath + "/Auto";
        string filePath = dir + "/" + currentName + ".xml";
        if (!System.IO.Directory.Exists(dir))
        {
            System.IO.Directory.CreateDirectory(dir);
        }

        //创建父节点
        System.Xml.XmlElement saveFile = xmlDoc.CreateElement("SaveFile");
        // Unlike saveFile, this writes no FileName or SpriteStr, and the file name does not depend
        // on the date.
        saveFile.SetAttribute("Type", currentName);
        saveFile.SetAttribute("TypeStr", typeStr);
        saveFile.SetAttribute("Date", date);
        saveFile.SetAttribute("Scene", "GameScene_Surveying");
        saveFile.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(saveFile);
        //添加子节点
        foreach (TraverseHItem t in hItems)
        {
            System.Xml.XmlElement itemNode = xmlDoc.CreateElement("Item");
            itemNode.SetAttribute("TypeIndex", t.typeIndex + "");
            itemNode.SetAttribute("ID", t.point.id);
            itemNode.SetAttribute("X", t.point.actualCor.x + "");
            itemNode.SetAttribute("Y", t.point.actualCor.y + "");
            itemNode.SetAttribute("Distance", t.point.distance + "");
            itemNode.SetAttribute("TraverseAngle", t.point.traverseAngle + "");
            saveFile.AppendChild(itemNode);
        }



        xmlDoc.Save(filePath);
    }

    //ISaveCtrl
    public void autoLoadFile()
    {
        //创建XML文档对象
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.XmlResolver = null;
        string filePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";


        xmlDoc.Load(filePath);
        System.Xml.XmlNode saveFile = xmlDoc.SelectSingleNode("SaveFile");
        System.Xml.XmlNodeList itemNodes = saveFile.ChildNodes;
        //导线左右转折角
        if (saveFile.Attributes["IsTraverseLeft"] != null)
        {
            if (saveFile.Attributes["IsTraverseLeft"].Value == "True")
            {
                SettingParas.isTraverseLeft = true;
            }
            else
            {
                SettingParas.isTraverseLeft = false;
            }
            // Unlike loadFile, this syncs the side pop-up to the loaded value but leaves
            // traverseAngleLb unchanged.
            popItems[2].setElement(SettingParas.isTraverseLeft ? 0 : 1);
        }

        int count = itemNodes.Count;
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }
        new AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }

    public void createNewFile()
    {
        // A new traverse starts with two known points, types 1 and 2, and an end point, type 4;
        // addBtnClicked later inserts middle points before the end.
        TraverseHItem startItem = new TraverseHItem(1, addHorizontalItem());
        hItems.Add(startItem);
        TraverseHItem item = new TraverseHItem(2, addHorizontalItem());
        hItems.Add(item);
        item = new TraverseHItem(4, addHorizontalItem());
        hItems.Add(item);

        // Opens the editor on the start point so input begins at point 0.
        startItem.addVItems();
    }


    #endregion
}

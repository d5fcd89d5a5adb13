/*
 * Runs a Unity scene where the user enters the points of a traverse, runs a traverse calculation
 * on them, and views the results in a compact or an expanded table. The point items live in a
 * static list on TraverseVItems, reached here through hItems. Each item owns a dot toggle in the
 * bottom row, and the selected item's editor is reached through TraverseHItem.currentVItems. Start
 * wires the UI, prepares the points and binds the settings pop-up. setSceneMode then switches
 * between input (Content), small results (Content2) and big results (Content3). Points are written
 * to XML on save and auto-save, and OnDestroy auto-saves before the shared statics are cleared.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Algorithm;
using Umeng;

public partial class GameManager2311 : MonoBehaviour, InterfaceClass.IReturnCtrl, InterfaceClass.ISetCtrl, InterfaceClass.IHelpCtrl, InterfaceClass.ICalculateCtrl, InterfaceClass.IDeleteItemCtrl, InterfaceClass.IExtendCtrl, InterfaceClass.ISaveCtrl, InterfaceClass.IAutoSaveCtrl, InterfaceClass.ISelectedCtrl
{
    
    /// <summary>
    /// Settings pop-up rows created from the scene XML and addressed by index: 0 show units, 1
    /// sexagesimal angles, 2 traverse-angle side, 3 decimal places, 4 angular misclosure limit, 5
    /// relative misclosure limit.
    /// </summary>
    private InterfaceClass.PopContainerItem[] popItems;
    private Text resultLb;
    /// <summary>
    /// Set to "2311" in Start. It keys the scene XML resource, the names of saved files and the
    /// single auto-save file.
    /// </summary>
    private string currentName;
    private InterfaceClass.SceneMode m_mode;

    /// <summary>
    /// Setting this property only records the mode and does not touch the UI. setSceneMode applies
    /// the mode and rebuilds the views, while extendBtnClicked and shrinkBtnClicked set it
    /// directly.
    /// </summary>
    public InterfaceClass.SceneMode mode { get { return m_mode; } set { m_mode = value; } }

    /// <summary>
    /// Button images by index: 0 add, 1 extend, 2 shrink. The add button shows one of these
    /// according to the current mode.
    /// </summary>
    private Sprite[] sprites;
    /// <summary>
    /// Filled by calculateBtnClicked with one entry per item, axes swapped if needed.
    /// extendBtnClicked and shrinkBtnClicked read points[i] for every i below pointsCount, so they
    /// expect a calculation made on the current item list.
    /// </summary>
    private TraversePoint[] points;
    private string m_typeStr;
    public string typeStr { get { return m_typeStr; } set { m_typeStr = value; } }
    private string m_spriteStr;
    public string spriteStr { get { return m_spriteStr; } set { m_spriteStr = value; } }
    /// <summary>
    /// Looks for persistentDataPath/Auto/2311.xml, the same path autoSaveFile writes and
    /// autoLoadFile reads.
    /// </summary>
    public bool isAutoFileExist { 
        get { 
            string fileName = UnityEngine.Application.persistentDataPath + "/Auto/" + currentName + ".xml"; 
            if (File.Exists(fileName)) { 
                return true; 
            } 
            return false;
        } 
    }
    /// <summary>
    /// Only stored and returned by this class.
    /// </summary>
    private List<UnityEngine.GameObject> m_selectedItems;
    public List<UnityEngine.GameObject> selectedItems {
        get {
            return m_selectedItems;
        }
        set {
            m_selectedItems = value;
        }
    }

    /// <summary>
    /// Order matters: the item list is reset before any item is built, and the UI references are
    /// looked up before createNewFile or loadFile add dot toggles to horizontalContent.
    /// </summary>
    private void Start() {
        Umeng.Analytics.Event("双定向附合导线");
        
        // Assigning through the hItems setter clears any list left in the shared static before
        // replacing it, and the item counter goes back to 0.
        hItems = new List<InterfaceClass.TraverseHItem>();
        InterfaceClass.TraverseHItem.Count = 0;
        currentName = "2311";    

        sprites = new Sprite[3];
        sprites[0] = InterfaceClass.StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = InterfaceClass.StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = InterfaceClass.StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        // Every path below must exist under Canvas/MainContainer, otherwise GetComponent is called
        // on a null Transform and Start throws.
        Transform t = GameObject.Find("Canvas/MainContainer").transform;
        scrollRect = t.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = t.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = t.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = t.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = t.Find("ScrollRect/Content3").transform as RectTransform;
        // Item editors are created under Content, the input view.
        InterfaceClass.TraverseHItem.setVerticalContent(verticalContent1);

        horizontalContent = t.Find("BottomContainer/ScrollRect/Content").transform;
        calculateBtn = t.Find("CalculateBtn").GetComponent<Button>();
        addBtn = t.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = t.Find("BottomContainer/Button/Image").GetComponent<Image>();
        resultLb = t.Find("BottomContainer/ResultLb").GetComponent<Text>();

        InterfaceClass.GameSceneFactory.createGameScene("Xmls/" + currentName);

        // A named file from SettingParas is loaded first. Otherwise the default points are built
        // when auto-save is off or no auto file exists. When auto-save is on and the file exists,
        // Start builds no points and hItems stays empty.
        if (InterfaceClass.SettingParas.fileName != string.Empty) {
            loadFile(InterfaceClass.SettingParas.fileName);
        } else if (!InterfaceClass.SettingParas.isAutoSave || !isAutoFileExist) {
            // 构建新项目
            createNewFile();
        }

        addBtn.onClick.AddListener(addBtnClicked);
        // 初始化参数设置面板
        popItems = InterfaceClass.PopContainerFactory.createPopItems("Xmls/" + currentName);

        // Each row is filled with the current setting before its listener is attached.
        popItems[0].setElement(InterfaceClass.SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(InterfaceClass.SettingParas.isSexagesimalForAngle);
        popItems[1].addListener(settingsToggles2Changed);
        // The side maps left to 0 and right to 1. settingsToggles3Changed and autoLoadFile use the
        // same mapping.
        if (InterfaceClass.SettingParas.isTraverseLeft) {
            popItems[2].setElement(0);
        } else {
            popItems[2].setElement(1);
        }
        popItems[2].addListener(settingsToggles3Changed);

        // Numeric settings are shown as text by concatenating them with an empty string.
        popItems[3].setElement(InterfaceClass.SettingParas.Decimal + string.Empty);
        popItems[3].addListener(settingsInputs1Ended);
        popItems[4].setElement(InterfaceClass.SettingParas.fb_allow + string.Empty);
        popItems[4].addListener(settingsInputs2Ended);
        popItems[5].setElement(InterfaceClass.SettingParas.T_allow + string.Empty);
        popItems[5].addListener(settingsInputs3Ended);
    }

    /// <summary>
    /// From the input view this leaves for MainScene with nodeID "231". From either result view it
    /// returns to input instead.
    /// </summary>
    public void returnBtnClicked() {
        if (mode == InterfaceClass.SceneMode.InputData) {
            MainManager.nodeID = "231";
            SceneManager.LoadScene("MainScene");
        } else {
            setSceneMode(InterfaceClass.SceneMode.InputData);
        }
    }

    /// <summary>
    /// Adds the big-table title to Content3 and keeps its Label2 as traverseAngleLb. This must run
    /// before anything writes that label: setTraverseAngleLb, settingsToggles3Changed and loadFile.
    /// </summary>
    public void setInstructElements() {
        GameObject bigTitle = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigTTitle2"));
        bigTitle.transform.SetParent(verticalContent3, false);
        traverseAngleLb = bigTitle.transform.Find("Label2").GetComponent<Text>();
        setTraverseAngleLb();

        // Relabels two columns of the small-table header in Content2 as the X and Y coordinate
        // headings.
        verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "X坐标";
        verticalContent2.Find("SmallTitle/Label3").GetComponent<Text>().text = "Y坐标";
    }

    private Algorithm.TraverseCalculation cal;
    private double[] outputs;
    /// <summary>
    /// Flushes the open editor into its point, copies every point, swaps axes if the user's system
    /// needs it, and runs a join-type TraverseCalculation. It then shows the small result view,
    /// which reads cal and outputs.
    /// </summary>
    public void calculateBtnClicked() {
        // 更新附合导线列表数据
        currentVItems.setTraversePoint();
        points = new TraversePoint[pointsCount];
        for (int i = 0; i < pointsCount; i++) {
            // The swap below works on the Clone() result and not on hItems[i].point, which is what
            // saving writes. Example of the swap: x=100, y=200 becomes x=200, y=100.
            points[i] = hItems[i].point.Clone();
            // 默认坐标信息为 x = 北坐标 y = 东坐标
            // 如果用户坐标系统设置为 x = 东坐标 y = 北坐标 则互换x，y
            if (!InterfaceClass.SettingParas.isXYInChina) {
                double temp = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = temp;
            }
        }
        // 形成此次计算器
        cal = new TraverseCalculation(Algorithm.TraverseRouteType.join, points, InterfaceClass.SettingParas.isTraverseLeft);
        // 进行计算
        outputs = cal.calculate();

        // setSceneMode builds the result table from points and the summary from outputs, so both
        // must be set before this call.
        setSceneMode(InterfaceClass.SceneMode.SmallResultOutput);
    }

    #region 双定向附合导线的逻辑
    // 添加坐标点，保证添加在最后一个点的前面
    private void addBtnClicked() {
        // New points get type index 3 and go in before the last two items, so those two always
        // stay at the end.
        InterfaceClass.TraverseHItem newItem = new InterfaceClass.TraverseHItem(3, addHorizontalItem());
        // With the default five items (types 1,2,3,7,8), pointsCount-2 = 3 gives 1,2,3,3,7,8.
        // After the insert the count is 6, so the toggle's sibling index 6-3 = 3 matches its list
        // position. Turning it on selects the new point.
        hItems.Insert(pointsCount - 2, newItem);
        // 将开关显示位置现实在两个方向量的后面
        newItem.toggle.transform.SetSiblingIndex(pointsCount - 3);
        newItem.toggle.isOn = true;

        // 当点数量大于5个的时候进入改变contentSize的范围，当然需要合理设置上下两个pontainer中间图片的长度来满足这个条件
        // 每次增加坐标点，需要伴随着移动content位置来避免跳跃
        if (pointsCount > 5) {
            // pointsCount is read after the insert, so the first shift happens when the sixth
            // point is added.
            RectTransform content = horizontalContent as RectTransform;
            // Each added point shifts the content left by one dot, 160 units, to stop the row
            // jumping. It only applies once there are more than 5 points.
            content.position = new Vector3(content.position.x - 160, content.position.y, content.position.z);
        }
    }

    /// <summary>
    /// Switches to the expanded table: the add button becomes shrink, the horizontal scrollbar
    /// appears, and Content1 and Content2 are torn down. One BigTLabelItem2 row is then built in
    /// Content3 per point from its type index and calculated point.
    /// </summary>
    public void extendBtnClicked() {
        mode = InterfaceClass.SceneMode.BigResultOutput;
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
        
        for (int i = 0; i < pointsCount; i++) {
            InterfaceClass.ResultItem r = new InterfaceClass.ResultItem(addBigResultItem(), 10);
            r.setLabelForBigResult2(hItems[i].typeIndex, points[i]);
        }
    }

    /// <summary>
    /// Mirror of extendBtnClicked for the compact table: the button goes back to extend, horizontal
    /// scrolling is turned off, and one SmallHLabelItem row per point is built in Content2.
    /// </summary>
    public void shrinkBtnClicked() {
        mode = InterfaceClass.SceneMode.SmallResultOutput;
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

        for (int i = 0; i < pointsCount; i++) {
            InterfaceClass.ResultItem r = new InterfaceClass.ResultItem(addSmallResultItem(), 3);
            r.setLabelForSmallResult(points[i]);
        }
    }
    #endregion

    #region 设置界面逻辑
    /// <summary>
    /// In a result view the table is destroyed and rebuilt through shrinkBtnClicked or
    /// extendBtnClicked, so every row is redrawn with the new unit setting. In input mode only the
    /// editor's unit labels change.
    /// </summary>
    private void settingsToggles1Changed(bool value) {
        InterfaceClass.SettingParas.isShowUnit = value;
        if (mode == InterfaceClass.SceneMode.InputData) {
            currentVItems.setUnitLbActive();
        } else if (mode == InterfaceClass.SceneMode.SmallResultOutput) {
            destroyContent2();
            shrinkBtnClicked();
        } else if (mode == InterfaceClass.SceneMode.BigResultOutput) {
            destroyContent3();
            extendBtnClicked();
        }
        new InterfaceClass.AlertContainer("参数设置成功", false);
    }

    /// <summary>
    /// Same rebuild pattern as the unit toggle, applied to the angle format.
    /// </summary>
    private void settingsToggles2Changed(bool value) {
        InterfaceClass.SettingParas.isSexagesimalForAngle = value;
        if (mode == InterfaceClass.SceneMode.InputData) {
            currentVItems.setAngleStyle();
        } else if (mode == InterfaceClass.SceneMode.SmallResultOutput) {
            destroyContent2();
            shrinkBtnClicked();
        } else if (mode == InterfaceClass.SceneMode.BigResultOutput) {
            destroyContent3();
            extendBtnClicked();
        }
        new InterfaceClass.AlertContainer("参数设置成功", false);
    }

    // value是指选中的项所在儿子当中的位置
    // 目前是有两种情况0和1
    private void settingsToggles3Changed(int value) {
        // Outside input mode the change is undone. Because there are only two choices, flipping
        // value restores the previous one; for example, picking 1 on a result page puts the
        // control back to 0.
        if (mode != InterfaceClass.SceneMode.InputData) {
            new InterfaceClass.AlertContainer("请在输入数据时修改此参数", true);
            // 这里设置value的时候也会触发此方法，导致提示窗再次出现
            popItems[2].removeAllListeners();
            if (value == 0) {
                value = 1;
            } else {
                value = 0;
            }
            popItems[2].setElement(value);
            popItems[2].addListener(settingsToggles3Changed);
            return;
        }

        // 0 means angles on the left of the direction of travel and 1 means the right. The title
        // label on Content3 is updated to match.
        if (value == 0) {
            InterfaceClass.SettingParas.isTraverseLeft = true;
            new InterfaceClass.AlertContainer("参数设置成功，\n转折角在前进方向左侧", false);
            traverseAngleLb.text = "转折角(左)";
        } else {
            InterfaceClass.SettingParas.isTraverseLeft = false;
            new InterfaceClass.AlertContainer("参数设置成功，\n转折角在前进方向右侧", false);
            traverseAngleLb.text = "转折角(右)";
        }
    }

    // 此处应当限制输入范围 ０~10
    private void settingsInputs1Ended(string valueStr) {
        // Text that is not an integer is ignored, leaving the box as typed. Values from 0 to 10
        // inclusive are kept, so "10" is accepted, while "11" shows an alert and resets the box to
        // the current Decimal. Unlike the misclosure limits, this can change in any mode, and a
        // result view is rebuilt so it uses the new precision.
        int value = 0;
        if (int.TryParse(valueStr, out value)) {
            // 如果竟然输入的数值在０~10中间，说明合格
            if (value >= 0 && value <= 10) {
                InterfaceClass.SettingParas.Decimal = value;
                new InterfaceClass.AlertContainer("参数设置成功", false);
                // 结果集会直接跟着Decimal设计的值直接改变
                // 如果是在结果页　则需要重启结果集
                if (mode == InterfaceClass.SceneMode.SmallResultOutput) {
                    destroyContent2();
                    shrinkBtnClicked();
                } else if (mode == InterfaceClass.SceneMode.BigResultOutput) {
                    destroyContent3();
                    extendBtnClicked();
                }
            } else {
                // 这里直接提示
                new InterfaceClass.AlertContainer("小数位限制在0~10", true);
                // 这里直接替换输入框中文本
                popItems[3].setElement(string.Empty + InterfaceClass.SettingParas.Decimal);
            }
        }
    }

    // 设置角度闭合差
    private void settingsInputs2Ended(string valueStr) {
        // The angular misclosure limit can change only while entering data. Parsed values must be
        // strictly positive: "0" or "-2" are refused and the box is reset, while text that does
        // not parse is ignored.
        if (mode != InterfaceClass.SceneMode.InputData) {
            new InterfaceClass.AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement(string.Empty + InterfaceClass.SettingParas.fb_allow);
            return;
        }

        double value = 0.0;
        if (double.TryParse(valueStr, out value)) {
            // 闭合为正数
            if (value > 0) {
                InterfaceClass.SettingParas.fb_allow = value;
                new InterfaceClass.AlertContainer("参数设置成功", false);
            } else {
                // 这里直接提示
                new InterfaceClass.AlertContainer("闭合差须大于0", true);
                // 这里直接替换输入框中文本
                popItems[4].setElement(string.Empty + InterfaceClass.SettingParas.fb_allow);
            }
        }
    }
    // 设置导线全长相对闭合差
    private void settingsInputs3Ended(string valueStr) {
        // Same rules as the angular limit. Keeping T_allow above 0 matters because outputResultLb
        // divides 1 by it.
        if (mode != InterfaceClass.SceneMode.InputData) {
            new InterfaceClass.AlertContainer("请在输入数据时修改此参数", true);
            popItems[5].setElement(string.Empty + InterfaceClass.SettingParas.T_allow);
            return;
        }

        double value = 0.0;
        if (double.TryParse(valueStr, out value)) {
            // 闭合为正数
            if (value > 0) {
                InterfaceClass.SettingParas.T_allow = value;
                new InterfaceClass.AlertContainer("参数设置成功", false);
            } else {
                // 这里直接提示
                new InterfaceClass.AlertContainer("闭合差须大于0", true);
                // 这里直接替换输入框中文本
                popItems[5].setElement(string.Empty + InterfaceClass.SettingParas.T_allow);
            }
        }
    }
    #endregion

    /// <summary>
    /// Shows which side the traverse angles are measured on, following SettingParas.isTraverseLeft.
    /// </summary>
    private void setTraverseAngleLb() {
        if (InterfaceClass.SettingParas.isTraverseLeft) {
            traverseAngleLb.text = "转折角(左)";
        } else {
            traverseAngleLb.text = "转折角(右)";
        }
    }

    /// <summary>
    /// Finds the first item whose toggle is on, passes the selection to the item just before it,
    /// then destroys the selected item and removes it from the list.
    /// </summary>
    public void deleteCurrentHItem()
    {
        int toBeDeleteIndex = 0;
        foreach (var item in hItems)
        {
            if (item.toggle.isOn) break;
            toBeDeleteIndex++;
        }
        if (toBeDeleteIndex < 0)
            toBeDeleteIndex = 0;
        hItems[toBeDeleteIndex].toggle.isOn = false;
        hItems[toBeDeleteIndex - 1].toggle.isOn = true;
        hItems[toBeDeleteIndex].destroy();
        hItems.RemoveAt(toBeDeleteIndex);
    }
    #region 发生时间的方法
    /// <summary>
    /// Records the mode and rebuilds the UI for it. Input restores Content1, the add action and the
    /// calculate button, and selects the first item. Small results hide the calculate button and
    /// dot row, deselect the current item, build the compact table and write the summary. Big
    /// results only build the expanded table.
    /// </summary>
    private void setSceneMode(InterfaceClass.SceneMode newMode) {
        mode = newMode;
        switch (mode) {
            case InterfaceClass.SceneMode.InputData:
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
            case InterfaceClass.SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                // Deselecting the current item's toggle here comes before the table is built.
                currentVItems.hItem.toggle.isOn = false;

                shrinkBtnClicked();
                // 结果文本
                outputResultLb();
                break;
            case InterfaceClass.SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads outputs by position: 0 angular misclosure in radians, 1 total length, 2 fx, 3 fy, 4 f,
    /// 5 relative misclosure T. The two checks come from cal, and a failing line is passed through
    /// SettingParas.alertStr before being appended.
    /// </summary>
    private void outputResultLb() {
        // 结果文本
        // 检查结果是否合格
        resultLb.text = "线路名：双定向附合导线控制测量";
        // 角度转换，根据是否输出六十进制格式
        string outputAngle = string.Empty;
        if (InterfaceClass.SettingParas.isSexagesimalForAngle) {
            outputAngle = Algorithm.MathTools.Rad2SexagesimalDegStr(outputs[0]);
        } else {
            outputAngle = Algorithm.MathTools.Rad2DegStr(outputs[0], true);
        }
        // The limit fb_allow is printed with a seconds mark. The measured angle uses the
        // sexagesimal or decimal string chosen above.
        if (cal.isFbInRange(outputs)) {
            // 合格正常显示
            resultLb.text += "\n角度闭合差fβ：" + outputAngle + " < " + InterfaceClass.SettingParas.fb_allow + "″";
        } else {
            outputAngle = "\n角度闭合差fβ：" + outputAngle + ">" + InterfaceClass.SettingParas.fb_allow + "″";
            resultLb.text += InterfaceClass.SettingParas.alertStr(outputAngle);
        }
        resultLb.text += "\n导线全长[D]：" + MathTools.SimplifyRoundStr(outputs[1]) + "m";
        resultLb.text += "\nfx=" + MathTools.SimplifyRoundStr(outputs[2]) + "m fy=" + MathTools.SimplifyRoundStr(outputs[3]) + "m f=" + MathTools.SimplifyRoundStr(outputs[4]) + "m";
        // The limit is passed to FractionStr as the reciprocal of T_allow, so a T_allow of 0.0005
        // is shown from 2000. The variable outputAngle is reused here to hold the alert line for
        // T.
        if (cal.isTInRange(outputs)) {
            resultLb.text += "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[5]) + " < " + MathTools.FractionStr(1 / InterfaceClass.SettingParas.T_allow);
        } else {
            outputAngle = "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[5]) + " > " + MathTools.FractionStr(1 / InterfaceClass.SettingParas.T_allow);
            resultLb.text += InterfaceClass.SettingParas.alertStr(outputAngle);
        }
    }

    /// <summary>
    /// Creates one dot toggle in the bottom row. Every TraverseHItem is built around one of these.
    /// </summary>
    public GameObject addHorizontalItem() {
        GameObject horizontalItem = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/Others/DotToggleItem"));
        horizontalItem.transform.SetParent(horizontalContent, false);
        return horizontalItem;
    }
    /// <summary>
    /// Adds one compact-table row to Content2.
    /// </summary>
    public GameObject addSmallResultItem() {
        GameObject r = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/SmallHLabelItem"));
        r.transform.SetParent(verticalContent2, false);
        return r;
    }
    /// <summary>
    /// Adds one expanded-table row to Content3.
    /// </summary>
    public GameObject addBigResultItem() {
        GameObject r = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigTLabelItem2"));
        r.transform.SetParent(verticalContent3, false);
        return r;
    }

    /// <summary>
    /// Destroys only the open editor and hides Content1. The item list itself is kept.
    /// </summary>
    private void destroyContent1() {
        if (currentVItems != null) {
            currentVItems.destroy();
        }
        verticalContent1.gameObject.SetActive(false);
    }
    /// <summary>
    /// Starts at index 1, so the first child survives each rebuild while every later row is
    /// destroyed.
    /// </summary>
    private void destroyContent2() {
        for (int i = 1; i < verticalContent2.childCount; i++) {
            GameObject g = verticalContent2.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(g);
        }
        verticalContent2.gameObject.SetActive(false);
    }
    /// <summary>
    /// Same as destroyContent2 for Content3: child 0 is kept and later rows are removed.
    /// </summary>
    private void destroyContent3() {
        for (int i = 1; i < verticalContent3.childCount; i++) {
            GameObject g = verticalContent3.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(g);
        }
        verticalContent3.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// autoSaveFile runs first because it reads currentVItems and hItems, which are reached through
    /// the shared statics that the clear calls below reset.
    /// </summary>
    private void OnDestroy() {
        autoSaveFile();
        // 用于将两个ToggleGroup设置为空，因为每一个场景都要求这两个group不同
        InterfaceClass.TraverseHItem.clearResources();
        InterfaceClass.TraverseVItems.clearResources();
    }

    #region ISaveCtrl成员
    // 保存文件的方法
    public void saveFile(string fileName) {
        // Flushes the open editor so the latest typed values are saved. The file name carries the
        // current FileTime, so each save writes a new file under persistentDataPath; fileName is
        // stored only as an attribute.
        currentVItems.setTraversePoint();
        XmlDocument xmlDoc = new XmlDocument();
        string date = System.DateTime.Now.ToFileTime().ToString();
        string path = Application.persistentDataPath + "//" + currentName + "." + date + ".xml";
        XmlElement xmlElem = xmlDoc.CreateElement("SaveFile");
        xmlElem.SetAttribute("FileName", fileName);
        xmlElem.SetAttribute("Type", currentName);
        xmlElem.SetAttribute("TypeStr", m_typeStr);
        xmlElem.SetAttribute("SpriteStr", m_spriteStr);
        xmlElem.SetAttribute("Date", date);
        xmlElem.SetAttribute("Scene", "GameScene_Surveying");
        // 单独设置的参数
        xmlElem.SetAttribute("IsTraverseLeft", InterfaceClass.SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(xmlElem);

        // One Item element per point, in list order, with numbers written through ToString.
        foreach (var item in hItems) {
            XmlElement xmlItem = xmlDoc.CreateElement("Item");
            xmlItem.SetAttribute("TypeIndex", item.typeIndex.ToString());
            xmlItem.SetAttribute("ID", item.point.id);
            xmlItem.SetAttribute("X", item.point.actualCor.x.ToString());
            xmlItem.SetAttribute("Y", item.point.actualCor.y.ToString());
            xmlItem.SetAttribute("Distance", item.point.distance.ToString());
            xmlItem.SetAttribute("TraverseAngle", item.point.traverseAngle.ToString());
            xmlItem.SetAttribute("Azimuth", item.point.azimuth.ToString());
            xmlElem.AppendChild(xmlItem);
        }
        xmlDoc.Save(path);
        new InterfaceClass.AlertContainer("文件保存成功", false);
    }

    /// <summary>
    /// fileName is appended to persistentDataPath with no separator, so it must begin with one. The
    /// XmlResolver is cleared before Load so that external resources are not resolved. At least one
    /// Item is expected, since hItems[0] opens the first editor.
    /// </summary>
    public void loadFile(string fileName) {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        string path = Application.persistentDataPath + fileName;
        xmlDoc.Load(path);

        XmlNode xmlNode = xmlDoc.SelectSingleNode("SaveFile");
        XmlNodeList xmlItemList = xmlNode.ChildNodes;
        // 旧文件没有 IsTraverseLeft 属性，跳过检测可以继续读取文件
        if (xmlNode.Attributes["IsTraverseLeft"] != null) {
            if (xmlNode.Attributes["IsTraverseLeft"].Value == "True") {
                InterfaceClass.SettingParas.isTraverseLeft = true;
                traverseAngleLb.text = "转折角(左)";
            } else {
                InterfaceClass.SettingParas.isTraverseLeft = false;
                traverseAngleLb.text = "转折角(右)";
            }
        }

        int itemCount = xmlItemList.Count;
        hItems = new List<InterfaceClass.TraverseHItem>();
        for (int i = 0; i < itemCount; i++) {
            // The whole item list is replaced, and the hItems setter clears the old list first.
            hItems.Add(new InterfaceClass.TraverseHItem(xmlItemList[i], addHorizontalItem()));
        }
        new InterfaceClass.AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }

    /// <summary>
    /// Does nothing when auto-save is off. Otherwise it overwrites the single Auto/2311.xml,
    /// creating the Auto folder if needed. Unlike saveFile, it writes no FileName or SpriteStr and
    /// shows no alert.
    /// </summary>
    public void autoSaveFile() {
        if (!InterfaceClass.SettingParas.isAutoSave) return;

        currentVItems.setTraversePoint();
        XmlDocument xmlDoc = new XmlDocument();
        string date = System.DateTime.Now.ToFileTime().ToString();
        string dirPath = Application.persistentDataPath + "/Auto";
        string path = dirPath + "/" + currentName + ".xml";
        if (!Directory.Exists(dirPath)) {
            Directory.CreateDirectory(dirPath);
        }

        XmlElement xmlElem = xmlDoc.CreateElement("SaveFile");
        xmlElem.SetAttribute("Type", currentName);
        xmlElem.SetAttribute("TypeStr", m_typeStr);
        xmlElem.SetAttribute("Date", date);
        xmlElem.SetAttribute("Scene", "GameScene_Surveying");
        // 单独设置的参数
        xmlElem.SetAttribute("IsTraverseLeft", InterfaceClass.SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(xmlElem);

        foreach (var item in hItems) {
            XmlElement xmlItem = xmlDoc.CreateElement("Item");
            xmlItem.SetAttribute("TypeIndex", item.typeIndex.ToString());
            xmlItem.SetAttribute("ID", item.point.id);
            xmlItem.SetAttribute("X", item.point.actualCor.x.ToString());
            xmlItem.SetAttribute("Y", item.point.actualCor.y.ToString());
            xmlItem.SetAttribute("Distance", item.point.distance.ToString());
            xmlItem.SetAttribute("TraverseAngle", item.point.traverseAngle.ToString());
            xmlItem.SetAttribute("Azimuth", item.point.azimuth.ToString());
            xmlElem.AppendChild(xmlItem);
        }
        xmlDoc.Save(path);
    }

    /// <summary>
    /// Reads the fixed auto-save path. Where loadFile updates the big-table label, this syncs
    /// pop-up row 2 to the stored side, using 0 for left and 1 for right.
    /// </summary>
    public void autoLoadFile() {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
        xmlDoc.Load(path);

        XmlNode xmlNode = xmlDoc.SelectSingleNode("SaveFile");
        XmlNodeList xmlItemList = xmlNode.ChildNodes;
        if (xmlNode.Attributes["IsTraverseLeft"] != null) {
            if (xmlNode.Attributes["IsTraverseLeft"].Value == "True") {
                InterfaceClass.SettingParas.isTraverseLeft = true;
            } else {
                InterfaceClass.SettingParas.isTraverseLeft = false;
            }
            popItems[2].setElement(InterfaceClass.SettingParas.isTraverseLeft ? 0 : 1);
        }

        int itemCount = xmlItemList.Count;
        hItems = new List<InterfaceClass.TraverseHItem>();
        for (int i = 0; i < itemCount; i++) {
            hItems.Add(new InterfaceClass.TraverseHItem(xmlItemList[i], addHorizontalItem()));
        }
        new InterfaceClass.AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }
    #endregion

    /// <summary>
    /// Builds the default five items with type indexes 1, 2, 3, 7 and 8 and opens the first one's
    /// editor. addBtnClicked inserts before the last two, so the 7 and 8 items stay at the end.
    /// </summary>
    public void createNewFile() {
        InterfaceClass.TraverseHItem first = new InterfaceClass.TraverseHItem(1, addHorizontalItem());
        hItems.Add(first);
        InterfaceClass.TraverseHItem t = new InterfaceClass.TraverseHItem(2, addHorizontalItem());
        hItems.Add(t);
        t = new InterfaceClass.TraverseHItem(3, addHorizontalItem());
        hItems.Add(t);
        t = new InterfaceClass.TraverseHItem(7, addHorizontalItem());
        hItems.Add(t);
        t = new InterfaceClass.TraverseHItem(8, addHorizontalItem());
        hItems.Add(t);
        first.addVItems();
    }
}

// 字段
public partial class GameManager2311 {
    /// <summary>
    /// Stored in the static TraverseVItems.hItems and not on this instance. The setter clears the
    /// old list in place before swapping, so any other holder of the old list sees it empty.
    /// </summary>
    private List<InterfaceClass.TraverseHItem> hItems {
        get { return InterfaceClass.TraverseVItems.hItems; }
        set {
            if (InterfaceClass.TraverseVItems.hItems != null) {
                InterfaceClass.TraverseVItems.hItems.Clear();
            }
            InterfaceClass.TraverseVItems.hItems = value;
        }
    }
    /// <summary>
    /// The editor of the currently selected item, read from a static on TraverseHItem.
    /// </summary>
    private InterfaceClass.TraverseVItems currentVItems { get { return InterfaceClass.TraverseHItem.currentVItems; } }
    /// <summary>
    /// Always the live count of hItems, so it changes as soon as an item is inserted or removed.
    /// </summary>
    private int pointsCount { get { return hItems.Count; } }
    /// <summary>
    /// Its content is switched between the three vertical containers according to the mode.
    /// </summary>
    private ScrollRect scrollRect;

    private Scrollbar horizontalBar;
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;
    /// <summary>
    /// The bottom row of dot toggles. Its parent is hidden in the result views and shown again for
    /// input.
    /// </summary>
    private Transform horizontalContent;

    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;
    /// <summary>
    /// Set only by setInstructElements and written whenever the traverse-angle side changes.
    /// </summary>
    private Text traverseAngleLb;
}

/*
 * Runs a Unity scene where the user enters the points of a traverse, runs a TraverseCalculation of
 * route type joinStartOriented, and views the results in a small or a wide table. The point list
 * is static and shared with TraverseVItems, and the inputs of the selected point are reached
 * through TraverseHItem.currentVItems. setTraversePoint commits those inputs before every
 * calculation or save. Three modes (input, small results, big results) decide which vertical
 * container is active, and one bottom button changes its role with each mode. Points come from
 * createNewFile, loadFile or autoLoadFile, and are written back as XML by saveFile or by
 * autoSaveFile when the scene is destroyed.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using DG.Tweening;

using Algorithm;
using InterfaceClass;
using UnityEngine.SceneManagement;

/// <summary>
/// Most members use the UI references and settings items that Start assigns, so they expect Start
/// to have run first.
/// </summary>
public class GameManager2321 : MonoBehaviour,IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl,IAutoSaveCtrl,ISelectedCtrl
{
    /// <summary>
    /// popContainer中的元素，包括提示标题、开关
    /// </summary>
    InterfaceClass.PopContainerItem[] popItems;

    /// <summary>
    /// 输出结果文本: 小结果
    /// </summary>
    private Text resultLb;

    /// <summary>
    /// Scene key "2321". It names the XML layout under Xmls/, the Type attribute of saved files and
    /// the auto-save file name.
    /// </summary>
    private string currentName;

    #region 公有变量
    /// <summary>
    /// Current display mode. setSceneMode and the extend and shrink handlers change it, and the
    /// settings handlers read it to decide what to rebuild.
    /// </summary>
    private SceneMode m_mode;
    /// <summary>
    /// Plain accessor: assigning mode does not touch the UI; only setSceneMode and the button
    /// handlers do that.
    /// </summary>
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

    /// <summary>
    /// 图片文件名
    /// </summary>
    private Sprite[] sprites;

    /// <summary>
    /// 横向点集合
    /// </summary>
    private TraversePoint[] points;

    #region 保存读取参数
    /// <summary>
    /// Written into the TypeStr attribute of both manual and automatic saves; nothing in this class
    /// assigns it.
    /// </summary>
    private string m_typeStr;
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
    /// <summary>
    /// Written only into manual saves as SpriteStr; autoSaveFile leaves it out.
    /// </summary>
    private string m_spriteStr;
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
    public bool isAutoFileExist
    {
        get
        {
            // Same fixed path that autoSaveFile writes and autoLoadFile reads.
            string path = UnityEngine.Application.persistentDataPath + "/Auto" + "/" + currentName + ".xml";
            if (System.IO.File.Exists(path))
            {
                return true;
            }
            return false;
        }
    }
    #endregion

    private List<GameObject> m_selectedItems;
    public List<GameObject> selectedItems
    {
        get
        {
            return m_selectedItems;
        }
        set
        {
            m_selectedItems = value;
        }
    }
    #endregion

    #region 访问
    /// <summary>
    /// 当前横点对应的竖元素
    /// </summary>
    private TraverseVItems currentVItems
    {
        get
        {
            // Vertical items of the selected point, held statically by TraverseHItem; this can be
            // null, which destroyContent1 checks for.
            return TraverseHItem.currentVItems;
        }
    }

    /// <summary>
    /// 单独制定是因为方便在Mode中设置水平滚动条的滚动值
    /// </summary>
    private ScrollRect scrollRect;
    /// <summary>
    /// Shown and attached to scrollRect only in big-result mode, where the wide table scrolls
    /// sideways.
    /// </summary>
    private Scrollbar horizontalBar;
    /// <summary>
    /// Content holds the input fields of the selected point, Content2 the small result rows and
    /// Content3 the wide result rows; each mode activates one and deactivates the other two.
    /// </summary>
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;

    /// <summary>
    /// 控制横向内容的移动距离
    /// </summary>
    private Transform horizontalContent;

    private Button calculateBtn;
    private Button addBtn;
    /// <summary>
    /// Icon of the shared bottom button, swapped among the three sprites as the button changes
    /// role.
    /// </summary>
    private Image addBtnImage;

    private int pointsCount
    {
        get
        {
            // Follows the shared list directly, so the count changes the moment an item is
            // inserted or removed.
            return hItems.Count;
        }
    }

    /// <summary>
    /// Header cell of the turning-angle column in the wide table; it shows left or right according
    /// to SettingParas.isTraverseLeft.
    /// </summary>
    private Text  traverseAngleLb;
    #endregion

    #region 算法相关
    /// <summary>
    /// 指定了计算类型（网型和等级）后确定的计算类
    /// </summary>
    private TraverseCalculation cal;

    /// <summary>
    /// Filled by cal.calculate(). outputResultLb reads indices 0 to 4 as total length, fx, fy, f
    /// and relative closure T.
    /// </summary>
    private double[] outputs;

    #endregion

    private List<TraverseHItem > hItems
    {
        get
        {
            // Backed by the static TraverseVItems.hItems, so replacing the list here also replaces
            // the list that class sees.
            return TraverseVItems.hItems;
        }
        set
        {
            // The old list is emptied before it is replaced, so any other holder of that list sees
            // it empty.
            if (TraverseVItems.hItems != null)
            {
                TraverseVItems.hItems.Clear();
            }
            TraverseVItems.hItems = value;
        }
    }
    #region Unity调用函数
    // Use this for initialization
    void Start()
    {
        Umeng.Analytics.Event("单定向附合导线");

        // Creating a new list clears whatever a previous scene left in the static field, and the
        // static TraverseHItem counter restarts at zero.
        hItems = new List<TraverseHItem>();
        TraverseHItem.Count = 0;

        currentName = "2321";

        // Bottom-button icons: 0 in input mode, where the button adds a point; 1 in small-result
        // mode, where it widens the table; 2 in big-result mode, where it shrinks the table back.
        sprites = new Sprite[3];
        sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
        sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
        sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");

        // Every reference is found by path under Canvas/MainContainer. A renamed child makes Find
        // return null, and the GetComponent call that follows then throws.
        Transform tf = GameObject.Find("Canvas/MainContainer").transform;
        scrollRect = tf.Find("ScrollRect").GetComponent<ScrollRect>();
        horizontalBar = tf.Find("HorizontalBar").GetComponent<Scrollbar>();
        verticalContent1 = tf.Find("ScrollRect/Content").transform as RectTransform;
        verticalContent2 = tf.Find("ScrollRect/Content2").transform as RectTransform;
        verticalContent3 = tf.Find("ScrollRect/Content3").transform as RectTransform;
        // Input items of the selected point are placed in the first vertical container.
        TraverseHItem.setVerticalContent(verticalContent1);

        horizontalContent = tf.Find("BottomContainer/ScrollRect/Content").transform;
        calculateBtn = tf.Find("CalculateBtn").GetComponent<Button>();
        addBtn = tf.Find("BottomContainer/Button").GetComponent<Button>();
        addBtnImage = tf.Find("BottomContainer/Button/Image").GetComponent<Image>();
        resultLb = tf.Find("BottomContainer/ResultLb").GetComponent<Text>();

        // Builds the scene's static layout from Xmls/2321.
        GameSceneFactory.createGameScene("Xmls/" + currentName);

        //从主场景里带过来文件信息，则读取文件
        if (SettingParas.fileName != string.Empty)
        {
            // A file chosen in the main scene takes priority. loadFile writes traverseAngleLb, so
            // that label must already be assigned by setInstructElements.
            loadFile(SettingParas.fileName);
        }
        else if (!SettingParas.isAutoSave || !isAutoFileExist)
        {
            // A blank route is built only when auto-save is off or has no file yet. If auto-save
            // is on and its file exists, no points are created here; autoLoadFile uses popItems,
            // so it can fill the list only after popItems is set below.
            createNewFile();
        }

        addBtn.onClick.AddListener(addBtnClicked);

        
        // Settings items by index: 0 unit display, 1 sexagesimal angles, 2 turning-angle side (0
        // left, 1 right), 3 decimal places, 4 the T_allow value.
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
        popItems[4].setElement(SettingParas.T_allow + "");
        popItems[4].addListener(settingsInputs2Ended);
    }
    #endregion

    #region 菜单按钮和计算按钮的监听函数

    /// <summary>
    /// 返回按钮的监听函数
    /// </summary>
    public void returnBtnClicked()
    {
        // In input mode, Back sets MainManager.nodeID to "232" and loads MainScene. From either
        // result mode it only returns to input mode.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "232";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
        
    }

    public void setInstructElements()
    {
        
        // Adds the wide table's title row to Content3 and keeps its second label as the
        // turning-angle header; the small table's title columns are renamed to the X and Y
        // coordinates.
        GameObject bigTitle = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigTTitle2"));
        bigTitle.transform.SetParent(verticalContent3, false);
        traverseAngleLb = bigTitle.transform.Find("Label2").GetComponent<Text>();
        setTraverseAngleLb();
        GameObject smallTitle = verticalContent2.Find("SmallTitle").gameObject;
        smallTitle.transform.Find("Label2").GetComponent<Text>().text = "X坐标";
        smallTitle.transform.Find("Label3").GetComponent<Text>().text = "Y坐标";
    }
    #endregion
    #region 计算按钮的监听函数

    /// <summary>
    /// 计算按钮的监听函数
    /// </summary>
    public void calculateBtnClicked()
    {
        // Commits the visible inputs into the selected point's data before the points are copied.
        currentVItems.setTraversePoint();

        // points is rebuilt on every calculation and is later read by the result rows, in the same
        // order as hItems.
        points = new TraversePoint[pointsCount];
        for (int i = 0; i < pointsCount; i++)
        {
            points[i] = hItems[i].point.Clone();
            //如果不选择是国家坐标系，则交换X,Y
            if (!SettingParas.isXYInChina)
            {
                // Example: X=3500, Y=200 becomes X=200, Y=3500 in the copy handed to the
                // calculation.
                double temp = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = temp;
            }
        }

        // The turning-angle side is passed in. The mode switch then builds the small result rows
        // and writes the summary from outputs.
        cal = new TraverseCalculation(TraverseRouteType.joinStartOriented, points, SettingParas.isTraverseLeft);
        outputs = cal.calculate();
        setSceneMode(SceneMode.SmallResultOutput);
    }
    #endregion
    #region 按钮监听事件
    /// <summary>
    /// 添加按钮
    /// </summary>
    private void addBtnClicked()
    {
        // New points are type 3 and go just before the last point. With types 1,2,3,9 the insert
        // index is 3, giving 1,2,3,3,9. The new dot was appended last by addHorizontalItem, so it
        // is moved to sibling index 5-2=3 to match its list position.
        TraverseHItem newItem = new TraverseHItem(3, addHorizontalItem());
        hItems.Insert(pointsCount - 1, newItem);
        newItem.toggle.transform.SetSiblingIndex(pointsCount - 2);
        newItem.toggle.isOn = true;

        //当节点超过5个的时候 ， 位移
        if (pointsCount > 5)
        {
            // This runs only from the sixth point on, so the first additions leave the bar in
            // place.
            RectTransform content = horizontalContent as RectTransform;
            // Each added point moves the bar left by one dot, 160 units.
            content.position = new Vector3(content.position.x - 160, content.position.y, content.position.z);
        }
    }
    /// <summary>
    /// 放大和收缩
    /// </summary>
    public void extendBtnClicked()
    {
        // Listeners are cleared before the new one is added so the bottom button has only one role
        // at a time.
        mode = SceneMode.BigResultOutput;

        addBtnImage.sprite = sprites[2];
        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(shrinkBtnClicked);
        horizontalBar.gameObject.SetActive(true);

        // Input and small containers are cleared before Content3 is filled. The rows read points,
        // so calculateBtnClicked must have run; typeIndex lines up with points[i] because points
        // was copied from hItems in order.
        destroyContent1();
        destroyContent2();
        verticalContent3.gameObject.SetActive(true);

        scrollRect.horizontal = true;
        scrollRect.horizontalScrollbar = horizontalBar;
        scrollRect.content = verticalContent3;

        for (int i = 0; i < pointsCount; i++)
        {
            ResultItem ri = new ResultItem(addBigResultItem(), 10);
            ri.setLabelForBigResult2(hItems[i].typeIndex, points[i]);
        }

    }
    /// <summary>
    /// 放大和收缩
    /// </summary>
    public void shrinkBtnClicked()
    {
        // Mirror of extendBtnClicked: the button becomes "extend", horizontal scrolling is turned
        // off, and one small row per point is added to Content2.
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
            ResultItem ri = new ResultItem(addSmallResultItem(), 3);
            ri.setLabelForSmallResult(points[i]);
        }
    }
    #endregion
    #region 参数设置选项监听函数
    /// <summary>
    /// In input mode only the unit labels change. In a result mode the current table is rebuilt.
    /// Content2 is emptied first because shrinkBtnClicked clears only Content1 and Content3 and
    /// would otherwise add a second set of rows.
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

    /// <summary>
    /// Same pattern as the unit toggle: the input fields change angle format in place, and a result
    /// table is emptied and rebuilt with the new format.
    /// </summary>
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
        // Outside input mode the change is refused and the control is set back, e.g. a pick of 1
        // is reset to 0.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            // The listener is detached while the control is set back, so the revert cannot call
            // this handler again.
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
            return;
        }
        // In input mode, 0 means left and 1 means right, and the wide-table header follows the
        // choice.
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
    /// Accepts only whole numbers from 0 to 10. "4" is stored and any result table is rebuilt; "12"
    /// is rejected and the field is reset; non-numeric text is ignored with no message and no
    /// reset.
    /// </summary>
    private void settingsInputs1Ended(string valueStr)
    {
        int result = 0;
        if (int.TryParse(valueStr, out result))
        {
            if (result >= 0 && result <= 10)
            {
                SettingParas.Decimal = result;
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
                popItems[3].setElement("" + SettingParas.Decimal);
            }
        }
    }

    /// <summary>
    /// T_allow can change only in input mode and must be above 0, since outputResultLb divides 1 by
    /// it. "0" or "-5" are rejected and the field is reset; text that does not parse is ignored.
    /// </summary>
    private void settingsInputs2Ended(string valueStr)
    {
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement("" + SettingParas.T_allow);
            return;
        }
        double result = 0;
        if (double.TryParse(valueStr, out result))
        {
            if (result > 0)
            {
                SettingParas.T_allow = result;
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[4].setElement("" + SettingParas.T_allow);
            }
        }
    }
    #endregion
    #region 一些外界参数变化引起的变化
    /// <summary>
    /// 设置转折角Label的值
    /// </summary>
    private void setTraverseAngleLb()
    {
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
    /// 删除当前横点和它对应的竖元素物体
    /// </summary>
    public void deleteCurrentHItem()
    {
        // Index of the first selected dot. If none is on, the loop ends with index equal to the
        // point count.
        int index = 0;
        foreach(TraverseHItem temp in hItems)
        {
            if(temp.toggle.isOn)
            {
                break;
            }
            else
            {
                index++;
            }
        }
        if(index < 0)
        {
            index = 0;
        }
        // Selection moves to the previous point before the selected one is destroyed and removed.
        // hItems[index - 1] then requires index to be at least 1, so the selected point has to
        // come after the first.
        hItems[index].toggle.isOn = false;
        hItems[index - 1].toggle.isOn = true;
        hItems[index].destroy();
        hItems.RemoveAt(index);
    }

    /// <summary>
    /// 设置绘图界面
    /// </summary>
    /// <param name="newMode"></param>
    private void setSceneMode(SceneMode newMode)
    {
        mode = newMode;
        switch (mode)
        {
            // Input mode clears both result containers and restores the add button and the
            // calculate button. Scrolling becomes vertical only, the dot bar is shown again, and
            // the first point is selected.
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
            // The current dot is turned off before shrinkBtnClicked destroys the input items. Then
            // the small rows are built and the summary label is written.
            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);

                //为了隐藏use dot , 初始化横向容器
                horizontalContent.parent.gameObject.SetActive(false);

                currentVItems.hItem.toggle.isOn = false;
                shrinkBtnClicked();
                outputResultLb();
                break;
            // Only the table is rebuilt. The calculate button and the summary label keep the state
            // set by small-result mode.
            case SceneMode.BigResultOutput:
                extendBtnClicked();
                break;
        }
    }



    /// <summary>
    /// 计算完成后相关变量的变化
    /// </summary>
    private void outputResultLb()
    {
        resultLb.text = "线路名：单定向附合导线控制测量";
        resultLb.text += "\n导线全长[D]：" + MathTools.SimplifyRoundStr(outputs[0]) + "m";
        resultLb.text += "\nfx=" + MathTools.SimplifyRoundStr(outputs[1]) + "m"
            + " fy=" + MathTools.SimplifyRoundStr(outputs[2]) + "m"
            + " f=" + MathTools.SimplifyRoundStr(outputs[3]) + "m";
        string alertStr = string.Empty;
        // The limit shown is 1/T_allow, e.g. 0.00025 for T_allow 4000. When cal.isTInRange fails,
        // the line uses ">" and is passed through SettingParas.alertStr.
        if (cal.isTInRange(outputs))
        {
            resultLb.text += "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[4]) + " < " + MathTools.FractionStr(1 / SettingParas.T_allow);
        }
        else
        {
            alertStr = "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[4]) + " > " + MathTools.FractionStr(1 / SettingParas.T_allow);
            resultLb.text += SettingParas.alertStr(alertStr);
        }
    }
    /// <summary>
    /// 添加 向水平滚动容器中添加横点
    /// </summary>
    /// <returns></returns>
    public GameObject addHorizontalItem()
    {
        // Each dot is loaded from Resources and appended as the last child of the horizontal
        // content; addBtnClicked moves it afterwards.
        GameObject tObj = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Others/DotToggleItem"));
        tObj.transform.SetParent(horizontalContent, false);
        return tObj;
    }

    /// <summary>
    /// 添加小结果容器的item
    /// </summary>
    /// <returns></returns>
    public GameObject addSmallResultItem()
    {
        // One row per point, appended to Content2 after any rows already there.
        GameObject tObj = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/SmallHLabelItem"));
        tObj.transform.SetParent(verticalContent2, false);
        return tObj;
    }

    /// <summary>
    /// 添加大结果容器的item
    /// </summary>
    /// <returns></returns>
    public GameObject addBigResultItem()
    {
        // One wide row per point, appended to Content3 after the title row.
        GameObject tObj = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/BigResultIems/BigTLabelItem2"));
        tObj.transform.SetParent(verticalContent3, false);
        return tObj;
    }

    /// <summary>
    /// 完成后的竖向容器ResultContainer1的清除
    /// </summary>
    private void destroyContent1()
    {
        // No point may be selected, for example after the small-result switch turns the current
        // dot off.
        if(currentVItems != null)
        {
            currentVItems.destroy();
        }
        verticalContent1.gameObject.SetActive(false);
    }

    /// <summary>
    /// 完成后的竖向容器ResultContainer2的清除
    /// </summary>
    private void destroyContent2()
    {
        // The loop starts at 1, so child 0 is kept. Unity's Destroy takes effect at the end of the
        // frame, so childCount does not shrink during the loop.
        for (int indexH = 1; indexH < verticalContent2.childCount; indexH++)
        {
            GameObject itemObj = verticalContent2.GetChild(indexH).gameObject;
            GameObject.Destroy(itemObj);
        }
        verticalContent2.gameObject.SetActive(false);
    }

    /// <summary>
    /// 完成后的竖向容器ResultContainer3的清除
    /// </summary>
    private void destroyContent3()
    {
        // Same as destroyContent2 for the wide table: child 0 is kept and every later row is
        // destroyed at the end of the frame.
        for (int indexH = 1; indexH < verticalContent3.childCount; indexH++)
        {
            GameObject itemObj = verticalContent3.GetChild(indexH).gameObject;
            GameObject.Destroy(itemObj);
        }
        verticalContent3.gameObject.SetActive(false);
    }
    #endregion
    #region 销毁时要做的清理工作 场景ctrl切换成主场景
    void OnDestroy()
    {
        // autoSaveFile reads the shared static items, so it runs before clearResources releases
        // them.
        autoSaveFile();

        TraverseHItem.clearResources();
        TraverseVItems.clearResources();
    }
    #endregion
    #region 文件的保存和读取
    public void saveFile(string fileName)
    {
        // Commits the visible inputs so the selected point's latest values are saved.
        currentVItems.setTraversePoint();

        XmlDocument xmlD = new XmlDocument();
        //获取当前时间,保证文件名字不一样
        string timestamp = System.DateTime.Now.ToFileTime().ToString();

        // The FileTime stamp keeps each manual save under its own path, while the user's chosen
        // name is stored only in the FileName attribute.
        string savePath = UnityEngine.Application.persistentDataPath + "//" + currentName + "." + timestamp + ".xml";

        XmlElement rootElem = xmlD.CreateElement("SaveFile");
        rootElem.SetAttribute("FileName", fileName);
        rootElem.SetAttribute("Type", currentName);
        rootElem.SetAttribute("TypeStr", m_typeStr);
        rootElem.SetAttribute("SpriteStr", m_spriteStr);
        rootElem.SetAttribute("Date", timestamp);
        rootElem.SetAttribute("Scene", "GameScene_Surveying");
        rootElem.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());

        xmlD.AppendChild(rootElem);


        // One Item element per point, in list order. loadFile reads these back as the root's child
        // nodes in the same order.
        foreach (TraverseHItem temp in hItems)
        {
            XmlElement itemElem = xmlD.CreateElement("Item");

            itemElem.SetAttribute("TypeIndex", temp.typeIndex.ToString());
            //保存实际坐标和距离
            itemElem.SetAttribute("ID", temp.point.id);
            itemElem.SetAttribute("X", temp.point.actualCor.x.ToString());
            itemElem.SetAttribute("Y", temp.point.actualCor.y.ToString());
            itemElem.SetAttribute("Distance", temp.point.distance.ToString());
            itemElem.SetAttribute("TraverseAngle", temp.point.traverseAngle.ToString());
            itemElem.SetAttribute("Azimuth", temp.point.azimuth.ToString());
            rootElem.AppendChild(itemElem);
        }
        xmlD.Save(savePath);
        new InterfaceClass.AlertContainer("文件保存成功", false);
    }

    public void loadFile(string fileName)
    {
        XmlDocument xmlD = new XmlDocument();
        // With no resolver, external DTDs and entities in the file are not fetched.
        xmlD.XmlResolver = null;
        // fileName is appended directly to persistentDataPath, so it must begin with a path
        // separator.
        string readPath = UnityEngine.Application.persistentDataPath + fileName;
        xmlD.Load(readPath);

        XmlNode rootNode = xmlD.SelectSingleNode("SaveFile");
        XmlNodeList itemNodes = rootNode.ChildNodes;

        // A file without this attribute leaves the current side setting unchanged.
        if (rootNode.Attributes["IsTraverseLeft"] != null)
        {
            // bool.ToString writes "True" or "False", which matches this comparison.
            if (rootNode.Attributes["IsTraverseLeft"].Value == "True")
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
        // Assigning a new list empties the previous one. Each child of the root becomes one point,
        // and at least one Item is needed because hItems[0] is used below.
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }

        new InterfaceClass.AlertContainer("文件已加载成功", false);

        // Shows the input items of the first point.
        hItems[0].addVItems();
        
    }
    public void autoSaveFile()
    {
        // Does nothing unless auto-save is on, so OnDestroy writes no file in that case.
        if(!SettingParas.isAutoSave)
        {
            return;
        }

        currentVItems.setTraversePoint();

        XmlDocument xmlD = new XmlDocument();
        string timestamp = System.DateTime.Now.ToFileTime().ToString();
        string dir = UnityEngine.Application.persistentDataPath + "/Auto";
        // One fixed file per scene, overwritten on every auto-save; the Auto directory is created
        // on first use. Unlike saveFile, it writes no FileName or SpriteStr attribute and shows no
        // alert.
        string autoPath = dir + "/" + currentName + ".xml";
        if(!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        XmlElement rootElem = xmlD.CreateElement("SaveFile");
        rootElem.SetAttribute("Type", currentName);
        rootElem.SetAttribute("TypeStr", m_typeStr);
        rootElem.SetAttribute("Date", timestamp);
        rootElem.SetAttribute("Scene", "GameScene_Surveying");
        rootElem.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlD.AppendChild(rootElem);
        foreach (TraverseHItem temp in hItems)
        {
            XmlElement itemElem = xmlD.CreateElement("Item");

            itemElem.SetAttribute("TypeIndex", temp.typeIndex.ToString());
            itemElem.SetAttribute("ID", temp.point.id);
            itemElem.SetAttribute("X", temp.point.actualCor.x.ToString());
            itemElem.SetAttribute("Y", temp.point.actualCor.y.ToString());
            itemElem.SetAttribute("Distance", temp.point.distance.ToString());
            itemElem.SetAttribute("TraverseAngle", temp.point.traverseAngle.ToString());
            itemElem.SetAttribute("Azimuth", temp.point.azimuth.ToString());
            rootElem.AppendChild(itemElem);
        }
        xmlD.Save(autoPath);
    }

    //自动载入 ， 读取文件后不创建新文件
    public void autoLoadFile()
    {
        XmlDocument xmlD = new XmlDocument();
        xmlD.XmlResolver = null;

        string autoPath = UnityEngine.Application.persistentDataPath + "/Auto" + "/" + currentName + ".xml";
        xmlD.Load(autoPath);

        XmlNode rootNode = xmlD.SelectSingleNode("SaveFile");
        XmlNodeList itemNodes = rootNode.ChildNodes;
        if (rootNode.Attributes["IsTraverseLeft"] != null)
        {
            if (rootNode.Attributes["IsTraverseLeft"].Value == "True")
            {
                SettingParas.isTraverseLeft = true;
            }
            else
            {
                SettingParas.isTraverseLeft = false;
            }
            // Syncs the settings control (0 left, 1 right) rather than the column header that
            // loadFile updates.
            popItems[2].setElement(SettingParas.isTraverseLeft ? 0 : 1);
        }
        int count = itemNodes.Count;
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }
        new InterfaceClass.AlertContainer("文件已加载成功", false);
        hItems[0].addVItems();
    }
    /// <summary>
    /// 创建一个未保存的新文件
    /// </summary>
    public void createNewFile()
    {
        // A blank route has four points, of types 1, 2, 3 and 9; addBtnClicked later inserts
        // type-3 points before the last one.
        TraverseHItem temp = new TraverseHItem(1, addHorizontalItem());
        hItems.Add(temp);

        TraverseHItem temp2 = new TraverseHItem(2, addHorizontalItem());
        hItems.Add(temp2);

        temp2 = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(temp2);

        temp2 = new TraverseHItem(9, addHorizontalItem());
        hItems.Add(temp2);

        // Shows the input items of the first point.
        hItems[0].addVItems();
    }
    #endregion
}

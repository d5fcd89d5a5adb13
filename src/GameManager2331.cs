/*
 * Runs a Unity scene where the user enters a row of traverse points, supplies an assumed starting
 * azimuth, and then views the computed coordinates. Start finds the controls and builds the scene
 * from its XML layout. It then loads a saved file or creates a three-point default, and binds the
 * settings pop-up to the static SettingParas values. The point list lives in the static
 * TraverseVItems.hItems, which is shared with TraverseHItem, and each entry owns a dot toggle in
 * the bottom strip. calculate clones the entered points, runs TraverseCalculation and switches to
 * result mode, where setSceneMode, extendBtnClicked and shrinkBtnClicked choose which of three
 * vertical containers the scroll view shows and rebind the single add button. Points and the turn
 * side are written to XML, either under a timestamped name or to a fixed auto-save path from
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Algorithm;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Xml;
using System.IO;

using InterfaceClass;

// 无定向附合导线
public class GameManager2331 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl, IAutoSaveCtrl, ISelectedCtrl
{
    // 界面参数设置
    private PopContainerItem[] popItems;

    // 结果输出模式下 用于输出最终计算结果
    private Text resultLb;



    // 自己的基本信息
    private string currentName;
    /// <summary>
    /// Backing field for mode. setSceneMode writes it and then reconfigures the UI, while
    /// extendBtnClicked and shrinkBtnClicked only set the value.
    /// </summary>
    SceneMode m_mode;
    public SceneMode mode
    {
        get { return m_mode; }
        set
        {
            m_mode = value;
        }
    }
    // 四个关键按钮的图片数组
    private Sprite[] sprites;

    /// <summary>
    /// Clones built by calculate; both result views index them alongside hItems, so they are null
    /// until a calculation has run.
    /// </summary>
    private TraversePoint[] points;


    // 场景回退后保存状态
    private string m_typeStr;
    /// <summary>
    /// Written into the root attributes of saved files; nothing in this class assigns it or
    /// spriteStr.
    /// </summary>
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
    /// <summary>
    /// Checks persistentDataPath/Auto/&lt;currentName&gt;.xml, the same path autoSaveFile writes
    /// and autoLoadFile reads, so currentName must be set before this is read, as Start does.
    /// </summary>
    public bool isAutoFileExist
    {
        get
        {
            string path = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
            if (File.Exists(path))
            {
                return true;
            }
            return false;
        }
    }


    // 从测图模式携带的数据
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




    // 父类容器相关
    private TraverseVItems currentVItems
    {
        // Reads a static on TraverseHItem, so this scene and the item classes share one current
        // panel instead of this class holding its own reference.
        get
        {
            return TraverseHItem.currentVItems;
        }
    }
    private int pointsCount
    {
        get
        {
            // Derived from the shared list, so it changes at once when items are inserted or
            // removed.
            return hItems.Count;
        }
    }
    private List<TraverseHItem> hItems
    {
        get
        {
            return TraverseVItems.hItems;
        }
        // The old list is cleared before it is replaced, so anything still holding the previous
        // reference sees it empty.
        set
        {
            if (TraverseVItems.hItems != null)
            {
                TraverseVItems.hItems.Clear();
            }
            TraverseVItems.hItems = value;
        }
    }
    private ScrollRect scrollRect;
    private Scrollbar horizontalBar;
    private RectTransform verticalContent1;
    private RectTransform verticalContent2;
    private RectTransform verticalContent3;
    private Transform horizontalContent;
    // 转折角文本
    private Text traverseAngleLb;


    // 3个按钮
    private Button calculateBtn;
    private Button addBtn;
    private Image addBtnImage;


    // 计算相关
    private TraverseCalculation cal;
    private double[] outputs;
    private double azimuth;

    // Start is called before the first frame update
    void Start()
    {
        Umeng.Analytics.Event("无定向附合导线");

        // 清空父类相关的静态变量
        hItems = new List<TraverseHItem>();
        // Together with the list reset above, this clears static state that would otherwise carry
        // items over from a previous visit to the scene.
        TraverseHItem.Count = 0;

        // 获取与本场景id相关的 所有数控件
        currentName = "2331";

        // 加载专用小图
        sprites = new Sprite[3];
        {
            // 【加载资源文件中的Sprite】
            sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
            sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
            sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");
        }

        // 获取控件
        {
            // Every lookup is a path under Canvas/MainContainer; if a child is renamed, Find
            // returns null and the chained GetComponent throws.
            var transform = GameObject.Find("Canvas/MainContainer").transform;
            // 滚动滑窗
            scrollRect = transform.Find("ScrollRect").GetComponent<ScrollRect>();
            horizontalBar = transform.Find("HorizontalBar").GetComponent<Scrollbar>();
            // 纵向容器
            verticalContent1 = transform.Find("ScrollRect/Content").transform as RectTransform;
            verticalContent2 = transform.Find("ScrollRect/Content2").transform as RectTransform;
            verticalContent3 = transform.Find("ScrollRect/Content3").transform as RectTransform;
            // Item panels are created in the first container, so this has to run before loadFile
            // or createNewFile builds any TraverseHItem.
            TraverseHItem.setVerticalContent(verticalContent1);
            // 横向容器区
            horizontalContent = transform.Find("BottomContainer/ScrollRect/Content").transform;
            // 3个按钮
            calculateBtn = transform.Find("CalculateBtn").GetComponent<Button>();
            addBtn = transform.Find("BottomContainer/Button").GetComponent<Button>();
            addBtnImage = transform.Find("BottomContainer/Button/Image").GetComponent<Image>();
            // 底部标个text
            resultLb = transform.Find("BottomContainer/ResultLb").GetComponent<Text>();
        }

        // 创建图片 按钮事件 等
        GameSceneFactory.createGameScene("Xmls/" + currentName);

        // 本场景从文件进入
        if (SettingParas.fileName != string.Empty)
        {
            // A non-empty SettingParas.fileName means the scene was opened from a saved file.
            // loadFile appends the name directly to persistentDataPath, so the name must carry its
            // own leading separator.
            loadFile(SettingParas.fileName);
        }
        else
        {
            if (SettingParas.isAutoSave && isAutoFileExist)
            {

            }
            else
            {
                // Without a file to open, the scene starts with the three default points.
                createNewFile();
            }
        }

        // 按钮
        addBtn.onClick.AddListener(addBtnClicked);

        // 设置时 本场景特有控件的事件
        {
            // The pop-up items come from the same XML as the scene, so indices 0 to 4 follow its
            // order: unit display, sexagesimal angles, turn side, decimals and allowed closure.
            popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
            popItems[0].setElement(SettingParas.isShowUnit);
            popItems[0].addListener(settingsToggles1Changed);

            popItems[1].setElement(SettingParas.isSexagesimalForAngle);
            popItems[1].addListener(settingsToggles2Changed);

            // Choice 0 means the turn angle is on the left and 1 on the right;
            // settingsToggles3Changed and autoLoadFile use the same mapping.
            if (SettingParas.isTraverseLeft)
            {
                popItems[2].setElement(0);
            }
            else
            {
                popItems[2].setElement(1);
            }
            popItems[2].addListener(settingsToggles3Changed);

            // Numeric settings are shown as text and only applied when editing ends.
            popItems[3].setElement("" + SettingParas.Decimal);
            // 都是结束编辑
            popItems[3].addListener(settingsInputs1Ended);

            popItems[4].setElement("" + SettingParas.T_allow);
            popItems[4].addListener(settingsInputs2Ended);
        }
    }

    // 本类专用反回按钮
    public void returnBtnClicked()
    {
        // In input mode the button leaves for the main scene after setting nodeID; in either
        // result mode it goes back to input instead.
        if (mode == SceneMode.InputData)
        {
            MainManager.nodeID = "233";
            SceneManager.LoadScene("MainScene");
        }
        else
        {
            setSceneMode(SceneMode.InputData);
        }
    }

    // 大纲存放处
    public void setInstructElements()
    {
        // 大结果 纵向标题
        var bigTitle = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTTitle3") as GameObject);
        // The big-result title row holds the turn-angle label that setting changes and file loads
        // later rewrite, so it is cached here.
        bigTitle.transform.SetParent(verticalContent3, false);
        traverseAngleLb = bigTitle.transform.Find("Label2").GetComponent<Text>();
        setTraverseAngleLb();

        // 小结果 纵向标题
        verticalContent2.transform.Find("SmallTitle/Label2").GetComponent<Text>().text = "X坐标";
        // Renames the second and third columns of the small result title to the two coordinates.
        verticalContent2.transform.Find("SmallTitle/Label3").GetComponent<Text>().text = "Y坐标";
    }

    public void calculateBtnClicked()
    {
        // The prompt for the assumed azimuth follows the angle setting: three boxes for degrees,
        // minutes and seconds, or a single decimal-degree box.
        AlertWindow aw = new AlertWindow(true);
        if (SettingParas.isSexagesimalForAngle)
        {
            aw.setElementAndAddInputs("请输入初始的假定方位角");
            aw.setLabelBigSize();

            InputField[] inputs = new InputField[3];
            for (int i = 1; i <= 3; i++)
            {
                // The boxes are named Input1 to Input3, so i runs from 1 to 3 while the array
                // index is i - 1.
                inputs[i - 1] = aw.gameObject.transform.Find("AlertWindowInputs(Clone)/Input" + i).GetComponent<InputField>();
            }

            aw.addListener2(() =>
            {
                double[] degMinSec = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    // TryParse leaves 0 for blank or unparsable text, so 45, blank, 30 is read as
                    // 45°0'30".
                    double.TryParse(inputs[i].text, out degMinSec[i]);
                }
                // Converted to radians and stored in the field before calculate reads it.
                azimuth = MathTools.Sexagesimal2Rad(degMinSec[0], degMinSec[1], degMinSec[2]);
                calculate();
            });
        }
        else
        {
            aw.setElementAndAddInput("请输入初始的假定方位角", "DecimalNumber", "°");
            aw.setLabelBigSize();

            InputField input = aw.gameObject.transform.GetComponentInChildren<InputField>();

            aw.addListener2(() =>
            {
                double degrees = 0.0;
                // Unparsable text leaves degrees at 0, so the assumed azimuth becomes zero.
                double.TryParse(input.text, out degrees);
                azimuth = MathTools.Deg2Rad(degrees);
                calculate();
            });
        }

    }
    private void calculate()
    {
        // 先循环一边，保存所输入的点
        currentVItems.setTraversePoint();

        // Each entry is cloned from its item in list order, so points[i] matches hItems[i] for the
        // result rows and the type lookup.
        points = new TraversePoint[pointsCount];
        for (int i = 0; i < pointsCount; i++)
        {
            points[i] = hItems[i].point.Clone();
            // When isXYInChina is false, each clone's x and y are swapped before the calculation;
            // for example (100, 200) becomes (200, 100).
            if (!SettingParas.isXYInChina)
            {
                double temp = points[i].actualCor.x;
                points[i].actualCor.x = points[i].actualCor.y;
                points[i].actualCor.y = temp;
            }
        }

        // Only the first point carries the assumed azimuth. The route type and the current turn
        // side are passed in with the whole array.
        points[0].azimuth = azimuth;
        cal = new TraverseCalculation(TraverseRouteType.noAspect, points, SettingParas.isTraverseLeft);
        // outputResultLb reads this array by position: 0 and 1 are azimuths, 2 and 3 are lengths,
        // and 6 is the relative closure.
        outputs = cal.calculate();

        // The mode switch builds the result list and the summary from points and outputs, so both
        // must be set before this call.
        setSceneMode(SceneMode.SmallResultOutput);
    }
    private void addBtnClicked()
    {
        var newItem = new TraverseHItem(3, addHorizontalItem());
        // pointsCount is read before the insert, so the new item lands just before the last one.
        // With 3 items it goes in at index 2 and the last point stays at the end.
        hItems.Insert(pointsCount - 1, newItem);

        // After the insert the count is 4, so the dot gets sibling index 2 and the strip order
        // matches the list order.
        newItem.toggle.transform.SetSiblingIndex(pointsCount - 2);

        newItem.toggle.isOn = true;
        // Past five points each added point shifts the bottom strip left by one dot, 160 units.
        if (pointsCount > 5)
        {
            var content = horizontalContent as RectTransform;
            content.position = new Vector3(content.position.x - 160, content.position.y, content.position.z);
        }

    }

    // 输出结果的按钮
    public void extendBtnClicked()
    {
        // Sets mode directly because setSceneMode itself calls this method for BigResultOutput.
        mode = SceneMode.BigResultOutput;

        // The add button becomes a shrink button: both its image and its only listener are
        // swapped.
        addBtnImage.sprite = sprites[2];

        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(shrinkBtnClicked);

        // 显示横向滚动条
        horizontalBar.gameObject.SetActive(true);

        // 结果容器从竖向1切换到竖向3 大结果
        destroyContent1();
        // Clearing the first and second containers leaves only the third active, and the scroll
        // view is then pointed at it.
        destroyContent2();
        verticalContent3.gameObject.SetActive(true);

        // 滑窗
        scrollRect.horizontal = true;
        scrollRect.horizontalScrollbar = horizontalBar;
        scrollRect.content = verticalContent3;

        // 最后加进去
        for (int i = 0; i < pointsCount; i++)
        {
            // One wide row is appended per point after the title row, pairing hItems[i].typeIndex
            // with points[i]. It needs a prior calculate.
            var resultItem = new ResultItem(addBigResultItem(), 12);

            // 根据坐标更新每行数据
            resultItem.setLabelForBigResult3(hItems[i].typeIndex, points[i]);
        }
    }
    public void shrinkBtnClicked()
    {
        // Mirror of extendBtnClicked. setSceneMode also enters here for SmallResultOutput.
        mode = SceneMode.SmallResultOutput;
        addBtnImage.sprite = sprites[1];

        addBtn.onClick.RemoveAllListeners();
        addBtn.onClick.AddListener(extendBtnClicked);

        // 隐藏横向滚动条
        horizontalBar.gameObject.SetActive(false);

        // 结果容器从竖向1切换到竖向2 小结果
        destroyContent1();
        // Leaves only the second container active, which then becomes the scroll content.
        destroyContent3();
        verticalContent2.gameObject.SetActive(true);

        // 滑窗
        scrollRect.horizontal = false;
        scrollRect.horizontalScrollbar = null;
        scrollRect.content = verticalContent2;

        // 最后加进去
        for (int i = 0; i < pointsCount; i++)
        {
            // Compact rows carry coordinates only, one per point in list order.
            var resultItem = new ResultItem(addSmallResultItem(), 3);

            // 根据坐标更新每行数据
            resultItem.setLabelForSmallResult(points[i]);
        }
    }

    // 设置相关
    private void settingsToggles1Changed(bool value)
    {
        // Each settings handler stores the value first, then redraws the current view. In input
        // mode the panel updates itself; in a result mode the container is cleared and rebuilt by
        // the same button handler.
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
        new AlertContainer("参数设置成功");
    }
    private void settingsToggles3Changed(int value)
    {
        // The turn side can only change during input. Because there are two choices, flipping
        // value restores the previous selection. The listener is removed around setElement so that
        // any change event it raises does not rerun this handler.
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
            return;
        }
        // 0 is left and 1 is right, both for the stored flag and for the title label.
        if (value == 0)
        {
            SettingParas.isTraverseLeft = true;
            new AlertContainer("参数设置成功，\n转折角在前进方向左侧");
            traverseAngleLb.text = "转折角(左)";
        }
        else
        {
            SettingParas.isTraverseLeft = false;
            new AlertContainer("参数设置成功，\n转折角在前进方向右侧");
            traverseAngleLb.text = "转折角(右)";
        }
    }
    private void settingsInputs1Ended(string valueStr)
    {
        int value = 0;
        // Text that is not an integer changes nothing.
        if (int.TryParse(valueStr, out value))
        {
            // Accepts 0 through 10 inclusive; for example 11 is rejected and the field is reset to
            // the stored value.
            if (value >= 0 && value <= 10)
            {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功");
                // Input mode needs no redraw here; only the result views are rebuilt.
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
    private void settingsInputs2Ended(string valueStr)
    {
        // Locked outside input mode because outputResultLb compares the current closure against
        // this value.
        if (mode != SceneMode.InputData)
        {
            new AlertContainer("请在输入数据时修改此参数", true);
            popItems[4].setElement("" + SettingParas.T_allow);
            return;
        }

        double value = 0;
        if (double.TryParse(valueStr, out value))
        {
            // Must be strictly positive because the result text shows 1 / T_allow; for example
            // 2000 passes 0.0005 to FractionStr.
            if (value > 0)
            {
                SettingParas.T_allow = value;
                new AlertContainer("参数设置成功");
            }
            else
            {
                new AlertContainer("闭合差须大于0", true);
                popItems[4].setElement("" + SettingParas.T_allow);
            }
        }
    }
    /// <summary>
    /// Called when the big title is built so its label matches the stored turn side.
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

    // 线特有的函数 删除当前选中的点
    public void deleteCurrentHItem()
    {
        // Counts the items before the first one whose dot is on, which gives the selected item's
        // index.
        int index = 0;
        foreach (var item in hItems)
        {
            if (item.toggle.isOn)
            {
                break;
            }
            index++;
        }
        if (index < 0)
        {
            index = 0;
        }

        // Selection moves to the previous item before the selected one is destroyed and removed,
        // which keeps the strip and the shared list in step.
        hItems[index].toggle.isOn = false;
        hItems[index - 1].toggle.isOn = true;
        hItems[index].destroy();
        hItems.RemoveAt(index);
    }

    private void setSceneMode(SceneMode newMode)
    {
        // Central mode switch. InputData restores the first container and the add behaviour,
        // SmallResultOutput hides the input controls and builds results, and BigResultOutput hands
        // everything to extendBtnClicked.
        mode = newMode;


        switch (mode)
        {
            case SceneMode.InputData:
                destroyContent2();
                destroyContent3();
                verticalContent1.gameObject.SetActive(true);
                // 切换按钮显示和方法
                addBtnImage.sprite = sprites[0];
                // 取消注册的所有函数
                addBtn.onClick.RemoveAllListeners();
                // 添加新的函数
                addBtn.onClick.AddListener(addBtnClicked);
                // 显示/隐藏其它
                calculateBtn.gameObject.SetActive(true);
                resultLb.gameObject.SetActive(false);
                // 滑窗
                scrollRect.horizontal = false;
                scrollRect.horizontalScrollbar = null;
                scrollRect.content = verticalContent1;
                horizontalBar.gameObject.SetActive(false);
                // The parent of horizontalContent is the bottom dot strip, which is visible only
                // in input mode.
                horizontalContent.parent.gameObject.SetActive(true);
                // 选中第一个项
                hItems[0].toggle.isOn = true;
                break;

            case SceneMode.SmallResultOutput:
                calculateBtn.gameObject.SetActive(false);
                resultLb.gameObject.SetActive(true);
                horizontalContent.parent.gameObject.SetActive(false);
                // 清空最后选择的项
                currentVItems.hItem.toggle.isOn = false;
                shrinkBtnClicked();
                // Runs after the list is rebuilt, so the label shows alongside the fresh rows.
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
        resultLb.text = "线路名：" + "无定向附合导线控制测量";

        // 警告文本
        string alertStr = string.Empty;

        if (SettingParas.isSexagesimalForAngle)
        {
            // Both azimuths are formatted according to the angle setting, the same as the input
            // prompt.
            resultLb.text += "\n闭合边方位角α：" + MathTools.Rad2SexagesimalDegStr(outputs[0]);
            resultLb.text += "\n假定闭合边方位角α：" + MathTools.Rad2SexagesimalDegStr(outputs[1]);
        }
        else
        {
            resultLb.text += "\n闭合边方位角α：" + MathTools.Rad2DegStr(outputs[0], true);
            resultLb.text += "\n假定闭合边方位角α：" + MathTools.Rad2DegStr(outputs[1], true);
        }
        resultLb.text += "\n闭合边长L：" + MathTools.SimplifyRoundStr(outputs[2]) + "m";
        resultLb.text += "\n假定闭合边长L'：" + MathTools.SimplifyRoundStr(outputs[3]) + "m";

        // isTInRange decides pass or fail. On failure the closure line is wrapped by
        // SettingParas.alertStr instead of being appended plainly.
        if (cal.isTInRange(outputs))
        {
            resultLb.text += "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[6]) + " < " + MathTools.FractionStr(1 / SettingParas.T_allow);
        }
        else
        {
            alertStr = "\n导线全长相对闭合差T：" + MathTools.FractionStr(outputs[6]) + " > " + MathTools.FractionStr(1 / SettingParas.T_allow);
            resultLb.text += SettingParas.alertStr(alertStr);
        }
    }
    public GameObject addHorizontalItem()
    {
        var go = Instantiate(Resources.Load("Prefabs/Others/DotToggleItem") as GameObject);
        // Passing false for worldPositionStays lets the dot take the strip's layout instead of
        // keeping its prefab position; the two result-row helpers below do the same.
        go.transform.SetParent(horizontalContent, false);
        return go;
    }
    public GameObject addSmallResultItem()
    {
        var go = Instantiate(Resources.Load("Prefabs/BigResultIems/SmallHLabelItem") as GameObject);
        go.transform.SetParent(verticalContent2, false);
        return go;
    }
    public GameObject addBigResultItem()
    {
        var go = Instantiate(Resources.Load("Prefabs/BigResultIems/BigTLabelItem3") as GameObject);
        go.transform.SetParent(verticalContent3, false);
        return go;
    }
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
        // Starts at 1 to keep child 0, the title row. Unity's Destroy takes effect after the
        // frame, so childCount and the indices do not shift during the loop.
        for (int i = 1; i < verticalContent2.childCount; i++)
        {
            GameObject go = verticalContent2.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent2.gameObject.SetActive(false);
    }
    private void destroyContent3()
    {
        // Same rule as destroyContent2: the big title at child 0 survives and only result rows go.
        for (int i = 1; i < verticalContent3.childCount; i++)
        {
            GameObject go = verticalContent3.GetChild(i).gameObject;
            Destroy(go);
        }
        verticalContent3.gameObject.SetActive(false);
    }
    private void OnDestroy()
    {
        // Auto-save runs before the statics are cleared because it reads hItems and currentVItems.
        autoSaveFile();
        TraverseHItem.clearResources();
        TraverseVItems.clearResources();
    }

    // Save相关
    public void saveFile(string fileName)
    {
        // Pushes the visible panel's edits into its point so the file matches what is on screen.
        currentVItems.setTraversePoint();


        XmlDocument xmlDoc = new XmlDocument();
        string timestamp = DateTime.Now.ToFileTime().ToString();
        // The name is the scene id plus a FileTime tick count, so each manual save makes a new
        // file. The user's name is stored only in the FileName attribute.
        string filePath = Application.persistentDataPath + "//" + currentName + "." + timestamp + ".xml";

        XmlElement rootElem = xmlDoc.CreateElement("SaveFile");
        rootElem.SetAttribute("FileName", fileName);
        rootElem.SetAttribute("Type", currentName);
        rootElem.SetAttribute("TypeStr", m_typeStr);
        rootElem.SetAttribute("SpriteStr", m_spriteStr);
        rootElem.SetAttribute("Date", timestamp);
        rootElem.SetAttribute("Scene", "GameScene_Surveying");
        // bool.ToString gives "True" or "False", which is the exact string loadFile tests for.
        rootElem.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(rootElem);

        // One Item per point in list order; loading rebuilds the traverse in this same order.
        foreach (var hItem in hItems)
        {
            XmlElement itemElem = xmlDoc.CreateElement("Item");
            itemElem.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            itemElem.SetAttribute("ID", hItem.point.id);
            itemElem.SetAttribute("X", hItem.point.actualCor.x.ToString());
            itemElem.SetAttribute("Y", hItem.point.actualCor.y.ToString());
            itemElem.SetAttribute("Distance", hItem.point.distance.ToString());
            itemElem.SetAttribute("TraverseAngle", hItem.point.traverseAngle.ToString());
            itemElem.SetAttribute("Azimuth", hItem.point.azimuth.ToString());
            rootElem.AppendChild(itemElem);
        }

        xmlDoc.Save(filePath);
        new AlertContainer("文件保存成功");
    }
    public void loadFile(string fileName)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while loading.
        xmlDoc.XmlResolver = null;
        string filePath = Application.persistentDataPath + fileName;
        xmlDoc.Load(filePath);

        var rootNode = xmlDoc.SelectSingleNode("SaveFile");
        // Every child of the root becomes a point in document order.
        var itemNodes = rootNode.ChildNodes;

        // A file without this attribute leaves the current turn side unchanged.
        if (rootNode.Attributes["IsTraverseLeft"] != null)
        {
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

        // Assigning through the property clears the list built before.
        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }

        new AlertContainer("文件已加载成功");
        // The first item builds its vertical panel once all items exist.
        hItems[0].addVItems();
    }

    public void autoSaveFile()
    {
        // Does nothing when auto-save is off, so OnDestroy then leaves no file.
        if (!SettingParas.isAutoSave)
        {
            return;
        }

        currentVItems.setTraversePoint();


        XmlDocument xmlDoc = new XmlDocument();
        string timestamp = DateTime.Now.ToFileTime().ToString();
        string dirPath = Application.persistentDataPath + "/Auto";
        // The path is fixed per scene, so each auto-save overwrites the previous one. Unlike
        // saveFile, it omits FileName and SpriteStr.
        string filePath = dirPath + "/" + currentName + ".xml";

        // XmlDocument.Save does not create folders, so the Auto directory is made first.
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        XmlElement rootElem = xmlDoc.CreateElement("SaveFile");
        rootElem.SetAttribute("Type", currentName);
        rootElem.SetAttribute("TypeStr", m_typeStr);
        rootElem.SetAttribute("Date", timestamp);
        rootElem.SetAttribute("Scene", "GameScene_Surveying");
        rootElem.SetAttribute("IsTraverseLeft", SettingParas.isTraverseLeft.ToString());
        xmlDoc.AppendChild(rootElem);

        foreach (var hItem in hItems)
        {
            XmlElement itemElem = xmlDoc.CreateElement("Item");
            itemElem.SetAttribute("TypeIndex", hItem.typeIndex.ToString());
            itemElem.SetAttribute("ID", hItem.point.id);
            itemElem.SetAttribute("X", hItem.point.actualCor.x.ToString());
            itemElem.SetAttribute("Y", hItem.point.actualCor.y.ToString());
            itemElem.SetAttribute("Distance", hItem.point.distance.ToString());
            itemElem.SetAttribute("TraverseAngle", hItem.point.traverseAngle.ToString());
            itemElem.SetAttribute("Azimuth", hItem.point.azimuth.ToString());
            rootElem.AppendChild(itemElem);
        }

        xmlDoc.Save(filePath);
    }
    public void autoLoadFile()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        string filePath = Application.persistentDataPath + "/Auto/" + currentName + ".xml";
        xmlDoc.Load(filePath);

        var rootNode = xmlDoc.SelectSingleNode("SaveFile");
        var itemNodes = rootNode.ChildNodes;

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
            // Unlike loadFile, this updates the pop-up choice instead of the angle label.
            popItems[2].setElement(SettingParas.isTraverseLeft ? 0 : 1);
        }


        int count = itemNodes.Count;

        hItems = new List<TraverseHItem>();
        for (int i = 0; i < count; i++)
        {
            hItems.Add(new TraverseHItem(itemNodes[i], addHorizontalItem()));
        }

        new AlertContainer("文件已加载成功");
        hItems[0].addVItems();
    }
    public void createNewFile()
    {
        // A new traverse starts with items of type index 10, 3 and 11, in that order.
        // addBtnClicked inserts further type-3 items before the last one, and the first item
        // builds the visible panel.
        var li = new TraverseHItem(10, addHorizontalItem());
        hItems.Add(li);
        li = new TraverseHItem(3, addHorizontalItem());
        hItems.Add(li);
        li = new TraverseHItem(11, addHorizontalItem());
        hItems.Add(li);
        hItems[0].addVItems();
    }
}

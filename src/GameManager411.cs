/*
 * Drives a scene that computes an unknown point from two known points and the angle observed at
 * each, by calling IntersectLocation.ForwardIntersect. Start builds the input items from the
 * "Xmls/411" layout and shows either the decimal or the degree-minute-second angle inputs,
 * following the shared SettingParas flag. It then refills the items from a saved file when one is
 * named, and binds the three settings pop-up controls to handlers that write back into
 * SettingParas. Button handlers read items by fixed index: 1 and 2 are the first point, 8 and 9
 * the second, 4 or 5 the first angle, 11 or 12 the second. saveFile and loadFile round-trip the
 * items through XML in array order.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using Algorithm;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class GameManager411 : MonoBehaviour, InterfaceClass.IReturnCtrl, InterfaceClass.IHelpCtrl, InterfaceClass.ISetCtrl, InterfaceClass.IClearCtrl, InterfaceClass.ISaveCtrl
    , InterfaceClass.ICalculateCtrl, InterfaceClass.ISelectedCtrl
{
    /// <summary>
    /// Built once in Start, and every handler addresses inputs by position in this array, so the
    /// layout's item order is part of the contract.
    /// </summary>
    private InterfaceClass.GameItem[] items;
    /// <summary>
    /// Settings pop-up controls: index 0 toggles unit labels, 1 toggles sexagesimal angles, 2 takes
    /// the decimal-place count.
    /// </summary>
    private InterfaceClass.PopContainerItem[] popItems;
    /// <summary>
    /// Result label under BottomContainer; calculateBtnClicked types into it and clearBtnClicked
    /// fades it.
    /// </summary>
    private Text resultLb;
    private string currentName;//当前模块名称

    //保存文件需要保存的字符串
    #region 需要保存的字符串
    private string m_typeStr;
    /// <summary>
    /// Written into the TypeStr attribute of each saved file; this class never assigns it itself.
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
    /// <summary>
    /// Written into the SpriteStr attribute of each saved file, alongside typeStr.
    /// </summary>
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
    #endregion

    private List<GameObject> m_selectedItems;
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

    // Use this for initialization
    void Start()
    {
        #region 友盟统计
        // Records an analytics event for opening this scene.
        Umeng.Analytics.Event("测角交会");
        #endregion

        currentName = "411";

        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;

        resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

        // Must run before the visibility switch and loadFile below, because both index into the
        // returned array.
        items = InterfaceClass.GameSceneFactory.createGameScene("Xmls/" + currentName);
        //设置Label2可见性
        if (InterfaceClass.SettingParas.isSexagesimalForAngle)
        {
            // Sexagesimal mode shows the degree-minute-second inputs (5 and 12) and hides the
            // decimal ones (4 and 11); the else branch does the reverse.
            items[4].setActive(false);
            items[5].setActive(true);

            items[11].setActive(false);
            items[12].setActive(true);
        }
        else
        {
            items[4].setActive(true);
            items[5].setActive(false);

            items[11].setActive(true);
            items[12].setActive(false);
        }
        // Label2 under the decimal angle items is switched on unconditionally, whereas the
        // coordinate items' Label2 follows the unit toggle.
        items[4].objTransform.Find("Label2").gameObject.SetActive(true);
        items[11].objTransform.Find("Label2").gameObject.SetActive(true);

        #region 读取设置值
        // An empty SettingParas.fileName makes loadFile return at once, leaving the layout's own
        // values.
        loadFile(InterfaceClass.SettingParas.fileName);
        #endregion

        //加载集中容器内容
        popItems = InterfaceClass.PopContainerFactory.createPopItems("Xmls/" + currentName);

        // Each control is seeded from the current setting before its listener is attached.
        popItems[0].setElement(InterfaceClass.SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);

        popItems[1].setElement(InterfaceClass.SettingParas.isSexagesimalForAngle);
        popItems[1].addListener(settingsToggles2Changed);

        popItems[2].setElement("" + InterfaceClass.SettingParas.Decimal);
        popItems[2].addListener(settingsInputEnded);
    }

    #region 调用接口
    public void returnBtnClicked()
    {
        // nodeID is static, so the value outlives the scene change that follows.
        MainManager.nodeID = "41";
        SceneManager.LoadScene("MainScene");
    }
    public void setInstructElements()
    {
        Transform bottomContainer = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
        Text titleLb = bottomContainer.Find("Label").GetComponent<Text>();
        // The title text is set and the label is then hidden straight away.
        titleLb.text = "待求坐标";
        titleLb.gameObject.SetActive(false);
    }
    public void calculateBtnClicked()
    {
        bool isValid = true;
        double x1;
        // Each unparsable field becomes 0 and clears isValid, so one alert covers any number of
        // bad fields and the calculation still runs.
        if (!double.TryParse(items[1].value, out x1))
        {
            x1 = 0;
            isValid = false;
        }

        double y1;
        if (!double.TryParse(items[2].value, out y1))
        {
            y1 = 0;
            isValid = false;
        }
        Coordinate firstKnownPoint = new Coordinate(x1, y1, true);

        double x2;
        if (!double.TryParse(items[8].value, out x2))
        {
            x2 = 0;
            isValid = false;
        }

        double y2;
        if (!double.TryParse(items[9].value, out y2))
        {
            y2 = 0;
            isValid = false;
        }
        Coordinate secondKnownPoint = new Coordinate(x2, y2, true);

        double firstAlpha;
        if (InterfaceClass.SettingParas.isSexagesimalForAngle)
        {
            // In sexagesimal mode the angle always comes from the DMS item and no parse failure is
            // flagged; only the decimal path can clear isValid.
            double[] values = InterfaceClass.GameSceneFactory.getSexagesimalValues(items[5].value);
            firstAlpha = MathTools.Sexagesimal2Decimal(values[0], values[1], values[2]);
        }
        else if (!double.TryParse(items[4].value, out firstAlpha))
        {
            firstAlpha = 0;
            isValid = false;
        }

        double secondAlpha;
        if (InterfaceClass.SettingParas.isSexagesimalForAngle)
        {
            double[] values = InterfaceClass.GameSceneFactory.getSexagesimalValues(items[12].value);
            secondAlpha = MathTools.Sexagesimal2Decimal(values[0], values[1], values[2]);
        }
        else if (!double.TryParse(items[11].value, out secondAlpha))
        {
            secondAlpha = 0;
            isValid = false;
        }

        if (!isValid)
        {
            //弹出提示气泡
            new InterfaceClass.AlertContainer("有参数格式错误，\n自动处理为0", false);
        }

        Coordinate result = IntersectLocation.ForwardIntersect(firstKnownPoint, secondKnownPoint, firstAlpha, secondAlpha);

        string resultStr = string.Empty;
        // When isXYInChina is true, result.x is shown as X; otherwise the axes are swapped for
        // display, e.g. a result of (100, 200) prints X=200 and Y=100 before rounding.
        if (InterfaceClass.SettingParas.isXYInChina)
        {
            resultStr = "X=" + MathTools.RoundStr(result.x, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(result.y, false) + InterfaceClass.SettingParas.lengthUnitStr;
        }
        else
        {
            resultStr = "X=" + MathTools.RoundStr(result.y, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(result.x, false) + InterfaceClass.SettingParas.lengthUnitStr;
        }

        // Clearing first makes the one-second DOText tween type the new string from empty rather
        // than from the previous result.
        resultLb.text = string.Empty;
        resultLb.DOText(resultStr, 1);
    }
    /// <summary>
    /// 消除按钮被点击时
    /// </summary>
    public void clearBtnClicked()
    {
        // Fades every LabelCtrl found under each item, then the result label with its second
        // animation.
        foreach (InterfaceClass.GameItem item in items)
        {
            LabelCtrl[] labelCtrls = item.objTransform.GetComponentsInChildren<LabelCtrl>();
            foreach (LabelCtrl ctrl in labelCtrls)
            {
                ctrl.playFadeAnimation();
            }
        }
        resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
    }
    #endregion

    #region 设置
    //设置的输入行为绑定
    private void settingsToggles1Changed(bool value)
    {
        // Only the four coordinate items' Label2 follow this toggle; the angle items' Label2 stays
        // on as set in Start.
        InterfaceClass.SettingParas.isShowUnit = value;
        items[1].objTransform.Find("Label2").gameObject.SetActive(value);
        items[2].objTransform.Find("Label2").gameObject.SetActive(value);
        items[8].objTransform.Find("Label2").gameObject.SetActive(value);
        items[9].objTransform.Find("Label2").gameObject.SetActive(value);

        new InterfaceClass.AlertContainer("参数设置成功", false);
    }
    private void settingsToggles2Changed(bool value)
    {
        InterfaceClass.SettingParas.isSexagesimalForAngle = value;

        // Switching to sexagesimal converts each decimal angle into three integer parts and writes
        // them into the DMS item's three text inputs.
        if (value)
        {
            items[4].setActive(false);
            items[5].setActive(true);//角度

            items[11].setActive(false);
            items[12].setActive(true);//角度

            double tempValue = 0;
            // TryParse leaves tempValue at 0 on failure, so an empty or malformed decimal field is
            // converted as 0.
            double.TryParse(items[4].value, out tempValue);
            int[] newValue = MathTools.Decimal2Sexagesimal(tempValue);

            InterfaceClass.GameInputs1 dmsInput = items[5] as InterfaceClass.GameInputs1;
            dmsInput.input1.text = "" + newValue[0];
            dmsInput.input2.text = "" + newValue[1];
            dmsInput.input3.text = "" + newValue[2];

            tempValue = 0;
            double.TryParse(items[11].value, out tempValue);
            newValue = MathTools.Decimal2Sexagesimal(tempValue);

            dmsInput = items[12] as InterfaceClass.GameInputs1;
            dmsInput.input1.text = "" + newValue[0];
            dmsInput.input2.text = "" + newValue[1];
            dmsInput.input3.text = "" + newValue[2];

        }
        else
        {
            items[4].setActive(true);
            items[5].setActive(false);

            items[11].setActive(true);
            items[12].setActive(false);

            // The DMS item's value is read as parts joined by '-', e.g. "30-15-0" splits into 30,
            // 15 and 0; at least three parts are indexed, and a part that fails to parse stays 0.
            string[] parts = items[5].value.Split('-');
            double[] values = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(parts[i], out values[i]);
            }
            items[4].value = MathTools.Sexagesimal2DecimalStr(values[0], values[1], values[2], true);

            parts = items[12].value.Split('-');
            values = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(parts[i], out values[i]);
            }
            items[11].value = MathTools.Sexagesimal2DecimalStr(values[0], values[1], values[2], true);
        }

        new InterfaceClass.AlertContainer("参数设置成功", false);
    }
    private void settingsInputEnded(string valueStr)
    {
        // A non-integer entry is ignored with no alert; an integer outside 0 to 10, such as 12, is
        // rejected and the field is reset to the stored Decimal.
        int inputValue = 0;
        if (int.TryParse(valueStr, out inputValue))
        {
            if (inputValue >= 0 && inputValue <= 10)
            {
                InterfaceClass.SettingParas.Decimal = inputValue;
                new InterfaceClass.AlertContainer("参数设置成功", false);
            }
            else
            {
                new InterfaceClass.AlertContainer("小数位限制在0~10", true);
                popItems[2].setElement("" + InterfaceClass.SettingParas.Decimal);
            }
        }
    }
    #endregion

    #region 保存文件
    public void saveFile(string fileName)
    {
        // Before writing, both angle forms are rebuilt from whichever one is visible, so the saved
        // file holds matching decimal and DMS values in either mode.
        if (InterfaceClass.SettingParas.isSexagesimalForAngle)
        {
            string[] parts = items[5].value.Split('-');
            double[] values = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(parts[i], out values[i]);
            }
            items[4].value =  MathTools.Sexagesimal2DecimalStr(values[0], values[1], values[2], true);

            parts = items[12].value.Split('-');
            values = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(parts[i], out values[i]);
            }
            items[11].value = MathTools.Sexagesimal2DecimalStr(values[0], values[1], values[2], true);

        }
        else
        {
            double tempValue = 0;
            double.TryParse(items[4].value, out tempValue);
            int[] newValue = MathTools.Decimal2Sexagesimal(tempValue);

            InterfaceClass.GameInputs1 dmsInput = items[5] as InterfaceClass.GameInputs1;
            dmsInput.input1.text = "" + newValue[0];
            dmsInput.input2.text = "" + newValue[1];
            dmsInput.input3.text = "" + newValue[2];

            tempValue = 0;
            double.TryParse(items[11].value, out tempValue);
            newValue = MathTools.Decimal2Sexagesimal(tempValue);

            dmsInput = items[12] as InterfaceClass.GameInputs1;
            dmsInput.input1.text = "" + newValue[0];
            dmsInput.input2.text = "" + newValue[1];
            dmsInput.input3.text = "" + newValue[2];
        }

        XmlDocument xmlDoc = new XmlDocument();

        #region 生成文件名并储存

        // ToFileTime gives the current time as a count of 100-nanosecond intervals; the same
        // number is the Date attribute and part of the name, e.g. 411.<number>.xml.
        string fileTimeStr = DateTime.Now.ToFileTime().ToString();//long
        Debug.Log(Application.persistentDataPath);
        string path = Application.persistentDataPath + "//" + currentName + "." + fileTimeStr + ".xml";
        XmlElement root = xmlDoc.CreateElement("SaveFile");
        //插入额外的信息
        root.SetAttribute("FileName", fileName);
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", typeStr);
        root.SetAttribute("SpriteStr", spriteStr);
        root.SetAttribute("Date", fileTimeStr);
        xmlDoc.AppendChild(root);

        // Items are appended in array order, which loadFile relies on when it assigns the i-th
        // child back to items[i].
        foreach (InterfaceClass.GameItem item in items)
        {
            XmlElement itemElement = xmlDoc.CreateElement("Item");
            root.AppendChild(item.saveXmlElement(itemElement));
        }
        xmlDoc.Save(path);
        #endregion

        new InterfaceClass.AlertContainer("文件保存成功", false);
    }
    #endregion

    #region 加载设置文件
    public void loadFile(string fileName)
    {
        // Empty means no file was chosen, so the items keep their layout values.
        if (fileName == string.Empty)
        {
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external entities or DTDs referenced by the file are not fetched.
        xmlDoc.XmlResolver = null;

        // No separator is inserted here, so fileName must already begin with one.
        string path = Application.persistentDataPath + fileName;
        xmlDoc.Load(path);

        //获取每一个结点
        XmlNode xmlNode = xmlDoc.SelectSingleNode("SaveFile");
        XmlNodeList itemNodes = xmlNode.ChildNodes;
        int count = itemNodes.Count;
        for (int i = 0; i < count; i++)
        {
            // Children are matched to items purely by position, and each child must carry a Value
            // attribute.
            items[i].value = itemNodes[i].Attributes["Value"].Value;
        }
        new InterfaceClass.AlertContainer("文件已加载成功", false);
    }
    #endregion
}

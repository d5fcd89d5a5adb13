/*
 * Runs one intersection calculation scene. Start builds the input items from the Xmls/431 layout,
 * shows either the decimal or the degree-minute-second angle input according to SettingParas,
 * restores a saved file if one is named and binds three settings popups. The calculate handler
 * reads two points, two distances and one angle from fixed item indices. It passes them to
 * IntersectLocation.DistanceAndAngleIntersect and types the point and the returned angle into the
 * bottom label. Items 12 and 13 hold the same angle in two forms, which the angle toggle and
 * saveFile keep in step.
 */
using UnityEngine;
using UnityEngine.UI;
using InterfaceClass;
using Algorithm;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Xml;
public class GameManager431 : MonoBehaviour, IReturnCtrl, IHelpCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl
{
    /// <summary>
    /// Built from the XML layout in Start and read by fixed index: 1 and 2 are one point, 7 and 8
    /// the other, 4 and 10 the two distances, 12 the decimal angle and 13 the three-part angle.
    /// </summary>
    private GameItem[] items;
    /// <summary>
    /// Index 0 is the unit toggle, 1 the sexagesimal toggle and 2 the decimal-places input.
    /// </summary>
    private PopContainerItem[] popItems;
    private Text resultLb;

    private string currentName; //当前场景文件名

    //当前场景的类型
    private string m_typeStr;

    //当前场景的图标
    private string m_spriteStr;

    //对应GameInputs,GameDisplayer的GameObject
    private List<GameObject> m_selectedItems;

    /// <summary>
    /// 当前场景的类型
    /// </summary>
    public string typeStr
    {
        set
        {
            m_typeStr = value;
        }
        get
        {
            return m_typeStr;
        }
    }
    /// <summary>
    /// 当前场景的图标
    /// </summary>
    public string spriteStr
    {
        set
        {
            m_spriteStr = value;
        }
        get
        {
            return m_spriteStr;
        }
    }

    /// <summary>
    /// 只能输入params的对象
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

    // Use this for initialization
    void Start()
    {
        //总用户量统计
        Umeng.Analytics.Event("边角交会");
        // This name sets the layout path, the save file's Type attribute and the prefix of the
        // saved file name.
        this.currentName = "431";
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        this.resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();
        // Every later step in Start and every handler indexes into this array, so it has to be
        // filled first.
        this.items = GameSceneFactory.createGameScene("Xmls/" + this.currentName);
        if (SettingParas.isSexagesimalForAngle)
        {
            this.items[12].setActive(false);
            this.items[13].setActive(true);
        }
        else
        {
            this.items[12].setActive(true);
            this.items[13].setActive(false);
        }
        // The decimal angle's Label2 is switched on here, and nothing else in this class changes
        // it; the unit toggle only touches the coordinate and distance items.
        this.items[12].objTransform.Find("Label2").gameObject.SetActive(true);
        // Runs after items is built, so loaded values land in existing items; an empty
        // SettingParas.fileName makes loadFile return at once.
        this.loadFile(SettingParas.fileName);
        this.popItems = PopContainerFactory.createPopItems("Xmls/" + this.currentName);
        // Each control is seeded before its listener is added, so seeding cannot call these
        // handlers.
        this.popItems[0].setElement(SettingParas.isShowUnit);
        this.popItems[0].addListener(this.settingsToggles1Changed);
        this.popItems[1].setElement(SettingParas.isSexagesimalForAngle);
        this.popItems[1].addListener(this.settingsToggles2Changed);
        this.popItems[2].setElement(SettingParas.Decimal + string.Empty);
        this.popItems[2].addListener(this.settingsInputEnded);
    }

    //接口IReturnCtrl方法（范例）
    public void returnBtnClicked()
    {
        // The static field is set before the load so that MainScene can read it.
        MainManager.nodeID = "43";
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
    }
    //帮助IHelpCtrl方法
    public void setInstructElements()
    {
        Transform bottomContainer = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
        Text instructText = bottomContainer.Find("Label").GetComponent<Text>();
        instructText.text = "待求坐标";
        instructText.gameObject.SetActive(false);
    }

    //计算ICalculateCtrl方法
    public void calculateBtnClicked()
    {
        // Any numeric field that fails to parse clears this flag and counts as 0, and the
        // calculation still runs. One alert then covers all bad fields; for example, items[4] =
        // abc gives s1 = 0.
        bool isParas = true;
        double A1x = 0;
        if (!double.TryParse(items[1].value, out A1x))
        {
            A1x = 0;
            isParas = false;
        }
        double A1y = 0;
        if (!double.TryParse(items[2].value, out A1y))
        {
            A1y = 0;
            isParas = false;
        }
        Coordinate coordinateA1 = new Algorithm.Coordinate(A1x, A1y, true);

        double A2x = 0;
        if (!double.TryParse(items[7].value, out A2x))
        {
            A2x = 0;
            isParas = false;
        }
        double A2y = 0;
        if (!double.TryParse(items[8].value, out A2y))
        {
            A2y = 0;
            isParas = false;
        }
        Coordinate coordinateA2 = new Algorithm.Coordinate(A2x, A2y, true);

        double s1 = 0;
        if (!double.TryParse(items[4].value, out s1))
        {
            s1 = 0;
            isParas = false;
        }
        double s2 = 0;
        if (!double.TryParse(items[10].value, out s2))
        {
            s2 = 0;
            isParas = false;
        }
        double angleCA1 = 0;
        // In sexagesimal mode the angle comes from item 13's three parts, and isParas is left as
        // it is; otherwise item 12's text is parsed like the other fields.
        if (SettingParas.isSexagesimalForAngle)
        { 
            double[ ] sexagesimals = GameSceneFactory.getSexagesimalValues(items[13].value);
            angleCA1 = MathTools.Sexagesimal2Decimal(sexagesimals[0], sexagesimals[1], sexagesimals[2]);
        }
        else
        {
            if (!double.TryParse(items[12].value, out angleCA1))
            {
                angleCA1 = 0;
                isParas = false;
            }
        }
        if (!isParas)
        {
            new AlertContainer("有参数格式错误，\n自动处理为0");
        }

        double angleA2CA = 0;
        Coordinate coordinateU = IntersectLocation.DistanceAndAngleIntersect(coordinateA1, coordinateA2, s1, s2, angleCA1, ref angleA2CA);
        string coordinateStr = string.Empty;
        string angleA2CAStr = string.Empty;
        if (SettingParas.isSexagesimalForAngle)
        {
            angleA2CAStr = MathTools.Decimal2SexagesimalStr(angleA2CA);
        }
        else
        {
            angleA2CAStr = angleA2CA + "°";
        }
        // isXYInChina decides which component is labelled X. With x = 100 and y = 200, true shows
        // X=100 then Y=200, and false shows X=200 then Y=100, each rounded by RoundStr and
        // followed by the length unit.
        if (SettingParas.isXYInChina)
        {
            coordinateStr = "X=" + MathTools.RoundStr(coordinateU.x) + SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(coordinateU.y) + SettingParas.lengthUnitStr + "\n";
        }
        else
        {
            coordinateStr = "X=" + MathTools.RoundStr(coordinateU.y) + SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(coordinateU.x) + SettingParas.lengthUnitStr + "\n";
        }
        coordinateStr += "角度闭合差：f=" + angleA2CAStr;
        // Clearing the label first lets the DOTween text tween type the result in from empty over
        // one second.
        this.resultLb.text = string.Empty;
        resultLb.DOText(coordinateStr, 1f);
    }

    //清除IClearCtrl方法
    public void clearBtnClicked()
    {
        // Every LabelCtrl under each item plays its fade animation, and the result label plays its
        // second fade animation.
        foreach (GameItem item in this.items)
        {
            LabelCtrl[] labelCtrlArr = item.objTransform.GetComponentsInChildren<LabelCtrl>();
            foreach (LabelCtrl labelCtrl in labelCtrlArr)
            {
                labelCtrl.playFadeAnimation();
            }
        }
        this.resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
    }

    /// <summary>
    /// 显示单位弹出框委托
    /// </summary>
    /// <param name="value"></param>
    private void settingsToggles1Changed(bool value)
    {
        SettingParas.isShowUnit = value;
        // The coordinate and distance fields take the unit label.
        this.items[1].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[2].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[7].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[8].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[4].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[10].objTransform.Find("Label2").gameObject.SetActive(value);
        new AlertContainer("参数设置成功");
    }

    /// <summary>
    /// 60进制单位弹出框委托
    /// </summary>
    /// <param name="value"></param>
    private void settingsToggles2Changed(bool value)
    {
        // The global is written first because calculateBtnClicked and saveFile pick the angle item
        // from it, not from which item is visible.
        SettingParas.isSexagesimalForAngle = value;
        if (value)
        {
            this.items[12].setActive(false);
            this.items[13].setActive(true);

            // When switching on, item 12's decimal text is parsed (0 if it is not a number) and
            // split by Decimal2Sexagesimal into three integers for item 13's three fields.
            double angleCA1 = 0;
            double.TryParse(this.items[12].value, out angleCA1);
            int[] sexagesimals = MathTools.Decimal2Sexagesimal(angleCA1);
            GameInputs1 input1 = this.items[13] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
        }
        else
        {
            this.items[12].setActive(true);
            this.items[13].setActive(false);
            // When switching off, item 13's value is split on dashes, so 30-15-20 gives 30, 15 and
            // 20, with each part 0 if it does not parse. Their decimal form goes into item 12.
            double[] angleArr = new double[3];
            string[] strArr = this.items[13].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[12].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);
        }
        new AlertContainer("参数设置成功");
    }

    /// <summary>
    /// 小数点位弹出框委托
    /// </summary>
    /// <param name="valueStr">用户输入小数字符串</param>
    private void settingsInputEnded(string valueStr)
    {
        int inputValue = 0;
        // Non-integer text is ignored: no alert appears and Decimal stays unchanged.
        if (int.TryParse(valueStr, out inputValue))
        {
            // Accepts 0 to 10. For an entry of 12 while Decimal is 3, the limit alert shows and
            // the field is reset to 3.
            if (inputValue >= 0 && inputValue <= 10)
            {
                SettingParas.Decimal = inputValue;
                new AlertContainer("参数设置成功");
            }
            else
            {
                new AlertContainer("小数位限制在0~10", true);
                this.popItems[2].setElement(SettingParas.Decimal + string.Empty);

            }
        }
    }

    public void saveFile(string fileName)
    {
        // Refreshes the hidden angle item from the visible one, as the angle toggle does, so the
        // file holds both forms of the angle consistent with the active mode.
        if (SettingParas.isSexagesimalForAngle)
        {
            double[] angleArr = new double[3];
            string[] strArr = this.items[13].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[12].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);
        }
        else
        {

            double angleCA1 = 0;
            double.TryParse(this.items[12].value, out angleCA1);
            int[] sexagesimals = MathTools.Decimal2Sexagesimal(angleCA1);
            GameInputs1 input1 = this.items[13] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
        }
        XmlDocument doc = new XmlDocument();
        //时间戳
        System.Int64 lastSaveDate = System.DateTime.Now.ToFileTime();
        //路径
        Debug.Log(Application.persistentDataPath);
        // fileName only goes into an attribute. The file on disk is named 431 plus the ToFileTime
        // tick count, so separate saves normally get separate files.
        string xmlFilePath = Application.persistentDataPath + "//" + this.currentName + "." + lastSaveDate + ".xml";
        //ITEM元素
        XmlElement saveFileElement = doc.CreateElement("SaveFile");
        saveFileElement.SetAttribute("FileName", fileName);
        saveFileElement.SetAttribute("Type", this.currentName);
        saveFileElement.SetAttribute("TypeStr", this.m_typeStr);
        saveFileElement.SetAttribute("SpriteStr", this.m_spriteStr);
        saveFileElement.SetAttribute("Date", lastSaveDate.ToString());
        doc.AppendChild(saveFileElement);
        // Writes one Item child per GameItem in items order; loadFile matches the children to
        // items by position only.
        foreach (GameItem gameItem in this.items)
        {
            XmlElement eachItem = doc.CreateElement("Item");
            saveFileElement.AppendChild(gameItem.saveXmlElement(eachItem));
        }
        doc.Save(xmlFilePath);
        new AlertContainer("文件保存成功");
    }


    public void loadFile(string fileName)
    {
        if (fileName == string.Empty)
        {
            return;
        }
        XmlDocument doc = new XmlDocument();
        // With no resolver, the parser fetches no external resources that the file refers to.
        doc.XmlResolver = null;
        // The name is appended with no separator, so it must carry its own leading separator.
        string xmlFilePath = Application.persistentDataPath + fileName;
        doc.Load(xmlFilePath);
        // Child i's Value attribute becomes items[i].value; only values come back, in the order
        // saveFile wrote them.
        XmlNodeList itemNodes = doc.SelectSingleNode("SaveFile").ChildNodes;
        int length = itemNodes.Count;
        for (int i = 0; i < length; i++)
        {
            this.items[i].value = itemNodes[i].Attributes["Value"].Value;
        }
        new AlertContainer("文件已加载成功");
    }

}

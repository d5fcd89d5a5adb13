/*
 * Runs a backward-intersection calculation scene laid out by Xmls/441. Start builds the items,
 * shows the decimal or three-part form of three angles according to SettingParas, restores a named
 * save file and binds the unit, angle-format and decimal-places popups. The calculate handler
 * reads three points and three angles from fixed indices, hands them to
 * IntersectLocation.BackwardIntersect and types the resulting point into the bottom label. Each
 * angle lives in a pair of items: decimal at 12, 15 and 18, and three-part at 13, 16 and 19. The
 * angle toggle and saveFile copy the visible member of each pair into its partner.
 */
using UnityEngine;
using UnityEngine.UI;
using InterfaceClass;
using Algorithm;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Xml;

public class GameManager441 : MonoBehaviour, IReturnCtrl, IHelpCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl
{
    /// <summary>
    /// The index layout is fixed by the XML. Items 1 and 2, 5 and 6, and 9 and 10 are the x and y
    /// of the three points; the angle pairs are decimal at 12, 15 and 18 and three-part at 13, 16
    /// and 19.
    /// </summary>
    private GameItem[] items;
    /// <summary>
    /// Popup order is unit display, then angle format, then decimal places.
    /// </summary>
    private PopContainerItem[] popItems;
    private Text resultLb;

    /// <summary>
    /// Feeds the layout path, the Type attribute and the prefix of the save file name.
    /// </summary>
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
        Umeng.Analytics.Event("方向后方交会");
        this.currentName = "441";
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        this.resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();
        // Everything after this indexes into the array, so it must be filled before visibility,
        // loading or the popups are set up.
        this.items = GameSceneFactory.createGameScene("Xmls/" + this.currentName);

        // Each pair shows exactly one member, chosen by the global angle format; the hidden member
        // is brought in step only by the angle toggle or by saveFile.
        if (SettingParas.isSexagesimalForAngle)
        {
            this.items[12].setActive(false);
            this.items[13].setActive(true);
            this.items[15].setActive(false);
            this.items[16].setActive(true);
            this.items[18].setActive(false);
            this.items[19].setActive(true);

        }
        else
        {
            this.items[12].setActive(true);
            this.items[13].setActive(false);
            this.items[15].setActive(true);
            this.items[16].setActive(false);
            this.items[18].setActive(true);
            this.items[19].setActive(false);

        }
        // Label2 on the three decimal angle items is turned on here, and the unit toggle leaves it
        // alone because it only touches the six coordinate items.
        this.items[12].objTransform.Find("Label2").gameObject.SetActive(true);
        this.items[15].objTransform.Find("Label2").gameObject.SetActive(true);
        this.items[18].objTransform.Find("Label2").gameObject.SetActive(true);
        // Loading comes after the items and their visibility are set; values are restored by
        // position, and an empty SettingParas.fileName skips loading.
        this.loadFile(SettingParas.fileName);
        this.popItems = PopContainerFactory.createPopItems("Xmls/" + this.currentName);
        // Controls get their current global value before their listeners are attached, so this
        // seeding does not reach the handlers below.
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
        // The field is static, so the value set here is still there when MainScene loads.
        MainManager.nodeID = "44";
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
        // Stays true only if every decimal field parses. A failed field contributes 0 and clears
        // the flag; for example, items[9] = 12a gives Px = 0. The alert then appears once, and
        // BackwardIntersect still runs.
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

        double B1x = 0;
        if (!double.TryParse(items[5].value, out B1x))
        {
            B1x = 0;
            isParas = false;
        }
        double B1y = 0;
        if (!double.TryParse(items[6].value, out B1y))
        {
            B1y = 0;
            isParas = false;
        }
        Coordinate coordinateB1 = new Algorithm.Coordinate(B1x, B1y, true);

        double Px = 0;
        if (!double.TryParse(items[9].value, out Px))
        {
            Px = 0;
            isParas = false;
        }
        double Py = 0;
        if (!double.TryParse(items[10].value, out Py))
        {
            Py = 0;
            isParas = false;
        }
        Coordinate coordinateP = new Algorithm.Coordinate(Px, Py, true);

        double angleCA1 = 0;
        // All three angles are read the same way. In sexagesimal mode each comes from its
        // three-part item through getSexagesimalValues, which leaves isParas alone; otherwise the
        // paired decimal item is parsed.
        if (SettingParas.isSexagesimalForAngle)
        {
            double[] sexagesimals = GameSceneFactory.getSexagesimalValues(items[13].value);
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

        double angleCB1 = 0;
        if (SettingParas.isSexagesimalForAngle)
        {
            double[] sexagesimals = GameSceneFactory.getSexagesimalValues(items[16].value);
            angleCB1 = MathTools.Sexagesimal2Decimal(sexagesimals[0], sexagesimals[1], sexagesimals[2]);
        }
        else
        {
            if (!double.TryParse(items[15].value, out angleCB1))
            {
                angleCB1 = 0;
                isParas = false;
            }
        }

        double angleA1Ba = 0;
        if (SettingParas.isSexagesimalForAngle)
        {
            double[] sexagesimals = GameSceneFactory.getSexagesimalValues(items[19].value);
            angleA1Ba = MathTools.Sexagesimal2Decimal(sexagesimals[0], sexagesimals[1], sexagesimals[2]);
        }
        else
        {
            if (!double.TryParse(items[18].value, out angleA1Ba))
            {
                angleA1Ba = 0;
                isParas = false;
            }
        }

        if (!isParas)
        {
            new AlertContainer("有参数格式错误，\n自动处理为0");
        }

        // Takes the three points followed by the three angles in the order they were read; only
        // the returned point is displayed.
        Coordinate coordinateU = IntersectLocation.BackwardIntersect(coordinateA1, coordinateB1,coordinateP,angleCA1,angleCB1,angleA1Ba);
        string coordinateStr = string.Empty;
        // The swap follows SettingParas.isXYInChina: a result with x = 3 and y = 4 reads X=3, Y=4
        // when true and X=4, Y=3 when false. The second line has no trailing newline because
        // nothing follows it.
        if (SettingParas.isXYInChina)
        {
            coordinateStr = "X=" + MathTools.RoundStr(coordinateU.x) + SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(coordinateU.y) + SettingParas.lengthUnitStr;
        }
        else
        {
            coordinateStr = "X=" + MathTools.RoundStr(coordinateU.y) + SettingParas.lengthUnitStr + "\n" + "Y=" + MathTools.RoundStr(coordinateU.x) + SettingParas.lengthUnitStr;
        }        
        // Blanking the label first makes DOText animate the whole result from empty across one
        // second.
        this.resultLb.text = string.Empty;
        resultLb.DOText(coordinateStr, 1f);
    }

    //清除IClearCtrl方法
    public void clearBtnClicked()
    {
        // Each item's LabelCtrl children play their fade animation, while the result label uses
        // the separate second animation.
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
        // Only the six coordinate items have their Label2 switched; the three decimal angle labels
        // stay on as Start set them.
        SettingParas.isShowUnit = value;
        this.items[1].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[2].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[5].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[6].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[9].objTransform.Find("Label2").gameObject.SetActive(value);
        this.items[10].objTransform.Find("Label2").gameObject.SetActive(value);
        new AlertContainer("参数设置成功");
    }

    /// <summary>
    /// 60进制单位弹出框委托
    /// </summary>
    /// <param name="value"></param>
    private void settingsToggles2Changed(bool value)
    {
        // Set before conversion because calculation and saving read the format from the global,
        // not from which items are visible.
        SettingParas.isSexagesimalForAngle = value;
        if (value)
        {
            this.items[12].setActive(false);
            this.items[13].setActive(true);
            this.items[15].setActive(false);
            this.items[16].setActive(true);
            this.items[18].setActive(false);
            this.items[19].setActive(true);

            // Going to sexagesimal, each decimal angle is parsed (0 when the text is not a
            // number). Decimal2Sexagesimal then gives three integers for the partner's three
            // fields: 12 into 13, 15 into 16 and 18 into 19.
            double decimalAngle = 0;
            double.TryParse(this.items[12].value, out decimalAngle);
            int[] sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            GameInputs1 input1 = this.items[13] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
            // decimalAngle is reset and reused for the second and third angles.
            decimalAngle = 0;
            double.TryParse(this.items[15].value, out decimalAngle);
            sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            input1 = this.items[16] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
            decimalAngle = 0;
            double.TryParse(this.items[18].value, out decimalAngle);
            sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            input1 = this.items[19] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
        }
        else
        {
            this.items[12].setActive(true);
            this.items[13].setActive(false);
            this.items[15].setActive(true);
            this.items[16].setActive(false);
            this.items[18].setActive(true);
            this.items[19].setActive(false);
            // Going to decimal, each three-part value is split on '-', so 45-30-0 yields 45, 30
            // and 0, with unparsable parts becoming 0. The string from Sexagesimal2DecimalStr is
            // then written to the pair's decimal item.
            double[] angleArr = new double[3];
            string[] strArr = this.items[13].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[12].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);

            angleArr = new double[3];
            strArr = this.items[16].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[15].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);

            angleArr = new double[3];
            strArr = this.items[19].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[18].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);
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
        // A non-integer entry does nothing: no alert, no change to Decimal and no reset of the
        // field.
        if (int.TryParse(valueStr, out inputValue))
        {
            // The range is 0 through 10. Entering -1 while Decimal is 2 shows the limit alert and
            // writes 2 back into the popup input.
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
        // Brings each angle pair into step before writing. In sexagesimal mode the three-part
        // values are converted into items 12, 15 and 18; otherwise the decimal values are expanded
        // into 13, 16 and 19.
        if (SettingParas.isSexagesimalForAngle)
        {
            double[] angleArr = new double[3];
            string[] strArr = this.items[13].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[12].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);

            angleArr = new double[3];
            strArr = this.items[16].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[15].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);

            angleArr = new double[3];
            strArr = this.items[19].value.Split(new char[] { '-' });
            for (int i = 0; i < 3; i++)
            {
                double.TryParse(strArr[i], out angleArr[i]);
            }
            this.items[18].value = MathTools.Sexagesimal2DecimalStr(angleArr[0], angleArr[1], angleArr[2]);
        }
        else
        {

            double decimalAngle = 0;
            double.TryParse(this.items[12].value, out decimalAngle);
            int[] sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            GameInputs1 input1 = this.items[13] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
            decimalAngle = 0;
            double.TryParse(this.items[15].value, out decimalAngle);
            sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            input1 = this.items[16] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
            decimalAngle = 0;
            double.TryParse(this.items[18].value, out decimalAngle);
            sexagesimals = MathTools.Decimal2Sexagesimal(decimalAngle);
            input1 = this.items[19] as GameInputs1;
            input1.input1.text = string.Empty + sexagesimals[0];
            input1.input2.text = string.Empty + sexagesimals[1];
            input1.input3.text = string.Empty + sexagesimals[2];
        }
        XmlDocument doc = new XmlDocument();
        //时间戳
        System.Int64 lastSaveDate = System.DateTime.Now.ToFileTime();
        //路径
        Debug.Log(Application.persistentDataPath);
        // The file name is 441 plus the ToFileTime value, a count of 100-nanosecond ticks since
        // 1601, so each save normally creates a new file beside the earlier ones. The passed
        // fileName only goes into the FileName attribute.
        string xmlFilePath = Application.persistentDataPath + "//" + this.currentName + "." + lastSaveDate + ".xml";
        //ITEM元素
        XmlElement saveFileElement = doc.CreateElement("SaveFile");
        // typeStr and spriteStr are stored as last assigned through their properties; this class
        // never assigns them itself.
        saveFileElement.SetAttribute("FileName", fileName);
        saveFileElement.SetAttribute("Type", this.currentName);
        saveFileElement.SetAttribute("TypeStr", this.m_typeStr);
        saveFileElement.SetAttribute("SpriteStr", this.m_spriteStr);
        saveFileElement.SetAttribute("Date", lastSaveDate.ToString());
        doc.AppendChild(saveFileElement);
        // Items are written in array order, one Item element each, which is the order loadFile
        // later reads them back by index.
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
        // An empty name returns before any file access.
        if (fileName == string.Empty)
        {
            return;
        }
        XmlDocument doc = new XmlDocument();
        // Clearing XmlResolver stops the parser from resolving external entities or DTDs.
        doc.XmlResolver = null;
        // persistentDataPath and the name are joined directly, so the stored name must begin with
        // a separator.
        string xmlFilePath = Application.persistentDataPath + fileName;
        doc.Load(xmlFilePath);
        // Child nodes are paired with items by position, and only their Value attribute is
        // applied. The file must therefore list items in the same order, and no more of them than
        // items holds.
        XmlNodeList itemNodes = doc.SelectSingleNode("SaveFile").ChildNodes;
        int length = itemNodes.Count;
        for (int i = 0; i < length; i++)
        {
            this.items[i].value = itemNodes[i].Attributes["Value"].Value;
        }
        new AlertContainer("文件已加载成功");
    }

}

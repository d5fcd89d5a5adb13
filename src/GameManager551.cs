/*
 * Drives one calculator screen. Start builds the input items and the settings popups from the
 * "Xmls/551" layout, fills the items from a saved file if one is named, and wires the two popup
 * controls. calculateBtnClicked reads three coordinate pairs from items 1/2, 5/6 and 9/10. It
 * passes the first point and the line through the other two to CalculationTools, then tweens the
 * rounded result into the bottom label. saveFile and loadFile round-trip item values through XML
 * under persistentDataPath, matched by position. Static SettingParas state (axis order, units,
 * decimals, file name) is shared with the rest of the app.
 */
using Algorithm;
using DG.Tweening;
using InterfaceClass;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager551 : MonoBehaviour, IReturnCtrl, IHelpCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl
{
    /// <summary>
    /// Built in Start; calculate, clear, the unit toggle and both file methods index into it, so
    /// its order must match the layout file.
    /// </summary>
    private GameItem[] items;
    private PopContainerItem[] popItems;

    /// <summary>
    /// Assigned in Start, so every handler that writes to it depends on Start having run.
    /// </summary>
    private Text resultLb;
    private string currentName;

    #region
    /// <summary>
    /// Backing fields for the ISelectedCtrl properties; saveFile copies typeStr and spriteStr into
    /// the root element's attributes.
    /// </summary>
    private string m_typeStr;
    private string m_spriteStr;
    private List<GameObject> m_selectedItems;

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

    private void Start()
    {
        Umeng.Analytics.Event("点到直线的距离");
        // Also picks the layout file and prefixes saved file names.
        currentName = "551";

        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
        resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

        // items must exist before loadFile, which writes saved values into them by index.
        items = GameSceneFactory.createGameScene("Xmls/" + currentName);
        loadFile(SettingParas.fileName);

        // popItems[0] is the unit toggle and popItems[1] the decimal-places input; each is seeded
        // from SettingParas, then given its handler.
        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
        popItems[0].setElement(SettingParas.isShowUnit);
        popItems[0].addListener(settingsToggles1Changed);
        popItems[1].setElement(SettingParas.Decimal + "");
        popItems[1].addListener(settingsInputEnded);
    }

    public void returnBtnClicked()
    {
        // Leaves "55" in MainManager.nodeID for MainScene to read after it loads.
        MainManager.nodeID = "55";
        SceneManager.LoadScene("MainScene");
    }

    public void setInstructElements()
    {
        Transform bottomCont = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;

        //底部说明栏
        Text bottomLb = bottomCont.Find("Label").GetComponent<Text>();
        bottomLb.text = "待求距离";
    }

    public void calculateBtnClicked()
    {
        bool isOK = true;
        double tmpa;
        // Text that cannot be parsed, such as "abc", becomes 0 and clears isOK, so a single alert
        // covers every bad field.
        if (!double.TryParse(items[1].value, out tmpa))
        {
            tmpa = 0;
            isOK = false;
        }
        double tmpb;
        if (!double.TryParse(items[2].value, out tmpb))
        {
            tmpb = 0;
            isOK = false;
        }
        Coordinate cPt = new Coordinate();
        // With isXYInChina the first field becomes y and the second x: fields "3" and "4" give
        // Coordinate(4, 3). All three points get the same swap, which is a reflection, so the
        // distance is unchanged.
        if (SettingParas.isXYInChina)
        {
            cPt = new Coordinate(tmpb, tmpa);
        }
        else
        {
            cPt = new Coordinate(tmpa, tmpb);
        }

        tmpa = 0;
        if (!double.TryParse(items[5].value, out tmpa))
        {
            tmpa = 0;
            isOK = false;
        }
        tmpb = 0;
        if (!double.TryParse(items[6].value, out tmpb))
        {
            tmpb = 0;
            isOK = false;
        }

        Coordinate aPt = new Coordinate();
        if (SettingParas.isXYInChina)
        {
            aPt = new Coordinate(tmpb, tmpa);
        }
        else
        {
            aPt = new Coordinate(tmpa, tmpb);
        }

        tmpa = 0;
        if (!double.TryParse(items[9].value, out tmpa))
        {
            tmpa = 0;
            isOK = false;
        }
        tmpb = 0;
        if (!double.TryParse(items[10].value, out tmpb))
        {
            tmpb = 0;
            isOK = false;
        }

        Coordinate bPt = new Coordinate();
        if (SettingParas.isXYInChina)
        {
            bPt = new Coordinate(tmpb, tmpa);
        }
        else
        {
            bPt = new Coordinate(tmpa, tmpb);
        }

        // The calculation still runs with the zeroed values after this alert.
        if (!isOK)
        {
            new AlertContainer("有参数格式错误，\n自动处理为0", false);
        }

        // aPt and bPt define the line; cPt is the point whose distance to it is requested.
        LineEquation aLine = CalculationTools.getLineWithTwoPts(aPt, bPt);
        double distance = CalculationTools.getDistanceFromPtToLine(cPt, aLine);

        //result
        string resultStr = string.Empty;
        // The suffix here is a fixed "m"; rounding is left to MathTools.RoundStr.
        if (SettingParas.isShowUnit)
        {
            resultStr += MathTools.RoundStr(distance) + "m";
        }
        else
        {
            resultStr += MathTools.RoundStr(distance) + "";
        }

        // Clearing first makes the one-second DOText tween type the result in from empty rather
        // than from the previous value.
        resultLb.text = string.Empty;
        resultLb.DOText(resultStr, 1);
    }

    public void clearBtnClicked()
    {
        // Every LabelCtrl under every item plays its fade, then the result label plays the second
        // fade animation.
        foreach (GameItem item in items)
        {
            LabelCtrl[] labelCtrls = item.objTransform.GetComponentsInChildren<LabelCtrl>();
            foreach (LabelCtrl labelCtrl in labelCtrls)
            {
                labelCtrl.playFadeAnimation();
            }
        }

        resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
    }

    private void settingsToggles1Changed(bool value)
    {
        SettingParas.isShowUnit = value;
        // These are exactly the six coordinate items that calculateBtnClicked reads.
        items[1].objTransform.Find("Label2").gameObject.SetActive(value);
        items[2].objTransform.Find("Label2").gameObject.SetActive(value);
        items[5].objTransform.Find("Label2").gameObject.SetActive(value);
        items[6].objTransform.Find("Label2").gameObject.SetActive(value);
        items[9].objTransform.Find("Label2").gameObject.SetActive(value);
        items[10].objTransform.Find("Label2").gameObject.SetActive(value);

        new AlertContainer("参数设置成功", false);
    }

    private void settingsInputEnded(string valueStr)
    {
        int value = 0;
        // Non-integer text is ignored with no alert. Values 0 to 10 are stored; anything else,
        // such as 12 or -1, raises an alert and puts the stored value back into the input.
        if (int.TryParse(valueStr, out value))
        {
            if (value >= 0 && value <= 10)
            {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功", false);
            }
            else
            {
                new AlertContainer("小数位限制在0~10", true);
                popItems[1].setElement(string.Empty + SettingParas.Decimal);
            }
        }
    }

    public void saveFile(string fileName)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // The file-time tick count makes each save a new file, for example
        // persistentDataPath//551.<ticks>.xml, and is also written as the Date attribute.
        string dateStr = DateTime.Now.ToFileTime().ToString();

        Debug.Log(Application.persistentDataPath);
        string path = Application.persistentDataPath + "//" + currentName + "." + dateStr + ".xml";
        XmlElement root = xmlDoc.CreateElement("SaveFile");

        root.SetAttribute("FileName", fileName);
        root.SetAttribute("Type", currentName);
        root.SetAttribute("TypeStr", m_typeStr);
        root.SetAttribute("SpriteStr", m_spriteStr);
        root.SetAttribute("Date", dateStr);

        xmlDoc.AppendChild(root);

        // One Item element per entry of items, in the order loadFile depends on.
        foreach (GameItem item in items)
        {
            XmlElement xmlElem = xmlDoc.CreateElement("Item");
            root.AppendChild(item.saveXmlElement(xmlElem));
        }

        xmlDoc.Save(path);
        new AlertContainer("文件保存成功", false);
    }

    public void loadFile(string fileName)
    {
        // An empty name, as in SettingParas.fileName when no file was chosen, means nothing is
        // loaded.
        if (fileName == string.Empty)
        {
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external references in the loaded file are not fetched.
        xmlDoc.XmlResolver = null;
        // fileName is appended with no separator, so it must carry its own leading one.
        string path = Application.persistentDataPath + fileName;
        xmlDoc.Load(path);

        XmlNodeList nodeList = xmlDoc.SelectSingleNode("SaveFile").ChildNodes;
        int count = nodeList.Count;
        // The i-th child's Value attribute goes to items[i]; position alone links each file entry
        // to its screen item.
        for (int i = 0; i < count; i++)
        {
            items[i].value = nodeList[i].Attributes["Value"].Value;
        }

        new AlertContainer("文件已加载成功", false);
    }
}

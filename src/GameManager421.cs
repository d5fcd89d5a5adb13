/*
 * Drives a scene that computes an unknown point from two known points and a distance from each,
 * through IntersectLocation.DistanceIntersect, and shows a check computed by
 * DistanceIntersectReview. Start builds the items from the "Xmls/421" layout, refills them from a
 * saved file when one is named, and binds the three settings pop-up controls to handlers that
 * update the shared SettingParas. Items are read by fixed index: 1 and 2 for the first point, 7
 * and 8 for the second, 4 and 10 for the two distances. saveFile writes every item to XML in array
 * order, and loadFile assigns the children back by position.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using Algorithm;
using System.Xml;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class GameManager421 : MonoBehaviour, InterfaceClass.IReturnCtrl, InterfaceClass.IHelpCtrl, InterfaceClass.ISetCtrl, InterfaceClass.IClearCtrl, InterfaceClass.ISaveCtrl
    , InterfaceClass.ICalculateCtrl, InterfaceClass.ISelectedCtrl
{
    /// <summary>
    /// Indexed by position in every handler, so the layout's item order is part of the contract.
    /// </summary>
    private InterfaceClass.GameItem[] items;
    private InterfaceClass.PopContainerItem[] popItems;
    private Text resultLb;
    private string currentName;//当前模块名称

    //保存文件需要保存的字符串
    #region 需要保存的字符串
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
        Umeng.Analytics.Event("距离交会");
        #endregion

        currentName = "421";

        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;

        resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

        items = InterfaceClass.GameSceneFactory.createGameScene("Xmls/" + currentName);

        #region 读取设置值
        // Runs right after the items are built; an empty SettingParas.fileName skips it.
        loadFile(InterfaceClass.SettingParas.fileName);
        #endregion

        //加载集中容器内容
        popItems = InterfaceClass.PopContainerFactory.createPopItems("Xmls/" + currentName);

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
        MainManager.nodeID = "42";
        SceneManager.LoadScene("MainScene");
    }
    public void setInstructElements()
    {
        Transform bottomContainer = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
        Text titleLb = bottomContainer.Find("Label").GetComponent<Text>();
        titleLb.text = "待求坐标";
        titleLb.gameObject.SetActive(false);
    }
    public void calculateBtnClicked()
    {
        bool isValid = true;
        double x1;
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
        if (!double.TryParse(items[7].value, out x2))
        {
            x2 = 0;
            isValid = false;
        }

        double y2;
        if (!double.TryParse(items[8].value, out y2))
        {
            y2 = 0;
            isValid = false;
        }
        Coordinate secondKnownPoint = new Coordinate(x2, y2, true);

        double distance1;
        // Distances use the same fallback: a bad field becomes 0 and clears isValid without
        // stopping the calculation.
        if (!double.TryParse(items[4].value, out distance1))
        {
            distance1 = 0;
            isValid = false;
        }

        double distance2;
        if (!double.TryParse(items[10].value, out distance2))
        {
            distance2 = 0;
            isValid = false;
        }

        if (!isValid)
        {
            //弹出提示气泡
            new InterfaceClass.AlertContainer("有参数格式错误，\n自动处理为0", false);
        }

        Coordinate result = IntersectLocation.DistanceIntersect(firstKnownPoint, secondKnownPoint, distance1, distance2);
        // The check values come from the two known points and the computed result, and are printed
        // as a and b below the coordinates.
        double[] review = IntersectLocation.DistanceIntersectReview(firstKnownPoint, secondKnownPoint, result);

        string resultStr = string.Empty;
        // Both branches end with a newline because the check line is appended after them; the else
        // branch swaps x and y for display.
        if (InterfaceClass.SettingParas.isXYInChina)
        {
            resultStr = "X=" + MathTools.RoundStr(result.x, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n"
                + "Y=" + MathTools.RoundStr(result.y, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n";
        }
        else
        {
            resultStr = "X=" + MathTools.RoundStr(result.y, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n"
                + "Y=" + MathTools.RoundStr(result.x, false) + InterfaceClass.SettingParas.lengthUnitStr + "\n";
        }

        resultStr += "检验：a=" + MathTools.RoundStr(review[0], false) + InterfaceClass.SettingParas.lengthUnitStr + "  b=" + MathTools.RoundStr(review[1], false) + InterfaceClass.SettingParas.lengthUnitStr;

        // Clearing first makes the one-second DOText tween type the new text from empty.
        resultLb.text = string.Empty;
        resultLb.DOText(resultStr, 1);
    }

    public void clearBtnClicked()
    {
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
    private void settingsToggles1Changed(bool value)
    {
        // Toggles Label2 on all six inputs, the two distances included.
        InterfaceClass.SettingParas.isShowUnit = value;
        items[1].objTransform.Find("Label2").gameObject.SetActive(value);
        items[2].objTransform.Find("Label2").gameObject.SetActive(value);
        items[4].objTransform.Find("Label2").gameObject.SetActive(value);
        items[7].objTransform.Find("Label2").gameObject.SetActive(value);
        items[8].objTransform.Find("Label2").gameObject.SetActive(value);
        items[10].objTransform.Find("Label2").gameObject.SetActive(value);

        new InterfaceClass.AlertContainer("参数设置成功", false);
    }
    private void settingsToggles2Changed(bool value)
    {
        // Only records the flag and confirms; no items are shown, hidden or converted here.
        InterfaceClass.SettingParas.isSexagesimalForAngle = value;
        new InterfaceClass.AlertContainer("参数设置成功", false);
    }
    private void settingsInputEnded(string valueStr)
    {
        // A non-integer entry is ignored silently; an integer outside 0 to 10 raises an alert and
        // resets the field to the stored Decimal.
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
        // Items are written as they stand, with no angle conversion step first.
        XmlDocument xmlDoc = new XmlDocument();


        #region 生成文件名并储存

        // The same file-time number becomes the Date attribute and part of the name, e.g.
        // 421.<number>.xml.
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

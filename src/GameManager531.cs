/*
 * Drives a scene that converts an angle to radians. The angle comes either as a decimal in item 1
 * or as degrees-minutes-seconds in item 2, and SettingParas.isSexagesimalForAngle chooses which
 * input is visible and read. Toggling the setting converts the current value from the input that
 * was showing into the other, so both stay in step. saveFile runs the same conversion from the
 * active input before writing, so the file holds matching values for both. Start builds items and
 * the popup from the scene XML, shows the input that matches the flag, and refills items from a
 * saved file. The result is typed into the bottom label with a rad suffix.
 */
using Algorithm;
using DG.Tweening;
using InterfaceClass;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager531 : MonoBehaviour, IReturnCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl {
    /// <summary>
    /// Index 1 is the decimal input; index 2 is a GameInputs1 whose value joins three fields with
    /// '-'. Only the one matching the flag is active.
    /// </summary>
    private GameItem[] items;
    private PopContainerItem[] popItems;
    /// <summary>
    /// Bottom label that shows the animated result and is faded by the clear action.
    /// </summary>
    private Text resultLb;

    /// <summary>
    /// Scene key for the XML paths, saved file names and the Type attribute.
    /// </summary>
    private string currentName;

    //保存表格的标题栏内容
    private string m_typeStr;

    public string typeStr {
        get {
            return m_typeStr;
        }

        set {
            m_typeStr = value;
        }
    }

    private string m_spriteStr;

    public string spriteStr {
        get {
            return m_spriteStr;
        }

        set {
            m_spriteStr = value;
        }
    }

    private List<GameObject> m_selectedItems;

    public List<GameObject> selectedItems {
        get {
            return m_selectedItems;
        }

        set {
            m_selectedItems = value;
        }
    }

    // Use this for initialization
    void Start() {
        // Records an analytics event each time the scene starts.
        Umeng.Analytics.Event("角度转弧度");

        currentName = "531";
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;

        resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

        items = GameSceneFactory.createGameScene("Xmls/" + currentName);
        // Exactly one of the two inputs is made active, chosen by the shared flag.
        items[1].setActive(!SettingParas.isSexagesimalForAngle);
        items[2].setActive(SettingParas.isSexagesimalForAngle);
        // Shows Label2 on the decimal input only.
        items[1].objTransform.Find("Label2").gameObject.SetActive(true);
        // Loading runs after visibility is set, so it writes values without changing which input
        // shows.
        loadFile(SettingParas.fileName);

        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);

        // Popup 0 is the sexagesimal toggle, popup 1 the decimal-places field; both get the stored
        // value before their listeners are added.
        popItems[0].setElement(SettingParas.isSexagesimalForAngle);
        popItems[0].addListener(settingsToggles1Changed);

        popItems[1].setElement(SettingParas.Decimal + string.Empty);
        popItems[1].addListener(settingsInputEnded);
    }

    public void returnBtnClicked() {
        // Static node id written before MainScene loads, so it survives the scene change.
        MainManager.nodeID = "53";
        SceneManager.LoadScene("MainScene");
    }

    public void setInstructElements() {
        Transform parentTransform = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
        Text instructText = parentTransform.Find("Label").GetComponent<Text>();
        instructText.text = "结果";
        // Centres the result label and hides the instruction label after setting its caption.
        resultLb.alignment = TextAnchor.MiddleCenter;
        instructText.gameObject.SetActive(false);
    }

    public void calculateBtnClicked() {
        bool noMistakes = true;
        double degree;
        // The sexagesimal branch never clears noMistakes. getSexagesimalValues must return at
        // least three values, which are combined into a decimal angle.
        if (SettingParas.isSexagesimalForAngle) {
            double[] valueNeeded = GameSceneFactory.getSexagesimalValues(items[2].value);
            degree = MathTools.Sexagesimal2Decimal(valueNeeded[0], valueNeeded[1], valueNeeded[2]);
        } else {
            // In decimal mode an unparsable field becomes 0 and triggers one alert, and the radian
            // result is still shown for 0.
            if (!double.TryParse(items[1].value, out degree)) {
                degree = 0;
                noMistakes = false;
            }
        }

        if (!noMistakes) {
            new AlertContainer("有参数格式错误，\n自动处理为0");
        }

        string result = MathTools.Deg2RadStr(degree) + " rad";

        // Clearing first lets DOText type the new result in from empty over one second.
        resultLb.text = string.Empty;
        resultLb.DOText(result, 1.0f);
    }

    public void clearBtnClicked() {
        // Fades every LabelCtrl under each item, then the result label with its second fade
        // variant.
        foreach (GameItem item in items) {
            LabelCtrl[] labels = item.objTransform.GetComponentsInChildren<LabelCtrl>();
            foreach (LabelCtrl label in labels) {
                label.playFadeAnimation();
            }
        }
        resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
    }

    private void settingsToggles1Changed(bool value) {
        SettingParas.isSexagesimalForAngle = value;
        // Visibility is swapped first, then the value is carried over from the input that was
        // active before the toggle.
        items[1].setActive(!SettingParas.isSexagesimalForAngle);
        items[2].setActive(SettingParas.isSexagesimalForAngle);

        // Switching to sexagesimal parses the decimal text, 0 on failure, and splits it into three
        // integers with Decimal2Sexagesimal. The integers are written straight into the three text
        // fields.
        if (value) {
            double decimalAngle = 0;
            double.TryParse(items[1].value, out decimalAngle);
            int[] values = MathTools.Decimal2Sexagesimal(decimalAngle);
            // The cast expects item 2 to be a GameInputs1, since its three fields are written
            // directly.
            GameInputs1 gameInput = items[2] as GameInputs1;
            gameInput.input1.text = string.Empty + values[0];
            gameInput.input2.text = string.Empty + values[1];
            gameInput.input3.text = string.Empty + values[2];
        } else {
            // Switching to decimal splits item 2's value on '-', which must give at least three
            // parts. A part that fails to parse stays 0, so "30-15-x" is converted as 30, 15, 0.
            double[] angles = new double[3];
            string[] valueStrs = items[2].value.Split('-');
            for (int i = 0; i < 3; i++) {
                double.TryParse(valueStrs[i], out angles[i]);
            }
            items[1].value = MathTools.Sexagesimal2DecimalStr(angles[0], angles[1], angles[2], true);
        }

        // Confirms the change after both inputs have been synchronised.
        new AlertContainer("参数设置成功");
    }

    private void settingsInputEnded(string valueStr) {
        int value = 0;
        // Only integers from 0 to 10 are kept. "11" shows the warning alert and restores the
        // stored value in the field. Non-integer text is ignored with no alert.
        if (int.TryParse(valueStr, out value)) {
            if (value >= 0 && value <= 10) {
                SettingParas.Decimal = value;
                new AlertContainer("参数设置成功");
            } else {
                new AlertContainer("小数位限制在0~10", true);
                popItems[1].setElement(string.Empty + SettingParas.Decimal);
            }
        }
    }

    public void saveFile(string fileName) {
        // Before writing, the inactive input is refreshed from the active one, using the same two
        // conversions as the toggle handler, so both items are saved with matching values.
        if (SettingParas.isSexagesimalForAngle) {
            double[] angles = new double[3];
            string[] valueStrs = items[2].value.Split('-');
            for (int i = 0; i < 3; i++) {
                double.TryParse(valueStrs[i], out angles[i]);
            }
            items[1].value = MathTools.Sexagesimal2DecimalStr(angles[0], angles[1], angles[2], true);
        } else {
            double decimalAngle = 0;
            double.TryParse(items[1].value, out decimalAngle);
            int[] values = MathTools.Decimal2Sexagesimal(decimalAngle);
            GameInputs1 gameInput = items[2] as GameInputs1;
            gameInput.input1.text = string.Empty + values[0];
            gameInput.input2.text = string.Empty + values[1];
            gameInput.input3.text = string.Empty + values[2];
        }

        XmlDocument xmlDoc = new XmlDocument();
        // The file-time tick count gives each save its own file, for example 531.<ticks>.xml, and
        // is stored as the Date attribute.
        string curDate = DateTime.Now.ToFileTime().ToString();
        Debug.Log(Application.persistentDataPath);
        string filePath = Application.persistentDataPath + "//" + currentName + "." + curDate + ".xml";
        XmlElement element = xmlDoc.CreateElement("SaveFile");
        element.SetAttribute("FileName", fileName);
        element.SetAttribute("Type", currentName);
        element.SetAttribute("TypeStr", m_typeStr);
        element.SetAttribute("SpriteStr", m_spriteStr);
        element.SetAttribute("Date", curDate);
        xmlDoc.AppendChild(element);
        // Each item fills one Item element in array order, the order loadFile depends on.
        foreach (GameItem item in items) {
            XmlElement itemElement = xmlDoc.CreateElement("Item");
            element.AppendChild(item.saveXmlElement(itemElement));
        }

        xmlDoc.Save(filePath);
        new AlertContainer("文件保存成功");
    }

    public void loadFile(string fileName) {
        // An empty name means nothing was chosen to load.
        if (fileName == string.Empty) {
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        // No separator is inserted, so fileName must start with its own separator to reach a file
        // inside the persistent data folder.
        string filePath = Application.persistentDataPath + fileName;
        xmlDoc.Load(filePath);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("SaveFile").ChildNodes;
        int i = 0;
        int count = nodeList.Count;
        for (; i < count; i++) {
            // Child i of SaveFile sets items[i]; a file with more children than items throws, and
            // one with fewer leaves the remaining items unchanged.
            items[i].value = nodeList[i].Attributes["Value"].Value;
        }
        new AlertContainer("文件已加载成功");
    }
}

/*
 * Drives a scene that turns three inputs, degrees, minutes and seconds, into one decimal angle
 * shown with a degree sign. Start builds the input items and the settings popup from the XML for
 * this scene key. When a saved file is named, Start refills the inputs from it, then wires the
 * popup to handlers that write the shared SettingParas values. calculateBtnClicked reads the
 * inputs by position, items 1 to 3. saveFile and loadFile move item values to and from an XML file
 * in the persistent data folder, matched to items by position.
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

public class GameManager511 : MonoBehaviour, IReturnCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl {
    /// <summary>
    /// Items built from the scene XML; indices 1, 2 and 3 are read as degrees, minutes and seconds,
    /// and loaded values are written onto the array by position.
    /// </summary>
    private GameItem[] items;
    private PopContainerItem[] popItems;
    /// <summary>
    /// Bottom label that receives the animated result and is faded by the clear action.
    /// </summary>
    private Text resultLb;

    /// <summary>
    /// Scene key set in Start; it selects the scene and popup XML and prefixes saved file names and
    /// the Type attribute.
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
        Umeng.Analytics.Event("度分秒转角度");

        currentName = "511";
        Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;

        resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

        // Items must exist before loadFile runs, because loading writes into them by index.
        items = GameSceneFactory.createGameScene("Xmls/" + currentName);
        // Shows the Label2 child of the three input items; the item at index 0 is left as built.
        items[1].objTransform.Find("Label2").gameObject.SetActive(true);
        items[2].objTransform.Find("Label2").gameObject.SetActive(true);
        items[3].objTransform.Find("Label2").gameObject.SetActive(true);
        // An empty SettingParas.fileName means no file was chosen, and loadFile returns at once.
        loadFile(SettingParas.fileName);

        popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);

        // Popup 0 is the sexagesimal toggle and popup 1 the decimal-places field; each is filled
        // with the stored value before its listener is attached.
        popItems[0].setElement(SettingParas.isSexagesimalForAngle);
        popItems[0].addListener(settingsToggles1Changed);

        popItems[1].setElement(SettingParas.Decimal + string.Empty);
        popItems[1].addListener(settingsInputEnded);
    }

    public void returnBtnClicked() {
        // The node id is written before the scene change; it is a static field, so it outlives
        // this scene.
        MainManager.nodeID = "51";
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
        // Each field that fails to parse becomes 0 and clears noMistakes, so one alert covers any
        // number of bad fields; inputs "12", "abc", "30" are computed as 12, 0, 30.
        bool noMistakes = true;
        double degree;
        if (!double.TryParse(items[1].value, out degree)) {
            degree = 0;
            noMistakes = false;
        }

        double min;
        if (!double.TryParse(items[2].value, out min)) {
            min = 0;
            noMistakes = false;
        }

        double sec;
        if (!double.TryParse(items[3].value, out sec)) {
            sec = 0;
            noMistakes = false;
        }

        if (!noMistakes) {
            new AlertContainer("有参数格式错误，\n自动处理为0");
        }

        string result = MathTools.Sexagesimal2DecimalStr(degree, min, sec, false) + "°";

        // Emptying the label first makes the DOTween DOText animation type the new result in from
        // nothing over one second.
        resultLb.text = string.Empty;
        resultLb.DOText(result, 1.0f);
    }

    public void clearBtnClicked() {
        // Fades every LabelCtrl found under each item, then fades the result label with its second
        // fade variant.
        foreach (GameItem item in items) {
            LabelCtrl[] labels = item.objTransform.GetComponentsInChildren<LabelCtrl>();
            foreach (LabelCtrl label in labels) {
                label.playFadeAnimation();
            }
        }
        resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
    }

    private void settingsToggles1Changed(bool value) {
        // Stores the flag in the shared SettingParas, where GameManager531 and GameManager541
        // branch on it.
        SettingParas.isSexagesimalForAngle = value;

        new AlertContainer("参数设置成功");
    }

    private void settingsInputEnded(string valueStr) {
        // Accepts only whole numbers from 0 to 10 inclusive. "4" is stored. "11" raises the
        // warning alert and puts the stored value back in the field. Text that is not an integer
        // is ignored with no alert and stays in the field.
        int value = 0;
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

        XmlDocument xmlDoc = new XmlDocument();
        // The file-time tick count makes the file name, for example 511.<ticks>.xml, and is also
        // stored as the Date attribute.
        string curDate = DateTime.Now.ToFileTime().ToString();
        Debug.Log(Application.persistentDataPath);
        string filePath = Application.persistentDataPath + "//" + currentName + "." + curDate + ".xml";
        XmlElement element = xmlDoc.CreateElement("SaveFile");
        element.SetAttribute("FileName", fileName);
        element.SetAttribute("Type", currentName);
        element.SetAttribute("TypeStr", m_typeStr);
        element.SetAttribute("SpriteStr", m_spriteStr);
        element.SetAttribute("Date", curDate);
        // Root SaveFile element holds the metadata; typeStr and spriteStr carry whatever callers
        // assigned through the properties before saving.
        xmlDoc.AppendChild(element);
        foreach (GameItem item in items) {
            // Each item fills its own Item element in items order, the order loadFile relies on.
            XmlElement itemElement = xmlDoc.CreateElement("Item");
            element.AppendChild(item.saveXmlElement(itemElement));
        }

        xmlDoc.Save(filePath);
        new AlertContainer("文件保存成功");
    }

    public void loadFile(string fileName) {
        if (fileName == string.Empty) {
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        // No separator is added here, so fileName must carry its own leading separator to name a
        // file inside the persistent data folder.
        string filePath = Application.persistentDataPath + fileName;
        xmlDoc.Load(filePath);
        XmlNodeList nodeList = xmlDoc.SelectSingleNode("SaveFile").ChildNodes;
        int i = 0;
        int count = nodeList.Count;
        for (; i < count; i++) {
            // The i-th child of SaveFile goes to items[i] through its Value attribute. A file with
            // more children than items throws, and one with fewer leaves the remaining items
            // unchanged.
            items[i].value = nodeList[i].Attributes["Value"].Value;
        }
        new AlertContainer("文件已加载成功");
    }
}

/*
 * Reads a point, a rotation angle and an origin from input items, passes them to
 * CoorConversion.Building2Earth, and types the converted point into the bottom label. Start builds
 * the items and the settings pop-up from the layout for this scene. It shows the angle either as a
 * decimal field (item 4) or as a three-part sexagesimal field (item 5), then optionally fills the
 * items from a saved file. The settings handlers write to the shared SettingParas, which
 * calculateBtnClicked and saveFile read again on every call.
 */
using System;
using System.Collections.Generic;
using Algorithm;
using InterfaceClass;
using DG.Tweening;
using Umeng;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Xml;

/// <summary>
/// Items are addressed by fixed positions in the array the layout produces: 1 and 2 for the point,
/// 4 and 5 for the angle, 8 and 9 for the origin. Reordering the layout would break every handler
/// that uses these indexes.
/// </summary>
public class GameManager131 : MonoBehaviour, IReturnCtrl, IHelpCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, ISelectedCtrl
{
	private GameItem[] items;
	private PopContainerItem[] popItems;
	private Text resultLb;
	private string currentName;
	private string m_typeStr;
	private string m_spriteStr;
	private List<GameObject> m_selectedItems;

	public string typeStr {
		get {
			return this.m_typeStr;
		}
		set {
			this.m_typeStr = value;
		}
	}

	public string spriteStr {
		get {
			return this.m_spriteStr;
		}
		set {
			this.m_spriteStr = value;
		}
	}

	public List<GameObject> selectedItems {
		get{ return this.m_selectedItems; }
		set{ this.m_selectedItems = value; }
	}

	private void Start ()
	{
		currentName = "131";
		Analytics.Event ("坐标变换1");
		Transform mainContainer = GameObject.Find ("Canvas/MainContainer").transform;
		resultLb = mainContainer.Find ("BottomContainer/Label1").GetComponent<Text> ();
		// Must run before loadFile, which writes saved values into this array by index.
		items = GameSceneFactory.createGameScene ("Xmls/" + currentName);
		if (SettingParas.isSexagesimalForAngle) {
			items [4].setActive (false);
			items [5].setActive (true);
		} else {
			items [4].setActive (true);
			items [5].setActive (false);
		}
		// This unit label stays visible whatever the unit setting is, because
		// settingsToggles1Changed only toggles items 1, 2, 8 and 9.
		items [4].objTransform.Find ("Label2").gameObject.SetActive (true);
		// An empty file name makes loadFile return at once, so a fresh scene keeps the layout's
		// default values.
		loadFile (SettingParas.fileName);
		popItems = PopContainerFactory.createPopItems ("Xmls/" + currentName);
		popItems [0].setElement (SettingParas.isShowUnit);
		popItems [0].addListener (settingsToggles1Changed);
		popItems [1].setElement (SettingParas.isSexagesimalForAngle);
		popItems [1].addListener (settingsToggles2Changed);
		popItems [2].setElement (SettingParas.Decimal + "");
		popItems [2].addListener (settingsInputEnded);
	}

	public void returnBtnClicked ()
	{
		MainManager.nodeID = "13";
		SceneManager.LoadScene ("MainScene");
	}

	public void setInstructElements ()
	{
		Transform bottomContainer = GameObject.Find ("Canvas/MainContainer/BottomContainer").transform;
		Text instructLabel = bottomContainer.Find ("Label").GetComponent<Text> ();
		instructLabel.text = "城市坐标";
		instructLabel.gameObject.SetActive (false);
	}

	public void calculateBtnClicked ()
	{
		// Each field that fails to parse counts as 0 and clears isRight, so a single alert covers
		// all bad fields. For example, an x1 of "12a" and an empty y0 both become 0 and the
		// calculation still runs.
		bool isRight = true;
		double x1 = 0.0;
		if (!double.TryParse (items [1].value, out x1)) {
			x1 = 0;
			isRight = false;
		}
		double y1 = 0.0;
		if (!double.TryParse (items [2].value, out y1)) {
			y1 = 0;
			isRight = false;
		}
		double angle = 0;
		if (SettingParas.isSexagesimalForAngle) {
			// The sexagesimal branch takes its three parts from getSexagesimalValues and never
			// clears isRight.
			var sexagesimal = GameSceneFactory.getSexagesimalValues (items [5].value);
			angle = MathTools.Sexagesimal2Decimal (sexagesimal [0], sexagesimal [1], sexagesimal [2]);
		} else {
			if (!double.TryParse (items [4].value, out angle)) {
				angle = 0;
				isRight = false;
			}
		}
		double x0 = 0.0;
		if (!double.TryParse (items [8].value, out x0)) {
			x0 = 0;
			isRight = false;
		}
		double y0 = 0.0;
		if (!double.TryParse (items [9].value, out y0)) {
			y0 = 0;
			isRight = false;
		}
		if (!isRight) {
			new AlertContainer ("有参数格式错误，\n自动处理为0", false);
		}
		Coordinate result = CoorConversion.Building2Earth (new Coordinate (x1, y1, true), new Coordinate (x0, y0, true), angle);
		string showStr = "";
		// With isXYInChina set, the result's x goes on the Xp line; otherwise the two swap, so a
		// result of (3, 5) shows Xp=5 and Yp=3 before rounding.
		if (SettingParas.isXYInChina) {
			showStr = "Xp=" + MathTools.RoundStr (result.x, false) + SettingParas.lengthUnitStr + "\nYp=" + MathTools.RoundStr (result.y, false) + SettingParas.lengthUnitStr;
		} else {
			showStr = "Xp=" + MathTools.RoundStr (result.y, false) + SettingParas.lengthUnitStr + "\nYp=" + MathTools.RoundStr (result.x, false) + SettingParas.lengthUnitStr;
		}
		// Emptying the label first makes DOText type the new string in over one second rather than
		// tween from the old text.
		resultLb.text = "";
		resultLb.DOText (showStr, 1);
	}

	public void clearBtnClicked ()
	{
		// No item value changes here; the clearing is done by the fade animations on each
		// LabelCtrl under the items and a separate fade on the result label.
		foreach (var item in items) {
			var labels = item.objTransform.GetComponentsInChildren<LabelCtrl> ();
			foreach (var label in labels) {
				label.playFadeAnimation ();
			}
		}
		resultLb.GetComponent<LabelCtrl> ().playFadeAnimation2 ();
	}

	private void settingsToggles1Changed (bool value)
	{
		SettingParas.isShowUnit = value;
		items [1].objTransform.Find ("Label2").gameObject.SetActive (value);
		items [2].objTransform.Find ("Label2").gameObject.SetActive (value);
		items [8].objTransform.Find ("Label2").gameObject.SetActive (value);
		items [9].objTransform.Find ("Label2").gameObject.SetActive (value);
		new AlertContainer ("参数设置成功", false);
	}

	private void settingsToggles2Changed (bool value)
	{
		SettingParas.isSexagesimalForAngle = value;
		// The angle is carried across before the swap so both fields agree. Turning sexagesimal on
		// splits the decimal into three parts, with an unparsable decimal becoming 0. Turning it
		// off rebuilds a decimal string from the hyphen-separated parts.
		if (value) {
			items [4].setActive (false);
			items [5].setActive (true);
			double angle = 0;
			double.TryParse (items [4].value, out angle);
			var sexagesimals = MathTools.Decimal2Sexagesimal (angle);
			var input = (items [5] as GameInputs1);
			input.input1.text = "" + sexagesimals [0];
			input.input2.text = "" + sexagesimals [1];
			input.input3.text = "" + sexagesimals [2];
		} else {
			items [4].setActive (true);
			items [5].setActive (false);
			double[] sexagesimalValues = new double[3];
			string[] temp = items [5].value.Split ('-');
			for (int i = 0; i < 3; i++) {
				double.TryParse (temp [i], out sexagesimalValues [i]);
			}
			items [4].value = MathTools.Sexagesimal2DecimalStr (sexagesimalValues [0], sexagesimalValues [1], sexagesimalValues [2], true);
		}
		new AlertContainer ("参数设置成功", false);
	}

	private void settingsInputEnded (string valueStr)
	{
		int value = 0;
		// Text that is not an integer is ignored with no alert. An integer outside 0 to 10, such
		// as 12, raises an alert and puts the current SettingParas.Decimal back into the field.
		if (int.TryParse (valueStr, out value)) {
			if (value >= 0 && value <= 10) {
				SettingParas.Decimal = value;
				new AlertContainer ("参数设置成功", false);
			} else {
				new AlertContainer ("小数位限制在0~10", true);
				popItems [2].setElement ("" + SettingParas.Decimal);
			}
		}
	}

	public void saveFile (string fileName)
	{
		// Whichever angle field is active is copied into the other, so the saved file holds the
		// angle in both forms.
		if (SettingParas.isSexagesimalForAngle) {
			double[] sexagesimalValues = new double[3];
			string[] temp = items [5].value.Split ('-');
			for (int i = 0; i < 3; i++) {
				double.TryParse (temp [i], out sexagesimalValues [i]);
			}
			items [4].value = MathTools.Sexagesimal2DecimalStr (sexagesimalValues [0], sexagesimalValues [1], sexagesimalValues [2], true);
		} else {
			double angle = 0;
			double.TryParse (items [4].value, out angle);
			var sexagesimals = MathTools.Decimal2Sexagesimal (angle);
			var input = (items [5] as GameInputs1);
			input.input1.text = "" + sexagesimals [0];
			input.input2.text = "" + sexagesimals [1];
			input.input3.text = "" + sexagesimals [2];
		}
		XmlDocument xmlDoc = new XmlDocument ();
		// File time ticks give every save a new file named like "131.<ticks>.xml" instead of
		// replacing an earlier one.
		string timeStr = DateTime.Now.ToFileTime ().ToString ();
		Debug.Log (Application.persistentDataPath);
		string filePath = Application.persistentDataPath + "//" + currentName + "." + timeStr + ".xml";
		XmlElement xmlElem = xmlDoc.CreateElement ("SaveFile");
		xmlElem.SetAttribute ("FileName", fileName);
		xmlElem.SetAttribute ("Type", currentName);
		xmlElem.SetAttribute ("TypeStr", m_typeStr);
		xmlElem.SetAttribute ("SpriteStr", m_spriteStr);
		xmlElem.SetAttribute ("Date", timeStr);
		xmlDoc.AppendChild (xmlElem);

		// Writes one Item element per item in array order, which is the order loadFile relies on.
		foreach (var item in items) {
			XmlElement itemElement = xmlDoc.CreateElement ("Item");
			xmlElem.AppendChild (item.saveXmlElement (itemElement));
		}
		xmlDoc.Save (filePath);
		new AlertContainer ("文件保存成功", false);
	}

	public void loadFile (string fileName)
	{
		if (fileName == string.Empty) {
			return;
		}
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;
		// The name is appended with no separator, unlike the path in saveFile, so fileName must
		// carry its own leading separator.
		string filePath = Application.persistentDataPath + fileName;
		xmlDoc.Load (filePath);
		XmlNodeList itemNodes = xmlDoc.SelectSingleNode ("SaveFile").ChildNodes;
		int length = itemNodes.Count;
		// Values are assigned by position for as many child nodes as the file holds; a file with
		// three Item nodes changes only items 0 to 2.
		for (int i = 0; i < length; i++) {
			items [i].value = itemNodes [i].Attributes ["Value"].Value;
		}
		new AlertContainer ("文件已加载成功", false);
	}
}

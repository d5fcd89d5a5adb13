/*
 * Drives a Unity scene that works out a forward azimuth from a back azimuth and a turning angle.
 * Start builds the items from an XML layout and shows either the decimal inputs (items 1 and 4) or
 * the degree-minute-second inputs (items 2 and 5), depending on SettingParas. It then loads any
 * saved file and wires up the settings popup. The calculate handler reads whichever inputs are
 * active, calls TraverseCalculation.getAzimuth, and animates the formula and result into resultLb.
 * The settings toggle and save copy values between the decimal and DMS inputs so both forms agree,
 * and load writes saved values back into the items by position.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using InterfaceClass;
using Algorithm;

public class GameManager241 : MonoBehaviour, IReturnCtrl, IHelpCtrl, ISetCtrl, IClearCtrl, ISaveCtrl, ICalculateCtrl, InterfaceClass.ISelectedCtrl{

	//一些实例对象
	private GameItem[] items;
	/// <summary>
	/// Popup indices as used below: 0 is the angle-format toggle, 1 is the left/right choice (0
	/// means left), and 2 is the decimal-places text field.
	/// </summary>
	private PopContainerItem[] popItems;

	//显示结果的文本对象
	private Text resultLb;

	//当前场景名称 与 xml名称,
	private string currentName;

	/// <summary>
	/// Written into the saved file's TypeStr attribute. This class never assigns it, so it must be
	/// set from outside before saveFile runs.
	/// </summary>
	private string m_typeStr;
	public string typeStr {get{return m_typeStr;} set{m_typeStr = value;}}

	/// <summary>
	/// Written into the saved file's SpriteStr attribute and, like typeStr, set from outside this
	/// class.
	/// </summary>
	private string m_spriteStr;
	public string spriteStr {get{return m_spriteStr;} set{m_spriteStr = value;}}

	List<GameObject> m_selectedItems;
	public List<GameObject> selectedItems{get{return m_selectedItems;}set{m_selectedItems = value;}}


	// Use this for initialization
	void Start () {
		Umeng.Analytics.Event("方位角推算");
		currentName = "241";

		Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
		resultLb = mainContainer.Find("BottomContainer/Label1").GetComponent<Text>();

		//创建场景元素
		items = GameSceneFactory.createGameScene("Xmls/" + currentName);

		//根据设置选择控件形式
		if(SettingParas.isSexagesimalForAngle){
			// Each angle has a decimal item and a DMS item, and only one of each pair is visible
			// at a time. settingsToggles1Changed repeats the same pattern.
			items[1].setActive(false);
			items[2].setActive(true);
			items[4].setActive(false);
			items[5].setActive(true);
		}else{
			items[1].setActive(true);
			items[2].setActive(false);
			items[4].setActive(true);
			items[5].setActive(false);
		}

		items[1].objTransform.Find("Label2").gameObject.SetActive(true);
		items[4].objTransform.Find("Label2").gameObject.SetActive(true);

		//加载文件并更新ui元素
		loadFile(SettingParas.fileName);

		//创建弹出框元素
		popItems = PopContainerFactory.createPopItems("Xmls/" + currentName);
		popItems[0].setElement(SettingParas.isSexagesimalForAngle);
		popItems[0].addListener(settingsToggles1Changed);
		if(SettingParas.isTraverseLeft){
			popItems[1].setElement(0);
		}else{
			popItems[1].setElement(1);
		}
		popItems[1].addListener(settingsToggles2Changed);
		popItems[2].setElement(SettingParas.Decimal + "");
		popItems[2].addListener(settingsInputEnded);
	}

	public void returnBtnClicked(){
		MainManager.nodeID = "24";
		SceneManager.LoadScene("MainScene");
	}

	//添加说明ui信息
	public void setInstructElements(){

		Transform bottomContainer = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
		Text bottomLabel = bottomContainer.Find("Label").GetComponent<Text>();

		bottomLabel.text = "待求方位角";
		resultLb.resizeTextMaxSize = 60;
	}

	//计算按钮点击时触发的事件
	public void calculateBtnClicked(){

		bool isSuccess = true;

		//获取输入元素
		double alpha_b;
		// DMS input goes through getSexagesimalValues without a format check, so isSuccess can
		// only turn false in decimal mode.
		if(SettingParas.isSexagesimalForAngle){
			double[] backBearingDms = GameSceneFactory.getSexagesimalValues(items[2].value);
			alpha_b = MathTools.Sexagesimal2Decimal(backBearingDms[0],backBearingDms[1],backBearingDms[2]);
		}else{
			// A failed parse falls back to 0 and raises one shared alert, but the calculation
			// still runs with that 0.
			if (!Double.TryParse(items[1].value,out alpha_b)){
				alpha_b = 0;
				isSuccess = false;
			}
		}

		double beta;
		if(SettingParas.isSexagesimalForAngle){
			double[] turnAngleDms = GameSceneFactory.getSexagesimalValues(items[5].value);
			beta = MathTools.Sexagesimal2Decimal(turnAngleDms[0],turnAngleDms[1],turnAngleDms[2]);
		}else{
			if (!Double.TryParse(items[4].value, out beta)){
				beta = 0;
				isSuccess = false;
			}
		}


		if(!isSuccess){
			new AlertContainer("有参数格式错误，\n自动处理为0");
		}

		// isTraverseLeft picks the left-angle or right-angle formula, and the caption built next
		// must show the same choice.
		double result = TraverseCalculation.getAzimuth(alpha_b, beta, SettingParas.isTraverseLeft);

		string resultStr =string.Empty;
		//转折角
		if(!SettingParas.isTraverseLeft){
			resultStr = "α<size=30>前</size>=α<size=30>后</size>+180°-β<size=30>右</size>";
		}else{
			resultStr = "α<size=30>前</size>=α<size=30>后</size>-180°+β<size=30>左</size>";
		}

		if(SettingParas.isSexagesimalForAngle){
			//转六十进制
			resultStr += "\n=" + MathTools.Rad2SexagesimalDegStr(result);
		}else{
			resultStr += "\n=" + MathTools.Rad2DegStr(result, false) + "°";
		}
		// The label is emptied first so that DOText types the whole string in from blank over one
		// second.
		resultLb.text = string.Empty;
		resultLb.DOText(resultStr, 1f);
	}

	//清除按钮点击时触发的事件
	public void clearBtnClicked(){

		// Clear does not reset any values here. It only plays the fade animations on every
		// LabelCtrl under each item and on the result label.
		foreach (GameItem item in items) {
			LabelCtrl[] labels = item.objTransform.GetComponentsInChildren<LabelCtrl>();
			foreach(LabelCtrl label in labels){
				label.playFadeAnimation();
			}
		}
		resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
	}

	//设置按钮弹出框内元素发生变化时的事件
	private void settingsToggles1Changed(bool value){
		SettingParas.isSexagesimalForAngle = value;
		if (value) {
			items[1].setActive(false);
			items[2].setActive(true);
			items[4].setActive(false);
			items[5].setActive(true);

			//度分秒，十进制度转六十进制
			double alpha_b = 0;
			// If the decimal text does not parse, TryParse leaves 0, so the DMS fields are filled
			// from 0.
			Double.TryParse(items[1].value, out alpha_b);
			int[] results = MathTools.Decimal2Sexagesimal(alpha_b);
			GameInputs1 inputElements = items[2] as GameInputs1;
			inputElements.input1.text = string.Empty + results[0];
			inputElements.input2.text = string.Empty + results[1];
			inputElements.input3.text = string.Empty + results[2];

			double beta = 0;
			Double.TryParse(items[4].value, out beta);
			results = MathTools.Decimal2Sexagesimal(beta);
			inputElements = items[5] as GameInputs1;
			inputElements.input1.text = string.Empty + results[0];
			inputElements.input2.text = string.Empty + results[1];
			inputElements.input3.text = string.Empty + results[2];

		}else{
			items[1].setActive(true);
			items[2].setActive(false);
			items[4].setActive(true);
			items[5].setActive(false);

			//度分秒，六十进制转十进制
			double[] results = new double[3];
			// The DMS value is a '-'-joined string; for example "30-15-0" splits into 30, 15 and
			// 0. It must split into at least three parts before indices 0 to 2 are read.
			string[] texts = items[2].value.Split(new Char[] { '-' });
			for (int i = 0; i < 3; i++)
			{
				Double.TryParse(texts[i], out results[i]);
			}
			items[1].value = MathTools.Sexagesimal2DecimalStr(results[0], results[1], results[2]);

			results = new double[3];
			texts = items[5].value.Split(new Char[] { '-' });
			for (int i = 0; i < 3; i++)
			{
				Double.TryParse(texts[i], out results[i]);
			}
			items[4].value = MathTools.Sexagesimal2DecimalStr(results[0], results[1], results[2]);
		}
		new AlertContainer("参数设置成功");
	}

	private void settingsToggles2Changed(int value){
		// The index follows the popup order set in Start: 0 means the turning angle lies on the
		// left of the direction of travel, and 1 means the right.
		if(value == 0){
			SettingParas.isTraverseLeft = true;
			new AlertContainer("参数设置成功，\n转折角在前进方向左侧");
		}else{
			SettingParas.isTraverseLeft = false;
			new AlertContainer("参数设置成功，\n转折角在前进方向右侧");
		}

	}

	private void settingsInputEnded(string valueStr){
		int value = 0;
		// Non-numeric text is ignored with no alert. An integer outside 0 to 10 shows a warning
		// and puts the popup field back to the current Decimal.
		if(Int32.TryParse(valueStr, out value)){
			if (value>=0 && value <= 10){
				SettingParas.Decimal = value;
				new AlertContainer("参数设置成功");
			}else{
				new AlertContainer("小数位限制在0~10",true);
				popItems[2].setElement("" + SettingParas.Decimal);
			}
		}
	}


	//保存文件
	public void saveFile(string fileName){

		//判断角度形式
		if(SettingParas.isSexagesimalForAngle){ //六十进制度分秒角度转十进制度
			//度分秒，六十进制转十进制
			double[] results = new double[3];
			string[] texts = items[2].value.Split(new Char[] { '-' });
			for (int i = 0; i < 3; i++)
			{
				Double.TryParse(texts[i], out results[i]);
			}
			items[1].value = MathTools.Sexagesimal2DecimalStr(results[0], results[1], results[2]);

			results = new double[3];
			texts = items[5].value.Split(new Char[] { '-' });
			for (int i = 0; i < 3; i++)
			{
				Double.TryParse(texts[i], out results[i]);
			}
			items[4].value = MathTools.Sexagesimal2DecimalStr(results[0], results[1], results[2]);
		}else{ //十进制度转六十进制
			//度分秒，十进制度转六十进制
			double alpha_b = 0;
			Double.TryParse(items[1].value, out alpha_b);
			int[] results = MathTools.Decimal2Sexagesimal(alpha_b);
			GameInputs1 inputElements = items[2] as GameInputs1;
			inputElements.input1.text = string.Empty + results[0];
			inputElements.input2.text = string.Empty + results[1];
			inputElements.input3.text = string.Empty + results[2];

			double beta = 0;
			Double.TryParse(items[4].value, out beta);
			results = MathTools.Decimal2Sexagesimal(beta);
			inputElements = items[5] as GameInputs1;
			inputElements.input1.text = string.Empty + results[0];
			inputElements.input2.text = string.Empty + results[1];
			inputElements.input3.text = string.Empty + results[2];
		}

		XmlDocument xmlDoc = new XmlDocument();
		// The FileTime tick count makes each save's file name distinct, for example
		// "241.<ticks>.xml", and is also stored as the Date attribute.
		string timeStr = DateTime.Now.ToFileTime().ToString ();
		Debug.Log(Application.persistentDataPath);
		string xmlPath = Application.persistentDataPath + "//" + currentName + "." + timeStr + ".xml";
		XmlElement root = xmlDoc.CreateElement("SaveFile");
		root.SetAttribute("FileName", fileName);
		root.SetAttribute("Type", currentName);
		root.SetAttribute("TypeStr", m_typeStr);
		root.SetAttribute("SpriteStr", m_spriteStr);
		root.SetAttribute("Date", timeStr);
		xmlDoc.AppendChild(root);

		// Writes one Item element per item, in array order. loadFile restores values by that same
		// position.
		foreach (GameItem item in items) {
			XmlElement node = xmlDoc.CreateElement("Item");
			root.AppendChild(item.saveXmlElement(node));
		}

		xmlDoc.Save(xmlPath);

		new AlertContainer("文件保存成功");
	}

	//加载文件
	public void loadFile(string fileName){

		if(fileName == string.Empty){
			return;
		}

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		// The name is appended straight to persistentDataPath with no separator, so fileName must
		// carry its own leading separator.
		string xmlPath = Application.persistentDataPath + fileName;
		xmlDoc.Load(xmlPath);

		// Values are assigned by child index, so the file must hold no more Item nodes than items
		// has, and each node needs a Value attribute.
		XmlNodeList itemNodes = xmlDoc.SelectSingleNode("SaveFile").ChildNodes;
		int count = itemNodes.Count;
		for (int i=0; i<count; i++) {
			items[i].value = itemNodes[i].Attributes["Value"].Value;
		}
		new AlertContainer("文件已加载成功");
	}

}

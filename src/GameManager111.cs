/*
 * Runs the forward coordinate calculation screen: from a start point, an azimuth and a distance it
 * computes the end point and types it into the result label. Start builds the input rows from an
 * XML layout, wires the copy and paste buttons, shows the angle input that matches the current
 * angle format, restores a saved file and then builds the settings popup. Rows are addressed by
 * fixed indices into items, so the layout file must keep that order. Copied coordinates go to the
 * static GameManagerHelper.coordinate, which the other calculation screen also reads and writes,
 * and settings live in the static SettingParas.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Algorithm;
using InterfaceClass;
using System.Xml;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GameManager111 : MonoBehaviour,IReturnCtrl,IHelpCtrl,ISetCtrl,IClearCtrl,ISaveCtrl,ICalculateCtrl,ISelectedCtrl
{
	GameItem[] items;//场景元素
	PopContainerItem[] popItems;//弹窗元素
	Text resultLb;
	string m_typeStr;
	string m_spriteStr;
	string currentName;
	List<GameObject> m_selectedItems;
	/// <summary>
	/// Last forward result. It stays null until calculate has run once, and clearBtnClicked uses
	/// that to tell whether there is anything to copy.
	/// </summary>
	Coordinate resultCor;

	public string typeStr{get{return m_typeStr;}set{m_typeStr = value;}}
	public string spriteStr{get{return m_spriteStr;}set{m_spriteStr = value;}}
	public List<GameObject> selectedItems{get{ return m_selectedItems;}set{ m_selectedItems = value;}}

	void Start ()
	{
		Umeng.Analytics.Event("坐标正算");

		currentName = "111";
		resultLb = GameObject.Find("Canvas/MainContainer").transform
			.Find("BottomContainer/Label1").GetComponent<Text>();
		// Indices used below: 0 holds the copy and paste buttons, 1 and 2 the start X and Y, 4 the
		// decimal angle, 5 the degree-minute-second angle and 7 the distance.
		items = GameSceneFactory.createGameScene("Xmls/"+currentName);
		items[0].objTransform.Find("Btn1").GetComponent<Button>().onClick.AddListener(items1Btn1Clicked);
		items[0].objTransform.Find("Btn2").GetComponent<Button>().onClick.AddListener(items1Btn2Clicked);
		// Only one angle input is visible at a time. Calculate, save and the format toggle each
		// read the input that matches isSexagesimalForAngle.
		if(SettingParas.isSexagesimalForAngle)
		{
			items[4].setActive(false);
			items[5].setActive(true);
		}
		else
		{
			items[4].setActive(true);
			items[5].setActive(false);
		}
		items[4].objTransform.Find("Label2").gameObject.SetActive(true);
		// Fills the inputs from the chosen save. An empty name leaves a fresh screen.
		loadFile(SettingParas.fileName);

		popItems = PopContainerFactory.createPopItems("Xmls/"+currentName);
		popItems[0].setElement(SettingParas.isShowUnit);
		popItems[0].addListener(settingsToggles1Changed);
		popItems[1].setElement(SettingParas.isSexagesimalForAngle);
		popItems[1].addListener(settingsToggles2Changed);
		popItems[2].setElement(SettingParas.Decimal+string.Empty);
		popItems[2].addListener(settingsInputEnded);
	}

	#region IReturnCtrl
	public void returnBtnClicked()
	{
		MainManager.nodeID = "11";
		SceneManager.LoadScene ("MainScene");
	}
	#endregion

	#region IHelpCtrl
	public void setInstructElements()
	{
		Transform instructTrans = GameObject.Find("Canvas/MainContainer/BottomContainer").transform;
		Text resultTitleLb = instructTrans.Find("Label").GetComponent<Text>();
		resultTitleLb.text = "结果";
		resultTitleLb.gameObject.SetActive(false);
		Image copyImg = instructTrans.Find("ClearBtn/Image").GetComponent<Image>();
		copyImg.sprite = StaticFunctions.getSpriteInResources("Pics/UIPics/CopyBtnImage");
	}
	#endregion

	#region ICalculateCtrl
	public void calculateBtnClicked()
	{
		bool isRight = true;
		double x,y,bdaz,ddis;
		
		// Each unparsable field becomes 0 and clears isRight. Several bad fields therefore give a
		// single alert, and the calculation still runs.
		if(!double.TryParse(items[1].value,out x))
		{
			x = 0;
			isRight = false;
		}
		if(!double.TryParse(items[2].value,out y))
		{
			y = 0;
			isRight = false;
		}
		if (SettingParas.isSexagesimalForAngle) 
		{
			// This branch has no parse check, so degree-minute-second text never sets isRight to
			// false.
			double[] sexagesimal = GameSceneFactory.getSexagesimalValues(items[5].value);
			bdaz = MathTools.Sexagesimal2Decimal (sexagesimal [0], sexagesimal [1], sexagesimal [2]);
		} 
		else
		{
			if(!double.TryParse(items[4].value,out bdaz))
			{
				bdaz=0;
				isRight = false;
			}
		}
		if(!double.TryParse(items[7].value,out ddis))
		{
			ddis = 0;
			isRight = false;
		}
		if(!isRight)
		{
			new AlertContainer("有参数格式错误，\n自动处理为0",false);
		}
		
		resultCor = CoorConversion.ForwardCalculate(new Coordinate(x,y,true),bdaz,ddis);
		string outputStr =string.Empty;
		// When isXYInChina is false the labels swap the stored components, so X shows resultCor.y
		// and Y shows resultCor.x.
		if(SettingParas.isXYInChina)
		{
			outputStr = "X="+MathTools.RoundStr(resultCor.x,false)+SettingParas.lengthUnitStr
				+"\nY="+MathTools.RoundStr(resultCor.y,false)+SettingParas.lengthUnitStr;
		}
		else
		{
			outputStr = "X="+MathTools.RoundStr(resultCor.y,false)+SettingParas.lengthUnitStr
				+"\nY="+MathTools.RoundStr(resultCor.x,false)+SettingParas.lengthUnitStr;
		}
		// The label is emptied first so the one-second DOText tween types the new result in from
		// blank.
		resultLb.text = string.Empty;
		resultLb.DOText(outputStr,1.0f);
	}
	#endregion

	#region IClearCtrl
	public void clearBtnClicked()
	{
		// Before the first calculation only the alert is shown, and the clipboard keeps whatever
		// it held.
		if(resultCor == null)
		{
			new AlertContainer("未发现计算结果\n复制原点坐标到剪贴板",true);
		}
		else
		{
			// The clipboard holds X/Y as the user sees them: the same swap as the input turns resultCor back.
			GameManagerHelper.coordinate = new Coordinate(resultCor.x,resultCor.y,true);
			new AlertContainer("计算结果已复制到剪贴板",false);
		}
	}
	#endregion

	#region 坐标输入栏回调
	public void items1Btn1Clicked()
	{
		double x,y;
		// Same zero fallback as calculate, but silent: an unparsable field is copied as 0 with no
		// alert.
		if(!double.TryParse(items[1].value,out x))
		{
			x = 0;
		}
		if(!double.TryParse(items[2].value,out y))
		{
			y = 0;
		}
		GameManagerHelper.coordinate = new Coordinate(x,y);
		new AlertContainer("起点坐标已复制到剪贴板",false);
	}
	public void items1Btn2Clicked()
	{
		// Pasting fills only the start X and Y. The clipboard keeps its value, so it can be pasted
		// again.
		if(GameManagerHelper.coordinate == null)
		{
			new AlertContainer("粘贴失败\n剪贴板无数据",true);
		}
		else
		{
			items[1].value = MathTools.SimplifyRoundStr(GameManagerHelper.coordinate.x);
			items[2].value = MathTools.SimplifyRoundStr(GameManagerHelper.coordinate.y);
			new AlertContainer("坐标粘贴成功",false);
		}
	}
	#endregion

	#region 弹窗处理回调
	void settingsToggles1Changed(bool value)
	{
		SettingParas.isShowUnit = value;
		// Unit labels are switched only on the length rows 1, 2 and 7.
		items[1].objTransform.Find("Label2").gameObject.SetActive(value);
		items[2].objTransform.Find("Label2").gameObject.SetActive(value);
		items[7].objTransform.Find("Label2").gameObject.SetActive(value);
		new AlertContainer("参数设置成功",false);
	}
	void settingsToggles2Changed(bool value)
	{
		SettingParas.isSexagesimalForAngle = value;
		// Converts the currently visible angle into the other format, so switching keeps the
		// entered value. An unparsable decimal angle converts as 0.
		if(value)
		{
			items[4].setActive(false);
			items[5].setActive(true);
			double angle = 0;
			double.TryParse(items[4].value,out angle);
			int[] sexagesimal = MathTools.Decimal2Sexagesimal(angle);
			GameInputs1 gameInput = items[5] as GameInputs1;
			gameInput.input1.text = string.Empty + sexagesimal[0];
			gameInput.input2.text = string.Empty + sexagesimal[1];
			gameInput.input3.text = string.Empty + sexagesimal[2];
		}
		else
		{
			items[4].setActive(true);
			items[5].setActive(false);
			double[] sexagesimal = new double[3];
			// The degree-minute-second value is read as '-'-separated parts. Fewer than three
			// parts throws at strs[i], and an unparsable part stays 0.
			string[] strs = items[5].value.Split('-');
			for(int i=0 ;i<3; i++)
			{
				double.TryParse(strs[i],out sexagesimal[i]);
			}
			items[4].value = MathTools.SimplifyRoundStr(MathTools.Sexagesimal2Decimal(sexagesimal[0],sexagesimal[1],sexagesimal[2]));
		}
		new AlertContainer("参数设置成功",false);
	}
	void settingsInputEnded(string valueStr)
	{
		int resultInt = 0;
		// Out-of-range numbers are rejected and the popup field is reset, so entering 12 shows the
		// alert and puts the old value back. Non-numeric text is ignored with no alert and no
		// reset.
		if(int.TryParse(valueStr,out resultInt))
		{
			if(resultInt>=0 && resultInt<=10)
			{
				SettingParas.Decimal = resultInt;
				new AlertContainer("参数设置成功",false);
			}else
			{
				new AlertContainer("小数位限制在0~10",true);
				popItems[2].setElement(string.Empty+SettingParas.Decimal);
			}
		}
	}
	#endregion

	#region 文件读写
	public void saveFile(string fileName)
	{
		// Both angle inputs are synced before writing, so the file holds the same angle in both
		// formats whichever one is shown.
		if(SettingParas.isSexagesimalForAngle)
		{
			string[] strs = items[5].value.Split('-');
			double[] sexagesimal = new double[3];
			for(int i=0 ;i<3; i++)
			{
				double.TryParse(strs[i],out sexagesimal[i]);
			}
			items[4].value = MathTools.Sexagesimal2DecimalStr(sexagesimal[0],sexagesimal[1],sexagesimal[2],false);
		}
		else
		{
			double angle = 0;
			double.TryParse(items[4].value,out angle);
			int[] sexagesimal = MathTools.Decimal2Sexagesimal(angle);
			GameInputs1 gameInput = items[5] as GameInputs1;
			gameInput.input1.text = string.Empty + sexagesimal[0];
			gameInput.input2.text = string.Empty + sexagesimal[1];
			gameInput.input3.text = string.Empty + sexagesimal[2];
		}

		XmlDocument doc = new XmlDocument();
		// ToFileTime counts 100-nanosecond ticks since 1601 UTC, so saves made at different
		// moments get different names. The same string goes into the Date attribute.
		string dateStr = DateTime.Now.ToFileTime().ToString();
		print(Application.persistentDataPath);
		string path = Application.persistentDataPath +"//"+currentName+"."+ dateStr+".xml";
		XmlElement saveElement = doc.CreateElement("SaveFile");
		saveElement.SetAttribute("FileName",fileName);
		saveElement.SetAttribute("Type",currentName);
		saveElement.SetAttribute("TypeStr",m_typeStr);
		saveElement.SetAttribute("SpriteStr",m_spriteStr);
		saveElement.SetAttribute("Date",dateStr);
		doc.AppendChild(saveElement);
		// Writes one Item per GameItem, in items order. loadFile maps nodes back to rows by that
		// position.
		foreach(GameItem item in items)
		{
			XmlElement itemElement = doc.CreateElement("Item");
			saveElement.AppendChild(item.saveXmlElement(itemElement));
		}
		doc.Save(path);
		new AlertContainer("文件保存成功",false);
	}

	public void loadFile(string fileName)
	{
		// fileName is appended to persistentDataPath without a separator, so a non-empty name must
		// begin with one.
		if(fileName == string.Empty)
			return;
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the file are not fetched.
		doc.XmlResolver = null;
		string path = Application.persistentDataPath + fileName;
		doc.Load(path);
		XmlNodeList nodeList = doc.SelectSingleNode("SaveFile").ChildNodes;
		int count = nodeList.Count;
		// Nodes are assigned to rows by position. Every child needs a Value attribute, and a file
		// with more children than items indexes past the array.
		for(int i = 0;i<count;i++)
		{
			items[i].value = nodeList[i].Attributes["Value"].Value;
		}
		new AlertContainer("文件已加载成功",false);
	}
	#endregion
}

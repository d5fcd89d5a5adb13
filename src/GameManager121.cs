/*
 * Runs the inverse coordinate calculation screen: from a start point and an end point it computes
 * the azimuth and the distance between them and types both into the result label. Start builds the
 * rows from the XML layout and wires copy and paste buttons for both points. Rows 1 and 2 hold the
 * start X and Y, rows 5 and 6 the end point, and the buttons sit on rows 0 and 4. All copies go
 * through the static GameManagerHelper.coordinate, so a point copied on either screen can be
 * pasted into either point. loadFile restores a save before the settings popup is built.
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

public class GameManager121 : MonoBehaviour,IReturnCtrl,IHelpCtrl,ISetCtrl,IClearCtrl,ISaveCtrl,ICalculateCtrl,ISelectedCtrl
{
	GameItem[] items;//场景元素
	PopContainerItem[] popItems;//弹窗元素
	Text resultLb;
	string m_typeStr;
	string m_spriteStr;
	string currentName;
	List<GameObject> m_selectedItems;

	public string typeStr{get{return m_typeStr;}set{m_typeStr = value;}}
	public string spriteStr{get{return m_spriteStr;}set{m_spriteStr = value;}}
	public List<GameObject> selectedItems{get{ return m_selectedItems;}set{ m_selectedItems = value;}}

	void Start ()
	{
		currentName = "121";
		Umeng.Analytics.Event("坐标反算");
		resultLb = GameObject.Find("Canvas/MainContainer").transform
			.Find("BottomContainer/Label1").GetComponent<Text>();
		items = GameSceneFactory.createGameScene("Xmls/"+currentName);
		items[0].objTransform.Find("Btn1").GetComponent<Button>().onClick.AddListener(items1Btn1Clicked);
		items[0].objTransform.Find("Btn2").GetComponent<Button>().onClick.AddListener(items1Btn2Clicked);
		items[4].objTransform.Find("Btn1").GetComponent<Button>().onClick.AddListener(items5Btn1Clicked);
		items[4].objTransform.Find("Btn2").GetComponent<Button>().onClick.AddListener(items5Btn2Clicked);
		loadFile(SettingParas.fileName);

		popItems = PopContainerFactory.createPopItems("Xmls/"+currentName);
		popItems[0].setElement(SettingParas.isShowUnit);
		popItems[0].addListener(settingsToggles1Changed);
		popItems[1].setElement(SettingParas.isSexagesimalForAngle);//是否为六十进制
		popItems[1].addListener(settingsToggles2Changed);
		popItems[2].setElement(SettingParas.Decimal+string.Empty);//保留小数位数
		popItems[2].addListener(settingsInputEnded);
	}

	#region IReturnCtrl
	public void returnBtnClicked()
	{
		MainManager.nodeID = "12";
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
		// Uses resultLb, so it relies on Start having already looked the label up. The best-fit
		// font size is capped at 60.
		resultLb.resizeTextMaxSize = 60;
	}
	#endregion

	#region ICalculateCtrl
	public void calculateBtnClicked()
	{
		bool isRight = true;
		double x1,y1,x2,y2;
		// Each unparsable coordinate becomes 0 and clears isRight. One alert covers all bad
		// fields, and the calculation still runs.
		if(!double.TryParse(items[1].value,out x1))
		{
			x1 = 0;
			isRight = false;
		}
		if(!double.TryParse(items[2].value,out y1))
		{
			y1 = 0;
			isRight = false;
		}
		if(!double.TryParse(items[5].value,out x2))
		{
			x2 = 0;
			isRight = false;
		}
		if(!double.TryParse(items[6].value,out y2))
		{
			y2 = 0;
			isRight = false;
		}
		if(!isRight)
		{
			new AlertContainer("有参数格式错误，\n自动处理为0",false);
		}
		// Element 0 is the azimuth in radians, converted for display below. Element 1 is the
		// distance.
		double[] resultDouble = CoorConversion.BackwardCalculate(new Coordinate(x1,y1,true),new Coordinate(x2,y2,true));
		string outputStr = "坐标方位角=";
		// The angle format is read at calculation time, so toggling the setting affects only the
		// next result and not the text already shown.
		if(SettingParas.isSexagesimalForAngle)
		{
			// Rad2SexagesimalDeg yields whole degrees, minutes and seconds, which are joined with
			// °, ′ and ″.
			int[] result = MathTools.Rad2SexagesimalDeg(resultDouble[0]);
			outputStr = outputStr+result[0]+"°"+result[1]+"′"+result[2]+"″";
		}
		else
		{
			outputStr = outputStr + MathTools.RoundStr(MathTools.Rad2Deg(resultDouble[0]),false) +"°";
		}
		outputStr = outputStr+"\n两点距离="+MathTools.RoundStr(resultDouble[1],false)+SettingParas.lengthUnitStr;
		resultLb.text = string.Empty;
		resultLb.DOText(outputStr,1.0f);
	}
	#endregion

	#region IClearCtrl
	public void clearBtnClicked()
	{
		// Only plays fade animations: on every LabelCtrl under each row, and a second kind on the
		// result label. No input values are reset here.
		foreach(GameItem item in items)
		{
			LabelCtrl[] ctrls = item.objTransform.GetComponentsInChildren<LabelCtrl>();
			foreach(LabelCtrl ctrl in ctrls)
			{
				ctrl.playFadeAnimation();
			}
		}
		resultLb.GetComponent<LabelCtrl>().playFadeAnimation2();
	}
	#endregion

	#region 坐标按钮回调
	public void items1Btn1Clicked()
	{
		double x1,y1;
		// An unparsable field is copied as 0 with no alert.
		if(!double.TryParse(items[1].value,out x1))
		{
			x1 = 0;
		}
		if(!double.TryParse(items[2].value,out y1))
		{
			y1 = 0;
		}
		GameManagerHelper.coordinate = new Coordinate(x1,y1);
		new AlertContainer("起点坐标已复制到剪贴板",false);
	}
	public void items1Btn2Clicked()
	{
		// Pasting fills only the start X and Y, and the clipboard keeps its value.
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
	/// <summary>
	/// The end-point copy uses the same single clipboard as the start-point copy, so the last copy
	/// wins.
	/// </summary>
	public void items5Btn1Clicked()
	{
		double x1,y1;
		if(!double.TryParse(items[5].value,out x1))
		{
			x1 = 0;
		}
		if(!double.TryParse(items[6].value,out y1))
		{
			y1 = 0;
		}
		GameManagerHelper.coordinate = new Coordinate(x1,y1);
		new AlertContainer("终点坐标已复制到剪贴板",false);
	}
	/// <summary>
	/// Fills rows 5 and 6 from the clipboard. Nothing changes when the clipboard is null.
	/// </summary>
	public void items5Btn2Clicked()
	{
		if(GameManagerHelper.coordinate == null)
		{
			new AlertContainer("粘贴失败\n剪贴板无数据",true);
		}
		else
		{
			items[5].value = MathTools.SimplifyRoundStr(GameManagerHelper.coordinate.x);
			items[6].value = MathTools.SimplifyRoundStr(GameManagerHelper.coordinate.y);
			new AlertContainer("坐标粘贴成功",false);
		}
	}
	#endregion
	
	#region 弹窗处理回调
	void settingsToggles1Changed(bool value)
	{
		SettingParas.isShowUnit = value;
		// Unit labels are switched on all four coordinate rows.
		items[1].objTransform.Find("Label2").gameObject.SetActive(value);
		items[2].objTransform.Find("Label2").gameObject.SetActive(value);
		items[5].objTransform.Find("Label2").gameObject.SetActive(value);
		items[6].objTransform.Find("Label2").gameObject.SetActive(value);
		new AlertContainer("参数设置成功",false);
	}
	void settingsToggles2Changed(bool value)
	{
		// Only the flag changes. Nothing on screen is converted, and the new format appears at the
		// next calculation.
		SettingParas.isSexagesimalForAngle = value;
		new AlertContainer("参数设置成功",false);
	}
	void settingsInputEnded(string valueStr)
	{
		int resultInt = 0;
		// Values from 0 to 10 are accepted. Entering 12 shows the alert and restores the current
		// setting in the popup, and non-numeric text is ignored with no alert.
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
		// No angle field needs syncing here, so the rows are written as they stand, one Item per
		// GameItem in items order.
		XmlDocument doc = new XmlDocument();
		// The file-time tick count makes each save's name distinct and is also stored as the Date
		// attribute.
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
		// The name is appended to persistentDataPath without a separator, so it must begin with
		// one. An empty name skips loading.
		if(fileName == string.Empty)
			return;
		XmlDocument doc = new XmlDocument();
		// External DTDs and entities are not fetched.
		doc.XmlResolver = null;
		string path = Application.persistentDataPath+fileName;
		doc.Load(path);
		XmlNodeList nodeList = doc.SelectSingleNode("SaveFile").ChildNodes;
		int count = nodeList.Count;
		// Child nodes are assigned to rows by position. Each needs a Value attribute, and more
		// children than items indexes past the array.
		for(int i = 0;i<count;i++)
		{
			items[i].value = nodeList[i].Attributes["Value"].Value;
		}
		new AlertContainer("文件已加载成功",false);
	}
	#endregion
}

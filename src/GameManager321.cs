/*
 * Runs a Unity scene for entering and computing a closed leveling route. The route is an ordered
 * list of HeightHItem points, shown as a horizontal row of dot toggles, with the first and last
 * entries linked to each other. Start wires up the UI, builds the scene from XML, loads a named
 * save or creates a default three-point route, and then binds the settings popup to the static
 * SettingParas. Calculating copies each point's LevelPoint, sets the last height equal to the
 * first, runs LevelCalculation and switches to a result view. The single add button adds points in
 * input mode and toggles between a compact and a detailed result list afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Algorithm;
using InterfaceClass;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager321 : MonoBehaviour, IReturnCtrl, ISetCtrl, IHelpCtrl, ICalculateCtrl, IDeleteItemCtrl, IExtendCtrl, ISaveCtrl, IAutoSaveCtrl, ISelectedCtrl
{
	private void Start()
	{
		// Resets the static HeightHItem counter and sets the vertical input container before any
		// HeightHItem is created, because the loading and creation calls below construct items.
		Umeng.Analytics.Event("闭合水准路线");
		HeightHItem.Count = 0;
		this.currentName = "321";
		// Button images: index 0 is used in input mode, 1 while the compact result is shown
		// (offers extend), and 2 while the detailed result is shown (offers shrink).
		this.sprites = new Sprite[3];
		this.sprites[0] = StaticFunctions.getSpriteInResources("Pics/UIPics/AddBtnBg");
		this.sprites[1] = StaticFunctions.getSpriteInResources("Pics/UIPics/ExtendBtnImage");
		this.sprites[2] = StaticFunctions.getSpriteInResources("Pics/UIPics/ShrinkBtnImage");
		Transform mainContainer = GameObject.Find("Canvas/MainContainer").transform;
		this.scrollRect = mainContainer.Find("ScrollRect").GetComponent<ScrollRect>();
		this.horizontalBar = mainContainer.Find("HorizontalBar").GetComponent<Scrollbar>();
		this.verticalContent1 = (mainContainer.Find("ScrollRect/Content").transform as RectTransform);
		this.verticalContent2 = (mainContainer.Find("ScrollRect/Content2").transform as RectTransform);
		this.verticalContent3 = (mainContainer.Find("ScrollRect/Content3").transform as RectTransform);
		HeightHItem.setVerticalContent(this.verticalContent1);
		this.horizontalContent = mainContainer.Find("BottomContainer/ScrollRect/Content").transform;
		this.calculateBtn = mainContainer.Find("CalculateBtn").GetComponent<Button>();
		this.addBtn = mainContainer.Find("BottomContainer/Button").GetComponent<Button>();
		this.addBtnImage = mainContainer.Find("BottomContainer/Button/Image").GetComponent<Image>();
		this.resultLb = mainContainer.Find("BottomContainer/ResultLb").GetComponent<Text>();
		// The scene layout and the settings popup are both built from the same "Xmls/321" resource
		// path, derived from currentName.
		GameSceneFactory.createGameScene("Xmls/" + this.currentName);
		string fileName = SettingParas.fileName;
		// A non-empty SettingParas.fileName loads that save. Otherwise the default three points
		// are created only when auto-save is off or no auto-save file exists; when both hold,
		// neither branch runs.
		if (fileName != string.Empty)
		{
			this.loadFile(fileName);
		}
		else if (!SettingParas.isAutoSave || !this.isAutoFileExist)
		{
			this.createNewFile();
		}
		this.addBtn.onClick.AddListener(this.addBtnClicked);
		// The popup is created after loading because loadFile may change sightsCount and
		// isInputDistance. The setElement calls below then show the loaded values. Indices 0 to 4
		// map to unit display, distance input, decimals, sights count and allowed misclosure.
		this.popItems = PopContainerFactory.createPopItems("Xmls/" + this.currentName);
		this.popItems[0].setElement(SettingParas.isShowUnit);
		this.popItems[0].addListener(this.settingsToggles1Changed);
		this.popItems[1].setElement(SettingParas.isInputDistance);
		this.popItems[1].addListener(this.settingsToggles2Changed);
		this.popItems[2].setElement(SettingParas.Decimal + string.Empty);
		this.popItems[2].addListener(this.settingsInputs1Ended);
		this.popItems[3].setElement(SettingParas.sightsCount + string.Empty);
		this.popItems[3].addListener(this.settingsInputs2Ended);
		this.popItems[4].setElement(SettingParas.fh_allow + string.Empty);
		this.popItems[4].addListener(this.settingsInputs3Ended);
	}

	public SceneMode mode
	{
		get
		{
			return this.m_mode;
		}
		set
		{
			this.m_mode = value;
		}
	}

	public string typeStr
	{
		get
		{
			return this.m_typeStr;
		}
		set
		{
			this.m_typeStr = value;
		}
	}

	public string spriteStr
	{
		get
		{
			return this.m_spriteStr;
		}
		set
		{
			this.m_spriteStr = value;
		}
	}

	/// <summary>
	/// Checks for the fixed auto-save file that autoSaveFile writes and autoLoadFile reads, one
	/// file per scene name.
	/// </summary>
	public bool isAutoFileExist
	{
		get
		{
			string path = Application.persistentDataPath + "/Auto/" + this.currentName + ".xml";
			return File.Exists(path);
		}
	}

	public List<GameObject> selectedItems
	{
		get
		{
			return this.m_selectedItems;
		}
		set
		{
			this.m_selectedItems = value;
		}
	}

	/// <summary>
	/// The vertical input list belongs to whichever point is currently selected. It is held
	/// statically by HeightHItem, not by this class.
	/// </summary>
	private HeightVItems currentVItems
	{
		get
		{
			return HeightHItem.currentVItems;
		}
	}

	private int sightsCount
	{
		get
		{
			return SettingParas.sightsCount;
		}
	}

	private int distanceCount
	{
		// Returns 1 when distances are entered and 0 otherwise, for use as a count of distance
		// columns.
		get
		{
			return (!SettingParas.isInputDistance) ? 0 : 1;
		}
	}

	private int pointsCount
	{
		get
		{
			return this.hItems.Count;
		}
	}

	/// <summary>
	/// In input mode this leaves for the main scene, setting nodeID first so the main scene can
	/// tell which entry to return to. In either result mode it only goes back to input mode.
	/// </summary>
	public void returnBtnClicked()
	{
		if (this.mode == SceneMode.InputData)
		{
			MainManager.nodeID = "32";
			SceneManager.LoadScene("MainScene");
		}
		else
		{
			this.setSceneMode(SceneMode.InputData);
		}
	}

	public void setInstructElements()
	{
		GameObject titleRow = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/BigResultIems/BigHTitle2") as GameObject);
		titleRow.transform.SetParent(this.verticalContent3, false);
		this.verticalContent2.Find("SmallTitle/Label2").GetComponent<Text>().text = "改正后高差";
	}

	public void calculateBtnClicked()
	{
		// Commits the values typed into the currently open vertical list into its point before the
		// points are read.
		this.currentVItems.setLevelPoint();
		int count = this.hItems.Count;
		this.points = new LevelPoint[count];
		for (int i = 0; i < count; i++)
		{
			this.points[i] = this.hItems[i].levelPoint.Clone();
		}
		// On a closed route the last point is the starting point again, so its height is forced to
		// the known start height before calculating. Example: start height 50.000 gives closing
		// point 50.000, whatever was stored there.
		this.points[count - 1].height = this.points[0].height;
		this.cal = new LevelCalculation(LevelRouteType.closed, this.points, SettingParas.isInputDistance);
		this.cal.calculate();
		this.setSceneMode(SceneMode.SmallResultOutput);
	}

	/// <summary>
	/// Adds a point just before the closing point. With 3 points the new item is inserted at index
	/// 2, so the count becomes 4. Its dot, which was appended last, is then moved to sibling index
	/// 2, keeping the dot order matched to hItems.
	/// </summary>
	private void addBtnClicked()
	{
		GameObject dotToggle = this.addHorizontalItem();
		HeightHItem heightHItem = new HeightHItem(2, dotToggle);
		this.hItems.Insert(this.pointsCount - 1, heightHItem);
		heightHItem.toggle.transform.SetSiblingIndex(this.pointsCount - 2);
		heightHItem.toggle.isOn = true;
		// Once there are more than 5 points, each added point shifts the dot row left by one dot,
		// 160 units.
		if (this.pointsCount > 5)
		{
			RectTransform rectTransform = this.horizontalContent as RectTransform;
			rectTransform.position = new Vector3(rectTransform.position.x - 160f, rectTransform.position.y, rectTransform.position.z);
		}
	}

	public void extendBtnClicked()
	{
		// Builds the detailed result list: a single row for the first and last points, and two
		// rows (station point, then change point) for each middle point. With 3 points that gives
		// rows (first, s0), (station, s0), (change, s1), (closing, s1), 4 rows in all. Point i
		// uses stations[i-1] and stations[i].
		this.mode = SceneMode.BigResultOutput;
		this.addBtnImage.sprite = this.sprites[2];
		// The add button now collapses back to the compact view, and a horizontal scrollbar is
		// attached because the detailed rows are wider.
		this.addBtn.onClick.RemoveAllListeners();
		this.addBtn.onClick.AddListener(this.shrinkBtnClicked);
		this.horizontalBar.gameObject.SetActive(true);
		this.destroyContent1();
		this.destroyContent2();
		this.verticalContent3.gameObject.SetActive(true);
		this.scrollRect.horizontal = true;
		this.scrollRect.horizontalScrollbar = this.horizontalBar;
		this.scrollRect.content = this.verticalContent3;
		for (int i = 0; i < this.pointsCount; i++)
		{
			ResultItem resultItem;
			if (i == 0)
			{
				resultItem = new ResultItem(this.addBigResultItem(), 7);
				resultItem.setLabelForBigResult2((int)LevelType.stationFirstPoint, 0, this.points[i], this.cal.stations[i]);
			}
			else if (i == this.pointsCount - 1)
			{
				resultItem = new ResultItem(this.addBigResultItem(), 7);
				resultItem.setLabelForBigResult2((int)LevelType.stationPointNonCalFlag, i - 1, this.points[i], this.cal.stations[i - 1]);
			}
			else
			{
				resultItem = new ResultItem(this.addBigResultItem(), 7);
				resultItem.setLabelForBigResult2((int)LevelType.stationPoint, i - 1, this.points[i], this.cal.stations[i - 1]);
				resultItem = new ResultItem(this.addBigResultItem(), 7);
				resultItem.setLabelForBigResult2((int)LevelType.changePoint, i, this.points[i], this.cal.stations[i]);
			}
		}
	}

	public void shrinkBtnClicked()
	{
		// Builds the compact result list: one row per point. The first point shows only its own
		// data, and each later point i is paired with stations[i-1].
		this.mode = SceneMode.SmallResultOutput;
		this.addBtnImage.sprite = this.sprites[1];
		this.addBtn.onClick.RemoveAllListeners();
		this.addBtn.onClick.AddListener(this.extendBtnClicked);
		this.horizontalBar.gameObject.SetActive(false);
		this.destroyContent1();
		this.destroyContent3();
		this.verticalContent2.gameObject.SetActive(true);
		this.scrollRect.horizontal = false;
		this.scrollRect.horizontalScrollbar = null;
		this.scrollRect.content = this.verticalContent2;
		for (int i = 0; i < this.pointsCount; i++)
		{
			ResultItem resultItem = new ResultItem(this.addSmallResultItem(), 3);
			if (i == 0)
			{
				resultItem.setLabelForSmallResult1(this.points[i]);
			}
			else
			{
				resultItem.setLabelForSmallResult2(this.points[i], this.cal.stations[i - 1]);
			}
		}
	}

	/// <summary>
	/// Unit display can change in any mode. In input mode only the unit labels toggle. In a result
	/// mode the current list is destroyed and rebuilt so the new setting takes effect.
	/// </summary>
	private void settingsToggles1Changed(bool value)
	{
		SettingParas.isShowUnit = value;
		if (this.mode == SceneMode.InputData)
		{
			this.currentVItems.setUnitLbActive();
		}
		else if (this.mode == SceneMode.SmallResultOutput)
		{
			this.destroyContent2();
			this.shrinkBtnClicked();
		}
		else if (this.mode == SceneMode.BigResultOutput)
		{
			this.destroyContent3();
			this.extendBtnClicked();
		}
		new AlertContainer("参数设置成功", false);
	}

	private void settingsToggles2Changed(bool value)
	{
		// The distance setting is locked outside input mode. The toggle is reverted with listeners
		// removed so the reverting setElement cannot reach this handler again, and the listener is
		// then restored.
		if (this.mode != SceneMode.InputData)
		{
			new AlertContainer("请在输入数据时修改此参数", true);
			this.popItems[1].removeAllListeners();
			this.popItems[1].setElement(!value);
			this.popItems[1].addListener(this.settingsToggles2Changed);
			return;
		}
		SettingParas.isInputDistance = value;
		this.currentVItems.setDistanceInputActive();
		new AlertContainer("参数设置成功", false);
	}

	private void settingsInputs1Ended(string valueStr)
	{
		int decimalPlaces = 0;
		// Text that is not an integer is ignored without any message. Only 0 to 10 decimals are
		// accepted, and a value out of range puts the current setting back into the field.
		if (int.TryParse(valueStr, out decimalPlaces))
		{
			if (decimalPlaces >= 0 && decimalPlaces <= 10)
			{
				SettingParas.Decimal = decimalPlaces;
				new AlertContainer("参数设置成功", false);
				if (this.mode == SceneMode.SmallResultOutput)
				{
					this.destroyContent2();
					this.shrinkBtnClicked();
				}
				else if (this.mode == SceneMode.BigResultOutput)
				{
					this.destroyContent3();
					this.extendBtnClicked();
				}
			}
			else
			{
				new AlertContainer("小数位限制在0~10", true);
				this.popItems[2].setElement(string.Empty + SettingParas.Decimal);
			}
		}
	}

	private void settingsInputs2Ended(string valueStr)
	{
		if (this.mode != SceneMode.InputData)
		{
			new AlertContainer("请在输入数据时修改此参数", true);
			this.popItems[3].setElement(string.Empty + SettingParas.sightsCount);
			return;
		}
		int newSightsCount = 0;
		if (int.TryParse(valueStr, out newSightsCount))
		{
			if (newSightsCount >= 1 && newSightsCount <= 3)
			{
				// The current inputs are saved into their point before the count changes. Each
				// item then adapts to the new count, and the open list is destroyed without
				// saving.
				this.currentVItems.setLevelPoint();
				SettingParas.sightsCount = newSightsCount;
				foreach (HeightHItem heightHItem in this.hItems)
				{
					heightHItem.sightsCountChanged();
				}
				this.currentVItems.destroyWithoutSaving();
				// Rebuilding is delayed by 0.05 s through Invoke by method name. Unity's Destroy
				// only removes objects at the end of the frame, so the new list is built after the
				// old one is gone.
				base.Invoke("addNewVItems", 0.05f);
				new AlertContainer("参数设置成功", false);
			}
			else
			{
				new AlertContainer("观测次数限制在1~3", true);
				this.popItems[3].setElement(string.Empty + SettingParas.sightsCount);
			}
		}
	}

	private void settingsInputs3Ended(string valueStr)
	{
		if (this.mode != SceneMode.InputData)
		{
			new AlertContainer("请在输入数据时修改此参数", true);
			this.popItems[4].setElement(string.Empty + SettingParas.fh_allow);
			return;
		}
		double tolerance = 0.0;
		// The allowed misclosure must parse as a number greater than 0. Text that does not parse
		// leaves the setting unchanged without a message.
		if (double.TryParse(valueStr, out tolerance))
		{
			if (tolerance > 0.0)
			{
				SettingParas.fh_allow = tolerance;
				new AlertContainer("参数设置成功", false);
			}
			else
			{
				new AlertContainer("闭合差须大于0", true);
				this.popItems[4].setElement(string.Empty + SettingParas.fh_allow);
			}
		}
	}

	public void deleteCurrentHItem()
	{
		// Finds the first point whose dot toggle is on. Before destroying that point, the
		// selection moves to the preceding point so that one dot stays selected.
		int selectedIndex = 0;
		foreach (HeightHItem heightHItem in this.hItems)
		{
			if (heightHItem.toggle.isOn)
			{
				break;
			}
			selectedIndex++;
		}
		if (selectedIndex < 0)
		{
			selectedIndex = 0;
		}
		this.hItems[selectedIndex].toggle.isOn = false;
		this.hItems[selectedIndex - 1].toggle.isOn = true;
		this.hItems[selectedIndex].destroy();
		this.hItems.RemoveAt(selectedIndex);
	}

	/// <summary>
	/// Sets the mode first, because shrinkBtnClicked and extendBtnClicked, called below, overwrite
	/// it with the same value.
	/// </summary>
	private void setSceneMode(SceneMode newMode)
	{
		this.mode = newMode;
		switch (this.mode)
		{
		case SceneMode.InputData:
			// Returning to input clears both result lists, gives the add button back its add-point
			// role, shows the dot row again and selects the first point.
			this.destroyContent2();
			this.destroyContent3();
			this.verticalContent1.gameObject.SetActive(true);
			this.addBtnImage.sprite = this.sprites[0];
			this.addBtn.onClick.RemoveAllListeners();
			this.addBtn.onClick.AddListener(this.addBtnClicked);
			this.calculateBtn.gameObject.SetActive(true);
			this.resultLb.gameObject.SetActive(false);
			this.scrollRect.horizontal = false;
			this.scrollRect.horizontalScrollbar = null;
			this.scrollRect.content = this.verticalContent1;
			this.horizontalBar.gameObject.SetActive(false);
			this.horizontalContent.parent.gameObject.SetActive(true);
			this.hItems[0].toggle.isOn = true;
			break;
		case SceneMode.SmallResultOutput:
			this.calculateBtn.gameObject.SetActive(false);
			this.resultLb.gameObject.SetActive(true);
			this.horizontalContent.parent.gameObject.SetActive(false);
			// Deselects the current point and hides the dot row. The compact list and summary
			// label then show the results of the calculation just run.
			this.currentVItems.hItem.toggle.isOn = false;
			this.shrinkBtnClicked();
			this.outputResultLb();
			break;
		case SceneMode.BigResultOutput:
			this.extendBtnClicked();
			break;
		}
	}

	private void outputResultLb()
	{
		this.resultLb.text = "线路名：闭合水准路线";
		this.resultLb.text += "\n已知高程：" + this.hItems[0].levelPoint.id + " " + MathTools.RoundStr(this.hItems[0].levelPoint.height, false) + "m";
		if (this.cal.isfhInRange())
		{
			// The misclosure is multiplied by 1000 so it can be compared in mm: fh = 0.012 is
			// shown as 12. When isfhInRange fails, the line is wrapped in rich-text red.
			this.resultLb.text += "\n闭合差：" + MathTools.SimplifyRoundStr(this.cal.fh * 1000.0) + " < " + SettingParas.fh_allow + "mm";
		}
		else
		{
			this.resultLb.text += "\n<color=#ff0000ff>闭合差：" + MathTools.SimplifyRoundStr(this.cal.fh * 1000.0) + " > " + SettingParas.fh_allow + "mm</color>";
		}
		// Shows the total segment length when distances were entered. Otherwise it shows the
		// number of stations, which is the length of cal.stations.
		if (SettingParas.isInputDistance)
		{
			this.resultLb.text += "\n各测段总长度：" + MathTools.SimplifyRoundStr(this.cal.distance_sum);
		}
		else
		{
			this.resultLb.text += "\n总测站数：" + this.cal.stations.Length + "个";
		}
	}

	public GameObject addHorizontalItem()
	{
		// Each point's dot toggle is instantiated from a prefab and appended to the end of the
		// horizontal row.
		GameObject dotToggle = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/Others/DotToggleItem") as GameObject);
		dotToggle.transform.SetParent(this.horizontalContent, false);
		return dotToggle;
	}

	public GameObject addSmallResultItem()
	{
		GameObject resultRow = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/BigResultIems/SmallHLabelItem") as GameObject);
		resultRow.transform.SetParent(this.verticalContent2, false);
		return resultRow;
	}

	public GameObject addBigResultItem()
	{
		GameObject resultRow = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Prefabs/BigResultIems/BigHLabelItem2") as GameObject);
		resultRow.transform.SetParent(this.verticalContent3, false);
		return resultRow;
	}

	private void addNewVItems()
	{
		this.currentVItems.addNewItems();
	}

	private void destroyContent1()
	{
		if (this.currentVItems != null)
		{
			this.currentVItems.destroy();
		}
		this.verticalContent1.gameObject.SetActive(false);
	}

	private void destroyContent2()
	{
		// Index 0 is kept because the first child is the fixed title row. Destroy is deferred to
		// the end of the frame, so childCount stays the same while this loop runs.
		for (int i = 1; i < this.verticalContent2.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.verticalContent2.GetChild(i).gameObject);
		}
		this.verticalContent2.gameObject.SetActive(false);
	}

	private void destroyContent3()
	{
		for (int i = 1; i < this.verticalContent3.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.verticalContent3.GetChild(i).gameObject);
		}
		this.verticalContent3.gameObject.SetActive(false);
	}

	/// <summary>
	/// Leaving the scene writes the auto-save (when enabled) and then releases HeightHItem's static
	/// resources, so the auto-save has to come first.
	/// </summary>
	private void OnDestroy()
	{
		this.autoSaveFile();
		HeightHItem.clearResources();
	}

	public void saveFile(string fileName)
	{
		this.currentVItems.setLevelPoint();
		XmlDocument xmlDocument = new XmlDocument();
		// The save path combines the scene name with the current file time, so each manual save
		// creates a new file. The user-facing name is kept only in the FileName attribute.
		string saveDate = DateTime.Now.ToFileTime().ToString();
		Debug.Log(Application.persistentDataPath);
		string filePath = Application.persistentDataPath + "//" + this.currentName + "." + saveDate + ".xml";
		XmlElement xmlElement = xmlDocument.CreateElement("SaveFile");
		xmlElement.SetAttribute("FileName", fileName);
		xmlElement.SetAttribute("Type", this.currentName);
		xmlElement.SetAttribute("TypeStr", this.m_typeStr);
		xmlElement.SetAttribute("SpriteStr", this.m_spriteStr);
		xmlElement.SetAttribute("Date", saveDate);
		xmlElement.SetAttribute("Scene", "GameScene_Surveying");
		xmlElement.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
		xmlElement.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
		xmlDocument.AppendChild(xmlElement);
		foreach (HeightHItem heightHItem in this.hItems)
		{
			XmlElement itemElement = xmlDocument.CreateElement("Item");
			itemElement.SetAttribute("TypeIndex", heightHItem.typeIndex.ToString());
			itemElement.SetAttribute("ID", heightHItem.levelPoint.id);
			// Only the first sightsCount back and fore sights are written. On load, the
			// SightsCount attribute tells how many such pairs exist.
			for (int i = 0; i < this.sightsCount; i++)
			{
				itemElement.SetAttribute("BackSight" + i, heightHItem.levelPoint.backSights[i].ToString());
				itemElement.SetAttribute("ForeSight" + i, heightHItem.levelPoint.foreSights[i].ToString());
			}
			itemElement.SetAttribute("Distance", heightHItem.levelPoint.distance.ToString());
			itemElement.SetAttribute("Height", heightHItem.levelPoint.height.ToString());
			xmlElement.AppendChild(itemElement);
		}
		xmlDocument.Save(filePath);
		new AlertContainer("文件保存成功", false);
	}

	public void loadFile(string fileName)
	{
		if (fileName == string.Empty)
		{
			return;
		}
		XmlDocument xmlDocument = new XmlDocument();
		// The name is appended to persistentDataPath with no separator, so it has to begin with
		// one.
		string filePath = Application.persistentDataPath + fileName;
		xmlDocument.Load(filePath);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("SaveFile");
		XmlNodeList childNodes = xmlNode.ChildNodes;
		if (xmlNode.Attributes["SightsCount"] != null)
		{
			int storedSightsCount = 0;
			int.TryParse(xmlNode.Attributes["SightsCount"].Value, out storedSightsCount);
			// Only stored counts from 1 to 3 are accepted. An invalid count or one that fails to
			// parse keeps the current setting.
			if (storedSightsCount > 0 && storedSightsCount < 4)
			{
				SettingParas.sightsCount = storedSightsCount;
			}
		}
		if (xmlNode.Attributes["IsInputDistance"] != null)
		{
			// Exactly "True", the form bool.ToString writes, turns distance input on. Any other
			// value turns it off.
			if (xmlNode.Attributes["IsInputDistance"].Value == "True")
			{
				SettingParas.isInputDistance = true;
			}
			else
			{
				SettingParas.isInputDistance = false;
			}
		}
		int count = childNodes.Count;
		this.hItems = new List<HeightHItem>();
		for (int i = 0; i < count; i++)
		{
			// Each child element of SaveFile becomes one point, in file order, with a new dot for
			// each.
			this.hItems.Add(new HeightHItem(childNodes[i], this.addHorizontalItem()));
		}
		new AlertContainer("文件已加载成功", false);
		// Links the first and last points, as createNewFile does, and opens the first point's
		// input list. At least one Item element is required here.
		this.hItems[0].relevantHItem = this.hItems[this.pointsCount - 1];
		this.hItems[this.pointsCount - 1].relevantHItem = this.hItems[0];
		this.hItems[0].addVItems();
	}

	/// <summary>
	/// Does the same as saveFile but overwrites one fixed file under an Auto folder, which is
	/// created if missing. It writes no FileName or SpriteStr and shows no alert.
	/// </summary>
	public void autoSaveFile()
	{
		if (!SettingParas.isAutoSave)
		{
			return;
		}
		this.currentVItems.setLevelPoint();
		XmlDocument xmlDocument = new XmlDocument();
		string saveDate = DateTime.Now.ToFileTime().ToString();
		string autoFolder = Application.persistentDataPath + "/Auto";
		string filePath = autoFolder + "/" + this.currentName + ".xml";
		if (!Directory.Exists(autoFolder))
		{
			Directory.CreateDirectory(autoFolder);
		}
		XmlElement xmlElement = xmlDocument.CreateElement("SaveFile");
		xmlElement.SetAttribute("Type", this.currentName);
		xmlElement.SetAttribute("TypeStr", this.m_typeStr);
		xmlElement.SetAttribute("Date", saveDate);
		xmlElement.SetAttribute("Scene", "GameScene_Surveying");
		xmlElement.SetAttribute("SightsCount", SettingParas.sightsCount.ToString());
		xmlElement.SetAttribute("IsInputDistance", SettingParas.isInputDistance.ToString());
		xmlDocument.AppendChild(xmlElement);
		foreach (HeightHItem heightHItem in this.hItems)
		{
			XmlElement itemElement = xmlDocument.CreateElement("Item");
			itemElement.SetAttribute("TypeIndex", heightHItem.typeIndex.ToString());
			itemElement.SetAttribute("ID", heightHItem.levelPoint.id);
			for (int i = 0; i < this.sightsCount; i++)
			{
				itemElement.SetAttribute("BackSight" + i, heightHItem.levelPoint.backSights[i].ToString());
				itemElement.SetAttribute("ForeSight" + i, heightHItem.levelPoint.foreSights[i].ToString());
			}
			itemElement.SetAttribute("Distance", heightHItem.levelPoint.distance.ToString());
			itemElement.SetAttribute("Height", heightHItem.levelPoint.height.ToString());
			xmlElement.AppendChild(itemElement);
		}
		xmlDocument.Save(filePath);
	}

	public void autoLoadFile()
	{
		XmlDocument xmlDocument = new XmlDocument();
		string filePath = Application.persistentDataPath + "/Auto/" + this.currentName + ".xml";
		xmlDocument.Load(filePath);
		XmlNode xmlNode = xmlDocument.SelectSingleNode("SaveFile");
		XmlNodeList childNodes = xmlNode.ChildNodes;
		if (xmlNode.Attributes["SightsCount"] != null)
		{
			int storedSightsCount = 0;
			int.TryParse(xmlNode.Attributes["SightsCount"].Value, out storedSightsCount);
			if (storedSightsCount > 0 && storedSightsCount < 4)
			{
				SettingParas.sightsCount = storedSightsCount;
			}
		}
		if (xmlNode.Attributes["IsInputDistance"] != null)
		{
			if (xmlNode.Attributes["IsInputDistance"].Value == "True")
			{
				SettingParas.isInputDistance = true;
			}
			else
			{
				SettingParas.isInputDistance = false;
			}
		}
		// Unlike loadFile, this runs after Start has created the popup, so it also pushes the
		// loaded sights count and distance setting into the popup fields.
		this.popItems[1].setElement(SettingParas.isInputDistance);
		this.popItems[3].setElement(SettingParas.sightsCount + string.Empty);
		int count = childNodes.Count;
		this.hItems = new List<HeightHItem>();
		for (int i = 0; i < count; i++)
		{
			this.hItems.Add(new HeightHItem(childNodes[i], this.addHorizontalItem()));
		}
		new AlertContainer("文件已加载成功", false);
		this.hItems[0].relevantHItem = this.hItems[this.pointsCount - 1];
		this.hItems[this.pointsCount - 1].relevantHItem = this.hItems[0];
		this.hItems[0].addVItems();
	}

	public void createNewFile()
	{
		// The default route has three points: a start point (type 1), one intermediate point (type
		// 2) and a closing point (type 4). The start and closing points reference each other.
		GameObject startToggle = this.addHorizontalItem();
		HeightHItem startItem = new HeightHItem(1, startToggle);
		this.hItems.Add(startItem);
		GameObject middleToggle = this.addHorizontalItem();
		HeightHItem middleItem = new HeightHItem(2, middleToggle);
		this.hItems.Add(middleItem);
		GameObject closingToggle = this.addHorizontalItem();
		HeightHItem closingItem = new HeightHItem(4, closingToggle);
		this.hItems.Add(closingItem);
		closingItem.relevantHItem = startItem;
		startItem.relevantHItem = closingItem;
		this.hItems[0].addVItems();
	}

	/// <summary>
	/// Ordered route points. Index 0 is the known start, and the last item is the closing point
	/// linked back to it. New points are always inserted just before the last item.
	/// </summary>
	private List<HeightHItem> hItems = new List<HeightHItem>();

	private PopContainerItem[] popItems;

	private Text resultLb;

	private string currentName;

	private SceneMode m_mode;

	private Sprite[] sprites;

	/// <summary>
	/// Clones taken at calculation time. The result views read these, not hItems, so edits made
	/// after calculating do not show until the next calculation.
	/// </summary>
	private LevelPoint[] points;

	private string m_typeStr;

	private string m_spriteStr;

	private List<GameObject> m_selectedItems;

	private ScrollRect scrollRect;

	private Scrollbar horizontalBar;

	/// <summary>
	/// Three vertical lists share one ScrollRect: 1 for data input, 2 for the compact result and 3
	/// for the detailed result. Only one is active at a time.
	/// </summary>
	private RectTransform verticalContent1;

	private RectTransform verticalContent2;

	private RectTransform verticalContent3;

	private Transform horizontalContent;

	private Button calculateBtn;

	private Button addBtn;

	private Image addBtnImage;

	/// <summary>
	/// The result of the last calculateBtnClicked. Both result views and the summary label read its
	/// stations, fh and distance_sum.
	/// </summary>
	private LevelCalculation cal;
}

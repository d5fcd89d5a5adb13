/*
 * Holds one levelling point shown as a toggle in a horizontal list, along with its LevelPoint, and
 * builds the editable rows for that point. A point is either made fresh from a type index or
 * restored from an XML node, and both paths wire up the label, the delete button and the toggle
 * listener. Selecting a toggle destroys the current form, which writes that form back into its own
 * point. It then adds new rows under verticalContent and stores a new HeightVItems as
 * currentVItems. All items share the static fields, and verticalContent must be set before any
 * rows are added.
 */
using Algorithm;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace InterfaceClass {
    public class HeightHItem {
        /// <summary>
        /// Picks the row layout and label: types 1 and 5 start with a height row, type 2 has fore-
        /// and backsights, and types 3 and 4 have foresights only.
        /// </summary>
        public int typeIndex;
        public int inputsCount;
        /// <summary>
        /// Last toggle state that was handled; toggleChanged ignores events where isOn already
        /// matches it.
        /// </summary>
        public bool lastToggleValue;
        public LevelPoint levelPoint;     //关联Algorithm.dll 中的LevelPoint
        public Toggle toggle;
        public Text hItemLb;
        public Button deleteBtn;
        public HeightHItem relevantHItem;   //关联的点对象
        public static Transform verticalContent;
        public static HeightVItems currentVItems;
        /// <summary>
        /// Bumped by every addVItems and not reset by clearResources, so each form gets row names
        /// that no earlier form used. Rows from a replaced form are only removed at the end of the
        /// frame by Object.Destroy, and reused names could let Find return those rows.
        /// </summary>
        public static int Count = 0;
        private int sightsCount {
            get { return SettingParas.sightsCount; }
        }
        private int distanceCount {
            get {
                if (SettingParas.isInputDistance)
                    return 1;
                return 0;
            }
        }
        /// <summary>
        /// Next number for auto-named type 2 and 3 points. The constructor reads it and then
        /// increments it, and HeightVItems moves it when a point is renamed.
        /// </summary>
        public static int dotCount = 1;
        /// <summary>
        /// hItem needs a Toggle whose parent has a ToggleGroup, plus children named Label and
        /// DeleteBtn. With prefix P and dotCount 1, a new type 2 point is named P1 and dotCount
        /// becomes 2.
        /// </summary>
        public HeightHItem(int typeIndex,GameObject hItem) {
            this.typeIndex = typeIndex;
            toggle = hItem.GetComponent<Toggle>();
            toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
            hItemLb = hItem.transform.Find("Label").GetComponent<Text>();
            deleteBtn = hItem.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteBtn.onClick.AddListener(deleteBtnClicked);
            setInputsCount();
            switch (typeIndex) {
                case 1:
                    levelPoint = new LevelPoint(sightsCount, "BM.A");
                    hItemLb.text = "BM.A\n已知";
                    // Type 1 starts selected, but the listener is added only afterwards, so no
                    // rows are built here.
                    toggle.isOn = lastToggleValue = true;
                    break;
                case 2:
                case 3:
                    string newItemName = SettingParas.levelPointPrefix + (dotCount ++);
                    levelPoint = new LevelPoint(sightsCount, newItemName);
                    hItemLb.text = newItemName;
                    break;
                case 4:       //仅有已知起始点
                    levelPoint = new LevelPoint(sightsCount, "BM.A");
                    hItemLb.text = "BM.A\n已知";
                    break;
                case 5:       //已知为终点
                    levelPoint = new LevelPoint(sightsCount, "BM.B");
                    hItemLb.text = "BM.B\n已知";
                    break;
            }
            
            toggle.onValueChanged.AddListener(toggleChanged);
        }

        /// <summary>
        /// Restores a saved point. The node needs TypeIndex, ID, Distance, Height and
        /// BackSight/ForeSight attributes numbered 0 to sightsCount-1, because a missing attribute
        /// makes .Value throw. dotCount is left as it is.
        /// </summary>
        public HeightHItem(XmlNode node,GameObject hItem) {
            typeIndex = int.Parse(node.Attributes["TypeIndex"].Value);
            levelPoint = new LevelPoint(sightsCount, node.Attributes["ID"].Value);
            levelPoint.distance = double.Parse(node.Attributes["Distance"].Value);
            levelPoint.height = double.Parse(node.Attributes["Height"].Value);
            for (int i = 0; i < sightsCount; i++) {
                levelPoint.backSights[i] = double.Parse(node.Attributes["BackSight" + i].Value);
                levelPoint.foreSights[i] = double.Parse(node.Attributes["ForeSight" + i].Value);
            }
            
            toggle = hItem.GetComponent<Toggle>();
            toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
            hItemLb = hItem.transform.Find("Label").GetComponent<Text>();
            deleteBtn = hItem.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteBtn.onClick.AddListener(deleteBtnClicked);
            setInputsCount();
            switch (typeIndex) {
                case 1:
                    hItemLb.text = levelPoint.id + "\n已知";
                    toggle.isOn = lastToggleValue = true;
                    break;
                case 4:
                case 5:
                    hItemLb.text = levelPoint.id + "\n已知";
                    break;
                case 2:
                case 3:
                    hItemLb.text = levelPoint.id;
                    break;
            }
            toggle.onValueChanged.AddListener(toggleChanged);
        }

        public static void setCurrentVItems(HeightVItems item) {
            currentVItems = item;
        }

        public static void setVerticalContent(Transform transform) {
            verticalContent = transform;
        }

        public static void clearResources() {
            verticalContent = null;
            currentVItems = null;
            dotCount = 1;
        }

        /// <summary>
        /// Row counts with sightsCount 2: type 1 gives 4 (height, two backsights, distance), type 2
        /// gives 5, types 3 and 4 give 2, and type 5 gives 3. Types 1 and 2 always count the
        /// distance row, even when distance input is off; HeightVItems hides that row instead.
        /// </summary>
        public void setInputsCount() {
            switch (typeIndex) {
                case 1:
                    inputsCount = 2 + sightsCount;        //高程，后视次数，距离输入。
                    break;
                case 2:
                    inputsCount = sightsCount * 2 + 1;    //后视次数，前视次数，距离输入
                    break;
                case 3:
                case 4:
                    inputsCount = sightsCount;
                    break;
                case 5:
                    inputsCount = 1 + sightsCount;
                    break;
            }
        }

        /// <summary>
        /// The old form is destroyed first so that its values are saved into its own point before
        /// this item's rows are added. The delete button shows only while a type 2 or 3 item is
        /// selected.
        /// </summary>
        private void toggleChanged(bool value) {
            if (toggle.isOn == lastToggleValue)
                return;
            lastToggleValue = value;
            if (value) {
                if (currentVItems != null)
                    currentVItems.destroy();
                addVItems();
                switch (typeIndex) {
                    case 1:
                    case 4:
                    case 5:
                        deleteBtn.gameObject.SetActive(false);
                        break;
                    default:
                        deleteBtn.gameObject.SetActive(true);
                        break;
                }
            } else {
                deleteBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// SetParent with false keeps the prefab's local layout rather than its world position.
        /// </summary>
        private static GameObject addNewVerticalItem() {
            GameObject item = GameObject.Instantiate(Resources.Load("Prefabs/GameItems/Input2") as GameObject);
            StaticFunctions.setInputType(item.transform.Find("Input").GetComponent<InputField>(), "DecimalNumber");
            item.transform.SetParent(verticalContent, false);
            return item;
        }

        /// <summary>
        /// Row names follow "InputItem{Count}-{i}" with i from 1 to inputsCount, which HeightVItems uses to
        /// look the rows up again, so both places must keep the same format.
        /// </summary>
        public void addVItems() {
            Count++;
            setInputsCount();
            for (int i = 1; i <= inputsCount; i++) {
                string itemName = "InputItem" + Count + "-" + i;
                GameObject newItem = addNewVerticalItem();
                newItem.name = itemName;
            }
            setCurrentVItems(new HeightVItems(inputsCount, this,verticalContent));
        }

        /// <summary>
        /// Resizes both reading arrays to the new sightsCount, keeping the leading readings and
        /// filling new slots with 0. For example, [1,2,3] becomes [1,2] for 2 sights and [1,2,3,0]
        /// for 4.
        /// </summary>
        public void sightsCountChanged() {
            switch (typeIndex) {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    double[] readings = new double[sightsCount];            //后视次数
                    for (int i = 0; i < levelPoint.backSights.Length; i++) {
                        if (i < sightsCount) {
                            readings[i] = levelPoint.backSights[i];
                        }
                    }
                    levelPoint.backSights = readings;
                    readings = new double[sightsCount];             //前视次数
                    for (int i = 0; i < levelPoint.foreSights.Length; i++) {
                        if (i < sightsCount) {
                            readings[i] = levelPoint.foreSights[i];
                        }
                    }
                    levelPoint.foreSights = readings;
                    break;
            }
        }

        /// <summary>
        /// Only asks for confirmation; the removal itself is done by deleteCurrentHItem on the
        /// GameManager object's IDeleteItemCtrl, passed to the window through addListener2.
        /// </summary>
        private void deleteBtnClicked() {
            AlertWindow window = new AlertWindow(true);
            window.setElement("确定删除该水准点吗？");
            window.setLabelBigSize();
            IDeleteItemCtrl deleteCtrl = GameObject.Find("GameManager").GetComponent<IDeleteItemCtrl>();
            window.addListener2(deleteCtrl.deleteCurrentHItem);
        }

        /// <summary>
        /// Removes the toggle's GameObject, which is the hItem object given to the constructor; the
        /// input rows are removed separately through HeightVItems.
        /// </summary>
        public void destroy() {
            GameObject.Destroy(toggle.gameObject);
        }
    }
}

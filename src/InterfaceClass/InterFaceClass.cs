/*
 * Builds and runs a Unity UI editor for traverse control points. Each horizontal toggle item
 * (TraverseHItem) owns a TraversePoint. Switching an item on destroys the open vertical panel,
 * which first writes its field values back to its own point. It then instantiates input prefabs
 * under verticalContent, named after the static Count, and a TraverseVItems that finds those rows
 * by the same names, fills them from the point, and relabels angles from the neighbours in the
 * static hItems list. typeIndex picks which rows exist for a point. Angles are stored in radians
 * and shown either as decimal degrees or as degree/minute/second rows, depending on
 * SettingParas.isSexagesimalForAngle.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Algorithm;
using UnityEngine;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 静态函数
    /// </summary>
    public static class StaticFunctions
    {
        /// <summary>
        /// 从Resources中加载图片
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Sprite getSpriteInResources(String url)
        {
            // The sprite covers the whole texture with its pivot at the centre; a missing resource
            // gives null here, and the width access below then throws.
            Texture2D tex = (Texture2D)Resources.Load(url);
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return sp;
        }
        /// <summary>
        /// 将字节byte转换成Sprite
        /// </summary>
        /// <param name="url"></param>
        /// <param name="imageStyle"></param>
        /// <returns></returns>
        public static Sprite convertBytesToSprite(String url, ImageStyle imageStyle)
        {
            // The resource is a TextAsset holding encoded image bytes; LoadImage replaces the
            // texture's contents and size with the decoded image, and any ImageStyle not listed
            // leaves tex null before that call.
            TextAsset textAsset = Resources.Load(url) as TextAsset;

            Texture2D tex = null;
            switch (imageStyle)
            {
                case ImageStyle.GameImage1:
                    tex = new Texture2D(1060, 869);
                    break;
                case ImageStyle.GameImage2:
                    tex = new Texture2D(1060, 1304);
                    break;
                case ImageStyle.GameImage3:
                    tex = new Texture2D(1060, 1736);
                    break;
                case ImageStyle.HelpImage:
                    tex = new Texture2D(635, 700);
                    break;
            }
            tex.LoadImage(textAsset.bytes);
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return sp;
        }

        /// <summary>
        /// Only the exact strings "DecimalNumber" and "IntegerNumber" pick numeric entry; any other
        /// string, null included, falls to the default standard text field and keyboard.
        /// </summary>
        public static void setInputType(InputField input, string value)
        {
            switch (value)
            {
                case "DecimalNumber":
                    input.contentType = InputField.ContentType.DecimalNumber;
                    input.keyboardType = TouchScreenKeyboardType.NumbersAndPunctuation;
                    break;
                case "IntegerNumber":
                    input.contentType = InputField.ContentType.IntegerNumber;
                    input.keyboardType = TouchScreenKeyboardType.NumberPad;
                    break;
                default:
                    input.contentType = InputField.ContentType.Standard;
                    input.keyboardType = TouchScreenKeyboardType.Default;
                    break;
            }
        }
    }

    /// <summary>
    /// 特殊类型格式（如60进制）
    /// </summary>
    public class SexagesimalInput
    {
        /// <summary>
        /// Three fields that outputRad and outputDecimalDeg read as degrees, minutes and seconds,
        /// in that order.
        /// </summary>
        public InputField[] inputs;
        public Text[] unitLbs;
        public Text indicationLb;

        /// <summary>
        /// Expects children named Input1 to Input3, each with a Label2 child for its unit, plus a
        /// Label child for the caption; the 1-based names map to the 0-based arrays.
        /// </summary>
        public SexagesimalInput(Transform item)
        {
            inputs = new InputField[3];
            unitLbs = new Text[3];
            for (int i = 1; i <= 3; i++)
            {
                inputs[i - 1] = item.Find("Input" + i).GetComponent<InputField>();
                unitLbs[i - 1] = item.Find("Input" + i + "/Label2").GetComponent<Text>();
            }
            indicationLb = item.Find("Label").GetComponent<Text>();
        }

        public void setActive(bool isActive)
        {
            // Input1 is a direct child of the item, so its parent is the whole sexagesimal row,
            // and the row is shown or hidden as one.
            inputs[0].transform.parent.gameObject.SetActive(isActive);
        }

        public void setInputsForRad(double rad)
        {
            // Only the first three entries of the returned array are written, into the degree,
            // minute and second fields.
            int[] outs = Algorithm.MathTools.Rad2SexagesimalDeg(rad);
            for (int i = 0; i < 3; i++)
            {
                inputs[i].text = outs[i] + string.Empty;
            }
        }

        public void setInputsForDeg(double deg)
        {
            int[] outs = Algorithm.MathTools.Decimal2Sexagesimal(deg);
            for (int i = 0; i < 3; i++)
            {
                inputs[i].text = outs[i] + string.Empty;
            }
        }

        public string outputDecimalDeg()
        {
            double deg, min, sec;
            // A field that fails to parse, an empty one included, leaves its out value at 0, so
            // blank minutes or seconds count as zero.
            double.TryParse(inputs[0].text, out deg);
            double.TryParse(inputs[1].text, out min);
            double.TryParse(inputs[2].text, out sec);
            return Algorithm.MathTools.Sexagesimal2DecimalStr(deg, min, sec, true);
        }
        public double outputRad()
        {
            double deg, min, sec;
            double.TryParse(inputs[0].text, out deg);
            double.TryParse(inputs[1].text, out min);
            double.TryParse(inputs[2].text, out sec);
            return Algorithm.MathTools.Sexagesimal2Rad(deg, min, sec);
        }
    }
    /// <summary>
    /// “遍历图”控件的横向移动的控制点
    /// </summary>
    public class TraverseHItem
    {
        /// <summary>
        /// Chooses the point's role and layout; setAngleInputsCount, setInputsCount, the
        /// constructors and TraverseVItems all switch on it.
        /// </summary>
        public int typeIndex;
        public int inputsCount;
        public int angleInputsCount;
        public Text hItemLb;
        public Toggle toggle;
        public Button deleteBtn;
        public TraversePoint point;
        /// <summary>
        /// A linked item whose label and point are overwritten from this item's panel in
        /// setTraversePoint and dotInputEnded.
        /// </summary>
        public TraverseHItem relevantHItem;
        /// <summary>
        /// Holds the last toggle state handled, so toggleChanged can ignore events that repeat it.
        /// </summary>
        public bool lastToggleValue;

        /// <summary>
        /// Builds a fresh item with an empty coordinate. Types 3 and 4 get a generated id; every
        /// other listed type gets a fixed letter and is marked as known ("已知").
        /// </summary>
        public TraverseHItem(int typeIndex, GameObject hItem)
        {
            this.typeIndex = typeIndex;
            toggle = hItem.GetComponent<Toggle>();
            toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
            hItemLb = hItem.transform.Find("Label").GetComponent<Text>();
            deleteBtn = hItem.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteBtn.onClick.AddListener(deleteBtnClicked);
            setAngleInputsCount();
            setInputsCount();
            switch (typeIndex)
            {
                case 1:
                case 5:
                case 10:
                case 12:
                    point = new TraversePoint(new Coordinate(), "A");
                    hItemLb.text = "A\n" + "已知";
                    // isOn is set before the listener is added further down, so no panel is built
                    // here. Setting lastToggleValue to true as well makes a later "on" event be
                    // skipped as a repeat.
                    toggle.isOn = lastToggleValue = true;
                    break;
                case 6:
                    point = new TraversePoint(new Coordinate(), "A");
                    hItemLb.text = "A\n" + "已知";
                    break;
                case 2:
                case 11:
                case 13:
                case 14:
                    point = new TraversePoint(new Coordinate(), "B");
                    hItemLb.text = "B\n" + "已知";
                    break;
                case 3:
                case 4:
                    // Post-increment consumes the counter: with prefix "P" and dotCount 3 the id
                    // is "P3" and dotCount becomes 4.
                    string id = SettingParas.traversePointPrefix + dotCount++;
                    point = new TraversePoint(new Coordinate(), id);
                    hItemLb.text = id;
                    break;
                case 7:
                case 9:
                    point = new TraversePoint(new Coordinate(), "C");
                    hItemLb.text = "C\n" + "已知";
                    break;
                case 8:
                    point = new TraversePoint(new Coordinate(), "D");
                    hItemLb.text = "D\n" + "已知";
                    break;
            }

            //监听值改变
            toggle.onValueChanged.AddListener(toggleChanged);
        }

        /// <summary>
        /// Rebuilds an item from saved XML. int.Parse and double.Parse throw if TypeIndex, ID,
        /// Distance, X, Y or TraverseAngle is missing or malformed, while Azimuth is optional. The
        /// saved id is kept and dotCount is not advanced.
        /// </summary>
        public TraverseHItem(XmlNode node, GameObject hItem)
        {
            typeIndex = int.Parse(node.Attributes["TypeIndex"].Value);
            point = new TraversePoint(node.Attributes["ID"].Value);
            point.distance = double.Parse(node.Attributes["Distance"].Value);
            point.actualCor = new Coordinate();
            point.actualCor.x = double.Parse(node.Attributes["X"].Value);
            point.actualCor.y = double.Parse(node.Attributes["Y"].Value);
            point.traverseAngle = double.Parse(node.Attributes["TraverseAngle"].Value);
            if (node.Attributes["Azimuth"] != null)
            {
                point.azimuth = double.Parse(node.Attributes["Azimuth"].Value);
            }
            toggle = hItem.GetComponent<Toggle>();
            toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
            hItemLb = hItem.transform.Find("Label").GetComponent<Text>();
            deleteBtn = hItem.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteBtn.onClick.AddListener(deleteBtnClicked);
            // angleInputsCount is not set here; addVItems recomputes both counts before it builds
            // any rows.
            setInputsCount();
            switch (typeIndex)
            {
                case 1:
                case 5:
                case 10:
                case 12:
                    hItemLb.text = point.id + "\n" + "已知";
                    toggle.isOn = lastToggleValue = true;
                    break;
                case 2:
                case 6:
                case 7:
                case 8:
                case 9:
                case 11:
                case 13:
                case 14:
                    hItemLb.text = point.id + "\n" + "已知";
                    break;
                case 3:
                case 4:
                    hItemLb.text = point.id;
                    break;
            }

            //监听值改变
            toggle.onValueChanged.AddListener(toggleChanged);
        }
        /// <summary>
        /// 重要资源
        /// </summary>
        public static Transform verticalContent;
        /// <summary>
        /// The single open panel, destroyed and replaced whenever another item is switched on.
        /// </summary>
        public static TraverseVItems currentVItems;
        /// <summary>
        /// Incremented by each addVItems so every panel's row names are unique; clearResources does
        /// not reset it.
        /// </summary>
        public static int Count;

        public static void setCurrentVItems(TraverseVItems item)
        {
            currentVItems = item;
        }

        public static void setVerticalContent(Transform transform)
        {
            verticalContent = transform;
        }
        /// <summary>
        /// 清除重要资源
        /// </summary>
        public static void clearResources()
        {
            // Resetting dotCount makes the next generated id end in 1.
            verticalContent = null;
            currentVItems = null;
            dotCount = 1;
        }
        /// <summary>
        /// 控制点编号
        /// </summary>
        public string id
        {
            get { return point.id; }
        }
        /// <summary>
        /// 需要输入的角度数目
        /// </summary>
        public void setAngleInputsCount()
        {
            switch (typeIndex)
            {
                case 1:
                case 4:
                case 6:
                case 8:
                case 9:
                case 10:
                case 11:
                case 14:
                    angleInputsCount = 0;
                    break;
                case 2:
                case 3:
                case 7:
                case 12:
                case 13:
                    angleInputsCount = 1;
                    break;
                case 5:
                    angleInputsCount = 2;
                    break;
            }
        }
        /// <summary>
        /// 三类数量值，决定输入数量
        /// </summary>
        public void setInputsCount()
        {
            // Sets the number of single-value rows, matching the set*Element calls in
            // TraverseVItems. For example, type 5 needs 5: X, Y, distance, traverse angle and
            // azimuth.
            switch (typeIndex)
            {
                case 1:
                case 8:
                case 9:
                case 11:
                    inputsCount = 2;
                    break;
                case 2:
                case 13:
                    inputsCount = 4;
                    break;
                case 5:
                    inputsCount = 5;
                    break;
                case 3:
                    inputsCount = 2;
                    break;
                case 10:
                case 12:
                    inputsCount = 3;
                    break;
                case 4:
                case 6:
                case 14:
                    inputsCount = 0;
                    break;
                case 7:
                    inputsCount = 3;
                    break;
            }
        }
        //值改变函数
        void toggleChanged(bool value)
        {
            //再单击
            if (toggle.isOn == lastToggleValue)
            {
                return;
            }
            //切换执行
            lastToggleValue = value;
            //默认打开
            if (value)
            {
                if (currentVItems != null)
                {
                    // destroy writes the old panel back into its point before its rows go, so the
                    // values are kept before the new panel is built.
                    currentVItems.destroy();//清除上次资源
                }
                addVItems();
                // The delete button appears only for types 3, 4 and any unlisted type, meaning the
                // generated intermediate points.
                switch (typeIndex)
                {
                    case 1:
                    case 2:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                        deleteBtn.gameObject.SetActive(false);
                        break;
                    default:
                        deleteBtn.gameObject.SetActive(true);
                        break;
                }
            }
            else
            {
                deleteBtn.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 添加新的控件
        /// </summary>
        /// <returns></returns>
        static GameObject addNewVerticalInputItem()
        {
            // Parenting with worldPositionStays false lets the row take its layout from
            // verticalContent, and the value field is set to decimal entry.
            GameObject newItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/GameItems/Input2"));
            newItem.transform.SetParent(verticalContent, false);
            StaticFunctions.setInputType(newItem.transform.Find("Input").GetComponent<InputField>(), "DecimalNumber");
            return newItem;
        }
        /// <summary>
        /// 添加角度控件
        /// </summary>
        /// <returns></returns>
        static GameObject addNewVerticalAngleItem()
        {
            GameObject newItem = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/GameItems/Inputs2"));
            newItem.transform.SetParent(verticalContent, false);
            return newItem;
        }

        public void addVItems()
        {
            // Count is raised first, and TraverseVItems rebuilds the same names from it. With
            // Count going from 4 to 5 the rows are "InputItem15-1" and up, plus "InputItem25-1"
            // and up. The old panel's rows are removed with the deferred GameObject.Destroy and
            // still exist this frame, but their older Count keeps the Find calls from matching
            // them.
            Count++;
            // Recomputed here because the XML constructor never sets angleInputsCount.
            setAngleInputsCount();
            setInputsCount();
            for (int i = 1; i <= inputsCount; i++)
            {
                GameObject go = addNewVerticalInputItem();
                go.name = "InputItem1" + Count + "-" + i;
            }
            for (int i = 1; i <= angleInputsCount; i++)
            {
                GameObject go = addNewVerticalAngleItem();
                go.name = "InputItem2" + Count + "-" + i;
            }
            setCurrentVItems(new TraverseVItems(angleInputsCount, inputsCount, this, verticalContent));
        }

        private void deleteBtnClicked()
        {
            // Shows a confirmation whose addListener2 handler calls deleteCurrentHItem on the
            // IDeleteItemCtrl attached to the object named "GameManager".
            AlertWindow win = new AlertWindow(true);
            win.setElement("确定删除该控制点吗？");
            win.setLabelBigSize();
            IDeleteItemCtrl ctrl = GameObject.Find("GameManager").GetComponent<IDeleteItemCtrl>();
            win.addListener2(ctrl.deleteCurrentHItem);
        }

        public void destroy()
        {
            // The toggle sits on the item's own GameObject, so this removes the whole horizontal
            // item.
            GameObject.Destroy(toggle.gameObject);
        }

        /// <summary>
        /// The number used for the next generated id; the constructor advances it and
        /// separateNumInStr can set it from a typed id.
        /// </summary>
        public static int dotCount = 1;
    }

    /// <summary>
    /// Binds one open vertical panel to its horizontal item's point: it fills the rows from the
    /// point, writes them back on destroy, and keeps decimal and sexagesimal angle views in step.
    /// </summary>
    public class TraverseVItems
    {
        public TraverseVItems(int angleInputsCount, int n, TraverseHItem hItem, Transform vTransform)
        {
            this.hItem = hItem;
            // -1 means the panel has no traverse-angle row; setTraverseAngleElement sets the real
            // index.
            traverseIndex = -1;
            // 获取资源
            dotInput = vTransform.Find("DotInput").GetComponentInChildren<InputField>();
            dotInput.text = point.id;
            inputs = new InputField[n];
            unitLbs = new Text[n];
            indicationLbs = new Text[n];
            sexagesInputs = new SexagesimalInput[angleInputsCount];
            // These prefixes must match the names addVItems gave the rows, which holds only while
            // TraverseHItem.Count is unchanged between the two calls.
            string inputItem1 = "InputItem1" + TraverseHItem.Count;
            string inputItem2 = "InputItem2" + TraverseHItem.Count;
            for (int i = 1; i <= n; i++)//解析垂直条目中的控件
            {
                string itemI = inputItem1 + "-" + i + "/";
                inputs[i - 1] = vTransform.Find(itemI + "Input").GetComponent<InputField>();
                unitLbs[i - 1] = vTransform.Find(itemI + "Label2").GetComponent<Text>();
                indicationLbs[i - 1] = vTransform.Find(itemI + "Label1").GetComponent<Text>();
                unitLbs[i - 1].gameObject.SetActive(SettingParas.isShowUnit);
            }
            for (int i = 1; i <= angleInputsCount; i++)
            {
                string itemI = inputItem2 + "-" + i;
                sexagesInputs[i - 1] = new SexagesimalInput(vTransform.Find(itemI));
            }
            distanceSp = StaticFunctions.getSpriteInResources("Pics/UIPics/DistanceImage");
            corSp = StaticFunctions.getSpriteInResources("Pics/UIPics/CoordinateImage");
            angleSp = StaticFunctions.getSpriteInResources("Pics/UIPics/AngleImage");
            // The row indices passed here must match the ones setTraversePoint reads back for the
            // same type. Types 4, 6 and 14 have no rows besides the id field.
            switch (typeIndex)
            {
                case 1:
                case 8:
                case 9:
                case 11:
                    setXCorElement(0);
                    setYCorElement(1);
                    break;
                case 12:
                    setXCorElement(0);
                    setYCorElement(1);
                    setTraverseAngleElement(2);
                    break;
                case 2:
                case 13:
                    setXCorElement(0);
                    setYCorElement(1);
                    setDistanceElement(2);
                    setTraverseAngleElement(3);
                    break;
                case 5:
                    setXCorElement(0);
                    setYCorElement(1);
                    setDistanceElement(2);
                    setTraverseAngleElement(3);
                    setAzimuthAngleElement(4);
                    break;
                case 10:
                    setXCorElement(0);
                    setYCorElement(1);
                    setDistanceElement(2);
                    break;
                case 3:
                    setDistanceElement(0);
                    setTraverseAngleElement(1);
                    break;
                case 7:
                    setXCorElement(0);
                    setYCorElement(1);
                    setTraverseAngleElement(2);
                    break;
            }
            // Earlier panels added their own handlers to this shared field, and clearing them
            // keeps an edit from also renaming an earlier panel's point.
            dotInput.onEndEdit.RemoveAllListeners();
            dotInput.onEndEdit.AddListener(dotInputEnded);
        }
        /// <summary>
        /// 清除重要资源
        /// </summary>
        public static void clearResources()
        {
            // hItems is left null, so it must be assigned again before any angle label is built.
            hItems.Clear();
            hItems = null;
        }
        /// <summary>
        /// 包含变量
        /// InputItem1Count-i表示垂直条目中的控件，例如垂直循环：
        /// InputItem1Count-1/Input Label2
        /// InputItem1Count-1/Label1
        /// InputItem1Count-2/Input Label2
        /// InputItem1Count-2/Label1
        /// InputItem1Count-3/Input Label2
        /// InputItem1Count-3/Label1
        /// InputItem2Count-i表示垂直条目表示角度转换条目
        /// </summary>
        public int typeIndex
        {
            get { return hItem.typeIndex; }
        }

        public TraversePoint point
        {
            get { return hItem.point; }
        }

        /// <summary>
        /// The first angle row always holds the traverse angle; for type 5, sexagesInputs[1] holds
        /// the azimuth.
        /// </summary>
        public SexagesimalInput sexagesimalInput
        {
            get { return sexagesInputs[0]; }
        }

        public Text traverseAngleLb
        {
            // This and the two properties below are valid only after traverseIndex has been set,
            // i.e. not -1.
            get { return indicationLbs[traverseIndex]; }
        }

        public InputField dotInput;
        public InputField[] inputs;
        public Text[] indicationLbs;
        public Text[] unitLbs;
        public SexagesimalInput[] sexagesInputs;
        public TraverseHItem hItem;
        private Sprite distanceSp, corSp, angleSp;//资源
        /// <summary>
        /// The horizontal items in order; angle captions name a point's neighbours by position in
        /// this list.
        /// </summary>
        public static List<TraverseHItem> hItems;
        public int traverseIndex;

        public Text traverseUnitLb
        {
            get { return unitLbs[traverseIndex]; }
        }

        public InputField traverseAngleInput
        {
            get { return inputs[traverseIndex]; }
        }

        /// <summary>
        /// 设置X坐标控件
        /// </summary>
        /// <param name="index">在垂直条目中的位置</param>
        void setXCorElement(int index)
        {
            indicationLbs[index].text = "X坐标";
            // The icon is found as an "Image" sibling of the caption label inside the same row.
            indicationLbs[index].transform.parent.Find("Image").GetComponent<Image>().sprite = corSp;
            unitLbs[index].text = "m";
            inputs[index].text = string.Empty + point.actualCor.x;
        }
        /// <summary>
        /// 设置Y坐标控件
        /// </summary>
        /// <param name="index"></param>
        void setYCorElement(int index)
        {
            indicationLbs[index].text = "Y坐标";
            indicationLbs[index].transform.parent.Find("Image").GetComponent<Image>().sprite = corSp;
            unitLbs[index].text = "m";
            inputs[index].text = string.Empty + point.actualCor.y;
        }
        /// <summary>
        /// 距下一点边长
        /// </summary>
        /// <param name="index"></param>
        void setDistanceElement(int index)
        {
            indicationLbs[index].text = "距下一点边长";
            indicationLbs[index].transform.parent.Find("Image").GetComponent<Image>().sprite = distanceSp;
            unitLbs[index].text = "m";
            inputs[index].text = string.Empty + point.distance;
        }

        /// <summary>
        /// 转折角单位，使用时使用弧度(rad)计算
        /// </summary>
        /// <param name="index"></param>
        void setTraverseAngleElement(int index)
        {
            // Stored first because traverseUnitLb, traverseAngleInput and traverseAngleLb all
            // index by it.
            traverseIndex = index;
            traverseUnitLb.text = "°";
            setTraverseAngleLbsContent();
            double rad = point.traverseAngle;
            // The decimal row and the sexagesimal row are both filled from the same radian value,
            // and then the one not in use is hidden.
            traverseAngleInput.text = Algorithm.MathTools.SimplifyRoundStr(Algorithm.MathTools.Rad2Deg(rad));
            sexagesimalInput.setInputsForRad(rad);
            if (SettingParas.isSexagesimalForAngle)
            {
                traverseAngleLb.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                sexagesimalInput.setActive(false);
            }
        }

        void setTraverseAngleLbsContent()
        {
            // Types without an angle row have nothing to caption.
            if (traverseIndex == -1)
            {
                return;
            }
            traverseAngleInput.transform.parent.Find("Image").GetComponent<Image>().sprite = angleSp;
            // Type 12 always names the first three items in the list, whatever this item's
            // position.
            if (typeIndex == 12)
            {
                traverseAngleLb.text = "转折角∠<size=30>" + hItems[0].id + "-" + hItems[1].id + "-" + hItems[2].id + "</size>";
                sexagesimalInput.indicationLb.text = traverseAngleLb.text;
                return;
            }
            if (typeIndex == 13)
            {
                // With more than four items, type 13's angle runs from the second-to-last item
                // through this one to hItems[2]; with fewer it falls through to the position
                // search below.
                if (hItems.Count > 4)
                {
                    int i = hItems.Count;
                    traverseAngleLb.text = "转折角∠<size=30>" + hItems[i - 2].id + "-" + hItem.id + "-" + hItems[2].id + "</size>";
                    sexagesimalInput.indicationLb.text = traverseAngleLb.text;
                    return;
                }
            }
            if (typeIndex == 5)
            {
                // Same pattern for type 5 with more than three items, closing on hItems[1].
                if (hItems.Count > 3)
                {
                    int i = hItems.Count;
                    traverseAngleLb.text = "转折角∠<size=30>" + hItems[i - 2].id + "-" + hItem.id + "-" + hItems[1].id + "</size>";
                    sexagesimalInput.indicationLb.text = traverseAngleLb.text;
                    return;
                }
            }
            //查找顺序，在中间才会执行
            int index = 0;
            // Finds this item's position. If it is not in the list, index ends equal to Count and
            // fails the check below.
            foreach (var item in hItems)
            {
                if (item == hItem) break;
                index++;
            }
            // Only interior items get a caption. For ids A, B, P1, P2, C with this item P1 at
            // index 2, the caption reads ∠B-P1-P2. First and last items keep their previous text.
            if (index > 0 && index < hItems.Count - 1)
            {
                traverseAngleLb.text = "转折角∠<size=30>" + hItems[index - 1].id + "-" + hItem.id + "-" + hItems[index + 1].id + "</size>";
                // Copied so the caption matches whichever angle view is visible.
                sexagesimalInput.indicationLb.text = traverseAngleLb.text;
            }
        }
        /// <summary>
        /// 设置方位角控件
        /// </summary>
        /// <param name="index"></param>
        void setAzimuthAngleElement(int index)
        {
            double rad = point.azimuth;
            // The id is rendered smaller through the rich-text size tag. Each call also refills
            // both azimuth views from point.azimuth.
            indicationLbs[index].text = "方位角α<size=30>" + hItem.id + "</size>";
            indicationLbs[index].transform.parent.Find("Image").GetComponent<Image>().sprite = angleSp;
            sexagesInputs[1].indicationLb.text = indicationLbs[index].text;
            inputs[index].text = Algorithm.MathTools.SimplifyRoundStr(Algorithm.MathTools.Rad2Deg(rad));
            sexagesInputs[1].setInputsForRad(rad);
            unitLbs[index].text = "°";
            if (SettingParas.isSexagesimalForAngle)
            {
                inputs[index].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                sexagesInputs[1].setActive(false);
            }
        }
        /// <summary>
        /// 清除资源
        /// </summary>
        public void destroy()
        {
            // Values are saved first. Then every child of the container except the first is
            // destroyed, which keeps the id field for the next panel.
            setTraversePoint();
            var vItemParent = dotInput.transform.parent.parent;
            for (int i = 1; i < vItemParent.childCount; i++)
            {
                GameObject go = vItemParent.GetChild(i).gameObject;
                GameObject.Destroy(go);
            }
        }

        /// <summary>
        /// 输出控制点信息
        /// </summary>
        public void setTraversePoint()
        {
            // An empty id field keeps the point's previous id.
            if (dotInput.text != string.Empty)
            {
                point.id = dotInput.text;
            }
            switch (typeIndex)
            {
                case 1:
                case 8:
                case 9:
                case 11:
                    setXCor(0);
                    setYCor(1);
                    break;
                case 12:
                    setXCor(0);
                    setYCor(1);
                    setTraverseAngle(2);
                    break;
                case 2:
                case 13:
                    setXCor(0);
                    setYCor(1);
                    setDistance(2);
                    setTraverseAngle(3);
                    break;
                case 5:
                    setXCor(0);
                    setYCor(1);
                    setDistance(2);
                    setTraverseAngle(3);
                    setAzimuthAngle(4);
                    break;
                case 10:
                    setXCor(0);
                    setYCor(1);
                    setDistance(2);
                    break;
                case 3:
                    setDistance(0);
                    setTraverseAngle(1);
                    break;
                case 7:
                    setXCor(0);
                    setYCor(1);
                    setTraverseAngle(2);
                    break;
            }
            if (hItem.relevantHItem != null)
            {
                // The linked item's point is replaced by point.Clone() rather than shared with
                // this one.
                hItem.relevantHItem.point = point.Clone();
            }
        }

        void setXCor(int index)
        {
            double value = 0;
            // Unparseable text stores 0; setYCor and setDistance below follow the same rule.
            double.TryParse(inputs[index].text, out value);
            point.actualCor.x = value;
        }

        void setYCor(int index)
        {
            double value = 0;
            double.TryParse(inputs[index].text, out value);
            point.actualCor.y = value;
        }

        void setDistance(int index)
        {
            double value = 0;
            double.TryParse(inputs[index].text, out value);
            point.distance = value;
        }

        void setTraverseAngle(int index)
        {
            // Reads whichever view is active and stores radians.
            if (SettingParas.isSexagesimalForAngle)
            {
                point.traverseAngle = sexagesimalInput.outputRad();
            }
            else
            {
                double value = 0;
                double.TryParse(traverseAngleInput.text, out value);
                point.traverseAngle = Algorithm.MathTools.Deg2Rad(value);
            }
            // The azimuth is overwritten with the traverse angle. Type 5 keeps a separate azimuth
            // only because setTraversePoint calls setAzimuthAngle after this.
            point.azimuth = point.traverseAngle;
        }

        void setAzimuthAngle(int index)
        {
            if (SettingParas.isSexagesimalForAngle)
            {
                point.azimuth = sexagesInputs[1].outputRad();
            }
            else
            {
                double value = 0;
                double.TryParse(inputs[index].text, out value);
                point.azimuth = Algorithm.MathTools.Deg2Rad(value);
            }
        }
        /// <summary>
        /// 设置是否显示单位
        /// </summary>
        public void setUnitLbActive()
        {
            // Reapplies the show-unit setting to every row after it changes.
            for (int i = 0; i < unitLbs.Length; i++)
            {
                unitLbs[i].gameObject.SetActive(SettingParas.isShowUnit);
            }
        }
        /// <summary>
        /// 设置角度的式样
        /// </summary>
        public void setAngleStyle()
        {
            // Only the traverse-angle row is switched; type 5's azimuth rows are left as they are.
            if (traverseIndex != -1)
            {
                traverseAngleInput.transform.parent.gameObject.SetActive(!SettingParas.isSexagesimalForAngle);
                sexagesimalInput.setActive(SettingParas.isSexagesimalForAngle);
                // The view being shown is filled from the one being hidden. Switching to
                // sexagesimal converts the decimal text into degrees, minutes and seconds, and
                // switching back does the reverse.
                if (SettingParas.isSexagesimalForAngle)
                {
                    traverseAngleInputChanged();
                }
                else
                {
                    sexagesimalAngleInputsChanged();
                }
            }
        }

        void traverseAngleInputChanged()
        {
            double value = 0;
            double.TryParse(traverseAngleInput.text, out value);
            sexagesimalInput.setInputsForDeg(value);
        }

        void sexagesimalAngleInputsChanged()
        {
            traverseAngleInput.text = sexagesimalInput.outputDecimalDeg();
        }

        /// <summary>
        /// Runs when id editing ends. It renames the point and its horizontal label, and
        /// known-point types keep the "已知" suffix.
        /// </summary>
        public void dotInputEnded(string valueStr)
        {
            hItem.hItemLb.text = valueStr;
            point.id = valueStr;
            if (typeIndex == 1 || typeIndex == 2 || typeIndex == 5 || typeIndex == 6 || typeIndex == 7 || typeIndex == 8 || typeIndex == 9 || typeIndex == 10 || typeIndex == 11 || typeIndex == 12 || typeIndex == 13 || typeIndex == 14)
            {
                hItem.hItemLb.text += "\n" + "已知";
            }
            else
            {
                // For types 3 and 4 the typed id resets the prefix and dotCount, so later
                // generated ids continue its numbering.
                SettingParas.traversePointPrefix = separateNumInStr(valueStr);
            }
            if (hItem.relevantHItem != null)
            {
                // The linked item gets the full label, suffix included, and the bare id.
                hItem.relevantHItem.hItemLb.text = hItem.hItemLb.text;
                hItem.relevantHItem.point.id = valueStr;
            }
            // The new id must appear in this point's angle captions, and type 5 also rebuilds its
            // azimuth caption, which includes the id.
            setTraverseAngleLbsContent();
            if (typeIndex == 5)
            {
                setAzimuthAngleElement(4);
            }
        }
        /// <summary>
        /// Splits a typed id into a prefix and a counter. A pure number like "7" sets dotCount to 8
        /// and returns an empty prefix. Otherwise, at the first digit, up to three digits are read:
        /// "P12" sets dotCount to 13 and returns "P", "K3a" sets dotCount to 4 and returns "K", and
        /// "AB1234" reads 123, so dotCount becomes 124. With no digit, the prefix and dotCount stay
        /// as they are.
        /// </summary>
        static string separateNumInStr(string str)
        {
            int value = 0;
            if (int.TryParse(str, out value))
            {
                TraverseHItem.dotCount = value + 1;
                return string.Empty;
            }
            int len = str.Length;
            for (int i = 0; i < str.Length; i++)
            {
                int no = 0;
                if (int.TryParse(str.Substring(i, 1), out no))
                {
                    int longer;
                    if (i + 1 < len && int.TryParse(str.Substring(i, 2), out longer))
                    {
                        no = longer;
                        if (i + 2 < len && int.TryParse(str.Substring(i, 3), out longer))
                        {
                            no = longer;
                        }
                    }
                    TraverseHItem.dotCount = no + 1;
                    return str.Substring(0, i);
                }
            }
            return SettingParas.traversePointPrefix;
        }
    }
}

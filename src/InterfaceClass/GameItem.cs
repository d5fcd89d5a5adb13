/*
 * Wraps each prefab-based scene element behind one string value so that screens can fill, read and
 * save every item the same way. The base constructor instantiates the prefab under its parent.
 * Each subclass constructor then fills child labels from the XML node's attributes and sets up its
 * input fields. The value property is the only read and write channel: a single input's text,
 * three inputs joined by "-", a caption, or a stored string for a spacer. saveXmlElement writes
 * that value into a Value attribute, so an item's saved form is whatever its getter returns.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 场景元素：由GameSceneFactory按场景XML的Item逐个建立，屏幕脚本按序号读写
    /// </summary>
    public abstract class GameItem
    {
        /// <summary>
        /// This is the item's root object. Subclass constructors look up its children by path, so
        /// the prefab must contain those child names or Find returns null.
        /// </summary>
        protected GameObject obj;

        /// <summary>
        /// Instantiates Prefabs/GameItems/prefabName under parent and names it name.
        /// </summary>
        protected GameItem(string prefabName, Transform parent, string name)
        {
            // The path is built from the prefab name each subclass passes: Input1, Inputs1, Title1
            // or Space1.
            obj = GameObject.Instantiate(Resources.Load("Prefabs/GameItems/" + prefabName)) as GameObject;
            obj.transform.SetParent(parent, false);
            obj.name = name;
        }

        public Transform objTransform
        {
            get
            {
                return obj.transform;
            }
        }

        /// <summary>
        /// Each subclass defines how its UI state maps to one string. Both saving and the screens'
        /// reads and writes go through this property only.
        /// </summary>
        public abstract string value { get; set; }

        public void setActive(bool isActive)
        {
            obj.SetActive(isActive);
        }

        /// <summary>
        /// Writes the value as attribute Value; screens' loadFile read it back by position.
        /// </summary>
        public XmlElement saveXmlElement(XmlElement element)
        {
            // SetAttribute replaces any earlier Value on the same element, and the method returns
            // that same element.
            element.SetAttribute("Value", value);
            return element;
        }

        protected static string attribute(XmlNode node, string name)
        {
            // A missing attribute gives an empty string rather than null. Callers can therefore
            // compare with string.Empty, or use the result directly as label text.
            XmlAttribute attr = node.Attributes[name];
            return attr == null ? string.Empty : attr.Value;
        }

        /// <summary>
        /// An InputField on child inputName whose text child "Text" carries LabelCtrl, so the
        /// clear button's fade empties the field; drags on it go on to the scene's ScrollRect.
        /// </summary>
        protected InputField addInput(string inputName, string inputType)
        {
            Transform inputTrans = objTransform.Find(inputName);
            InputField input = inputTrans.GetComponent<InputField>();
            inputTrans.GetComponent<DragInRectCtrl>();
            StaticFunctions.setInputType(input, inputType);
            inputTrans.Find("Text").GetComponent<Text>();
            inputTrans.Find("Text").GetComponent<LabelCtrl>();
            return input;
        }
    }

    /// <summary>
    /// 数字输入框：标题Label1，输入Input，单位Label2（按SettingParas.isShowUnit显示）
    /// </summary>
    public class GameInput : GameItem
    {
        public InputField input;

        public GameInput(XmlNode node, Transform parent, string name) : base("Input1", parent, name)
        {
            objTransform.Find("Label1").GetComponent<Text>().text = attribute(node, "Text");
            string inputType = attribute(node, "InputType");
            // An absent or empty InputType attribute falls back to DecimalNumber.
            input = addInput("Input", inputType == string.Empty ? "DecimalNumber" : inputType);
            Transform unitLb = objTransform.Find("Label2");
            unitLb.GetComponent<Text>().text = attribute(node, "Unit");
            // The unit text is always set, but the label is shown only if SettingParas.isShowUnit
            // was true when the item was built. Later changes to that setting do not touch items
            // that already exist.
            unitLb.gameObject.SetActive(SettingParas.isShowUnit);
        }

        public override string value
        {
            get
            {
                return input.text;
            }
            set
            {
                input.text = value;
            }
        }
    }

    /// <summary>
    /// 度分秒输入：Input1..Input3（各带单位Label2 ° ′ ″），值为"d-m-s"
    /// </summary>
    public class GameInputs1 : GameItem
    {
        public InputField input1;
        public InputField input2;
        public InputField input3;

        public GameInputs1(XmlNode node, Transform parent, string name) : base("Inputs1", parent, name)
        {
            objTransform.Find("Label1").GetComponent<Text>().text = attribute(node, "Text");
            input1 = addInput("Input1", "DecimalNumber");
            input2 = addInput("Input2", "DecimalNumber");
            input3 = addInput("Input3", "DecimalNumber");
            objTransform.Find("Input1/Label2").GetComponent<Text>().text = "°";
            objTransform.Find("Input2/Label2").GetComponent<Text>().text = "′";
            objTransform.Find("Input3/Label2").GetComponent<Text>().text = "″";
        }

        public override string value
        {
            get
            {
                // The three fields are joined exactly as typed. For example, 30, an empty field
                // and 15 give "30--15".
                return input1.text + "-" + input2.text + "-" + input3.text;
            }
            set
            {
                // "30-15-0" fills all three fields. "30" fills the first field and clears the
                // other two. Parts after the third are ignored. A value starting with "-", such as
                // "-30-0-0", splits into "", "30", "0", "0", which leaves the first field empty
                // and puts 30 in the second.
                string[] strs = value.Split('-');
                input1.text = strs[0];
                input2.text = strs.Length > 1 ? strs[1] : string.Empty;
                input3.text = strs.Length > 2 ? strs[2] : string.Empty;
            }
        }
    }

    /// <summary>
    /// 分组标题Label1；XML中CopyPaste="True"时带复制Btn1、粘贴Btn2
    /// </summary>
    public class GameTitle : GameItem
    {
        private Text titleLb;

        public GameTitle(XmlNode node, Transform parent, string name) : base("Title1", parent, name)
        {
            titleLb = objTransform.Find("Label1").GetComponent<Text>();
            titleLb.text = attribute(node, "Text");
            // The comparison is exact and case-sensitive, so "true" or a missing attribute leaves
            // Btn1 and Btn2 with their prefab texts.
            if (attribute(node, "CopyPaste") == "True")
            {
                objTransform.Find("Btn1").GetComponent<Button>();
                objTransform.Find("Btn1/Label").GetComponent<Text>().text = "复制";
                objTransform.Find("Btn2").GetComponent<Button>();
                objTransform.Find("Btn2/Label").GetComponent<Text>().text = "粘贴";
            }
        }

        /// <summary>
        /// The caption.
        /// </summary>
        public override string value
        {
            get
            {
                return titleLb.text;
            }
            set
            {
                titleLb.text = value;
            }
        }
    }

    /// <summary>
    /// 分隔空行，值只作保存之用
    /// </summary>
    public class GameSpace : GameItem
    {
        /// <summary>
        /// Starts empty, so a spacer saves Value="" until something assigns it.
        /// </summary>
        private string m_value = string.Empty;

        /// <summary>
        /// The node is not read here; a spacer only instantiates its prefab.
        /// </summary>
        public GameSpace(XmlNode node, Transform parent, string name) : base("Space1", parent, name)
        {
        }

        public override string value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }
}

/*
 * Builds a calculation screen from an XML text resource. Each element child of Items becomes a
 * GameItem under the scroll view's Content. The shared header and bottom buttons are wired to
 * components on the GameManager object, found through the Ctrl interfaces, and setInstructElements
 * is called on that object at the end. scrollRect is reassigned on every build, and lastWindow
 * holds the alert the save button has open.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 建立计算场景：按Xmls/NNN的Items建立场景元素，并把场景的公用按钮接到GameManager上的屏幕脚本
    /// </summary>
    public static class GameSceneFactory
    {
        /// <summary>
        /// 场景的主滚动区（DragInRectCtrl把拖动转给它）
        /// </summary>
        public static ScrollRect scrollRect;

        /// <summary>
        /// At most one save alert exists at a time: each save click destroys the previous window
        /// before making a new one.
        /// </summary>
        private static AlertWindow lastWindow;

        /// <summary>
        /// Builds the items of the screen XML at path (an empty array when it has none) under
        /// Canvas/MainContainer/ScrollRect/Content as Item0, Item1..., wires the shared buttons to
        /// the screen script and calls its setInstructElements once.
        /// </summary>
        public static GameItem[] createGameScene(string path)
        {
            // The path is relative to a Resources folder and has no extension; a missing or
            // non-text asset leaves xmlTextAsset null, and the next line throws.
            TextAsset xmlTextAsset = Resources.Load(path) as TextAsset;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new StringReader(xmlTextAsset.text));
            XmlElement root = xmlDoc.DocumentElement;
            // The last path segment names the help picture, e.g. "Xmls/012" gives "012"; a path
            // without '/' is used whole, since LastIndexOf returns -1.
            string screen = path.Substring(path.LastIndexOf('/') + 1);

            Transform canvas = GameObject.Find("Canvas").transform;
            Transform scrollTrans = canvas.Find("MainContainer/ScrollRect");
            scrollRect = scrollTrans.GetComponent<ScrollRect>();
            Transform content = scrollTrans.Find("Content");
            scrollRect.content = content.GetComponent<RectTransform>();
            canvas.Find("LogoContainer/Label").GetComponent<Text>().text = root.GetAttribute("Title");

            List<GameItem> items = new List<GameItem>();
            XmlNode itemsNode = root.SelectSingleNode("Items");
            if (itemsNode != null)
            {
                foreach (XmlNode node in itemsNode.ChildNodes)
                {
                    // Only elements count, so comments or whitespace between items neither become
                    // items nor shift the numbering; the third element is named Item2.
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        items.Add(createItem(node, content, "Item" + items.Count));
                    }
                }
            }

            GameObject manager = GameObject.Find("GameManager");
            IReturnCtrl returnCtrl = manager.GetComponent<IReturnCtrl>();
            // Return and Calculate have no null check, unlike Clear and Help, so the screen script
            // must implement IReturnCtrl and ICalculateCtrl.
            canvas.Find("LogoContainer/ReturnBtn").GetComponent<Button>().onClick.AddListener(returnCtrl.returnBtnClicked);

            ICalculateCtrl calculateCtrl = manager.GetComponent<ICalculateCtrl>();
            canvas.Find("MainContainer/CalculateBtn").GetComponent<Button>().onClick.AddListener(calculateCtrl.calculateBtnClicked);

            IClearCtrl clearCtrl = manager.GetComponent<IClearCtrl>();
            // Without IClearCtrl the ClearBtn gets no listener but, unlike the help button, is not
            // hidden.
            if (clearCtrl != null)
            {
                canvas.Find("MainContainer/BottomContainer/ClearBtn").GetComponent<Button>().onClick.AddListener(clearCtrl.clearBtnClicked);
            }

            GameObject settingsContainer = canvas.Find("SettingsContainer").gameObject;
            canvas.Find("LogoContainer/SetBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                settingsContainer.SetActive(!settingsContainer.activeInHierarchy);
            });

            Button helpBtn = canvas.Find("LogoContainer/HelpBtn").GetComponent<Button>();
            // IHelpCtrl has no members; whether GameManager has a component implementing it is all
            // that decides between wiring help and hiding the button.
            if (manager.GetComponent<IHelpCtrl>() != null)
            {
                GameObject helpContainer = canvas.Find("HelpContainer").gameObject;
                helpContainer.transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(() =>
                {
                    helpContainer.SetActive(false);
                });
                helpBtn.onClick.AddListener(() =>
                {
                    // The picture is loaded again on each click, from Pics/Helps/ plus the screen
                    // name.
                    helpContainer.GetComponent<Image>().sprite = StaticFunctions.convertBytesToSprite("Pics/Helps/" + screen, ImageStyle.HelpImage);
                    helpContainer.SetActive(true);
                });
            }
            else
            {
                helpBtn.gameObject.SetActive(false);
            }

            ISaveCtrl saveCtrl = manager.GetComponent<ISaveCtrl>();
            // The save script receives the screen's Title and Sprite here, before any save click
            // can use them.
            saveCtrl.typeStr = root.GetAttribute("Title");
            saveCtrl.spriteStr = root.GetAttribute("Sprite");
            canvas.Find("LogoContainer/SaveBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                saveBtnClicked(saveCtrl);
            });

            manager.GetComponent<ISetCtrl>().setInstructElements();
            return items.ToArray();
        }

        private static GameItem createItem(XmlNode node, Transform content, string name)
        {
            // A node without Type makes Attributes["Type"] null and throws; any Type other than
            // the three listed becomes a GameSpace.
            switch (node.Attributes["Type"].Value)
            {
                case "Title":
                    return new GameTitle(node, content, name);
                case "Input":
                    return new GameInput(node, content, name);
                case "Inputs":
                    return new GameInputs1(node, content, name);
                default:
                    return new GameSpace(node, content, name);
            }
        }

        /// <summary>
        /// Saving is a paid feature: the unpaid user gets the same purchase prompt as the main
        /// menu's open button.
        /// </summary>
        private static void saveBtnClicked(ISaveCtrl saveCtrl)
        {
            if (lastWindow != null)
            {
                lastWindow.destroy();
            }
            lastWindow = new AlertWindow(true);
            // Unpaid users only get the purchase prompt; the method returns before the file name
            // input is added.
            if (SettingParas.isSeniorAccount == false)
            {
                lastWindow.setElement("打开保存为高级功能\n请花点小钱支持一下我们吧~\n一次购买即可永久解锁所有功能", "购买");
                lastWindow.setLabelBigSize();
                lastWindow.addListener1(() =>
                {
                    GameObject.Find("GameManager").GetComponent<PurchaseManager>().OnPurchaseClicked();
                });
                return;
            }
            lastWindow.setElementAndAddInput("请输入文件名", "Standard", string.Empty);
            // input.text is read only when the second button is clicked, so saveFile gets the name
            // typed by then.
            InputField input = lastWindow.gameObject.transform.GetComponentInChildren<InputField>();
            lastWindow.addListener2(() =>
            {
                saveCtrl.saveFile(input.text);
            });
        }

        /// <summary>
        /// "d-m-s" to {d, m, s}; a missing or unparsable part is 0.
        /// </summary>
        public static double[] getSexagesimalValues(string value)
        {
            double[] values = new double[3];
            string[] strs = value.Split('-');
            // Parts beyond the third are ignored, and a failed TryParse leaves 0: "12-30" gives
            // {12, 30, 0}, and "x-5-6" gives {0, 5, 6}.
            for (int i = 0; i < 3 && i < strs.Length; i++)
            {
                double.TryParse(strs[i], out values[i]);
            }
            return values;
        }
    }
}

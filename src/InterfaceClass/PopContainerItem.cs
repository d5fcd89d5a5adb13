/*
 * Wraps one settings-panel row built from a prefab picked by the XML Type, and forwards its UI
 * events to four listener fields that callers fill through addListener. Only the control field
 * matching the row's type is set, so setElement overloads for other types find null and return.
 * isSetting is up while setElement changes a control, and every UI callback checks it. choice
 * holds the index of the selected option.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 设置弹窗的一个元素，由XML的Type决定：Button 按钮，Bool 开关，Int 选项（每项一个Toggle，同一ToggleGroup），
    /// String 输入框（编辑结束时通知）。Label shows the Text caption. setElement never calls the listeners.
    /// </summary>
    public class PopContainerItem
    {
        private Toggle toggle;
        private Toggle[] options;
        private InputField input;
        /// <summary>
        /// -1 matches no option, so until setElement(int) stores an index, the first option the
        /// user turns on is reported.
        /// </summary>
        private int choice = -1;
        private bool isSetting;
        private UnityAction buttonListener;
        private UnityAction<bool> boolListener;
        private UnityAction<int> intListener;
        private UnityAction<string> stringListener;

        internal PopContainerItem(XmlNode node, Transform parent, int index)
        {
            string type = node.Attributes["Type"].Value;
            // E.g. Type "Bool" loads Prefabs/PopItems/BoolItem; with no such prefab, Instantiate
            // gets null and throws, and a type without a case below only gets its caption.
            GameObject item = GameObject.Instantiate(Resources.Load("Prefabs/PopItems/" + type + "Item")) as GameObject;
            item.name = "PopItem" + index;
            item.transform.SetParent(parent, false);
            item.tag = "PopContainer";
            setCaption(item.transform, node.Attributes["Text"].Value);
            switch (type)
            {
                case "Button":
                    // The lambda reads buttonListener when clicked, so listeners added after
                    // construction still run.
                    item.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if (buttonListener != null)
                        {
                            buttonListener();
                        }
                    });
                    break;
                case "Bool":
                    toggle = item.GetComponent<Toggle>();
                    toggle.onValueChanged.AddListener(value =>
                    {
                        if (!isSetting && boolListener != null)
                        {
                            boolListener(value);
                        }
                    });
                    break;
                case "Int":
                    // E.g. Options "Low|High" makes two toggles named Toggle1 and Toggle2,
                    // reported as 0 and 1; a missing Options attribute throws.
                    string[] captions = node.Attributes["Options"].Value.Split('|');
                    ToggleGroup group = item.GetComponent<ToggleGroup>();
                    options = new Toggle[captions.Length];
                    for (int i = 0; i < captions.Length; i++)
                    {
                        GameObject option = GameObject.Instantiate(Resources.Load("Prefabs/PopItems/OptionToggle")) as GameObject;
                        option.name = "Toggle" + (i + 1);
                        option.transform.SetParent(item.transform, false);
                        option.tag = "PopContainer";
                        setCaption(option.transform, captions[i]);
                        options[i] = option.GetComponent<Toggle>();
                        // When another option turns on, the ToggleGroup turns the previous one
                        // off, and that off event reaches optionChanged too.
                        options[i].group = group;
                        // A copy per iteration: otherwise all lambdas would capture the single
                        // loop variable i and see captions.Length.
                        int value = i;
                        options[i].onValueChanged.AddListener(isOn => optionChanged(value, isOn));
                    }
                    break;
                case "String":
                    input = item.transform.Find("Input").GetComponent<InputField>();
                    input.gameObject.tag = "PopContainer";
                    input.onEndEdit.AddListener(value =>
                    {
                        if (!isSetting && stringListener != null)
                        {
                            stringListener(value);
                        }
                    });
                    break;
            }
        }

        private static void setCaption(Transform item, string caption)
        {
            Text label = item.Find("Label").GetComponent<Text>();
            label.text = caption;
            label.gameObject.tag = "PopContainer";
        }

        /// <summary>
        /// Only a new choice is reported: tapping the chosen option again keeps it and says nothing.
        /// </summary>
        private void optionChanged(int value, bool isOn)
        {
            // E.g. choice 0 and the user taps option 1: option 0's off event stops at !isOn, and
            // option 1's on event passes because 1 != 0, so choice becomes 1 and 1 is reported.
            if (!isOn || isSetting || value == choice)
            {
                return;
            }
            choice = value;
            if (intListener != null)
            {
                intListener(value);
            }
        }

        /// <summary>
        /// 开关项；其它类型的元素不受影响
        /// </summary>
        public void setElement(bool value)
        {
            if (toggle != null)
            {
                // Setting Toggle.isOn raises onValueChanged at once when the value changes, so the
                // flag must be up before and down after the assignment.
                isSetting = true;
                toggle.isOn = value;
                isSetting = false;
            }
        }

        /// <summary>
        /// 选项项：选中第value项
        /// </summary>
        public void setElement(int value)
        {
            if (options != null)
            {
                isSetting = true;
                for (int i = 0; i < options.Length; i++)
                {
                    options[i].isOn = i == value;
                }
                // Stored here because optionChanged ignores the events fired while isSetting is
                // up.
                choice = value;
                isSetting = false;
            }
        }

        /// <summary>
        /// 输入框项
        /// </summary>
        public void setElement(string value)
        {
            if (input != null)
            {
                isSetting = true;
                input.text = value;
                isSetting = false;
            }
        }

        public void addListener(UnityAction call)
        {
            // Adding the same handler twice makes it run twice; only removeAllListeners takes
            // handlers away.
            buttonListener += call;
        }

        public void addListener(UnityAction<bool> call)
        {
            boolListener += call;
        }

        public void addListener(UnityAction<int> call)
        {
            intListener += call;
        }

        public void addListener(UnityAction<string> call)
        {
            stringListener += call;
        }

        /// <summary>
        /// For explicit type arguments, e.g. addListener&lt;bool&gt;(handler); T is bool, int or string.
        /// </summary>
        public void addListener<T>(UnityAction<T> call)
        {
            // Going through object permits the casts below, which the compiler rejects straight
            // from UnityAction<T>.
            object listener = call;
            // Any other T, e.g. float, is ignored without error.
            if (listener is UnityAction<bool>)
            {
                addListener((UnityAction<bool>)listener);
            }
            else if (listener is UnityAction<int>)
            {
                addListener((UnityAction<int>)listener);
            }
            else if (listener is UnityAction<string>)
            {
                addListener((UnityAction<string>)listener);
            }
        }

        public void removeAllListeners()
        {
            // The UI lambdas stay attached to the controls but then find null listeners and do
            // nothing.
            buttonListener = null;
            boolListener = null;
            intListener = null;
            stringListener = null;
        }
    }
}

/*
 * Builds a two-button dialog from a prefab under the Canvas and keeps references to its label, its
 * buttons and one stored action per button. A caller creates the window, fills its texts with one
 * setElement variant, can add an inputs child, and registers actions with addListener1 or
 * addListener2. A click on either button runs that button's stored actions and then closes the
 * window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 提示窗口：一段文字与两个按钮Btn1、Btn2，按钮先运行其监听再关闭窗口。
    /// Made under Canvas from Prefabs/Others/AlertWindow: Cover, Label, Btn1/Label, Btn2/Label.
    /// </summary>
    public class AlertWindow
    {
        /// <summary>
        /// Assigned once in the constructor. After Unity destroys the object, Unity's overloaded
        /// null check makes this compare equal to null, and destroy relies on that check.
        /// </summary>
        public GameObject gameObject { get; private set; }

        private Text label;
        private Button btn1;
        private Button btn2;
        /// <summary>
        /// These are multicast delegates: each addListener call appends an action, and on click all
        /// appended actions run in the order they were added.
        /// </summary>
        private UnityAction listener1;
        private UnityAction listener2;

        /// <param name="isModal">true: the Cover behind the window keeps the screen underneath from taps</param>
        public AlertWindow(bool isModal)
        {
            gameObject = GameObject.Instantiate(Resources.Load("Prefabs/Others/AlertWindow")) as GameObject;
            gameObject.transform.SetParent(GameObject.Find("Canvas").transform, false);
            gameObject.transform.Find("Cover").gameObject.SetActive(isModal);
            label = gameObject.transform.Find("Label").GetComponent<Text>();
            btn1 = gameObject.transform.Find("Btn1").GetComponent<Button>();
            btn2 = gameObject.transform.Find("Btn2").GetComponent<Button>();
            // The lambda reads listener1 when the button is clicked, not when it is built, so
            // listeners added after construction still run.
            btn1.onClick.AddListener(() =>
            {
                if (listener1 != null)
                {
                    listener1();
                }
                // The window closes even when no listener was set. If a listener throws, this line
                // is not reached and the window stays open.
                destroy();
            });
            btn2.onClick.AddListener(() =>
            {
                if (listener2 != null)
                {
                    listener2();
                }
                destroy();
            });
        }

        /// <summary>
        /// 确认窗口：Btn1“取消”，Btn2“确定”
        /// </summary>
        public void setElement(string text)
        {
            setElement(text, "取消", "确定");
        }

        /// <summary>
        /// Btn1 carries the action, Btn2 “取消”
        /// </summary>
        public void setElement(string text, string btn1Label)
        {
            setElement(text, btn1Label, "取消");
        }

        public void setElement(string text, string btn1Label, string btn2Label)
        {
            label.text = text;
            btn1.transform.Find("Label").GetComponent<Text>().text = btn1Label;
            btn2.transform.Find("Label").GetComponent<Text>().text = btn2Label;
        }

        /// <summary>
        /// 确认窗口加度、分、秒三个输入框：child AlertWindowInputs(Clone) with Input1..Input3, each with a Label2 unit
        /// </summary>
        public void setElementAndAddInputs(string text)
        {
            setElement(text);
            // The child is parented under the window itself, so destroy removes it together with
            // the window.
            Transform inputs = addChild("Prefabs/Others/AlertWindowInputs");
            string[] units = { "°", "′", "″" };
            for (int i = 1; i <= 3; i++)
            {
                // Children are numbered from 1, so the unit for Input1 is units[0], the degree
                // sign.
                StaticFunctions.setInputType(inputs.Find("Input" + i).GetComponent<InputField>(), "DecimalNumber");
                inputs.Find("Input" + i + "/Label2").GetComponent<Text>().text = units[i - 1];
            }
        }

        /// <summary>
        /// 确认窗口加一个输入框：child AlertWindowInput(Clone) with Input and its Label2 unit
        /// </summary>
        public void setElementAndAddInput(string text, string inputType, string unit)
        {
            setElement(text);
            Transform input = addChild("Prefabs/Others/AlertWindowInput");
            StaticFunctions.setInputType(input.Find("Input").GetComponent<InputField>(), inputType);
            input.Find("Input/Label2").GetComponent<Text>().text = unit;
        }

        /// <summary>
        /// Used by both input variants. It returns the child's transform so the caller can look up
        /// the fields inside it by path.
        /// </summary>
        private Transform addChild(string prefab)
        {
            GameObject child = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
            child.transform.SetParent(gameObject.transform, false);
            return child.transform;
        }

        public void setLabelBigSize()
        {
            // This only raises the upper limit of best-fit text sizing. It has a visible effect
            // only if best fit is enabled on the prefab's Text.
            label.resizeTextMaxSize = 50;
        }

        public void addListener1(UnityAction call)
        {
            listener1 += call;
        }

        public void addListener2(UnityAction call)
        {
            listener2 += call;
        }

        /// <summary>
        /// 关闭窗口；窗口已关闭时什么也不做
        /// </summary>
        public void destroy()
        {
            if (gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}

// Stand-in for UnityEngine.UI: the controls keep their state and raise their events as Unity's do; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// Colour starts black in this stub; Unity's Graphic starts white.
        /// </summary>
        public Color color { get; set; } = Color.black;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        public TextAnchor alignment { get; set; }

        public int resizeTextMaxSize { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>What the user can tap: buttons and toggles.</summary>
    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override void OnCloned()
        {
            base.OnCloned();
            onClick = new ButtonClickedEvent();
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
            {
                if (other != toggle && other.gameObject.activeInHierarchy)
                {
                    other.isOn = false;
                }
            }
        }

        internal bool AnyOtherOn(Toggle toggle)
        {
            return toggles.Exists(t => t != toggle && t.isOn && t.gameObject.activeInHierarchy);
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_isOn;
        ToggleGroup m_group;

        public ToggleGroup group
        {
            get { return m_group; }
            set
            {
                m_group?.toggles.Remove(this);
                m_group = value;
                if (value != null)
                {
                    value.toggles.Add(this);
                    if (m_isOn && gameObject.activeInHierarchy)
                    {
                        value.NotifyToggleOn(this);
                    }
                }
            }
        }

        /// <summary>A new value raises onValueChanged; in a group without switch-off the only toggle on stays on.</summary>
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value)
                {
                    return;
                }
                m_isOn = value;
                if (m_group != null && gameObject.activeInHierarchy)
                {
                    if (m_isOn || (!m_group.AnyOtherOn(this) && !m_group.allowSwitchOff))
                    {
                        m_isOn = true;
                        m_group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_isOn);
            }
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            onValueChanged = new ToggleEvent();
            // The clone leaves every group; an instantiated toggle in Unity keeps its group
            // reference.
            m_group = null;
        }
    }

    public class InputField : MonoBehaviour
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2,
            DecimalNumber = 3
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text { get; set; } = string.Empty;

        public ContentType contentType { get; set; }

        public TouchScreenKeyboardType keyboardType { get; set; }

        public SubmitEvent onEndEdit { get; private set; } = new SubmitEvent();

        internal override void OnCloned()
        {
            base.OnCloned();
            onEndEdit = new SubmitEvent();
        }
    }

    public class Scrollbar : MonoBehaviour
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        public bool horizontal { get; set; }

        public Scrollbar horizontalScrollbar { get; set; }

        /// <summary>
        /// The drag handlers do nothing here; Unity's ScrollRect moves its content with the drag.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

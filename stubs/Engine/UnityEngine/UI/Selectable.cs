// Stand-in for Unity's UnityEngine.UI controls (Selectable, Button, Slider, Toggle) (engine not available here): values and events work, pointer clicks come from code or the console.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// Only IsActive is checked, unlike Unity, which also needs the left button and an
        /// interactable control.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive())
            {
                onClick.Invoke();
            }
        }

        public static bool Click(string name)
        {
            foreach (Button button in Object.FindObjectsOfType<Button>())
            {
                if (button.gameObject.name == name && button.IsActive())
                {
                    button.OnPointerClick(new PointerEventData(null));
                    return true;
                }
            }
            return false;
        }
    }

    public class Slider : Selectable
    {
        float m_Value;

        public virtual float value
        {
            get { return m_Value; }
            // Always clamped to 0–1, unlike Unity, which clamps to minValue–maxValue and raises
            // onValueChanged.
            set { m_Value = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive())
            {
                isOn = !isOn;
            }
        }
    }
}

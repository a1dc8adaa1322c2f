// Stand-in for the Unity engine's UI components (UnityEngine.UI): Image, Text, Button, Toggle and
// ToggleGroup, with the colour, raycast, click and toggle-group rules the scripts rely on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>Sizes the element to its sprite.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform r) r.sizeDelta = sprite.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : UnityEvent { }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public ToggleEvent onValueChanged = new ToggleEvent();
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleGroup group;
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                // In a group that may not be switched off, the one that is on stays on.
                if (!value && group != null && !group.allowSwitchOff && group.ActiveToggles().All(t => t == this)) return;
                m_IsOn = value;
                if (value && group != null)
                    foreach (var other in group.Toggles().Where(t => t != this && t.isOn)) { other.m_IsOn = false; other.onValueChanged.Invoke(false); }
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable) isOn = !isOn;
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
        internal IEnumerable<Toggle> Toggles() =>
            Engine.live.SelectMany(g => g.GetComponents<Toggle>()).Where(t => t.group == this);
        public IEnumerable<Toggle> ActiveToggles() => Toggles().Where(t => t.isOn);
    }
}

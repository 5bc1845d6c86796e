// Stand-in for UnityEngine's UI module (UnityEngine.UI, CanvasGroup, RectTransformUtility): values, events and clicks; plain, no rendering or layout.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // The rect centred on the transform's position, sized by its sizeDelta.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 p = rect.position;
            Vector2 s = rect.sizeDelta;
            return Mathf.Abs(screenPoint.x - p.x) <= s.x / 2 && Mathf.Abs(screenPoint.y - p.y) <= s.y / 2;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Image image;

        public bool IsActive() { return isActiveAndEnabled; }

        // Interactable itself and under no enabled CanvasGroup that is not.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button fires onClick here, while Unity's Button reacts only to the left
        /// button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float _min, _max = 1, _value;

        public float minValue { get { return _min; } set { _min = value; this.value = _value; } }
        public float maxValue { get { return _max; } set { _max = value; this.value = _value; } }
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, _min, _max);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool _isOn;

        // Turning on turns off the other live toggles of the same group first.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (value && group != null)
                    foreach (Toggle t in FindObjectsOfType<Toggle>())
                        if (t != this && t.group == group) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, the pointer button is not checked, where Unity's Toggle responds
            // only to the left one.
            if (!IsActive() || !IsInteractable() || (_isOn && group != null && !group.allowSwitchOff)) return;
            isOn = !isOn;
        }
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 normalizedPosition, velocity;
    }
}

// Stand-in for Unity's UI controls (UnityEngine.UI: Selectable, Button, Slider, Toggle, InputField):
// written from Unity's documented behaviour. They hold their values; a click delivered through
// IPointerClickHandler (or onClick.Invoke()) does what Unity's control does with it.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        /// <summary>
        /// Only the interactable flag is checked here; Unity also requires every CanvasGroup above
        /// to allow interaction.
        /// </summary>
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float minValueField, maxValueField = 1f, valueField;
        [SerializeField] bool wholeNumbersField;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return minValueField; } set { minValueField = value; Set(valueField); } }
        public float maxValue { get { return maxValueField; } set { maxValueField = value; Set(valueField); } }
        public bool wholeNumbers { get { return wholeNumbersField; } set { wholeNumbersField = value; Set(valueField); } }
        public float value { get { return valueField; } set { Set(value); } }

        // The value is kept within minValue..maxValue (rounded with wholeNumbers); a change is reported to onValueChanged.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(minValueField, maxValueField), Mathf.Max(minValueField, maxValueField));
            if (wholeNumbersField) v = Mathf.Round(v);
            if (valueField == v) return;
            valueField = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool isOnValue = true;
        [field: SerializeField] public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // a change is reported to onValueChanged
        public bool isOn
        {
            get { return isOnValue; }
            set { if (isOnValue == value) return; isOnValue = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // No ToggleGroup is consulted here; in Unity a toggle in a group that disallows
            // switching off cannot turn itself off with a click.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string textValue = "";
        public string text { get { return textValue; } set { textValue = value ?? ""; } }
    }
}

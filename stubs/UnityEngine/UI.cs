// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the controls, their events and the selection.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            var previous = currentSelectedGameObject?.GetComponent<UI.InputField>();
            currentSelectedGameObject = selected;
            previous?.DeactivateInputField();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        /// <summary>
        /// Graphics start black here, and only Image and RawImage set themselves back to white; in
        /// Unity every Graphic starts white.
        /// </summary>
        public Color color { get; set; } = Color.black;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Image() { color = Color.white; }
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public RawImage() { color = Color.white; }
        public Texture texture { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Reads only the interactable flag; Unity's IsInteractable also returns false when an
        /// enclosing CanvasGroup blocks interaction.
        /// </summary>
        public bool IsInteractable() { return interactable; }
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; private set; } = new UnityEvent();
        internal override Component Clone() { var b = (Button)base.Clone(); b.onClick = new UnityEvent(); return b; }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class InputField : Selectable
    {
        string _text = "";
        bool activated;
        public UnityEvent<string> onValueChanged { get; private set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; private set; } = new UnityEvent<string>();
        public bool readOnly { get; set; }

        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => activated && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;

        public void ActivateInputField() { activated = true; }

        /// <summary>Leaving the field ends its edit.</summary>
        public void DeactivateInputField()
        {
            if (!activated) return;
            activated = false;
            onEndEdit.Invoke(_text);
        }

        internal override Component Clone()
        {
            var f = (InputField)base.Clone();
            f.onValueChanged = new UnityEvent<string>();
            f.onEndEdit = new UnityEvent<string>();
            f.activated = false;
            return f;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int _value;
        public List<OptionData> options { get; private set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; private set; } = new UnityEvent<int>();
        public Text captionText { get; set; }

        public int value
        {
            get => _value;
            set
            {
                if (value == _value || options.Count == 0) return;
                _value = Math.Max(0, Math.Min(value, options.Count - 1));
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = _value < options.Count ? options[_value].text : "";
        }

        internal override Component Clone()
        {
            var d = (Dropdown)base.Clone();
            d.options = new List<OptionData>(options);
            d.onValueChanged = new UnityEvent<int>();
            return d;
        }
    }

    public class Toggle : Selectable
    {
        bool _isOn;
        public UnityEvent<bool> onValueChanged { get; private set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override Component Clone() { var t = (Toggle)base.Clone(); t.onValueChanged = new UnityEvent<bool>(); return t; }
    }
}

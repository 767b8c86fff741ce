// Stand-in for the engine's UI controls (Selectable, Button, Toggle, Slider, Scrollbar, InputField, Dropdown): hold their state and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool _interactable = true;
        public bool interactable { get => _interactable; set => _interactable = value; }

        // Not interactable when itself or an enabled CanvasGroup above it says so.
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            // Unity stops this walk at a CanvasGroup whose ignoreParentGroups is set, so groups
            // above it no longer count; this stub ignores that flag and checks every group up to
            // the root.
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => _isOn; set => Set(value, true); }

        void Set(bool value, bool notify)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (notify) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float _value, _min, _max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => _min; set { _min = value; Set(_value, true); } }
        public float maxValue { get => _max; set { _max = value; Set(_value, true); } }
        public virtual float value { get => _value; set => Set(value, true); }
        public float normalizedValue
        {
            get => Mathf.Approximately(_min, _max) ? 0f : Mathf.Clamp01((_value - _min) / (_max - _min));
            set => this.value = _min + (_max - _min) * Mathf.Clamp01(value);
        }
        // Clamped to [min, max]; the event fires only on a change.
        protected virtual void Set(float input, bool sendCallback)
        {
            // Unity's Slider clamps with Mathf.Clamp(input, minValue, maxValue) and rounds when
            // wholeNumbers is set. This stub orders the bounds first, so it differs when min is
            // above max, and it never rounds.
            float v = Mathf.Clamp(input, Math.Min(_min, _max), Math.Max(_min, _max));
            if (_value == v) return;
            _value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float _value, _size = 0.2f;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get => _size; set => _size = Mathf.Clamp01(value); }
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string _text = "";
        int _limit;
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public Text textComponent { get; set; }
        public int characterLimit { get => _limit; set { _limit = Math.Max(0, value); text = _text; } }

        // Cut to the character limit; the label shows it and onValueChanged fires on a change.
        public string text
        {
            get => _text;
            set
            {
                // Unity's InputField also strips null characters, removes line breaks from
                // single-line fields and applies its content-type validation before it stores the
                // text; this stub only cuts to the limit.
                string v = value ?? "";
                if (_limit > 0 && v.Length > _limit) v = v.Substring(0, _limit);
                if (textComponent != null) textComponent.text = v;
                if (v == _text) return;
                _text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }

        // Clamped to the options; the caption follows and onValueChanged fires on a change.
        public int value
        {
            get => _value;
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == _value) return;
                _value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (var s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); _value = 0; RefreshShownValue(); }

        public void RefreshShownValue()
        {
            var data = _value >= 0 && _value < options.Count ? options[_value] : null;
            if (captionText != null) captionText.text = data?.text ?? "";
        }
    }
}

// Stand-in for the engine's UI scrolling and layout (ScrollRect, ContentSizeFitter, LayoutRebuilder): they keep their settings; no layout pass is run.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 _pos = new Vector2(0f, 1f);
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform content { get; set; }

        // 0 is the left/bottom end, 1 the right/top end; a change raises onValueChanged.
        public Vector2 normalizedPosition
        {
            get => _pos;
            set
            {
                if (_pos == value) return;
                _pos = value;
                onValueChanged.Invoke(_pos);
            }
        }
        public float horizontalNormalizedPosition { get => _pos.x; set => normalizedPosition = new Vector2(value, _pos.y); }
        public float verticalNormalizedPosition { get => _pos.y; set => normalizedPosition = new Vector2(_pos.x, value); }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public void SetLayoutHorizontal() { }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

// Stand-in for the engine's UnityEngine.EventSystems: the UI base behaviour, the event system (current, selection) and pointer event data.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Keeps enabled event systems in a static list whose first live entry is current; the
    /// selection is a plain field, and the event data ignore their event system.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        // The first enabled event system.
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
        }

        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() => systems.Remove(this);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }
}

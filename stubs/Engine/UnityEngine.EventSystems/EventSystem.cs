// Stands in for UnityEngine.EventSystems: UIBehaviour, EventSystem.current, pointer event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_All = new List<EventSystem>();

        // As in Unity: the first enabled EventSystem, null while all are disabled (input off);
        // one is created when none exists at all.
        public static EventSystem current
        {
            get
            {
                s_All.RemoveAll(e => e == null);
                foreach (var e in s_All) if (e.IsActive()) return e;
                if (s_All.Count > 0) return null;
                // Unity's getter creates nothing and returns null when there is none; this stub
                // builds and registers a new one.
                var made = new GameObject("EventSystem").AddComponent<EventSystem>();
                made.Awake();
                return made;
            }
            set { if (value == null) return; s_All.Remove(value); s_All.Insert(0, value); }
        }

        /// <summary>
        /// Registers on Awake and filters by IsActive, whereas Unity adds an EventSystem in
        /// OnEnable and removes it in OnDisable.
        /// </summary>
        void Awake() { if (!s_All.Contains(this)) s_All.Add(this); }
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        // A Screen Space - Overlay canvas has no event camera.
        public Camera pressEventCamera => null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

// Stand-in for the Unity engine: EventTrigger, and PointerInput, which delivers pointer events the way Unity's event system does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
        public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
    }

    /// <summary>
    /// Stand-in only: a touch on a named object, delivered as Unity's StandaloneInputModule would
    /// (raycasting is skipped: the pointer is over the object given). Handlers are the enabled
    /// components implementing the interface; down, click and drop go to the first object up the
    /// parent chain that has one (ExecuteEvents.ExecuteHierarchy). Nothing happens for an object that
    /// is destroyed or inactive in hierarchy. Input.mousePosition and the event's position are set
    /// to the object's position (screen space is world space here).
    /// </summary>
    public static class PointerInput
    {
        /// <summary>Enter, down, up, click (when down and click resolve to the same object, as in Unity; a Button invokes onClick if interactable), exit.</summary>
        public static void Click(GameObject target)
        {
            if (!Usable(target)) return;
            var data = PointAt(target, new PointerEventData());
            Enter(target, data);
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d)) ?? Handler<IPointerClickHandler>(target);
            data.pointerPress = press;
            if (press != null)
            {
                Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
                if (press == Handler<IPointerClickHandler>(target)) Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick(d));
            }
            Exit(target, data);
        }

        /// <summary>
        /// Press on source, begin-drag and drag on its drag handler (pointerDrag), pointer moved to
        /// target; then, in Unity's release order, pointer-up on the pressed object, drop on the drop
        /// target, end-drag, exit. The drop target is target when it (or a parent) handles drops,
        /// else the topmost object with a drop handler whose rect contains target's position (what
        /// Unity's raycast would find there, e.g. a marker created over the target on pointer-down).
        /// </summary>
        public static void Drag(GameObject source, GameObject target)
        {
            if (!Usable(source) || Object.IsDead(target)) return;
            var data = PointAt(source, new PointerEventData());
            Enter(source, data);
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(source, data, (h, d) => h.OnPointerDown(d)) ?? Handler<IPointerClickHandler>(source);
            data.pointerDrag = Handler<IDragHandler>(source);
            PointAt(target, data);
            if (data.pointerDrag != null)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
            }
            Exit(source, data);
            GameObject over = DropTarget(target);
            if (over != null) Enter(over, data);
            if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
            if (data.pointerDrag != null)
            {
                if (over != null) ExecuteHierarchy<IDropHandler>(over, data, (h, d) => h.OnDrop(d));
                Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
            }
            if (over != null) Exit(over, data);
        }

        /// <summary>Pointer enters: IPointerEnterHandler on the object and each of its parents.</summary>
        public static void Enter(GameObject target) { if (Usable(target)) Enter(target, PointAt(target, new PointerEventData())); }
        /// <summary>Pointer leaves: IPointerExitHandler on the object and each of its parents.</summary>
        public static void Exit(GameObject target) { if (Usable(target)) Exit(target, PointAt(target, new PointerEventData())); }

        static void Enter(GameObject target, PointerEventData data)
        {
            data.pointerEnter = target;
            for (var t = target.transform; t != null; t = t.parent) Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter(d));
        }
        static void Exit(GameObject target, PointerEventData data)
        {
            if (Object.IsDead(target)) return;
            for (var t = target.transform; t != null; t = t.parent) Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit(d));
            data.pointerEnter = null;
        }

        static bool Usable(GameObject go)
        {
            if (!Object.IsDead(go) && go.activeInHierarchy) return true;
            Debug.LogWarning("PointerInput: '" + (ReferenceEquals(go, null) ? "null" : go.name) + "' is destroyed or inactive");
            return false;
        }

        static PointerEventData PointAt(GameObject go, PointerEventData data)
        {
            Input.mousePosition = go.transform.position;
            data.position = go.transform.position;
            return data;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (Object.IsDead(go) || !go.activeInHierarchy) return list;
            foreach (var c in go.components)
            {
                var b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled)) list.Add(c as T);
            }
            return list;
        }

        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent) if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            var handlers = Handlers<T>(go);
            foreach (var h in handlers)
            {
                try { call(h, data); }
                catch (Exception e) { Messages.LogException(e, h, typeof(T).Name); }
            }
            return handlers.Count > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            GameObject handler = Handler<T>(go);
            if (handler != null) Execute(handler, data, call);
            return handler;
        }

        static GameObject DropTarget(GameObject target)
        {
            if (Handler<IDropHandler>(target) != null) return target;
            Vector3 point = target.transform.position;
            GameObject best = null;
            int bestOrder = int.MinValue;
            foreach (var root in PlayerLoop.objects.ToArray())
                if (root.transform.parent == null) Visit(root.transform, 0, point, ref best, ref bestOrder);
            return best ?? target;
        }

        /// <summary>Draw order: later in the hierarchy is on top; a Canvas with overrideSorting lifts its subtree by sortingOrder.</summary>
        static void Visit(Transform t, int order, Vector3 point, ref GameObject best, ref int bestOrder)
        {
            if (!t.gameObject.activeSelf) return;
            var canvas = t.GetComponent<Canvas>();
            if (canvas != null && canvas.overrideSorting) order = canvas.sortingOrder;
            var rect = t as RectTransform;
            if (rect != null && order >= bestOrder && rect.Contains(point) && Handlers<IDropHandler>(t.gameObject).Count > 0)
            {
                best = t.gameObject;
                bestOrder = order;
            }
            for (int i = 0; i < t.childCount; i++) Visit(t.GetChild(i), order, point, ref best, ref bestOrder);
        }
    }
}

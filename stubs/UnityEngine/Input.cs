// Stand-in for the Unity engine's input: one pointer that the host moves and presses. On press the
// topmost UI raycast target under it gets the UI events (down, up, click, drag, bubbling up to the
// first parent with a handler); if there is none, the topmost 2D collider gets OnMouseDown, then
// OnMouseDrag each frame held, then OnMouseUp. An EventTrigger passes drag events on to the scene's
// callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 s_Pointer;
        static bool s_Down, s_WasDown, s_Dragging;
        static Vector3 s_PressPos;
        static GameObject s_Pressed, s_DownHandler, s_ClickHandler, s_DragHandler, s_MouseTarget;

        public static Vector3 mousePosition => s_Pointer;
        /// <summary>
        /// The button number is ignored, so every button reports the one pointer's pressed state,
        /// whereas Unity tracks buttons 0, 1 and 2 separately.
        /// </summary>
        public static bool GetMouseButton(int button) => s_Down;

        /// <summary>The host's pointer: where it is and whether it is pressed; events follow in the next frame.</summary>
        public static void SetPointer(Vector2 position, bool pressed)
        {
            s_Pointer = new Vector3(position.x, position.y, 0);
            s_Down = pressed;
        }

        internal static void Reset()
        {
            s_Down = s_WasDown = s_Dragging = false;
            s_Pressed = s_DownHandler = s_ClickHandler = s_DragHandler = s_MouseTarget = null;
        }

        /// <summary>The topmost active UI element with raycastTarget under a point (drawn last = on top).</summary>
        public static GameObject RaycastUI(Vector2 p)
        {
            GameObject hit = null;
            void Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                if (t is RectTransform r && r.Contains(p) && t.GetComponents<UI.Graphic>().Any(g => g.enabled && g.raycastTarget)) hit = t.gameObject;
                foreach (var c in t.children.ToList()) Walk(c);
            }
            foreach (var root in Engine.live.Where(g => g.transform.parent == null).ToList()) Walk(root.transform);
            return hit;
        }

        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.GetComponents<T>().Any(h => !(h is Behaviour b) || b.enabled)) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (var h in go.GetComponents<T>().ToList())
                if (!(h is Behaviour b) || b.enabled) Engine.Run(() => call(h));
        }

        static void SendMouse(GameObject go, string message)
        {
            if (!go) return;
            Engine.Broadcast(go, message);
        }

        internal static void Process()
        {
            var data = new PointerEventData { position = s_Pointer, pressPosition = s_PressPos };
            if (s_Down && !s_WasDown)
            {
                s_PressPos = s_Pointer;
                data.pressPosition = s_PressPos;
                s_Dragging = false;
                s_Pressed = RaycastUI(s_Pointer);
                if (s_Pressed != null)
                {
                    s_DownHandler = HandlerOf<IPointerDownHandler>(s_Pressed);
                    s_ClickHandler = HandlerOf<IPointerClickHandler>(s_Pressed);
                    s_DragHandler = HandlerOf<IDragHandler>(s_Pressed) ?? HandlerOf<IBeginDragHandler>(s_Pressed);
                    Execute<IPointerDownHandler>(s_DownHandler, h => h.OnPointerDown(data));
                }
                else
                {
                    // A 2D collider gets mouse messages only when no UI raycast target is under
                    // the pointer; Unity's OnMouseDown and the related messages are not blocked by
                    // UI.
                    s_MouseTarget = Physics2D.OverlapPoint(s_Pointer)?.gameObject;
                    SendMouse(s_MouseTarget, "OnMouseDown");
                }
            }
            else if (s_Down && s_WasDown)
            {
                if (s_DragHandler != null)
                {
                    // Dragging starts once the pointer moves more than 0.01 units from the press
                    // point; Unity's EventSystem waits for its drag threshold, 10 pixels by
                    // default.
                    if (!s_Dragging && Vector3.Distance(s_Pointer, s_PressPos) > 0.01f)
                    {
                        s_Dragging = true;
                        Execute<IBeginDragHandler>(s_DragHandler, h => h.OnBeginDrag(data));
                    }
                    if (s_Dragging) Execute<IDragHandler>(s_DragHandler, h => h.OnDrag(data));
                }
                if (s_MouseTarget) SendMouse(s_MouseTarget, "OnMouseDrag");
            }
            else if (!s_Down && s_WasDown)
            {
                if (s_Pressed != null)
                {
                    Execute<IPointerUpHandler>(s_DownHandler, h => h.OnPointerUp(data));
                    if (s_Dragging) Execute<IEndDragHandler>(s_DragHandler, h => h.OnEndDrag(data));
                    var over = HandlerOf<IPointerClickHandler>(RaycastUI(s_Pointer));
                    if (over != null && over == s_ClickHandler && (!s_Dragging || s_DragHandler == s_ClickHandler))
                        Execute<IPointerClickHandler>(over, h => h.OnPointerClick(data));
                }
                else if (s_MouseTarget)
                {
                    var target = s_MouseTarget;
                    SendMouse(target, "OnMouseUp");
                    if (target && Physics2D.OverlapPoint(s_Pointer)?.gameObject == target)
                    {
                        SendMouse(target, "OnMouseUpAsButton");
                        SpriteLayerInputManager.TouchEvent.Tap(target);
                    }
                }
                s_Pressed = s_DownHandler = s_ClickHandler = s_DragHandler = s_MouseTarget = null;
                s_Dragging = false;
            }
            s_WasDown = s_Down;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
    }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// Only these two event types exist here, and EventTrigger answers only them; Unity's
    /// EventTriggerType also covers pointer, scroll, select and other events.
    /// </summary>
    public enum EventTriggerType { BeginDrag, EndDrag }

    /// <summary>Raises the callbacks of its entries for the drag events it gets.</summary>
    public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Raise(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers.Where(e => e.eventID == id).ToList()) entry.callback.Invoke(data);
        }
        public void OnBeginDrag(PointerEventData eventData) => Raise(EventTriggerType.BeginDrag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Raise(EventTriggerType.EndDrag, eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>A copy whose listeners point at the copies of their targets (Instantiate).</summary>
        internal UnityEventBase CloneWith(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var d in listeners)
            {
                var target = map(d.Target);
                copy.listeners.Add(target == d.Target || target == null ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (var d in listeners.ToList()) Engine.Run(() => d.DynamicInvoke(args));
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => InvokeAll();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
}

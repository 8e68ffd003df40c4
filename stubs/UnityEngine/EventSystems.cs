// Stand-in for the Unity engine (Unity cannot be had here): the event system. The host turns a tap on a
// named object into the pointer events that object's handlers take (ExecuteEvents).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Pointer, selection and navigation events are routed here: ExecuteEvents finds the enabled
    /// components of a target that take an event and calls each one, logging what they throw.
    /// EventSystem holds the selected object and, in each Update while it is current, runs the
    /// input module on its own object. That module's Process turns axes and buttons into Move,
    /// Submit and Cancel on the selection. EventTrigger maps each event it receives to its listed
    /// callbacks.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, so currentInputModule is always null here, unlike
        /// Unity, where it reports that event system's current module.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }
        public BaseInputModule currentInputModule { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public InputButton button { get; set; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public abstract class BaseInputModule : UIBehaviour { public virtual void Process() { } }

    // Each frame the current event system's module sends its selected object a Move from the axes
    // (the first at once, held ones after a delay), else Submit and Cancel from their buttons.
    public class StandaloneInputModule : BaseInputModule
    {
        public string horizontalAxis { get; set; } = "Horizontal";
        public string verticalAxis { get; set; } = "Vertical";
        public string submitButton { get; set; } = "Submit";
        public string cancelButton { get; set; } = "Cancel";
        public float inputActionsPerSecond { get; set; } = 10f;
        public float repeatDelay { get; set; } = 0.5f;
        Vector2 lastMove;
        float nextMoveTime;

        /// <summary>
        /// Unlike Unity's module, this Process raises no pointer events from mouse or touch; only
        /// Move, Submit and Cancel reach the selection.
        /// </summary>
        public override void Process()
        {
            GameObject selected = EventSystem.current?.currentSelectedGameObject;
            if (selected == null || !EventSystem.current.sendNavigationEvents) return;
            var move = new Vector2(Input.GetAxisRaw(horizontalAxis), Input.GetAxisRaw(verticalAxis));
            if (move == Vector2.zero) lastMove = Vector2.zero;
            else
            {
                bool held = move.x * lastMove.x + move.y * lastMove.y > 0;
                if (!held || Time.unscaledTime >= nextMoveTime)
                {
                    nextMoveTime = Time.unscaledTime + (held ? 1f / inputActionsPerSecond : repeatDelay);
                    lastMove = move;
                    var axis = new AxisEventData(EventSystem.current) { moveVector = move, moveDir = move.magnitude < 0.6f ? MoveDirection.None
                        : Math.Abs(move.x) > Math.Abs(move.y) ? (move.x > 0 ? MoveDirection.Right : MoveDirection.Left) : (move.y > 0 ? MoveDirection.Up : MoveDirection.Down) };
                    ExecuteEvents.Execute(selected, axis, ExecuteEvents.moveHandler);
                }
            }
            var data = new BaseEventData(EventSystem.current);
            if (Input.GetButtonDown(submitButton)) ExecuteEvents.Execute(selected, data, ExecuteEvents.submitHandler);
            if (Input.GetButtonDown(cancelButton)) ExecuteEvents.Execute(selected, data, ExecuteEvents.cancelHandler);
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        GameObject selected;
        public static EventSystem current
        {
            // When none is set, this stub searches the scene with FindObjectOfType, unlike Unity,
            // which gives the first enabled event system it has registered, or null.
            get => currentSystem != null ? currentSystem : (currentSystem = FindObjectOfType<EventSystem>());
            set => currentSystem = value;
        }
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject => selected;
        public bool sendNavigationEvents { get; set; } = true;
        public bool alreadySelecting { get; private set; }
        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            // A call made while a selection is under way returns silently here; Unity logs an
            // error for it.
            if (alreadySelecting || go == selected) return;
            alreadySelecting = true;
            GameObject old = selected;
            ExecuteEvents.Execute(old, data, ExecuteEvents.deselectHandler);
            selected = go;
            ExecuteEvents.Execute(go, data, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }
        protected override void OnEnable() { if (currentSystem == null || !currentSystem) currentSystem = this; }
        protected override void OnDisable() { if (currentSystem == this) currentSystem = null; }
        protected override void Start() { if (firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject); }
        protected virtual void Update() { if (current == this) GetComponent<BaseInputModule>()?.Process(); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);
        public static EventFunction<IMoveHandler> moveHandler = (h, d) => h.OnMove((AxisEventData)d);

        // Calls the handler on each enabled component of the object that takes the event.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (Component c in target.components.ToArray())
            {
                if (c is T h && (!(c is Behaviour b) || b.enabled))
                {
                    try { functor(h, eventData); }
                    catch (Exception e) { Debug.LogException(e); }
                    handled = true;
                }
            }
            return handled;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root?.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Unlike Unity's EventTrigger, this one takes no Scroll, Drop, Cancel, UpdateSelected or
    /// InitializePotentialDrag events, so entries of those types never fire.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, IMoveHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Run(EventTriggerType id, BaseEventData d) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(d); }
        public virtual void OnPointerClick(PointerEventData d) => Run(EventTriggerType.PointerClick, d);
        public virtual void OnPointerDown(PointerEventData d) => Run(EventTriggerType.PointerDown, d);
        public virtual void OnPointerUp(PointerEventData d) => Run(EventTriggerType.PointerUp, d);
        public virtual void OnPointerEnter(PointerEventData d) => Run(EventTriggerType.PointerEnter, d);
        public virtual void OnPointerExit(PointerEventData d) => Run(EventTriggerType.PointerExit, d);
        public virtual void OnSelect(BaseEventData d) => Run(EventTriggerType.Select, d);
        public virtual void OnDeselect(BaseEventData d) => Run(EventTriggerType.Deselect, d);
        public virtual void OnSubmit(BaseEventData d) => Run(EventTriggerType.Submit, d);
        public virtual void OnMove(AxisEventData d) => Run(EventTriggerType.Move, d);
        public virtual void OnDrag(PointerEventData d) => Run(EventTriggerType.Drag, d);
        public virtual void OnBeginDrag(PointerEventData d) => Run(EventTriggerType.BeginDrag, d);
        public virtual void OnEndDrag(PointerEventData d) => Run(EventTriggerType.EndDrag, d);
    }
}

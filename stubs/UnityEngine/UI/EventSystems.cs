// Stand-in for Unity's UnityEngine.EventSystems (engine stand-in): UIBehaviour, EventSystem, event data, handler interfaces, EventTrigger, input modules.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored and kept nowhere, unlike Unity, whose event data
        /// keeps it so that handlers can reach its input module and selected object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
        // No raycast hits anything in the stand-in, so a press has no camera.
        public Camera pressEventCamera => null;
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public float distance;
        public int depth;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public enum EventTriggerType { Drag = 5, Scroll = 7, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14 }

    // The scripts register entries for the drag and wheel events only (src/PropogateDrag.cs); no input here sends them.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates ?? (m_Delegates = new List<Entry>()); set => m_Delegates = value; }

        /// <summary>
        /// Unlike Unity's EventTrigger, this class implements none of the handler interfaces, so
        /// even an event sent to its object by hand calls no entry.
        /// </summary>
        protected EventTrigger() { }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [NonSerialized] GameObject m_Selected;
        [NonSerialized] bool m_Selecting;
        [NonSerialized] BaseInputModule m_CurrentInputModule;

        protected EventSystem() { }

        // The most recently enabled EventSystem; when none is enabled, the first active one found in the scene.
        public static EventSystem current
        {
            // Unity gives null when no EventSystem is enabled. This getter drops destroyed entries
            // first and then, with none left, searches the scene.
            get
            {
                for (int i = s_Systems.Count - 1; i >= 0; i--) if (s_Systems[i] == null) s_Systems.RemoveAt(i);
                if (s_Systems.Count > 0) return s_Systems[s_Systems.Count - 1];
                return FindObjectOfType<EventSystem>();
            }
            set
            {
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Add(value);
            }
        }

        public BaseInputModule currentInputModule => m_CurrentInputModule != null ? m_CurrentInputModule : (m_CurrentInputModule = GetComponent<BaseInputModule>());
        public GameObject currentSelectedGameObject => m_Selected;

        protected override void OnEnable() { base.OnEnable(); current = this; }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        protected virtual void Update()
        {
            BaseInputModule module = GetComponent<BaseInputModule>();
            if (module != null && module.IsActive()) { m_CurrentInputModule = module; module.Process(); }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Not selected: " + selected + " (a selection is under way)"); return; }
            if (selected == m_Selected) return;
            m_Selecting = true;
            try
            {
                if (m_Selected != null)
                    foreach (IDeselectHandler h in m_Selected.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
                m_Selected = selected;
                if (m_Selected != null)
                    foreach (ISelectHandler h in m_Selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
            }
            finally { m_Selecting = false; }
        }

        // Asks every active raycaster in the scene; the stand-in's raycasters have no renderer to hit, so the list stays
        // as they leave it.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in FindObjectsOfType<BaseRaycaster>())
                if (raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            // Results are ordered only by depth, highest first, then by distance, nearest first.
            // Unity's comparer first weighs the raycaster's camera, sorting layer and sorting
            // order.
            raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth) != 0 ? b.depth.CompareTo(a.depth) : a.distance.CompareTo(b.distance));
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// The pointer id is ignored, and the answer comes from a fresh raycast at the mouse
        /// position. Unity instead asks the current input module whether that pointer last entered
        /// an object, and gives false when there is no module.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            BaseInputModule module = currentInputModule;
            var data = new PointerEventData(this) { position = module != null ? module.input.mousePosition : (Vector2)Input.mousePosition };
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            return hits.Count > 0;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class BaseInput : UIBehaviour
    {
        public virtual Vector2 mousePosition => Input.mousePosition;
        public virtual Vector2 mouseScrollDelta => Input.mouseScrollDelta;
        public virtual bool GetMouseButtonDown(int button) => Input.GetMouseButtonDown(button);
        public virtual bool GetMouseButton(int button) => Input.GetMouseButton(button);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        [NonSerialized] BaseInput m_InputOverride;
        [NonSerialized] BaseInput m_DefaultInput;

        public BaseInput inputOverride { get => m_InputOverride; set => m_InputOverride = value; }
        public BaseInput input
        {
            get
            {
                if (m_InputOverride != null) return m_InputOverride;
                if (m_DefaultInput == null)
                {
                    foreach (BaseInput b in GetComponents<BaseInput>())
                        if (b != null && b.GetType() == typeof(BaseInput)) { m_DefaultInput = b; break; }
                    if (m_DefaultInput == null) m_DefaultInput = gameObject.AddComponent<BaseInput>();
                }
                return m_DefaultInput;
            }
        }
        public abstract void Process();
    }

    // Raycasts hit nothing on the blank renderer, so the pointer reaches no object: the Player's commands send the
    // clicks and keys to their targets.
    public class StandaloneInputModule : BaseInputModule
    {
        protected StandaloneInputModule() { }
        /// <summary>
        /// Unity's module sends pointer, navigation and submit events from here each frame. This
        /// body does nothing.
        /// </summary>
        public override void Process() { }
    }
}

// Stand-in for Unity's Input, Event (OnGUI key events), KeyCode and the script attributes. The Player's `key`
// command presses keys for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<int> s_Mouse = new HashSet<int>();
        static readonly HashSet<int> s_MouseDown = new HashSet<int>();
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static bool anyKeyDown => s_Down.Count > 0 || s_MouseDown.Count > 0;
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButton(int button) => s_Mouse.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_MouseDown.Contains(button);

        // The keys are held and pressed during the next frame only.
        internal static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode k in keys) { s_Held.Add(k); s_Down.Add(k); }
        }
        // A mouse button held during the next frame; down: it went down in that frame.
        internal static void PressMouse(int button, bool down = true) { s_Mouse.Add(button); if (down) s_MouseDown.Add(button); }

        /// <summary>
        /// Only one Layout event is sent, ahead of Repaint and every KeyDown, and no KeyUp is sent;
        /// Unity sends a Layout event before each other event.
        /// </summary>
        internal static void Gui(List<MonoBehaviour> live)
        {
            var events = new List<Event> { new Event { type = EventType.Layout }, new Event { type = EventType.Repaint } };
            foreach (KeyCode k in s_Down) events.Add(new Event { type = EventType.KeyDown, keyCode = k });
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (MonoBehaviour mb in live)
                    if (mb.isActiveAndEnabled && Engine.Has(mb, "OnGUI")) Engine.Call(mb, "OnGUI");
            }
            Event.current = null;
        }
        internal static void EndFrame()
        {
            s_Held.Clear(); s_Down.Clear(); s_Mouse.Clear(); s_MouseDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are dropped, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, while Unity's TooltipAttribute keeps it in its tooltip field.
        /// </summary>
        public TooltipAttribute(string tooltip) { }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

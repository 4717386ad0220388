/*
 * Serializable UnityEvent that passes a Color to each registered listener.
 */
using UnityEngine;
namespace HSVPicker
{
    [System.Serializable]
    public class ColorChangedEvent : UnityEngine.Events.UnityEvent<Color> { }
}

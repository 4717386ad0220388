/*
 * UnityEvent that passes three float values to each registered listener.
 */
using UnityEngine.Events;

namespace HSVPicker
{
    public class HSVChangedEvent : UnityEvent<float, float, float> { }
}

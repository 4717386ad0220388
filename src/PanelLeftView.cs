using UnityEngine;

/// <summary>
/// The left menu; set_left carries the index of the item to select.
/// </summary>
public class PanelLeftView : MonoBehaviour
{
    public enum MenuItem
    {
        MORE,
    }
}

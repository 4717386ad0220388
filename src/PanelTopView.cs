using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu window's title bar: its minimise and close buttons, which PanelTopMediator wires.
/// </summary>
public class PanelTopView : MonoBehaviour
{
    public Button btnMinisize;
    public Button btnClose;
}

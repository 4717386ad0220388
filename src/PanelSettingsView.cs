/*
 * Holds the settings tab toggles, which PanelSettingsMediator indexes 0 to 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSettingsView : MonoBehaviour
{
    public Toggle[] toggles;
}

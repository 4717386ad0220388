using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first row of the gift panel: the switches for all gifts' drops and triggers.
/// </summary>
public class GiftSettingAll : MonoBehaviour
{
    public Toggle tgDrop;
    public Toggle tgRele;
}

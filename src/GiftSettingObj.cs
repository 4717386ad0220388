using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One gift's row of the gift panel: its name, the drop and trigger switches and the buttons that open their
/// editors. The panel's "all" switches lock the row's switches.
/// </summary>
public class GiftSettingObj : MonoBehaviour
{
    public Text textName;
    public Toggle tgDrop;
    public Toggle tgRele;
    public Button btnDrop;
    public Button btnRele;

    public void SetTgDropInteractive(bool isOn)
    {
        tgDrop.interactable = isOn;
        btnDrop.interactable = isOn;
    }

    public void SetTgReleInteractive(bool isOn)
    {
        tgRele.interactable = isOn;
        btnRele.interactable = isOn;
    }
}

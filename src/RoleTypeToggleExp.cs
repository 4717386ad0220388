/*
 * Styles a toggle's label by its state: selected color and bold when on, disabled color and normal
 * weight when off. The detail button, if assigned, is shown only while the toggle is on. The check
 * box follows the same rule, but only for Live2D special expressions. Start applies the current
 * state once and then subscribes, because the listener does not fire for the initial value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoleTypeToggleExp : MonoBehaviour
{
    public Toggle toggle;
    public Text label;
    public Color selectedColor;
    public Color disabledColor;
    public bool isLive2DSpecialExp;
    private bool isDownloading = false;
    /// <summary>
    /// Only stores the flag; setting it changes nothing on screen.
    /// </summary>
    public bool IsDownloading
    {
        get { return isDownloading; }
        set
        {
            isDownloading = value;
        }
    }
    public GameObject checkBox;
    public Button detailBtn;

    void Start()
    {
        if (toggle.isOn)
        {
            label.color = selectedColor;
            if (isLive2DSpecialExp)
                checkBox.SetActive(true);
            detailBtn?.gameObject?.SetActive(true);
        }
        else
        {
            label.color = disabledColor;
            if (isLive2DSpecialExp)
                checkBox.SetActive(false);
            detailBtn?.gameObject?.SetActive(false);
        }
        label.fontStyle = toggle.isOn ? FontStyle.Bold : FontStyle.Normal;
        toggle.onValueChanged.AddListener(OnToggleValueChanged);
    }
    void Update()
    {
    }
    private void OnToggleValueChanged(bool isOn)
    {
        if (isOn)
        {
            label.color = selectedColor;
            label.fontStyle = FontStyle.Bold;
            if (isLive2DSpecialExp)
                checkBox.SetActive(true);
            detailBtn?.gameObject?.SetActive(true);
        }
        else
        {
            label.color = disabledColor;
            label.fontStyle = FontStyle.Normal;
            if (isLive2DSpecialExp)
                checkBox.SetActive(false);
            detailBtn?.gameObject?.SetActive(false);
        }
    }
}

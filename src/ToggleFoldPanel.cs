/*
 * Folds a section: the toggle shows or hides the content and grows or shrinks the outer rect by
 * the content's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleFoldPanel : MonoBehaviour
{
    public Toggle toggle;
    public RectTransform rect;
    public RectTransform rectContent;

    void OnEnable()
    {
        toggle.isOn = false;
    }

    void Start()
    {
        toggle.SetIsOnWithoutNotify(rectContent.gameObject.activeSelf);
        toggle.onValueChanged.AddListener((isOn) =>
        {
            rectContent.gameObject.SetActive(isOn);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.y + (isOn ? 1 : -1) * rectContent.sizeDelta.y);
        });
        // Collapses content that started active, taking its height off the rect.
        toggle.isOn = false;
    }
}

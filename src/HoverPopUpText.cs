/*
 * Shows a tooltip prefab while the pointer is over this object, and also shows showSomething. An
 * optional Toggle switches the tip between two texts and two rectangles, and ShowToast shows or
 * hides it directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class HoverPopUpText : MonoBehaviour
{
    public Rect rect;
    public Rect rectFalse;
    public string content;
    public string contentFalse;
    public Transform parent;
    public Toggle toggle;
    public bool changeColor;
    public Color hoverTipColor;
    public GameObject showSomething;

    private GameObject tip;
    private Text text;
    private RectTransform trans;

    void Start()
    {
        // The tip is created on the first enter, toggle change or ShowToast call. Exit needs it
        // to exist already.
        EventListener.Get(gameObject).onEnter = (_) =>
        {
            if (tip == null)
            {
                InitTip();
            }
            tip.SetActive(true);
            if (showSomething != null)
            {
                showSomething.SetActive(true);
            }
        };

        EventListener.Get(gameObject).onExit = (_) =>
        {
            tip.SetActive(false);
            if (showSomething != null)
            {
                showSomething.SetActive(false);
            }
        };

        if (toggle != null)
        {
            toggle.onValueChanged.AddListener((isOn) =>
            {
                if (tip == null)
                {
                    InitTip();
                }
                // InitTip first sets the on text, which is then replaced with the text for the
                // actual value.
                text.text = isOn? content : contentFalse;
                // rect.position is an offset from this object, scaled by AppVar.scaleRate, while
                // the size is not scaled; for example, offset (10, 20) at scale 2 places the tip
                // 20 right and 40 up.
                trans.position = transform.position + (isOn? (Vector3)rect.position : (Vector3)rectFalse.position) * AppVar.scaleRate;
                trans.sizeDelta = isOn ? rect.size : rectFalse.size;
            });
        }
    }

    private void InitTip()
    {
        tip = UILoadManager.get("SubPrefab/HoverPopUpTip");
        if (changeColor)
        {
            tip.GetComponent<Image>().color = hoverTipColor;
        }
        trans = tip.GetComponent<RectTransform>();
        // With no parent set, the tip becomes a child of this object, and its world position is
        // set right after.
        if (parent == null)
        {
            trans.SetParent(transform, false);
        }
        else
        {
            trans.SetParent(parent, false);
        }
        trans.position = transform.position + (Vector3)rect.position * AppVar.scaleRate;
        trans.sizeDelta = rect.size;
        text = tip.GetComponentInChildren<Text>();
        text.text = content;
    }

    public void ShowToast(bool value)
    {
        if (tip == null)
        {
            InitTip();
        }
        tip.SetActive(value);
    }
}

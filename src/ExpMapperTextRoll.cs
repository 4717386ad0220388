/*
 * Scrolls a Text leftward like a marquee while the pointer hovers, but only when the text is wider
 * than the area minus offset. Once it has moved past its overflow plus blank, it keeps moving
 * until delay seconds pass, then snaps back to the start. Leaving or disabling also restores the
 * start position.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpMapperTextRoll : MonoBehaviour
{
    public Text text;
    public float rollSpeed;
    public float delay;
    public float offset;
    public float blank;

    private bool rolling;
    private float timer;
    private Vector3 defPos;
    private float areaWidth;

    void Awake()
    {
        defPos = text.transform.localPosition;

        RectTransform rect = transform.GetComponent<RectTransform>();
        areaWidth = rect.rect.width;

        EventListener.Get(gameObject).onEnter = (_) =>
        {
            rolling = true;
        };
        EventListener.Get(gameObject).onExit = (_) =>
        {
            text.transform.localPosition = defPos;
            rolling = false;
        };
    }

    void OnDisable()
    {
        text.transform.localPosition = defPos;
        rolling = false;
        timer = 0;
    }

    void Update()
    {
        if (areaWidth - offset < text.rectTransform.rect.width && rolling)
        {
            text.transform.localPosition += Vector3.left * rollSpeed * Time.deltaTime;
            // Example: area 100, offset 0, blank 20, text 150 wide gives a threshold of 70, so the
            // timer starts counting once the text has moved 70 units left.
            if (defPos.x - text.transform.localPosition.x > text.rectTransform.rect.width - areaWidth + offset + blank)
            {
                if (timer > delay)
                {
                    text.transform.localPosition = defPos;
                    timer = 0;
                }
                else
                {
                    timer += Time.deltaTime;
                }
            }
        }
    }
}

/*
 * Toggle that, on each value change, slides the dot to x 9 for on or -9 for off and tweens the
 * target graphic's color over animTime with DOTween. Awake sets the starting state with
 * zero-length moves. The toggle stays non-interactable until the color tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToggleAnim : Toggle
{
    [SerializeField]
    public float animTime = 0.2f;
    [SerializeField]
    public Color onColor;
    [SerializeField]
    public Color offColor;
    [SerializeField]
    public Image dot;

    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(OnValueChanged);

        interactable = true;
        targetGraphic.color = isOn ? onColor : offColor;
        dot.transform.DOLocalMoveX(9 * (isOn ? 1 : -1), 0);
        
    }

    void OnValueChanged(bool val)
    {
        interactable = false;
        dot.transform.DOLocalMoveX(9 * (val ? 1 : -1), animTime);
        targetGraphic.DOColor(val ? onColor : offColor, animTime)
            .onComplete = () =>
          {
              interactable = true;
          };
    }
} 

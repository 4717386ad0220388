/*
 * On start, moves the slider from 0.1 to 0.9 in steps of 0.1, one step at the end of each frame,
 * and leaves it at 0.9. Nothing happens without a slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class SliderAnimation : MonoBehaviour
{
    public Slider slider;
    void Start()
    {
        StartCoroutine(SliderCorotinue());
    }
    IEnumerator SliderCorotinue()
    {
        if (slider != null)
        {
            for (int i = 1; i < 10; i++)
            {
                yield return new WaitForEndOfFrame();
                slider.value = i * 1.0f / 10;
            }
        }
    }
}

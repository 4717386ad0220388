/*
 * Blinks the assigned Image every 0.8 seconds while this component is enabled, starting the loop
 * on enable and stopping it on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FlashingImage : MonoBehaviour
{
    public Image image;//このImageを点滅させます。
    /// <summary>
    /// One cached wait, reused for both halves of each cycle.
    /// </summary>
    WaitForSeconds forSeconds = new WaitForSeconds(0.8f);

    void OnEnable()
    {
        StartCoroutine(Flashing());
    }
    void OnDisable()
    {
        // The image keeps whichever visibility it had when stopped.
        StopAllCoroutines();
    }

    IEnumerator Flashing()
    {
        while (true)
        {
            image.enabled = true;//画像を表示
            yield return forSeconds;//0.8秒待つ
            image.enabled = false;//画像を非表示
            yield return forSeconds;//0.8秒待つ
        }
    }
}

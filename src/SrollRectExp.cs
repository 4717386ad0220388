/*
 * Gives the ScrollRect on this object a starting velocity of speed on both axes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SrollRectExp : MonoBehaviour
{
    ScrollRect scrollRect;
    public float speed;
    // Use this for initialization
    void Start()
    {
        scrollRect = this.transform.GetComponent<ScrollRect>();
        scrollRect.velocity = new Vector2(speed, speed);
    }
}

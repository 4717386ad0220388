/*
 * On Awake, caches this object's RectTransform, its parent's, and the RectTransforms of every
 * sibling under that parent except itself, so later layout code can work with the siblings' sizes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoExpandPanel : MonoBehaviour
{
    private RectTransform pRect;
    private RectTransform rect;
    private List<RectTransform> rects = new List<RectTransform>();

    void Awake()
    {
        pRect = transform.parent.GetComponent<RectTransform>();
        rect = transform.GetComponent<RectTransform>();
        for (int i = 0; i < pRect.childCount; i++)
        {
            Transform child = pRect.GetChild(i);
            if (child != transform)
            {
                rects.Add(child.GetComponent<RectTransform>());
            }
        }
    }

    public void AutoRefreshHeight()
    {
    }

}

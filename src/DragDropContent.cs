/*
 * Keeps one placeholder row under this transform: SetEmpty creates it on first use, moves it and
 * shows it, and DeActiveEmpty destroys it.
 */
using UnityEngine;

public class DragDropContent : MonoBehaviour
{
    private GameObject emptyEditObj;

    private void CreateEditEmpty()
    {
        emptyEditObj = UILoadManager.get("SubPrefab/MultPlayerEditObjEmpty");
        emptyEditObj.name = "Empty";
        emptyEditObj.transform.SetParent(transform);
        emptyEditObj.SetActive(false);
    }

    public void SetEmpty(int i)
    {
        if (emptyEditObj == null)
        {
            CreateEditEmpty();
        }
        emptyEditObj.transform.SetSiblingIndex(i);

        emptyEditObj.SetActive(true);
    }

    public void DeActiveEmpty()
    {
        if (emptyEditObj != null)
        {
            // Destroyed immediately, so it stops counting as a child before the dragged row takes
            // its index; the next SetEmpty then makes a new one.
            GameObject.DestroyImmediate(emptyEditObj);
        }
    }
}

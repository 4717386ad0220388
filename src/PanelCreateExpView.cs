/*
 * Clears the panel by immediately destroying the game object of each active Toggle found in its
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelCreateExpView : MonoBehaviour
{
    public ToggleGroup toggleGroup;
    public Transform toggleContent;
    public Button btnCreateNew;

    public void RemoveTogglesInPanelCreate()
    {
        Toggle[] postProcessItems = this.GetComponentsInChildren<Toggle>();
        foreach (Toggle item in postProcessItems)
        {
            DestroyImmediate(item.gameObject);
        }
    }
}

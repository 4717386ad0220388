using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The right-click menu of the role lists, on the second child of its display (PanelWindowView makes the display
/// under the UI root; its first child is the backdrop that closes the menu on a click outside it). One button per
/// option, made from optionTemplate; a click closes the menu and hands the option's text to OnOptionClick.
/// </summary>
public class Panel_contextMenu : MonoBehaviour
{
    /// <summary>
    /// The option button (with its Text) that each option is copied from.
    /// </summary>
    public Button optionTemplate;

    /// <summary>
    /// The chosen option's text, for the role list whose menu it is.
    /// </summary>
    public static event Action<string> OnOptionClick;

    private readonly List<GameObject> options = new List<GameObject>();

    private void Awake()
    {
        optionTemplate.gameObject.SetActive(false);
        Transform display = transform.parent;
        EventListener.Get(display.GetChild(0).gameObject).onClick = e =>
        {
            DestroyMenu();
        };
        display.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the options with these.
    /// </summary>
    public void UpdateOptions(string[] items)
    {
        ClearOptions();
        foreach (var item in items)
        {
            AddOption(item);
        }
    }

    public void AddOption(string item)
    {
        Button option = Instantiate(optionTemplate, optionTemplate.transform.parent);
        option.name = item;
        option.GetComponentInChildren<Text>(true).text = item;
        option.gameObject.SetActive(true);
        option.onClick.AddListener(() =>
        {
            DestroyMenu();
            OnOptionClick?.Invoke(item);
        });
        options.Add(option.gameObject);
    }

    /// <summary>
    /// Shows the menu with its top-left corner at the cursor (screen position), moved back inside the screen when
    /// it would stick out at the right or the bottom.
    /// </summary>
    public void UpdatePosition(Vector3 position)
    {
        transform.parent.gameObject.SetActive(true);
        RectTransform rect = GetComponent<RectTransform>();
        Vector2 size = rect.rect.size;
        float left = Mathf.Min(position.x, Screen.width - size.x);
        float top = Mathf.Max(position.y, size.y);
        rect.position = new Vector3(left + size.x * rect.pivot.x, top - size.y * (1 - rect.pivot.y), position.z);
    }

    /// <summary>
    /// Closes the menu and drops its options; the next options make a new menu.
    /// </summary>
    public void DestroyMenu()
    {
        ClearOptions();
        transform.parent.gameObject.SetActive(false);
    }

    private void ClearOptions()
    {
        foreach (var option in options)
        {
            Destroy(option);
        }
        options.Clear();
    }
}

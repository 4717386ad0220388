/*
 * One player row in the edit list. Init fills the icon, name and host badge and joins the shared
 * toggle group. Toggle changes and drag drops are passed on to OnEditPlayer and OnDragLayer,
 * tagged with the row's userId.
 */
using static MultPlayerRoom;
using CdMsg;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MultPlayerEditObj : MonoBehaviour
{
    public Toggle tg;
    public Image icon;
    public Text textName;
    public GameObject objHostSignal;
    public Button btnSetting;

    public Action<string, bool> OnEditPlayer;
    public Action<string, int> OnDragLayer;

    public string userId;
    public void Init(Player player, ToggleGroup toggleGroup)
    {
        if (player.sprite != null)
        {
            icon.sprite = player.sprite;
        }

        var textAutoExpand = textName.GetComponent<TextAutoExpand>();

        if (!player.isOwner)
        {
            // With no host badge shown, its width goes to the name instead.
            textAutoExpand.maxWidth += (int)objHostSignal.GetComponent<RectTransform>().sizeDelta.x;
        }

        textAutoExpand.SetText(player.name, "");

        objHostSignal.SetActive(player.isOwner);

        tg.group = toggleGroup;

        tg.onValueChanged.AddListener(OnToggleChange);

        userId = player.userId;

        // Reads the userId field when the drop happens and passes on DragDrop's final sibling
        // index.
        GetComponent<DragDrop>().OnEndDragLayer = (int f) =>
        {
            OnDragLayer?.Invoke(userId, f);
        };
    }

    public void SetEditState(bool isOn)
    {
        tg.SetIsOnWithoutNotify(isOn);
    }

    void OnToggleChange(bool isOn)
    {
        OnEditPlayer?.Invoke(userId, isOn);
    }

    private void Update()
    {
        var textRect = textName.GetComponent<RectTransform>();
        var areaRect = textName.transform.parent.GetComponent<RectTransform>();

        // Runs every frame, so the name area stays 40 wider than the text after TextAutoExpand
        // resizes it.
        areaRect.sizeDelta = new Vector2(textRect.sizeDelta.x + 40, areaRect.sizeDelta.y);
    }
}

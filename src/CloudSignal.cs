/*
 * Shows a storage icon for an item: cloud-only and local-and-cloud states each get their own
 * sprite, and any other state hides the icon. Separate switches show or hide the upload and
 * download indicators. The stored state limits hover recolouring to cloud-only items.
 */
using AppMain;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CloudSignal : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject uploadSignal;
    public GameObject downloadSignal;
    public RectTransform imgRect;
    public Image img;
    public Sprite sprCloud;
    public Sprite sprLocalAndCloud;

    public Color hover;
    public Color normal;

    private StorageState curState;

    public void SetStorageState(StorageState state)
    {
        // Stored so the pointer handlers know whether to apply the hover colour.
        curState = state;
        imgRect.gameObject.SetActive(true);
        if (state == StorageState.CloudOnly)
        {
            img.sprite = sprCloud;
        }
        else if (state == StorageState.LocalAndCloud)
        {
            img.sprite = sprLocalAndCloud;
            // Only this branch resets the colour, because the hover handlers never change a
            // local-and-cloud icon; the cloud-only branch keeps whatever colour it had.
            img.color = normal;
        }
        else
        {
            imgRect.gameObject.SetActive(false);
        }
    }

    public void SetDownloadingSignal(bool isOn)
    {
        downloadSignal.SetActive(isOn);
    }

    public void SetUploadingSignal(bool isOn)
    {
        uploadSignal.SetActive(isOn);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (curState == StorageState.CloudOnly)
        {
            img.color = hover;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (curState == StorageState.CloudOnly)
        {
            img.color = normal;
        }
    }
}

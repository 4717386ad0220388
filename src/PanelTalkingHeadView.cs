using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The talking-head page. Until the talking-head libraries are installed it offers their download, with its
/// progress. Then it asks the generation service for a batch of portraits, one per slot (items); each arrives in
/// its slot, and picking a slot shows that portrait in the view (the first to arrive is picked). Save keeps the
/// picked portrait as a role of the user's own and tells the service which one was kept.
/// </summary>
public class PanelTalkingHeadView : MonoBehaviour
{
    public GameObject downloadPanel;
    public Button btnDownload;
    public Slider sliderProgress;
    public Text textProgress;

    public GameObject rolePanel;
    public Button btnGenerate;
    public Button btnSave;
    public PanelTalkingHeadItem[] items;
    /// <summary>
    /// Shown in a slot whose portrait did not arrive.
    /// </summary>
    public Texture2D failedIcon;

    private bool isDownloadingRes;
    private bool isGenerating;
    /// <summary>
    /// The portrait in each slot, by slot index.
    /// </summary>
    private readonly Dictionary<int, TalkingHeadRequestRoleItem> slotItems = new Dictionary<int, TalkingHeadRequestRoleItem>();

    /// <summary>
    /// While the libraries download, the page may not be left.
    /// </summary>
    public bool IsDownloadingRes
    {
        get { return isDownloadingRes; }
    }

    private void Awake()
    {
        btnDownload.onClick.AddListener(OnBtnDownloadClick);
        btnGenerate.onClick.AddListener(OnBtnGenerateClick);
        btnSave.onClick.AddListener(OnBtnSaveClick);
        for (int i = 0; i < items.Length; i++)
        {
            PanelTalkingHeadItem slot = items[i];
            slot.toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    PickSlot(slot);
                }
            });
        }
    }

    private void OnEnable()
    {
        if (isDownloadingRes)
        {
            return;
        }
        bool libsOk = TalkingHeadManager.IsLibsOk();
        downloadPanel.SetActive(!libsOk);
        rolePanel.SetActive(libsOk);
        if (libsOk && !isGenerating && slotItems.Count == 0)
        {
            ShowLastRoles();
        }
    }

    private void OnBtnDownloadClick()
    {
        if (isDownloadingRes)
        {
            return;
        }
        isDownloadingRes = true;
        btnDownload.interactable = false;
        UpdateProgress(0);
        AppManager.TalkingHead.DownloadTalkingHeadRes();
    }

    private void OnBtnGenerateClick()
    {
        if (isGenerating)
        {
            return;
        }
        isGenerating = true;
        btnGenerate.interactable = false;
        ResetSlots();
        AppManager.TalkingHead.DownloadTalkingHeadRoles(items.Length);
    }

    private void OnBtnSaveClick()
    {
        foreach (var pair in slotItems)
        {
            PanelTalkingHeadItem slot = items[pair.Key];
            if (slot.IsSaved && slot.IsLoadImageOk)
            {
                TalkingHeadRequestRoleItem item = pair.Value;
                AppManager.TalkingHead.CreateJsonData(item);
                AppManager.TalkingHead.SelectTalkingHeadRoles(new List<int> { item.id });
                AppManager.Toast.NormalToast("保存成功", 2f);
                return;
            }
        }
    }

    /// <summary>
    /// Download progress of the libraries, 0 to 1.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        sliderProgress.value = progress;
        textProgress.text = Mathf.FloorToInt(progress * 100) + "%";
    }

    /// <summary>
    /// The libraries' download ended; on success the portraits can be generated.
    /// </summary>
    public void UpdateDownloadRes(bool success)
    {
        isDownloadingRes = false;
        btnDownload.interactable = true;
        if (success)
        {
            UpdateProgress(1);
            downloadPanel.SetActive(false);
            rolePanel.SetActive(true);
        }
        else
        {
            AppManager.Toast.NormalToast("下载失败，请重试", 2f);
        }
    }

    /// <summary>
    /// The libraries were updated over older ones that are in use: they take effect after a restart.
    /// </summary>
    public void NeedUpdate()
    {
        isDownloadingRes = false;
        btnDownload.interactable = true;
        messageBox_manager.getOneButton("资源已更新，请重启软件后使用", "知道啦", messageBox_manager.Close, "提示");
    }

    /// <summary>
    /// The batch failed as a whole (the service refused, or no portrait arrived): the previous portraits stay.
    /// </summary>
    public void UpdateDownloadRoles(bool success)
    {
        isGenerating = false;
        btnGenerate.interactable = true;
        if (!success)
        {
            AppManager.Toast.NormalToast("生成失败，请重试", 2f);
            ResetSlots();
            ShowLastRoles();
        }
    }

    /// <summary>
    /// A portrait arrived in its slot; select shows it in the view, save marks it as the one to keep.
    /// </summary>
    public void UpdateHeadItemSuccess(TalkingHeadRequestRoleItem item, bool select, bool save)
    {
        isGenerating = false;
        btnGenerate.interactable = true;
        if (item.index < 0 || item.index >= items.Length)
        {
            return;
        }
        PanelTalkingHeadItem slot = items[item.index];
        slotItems[item.index] = item;
        slot.SetIcon(item.GetDownloadPath(), item.GetTalkingHeadId());
        slot.SetSelect(save);
        if (select)
        {
            if (slot.toggle.isOn)
            {
                PickSlot(slot);
            }
            else
            {
                slot.toggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// No portrait arrived for the slot.
    /// </summary>
    public void UpdateHeadItemFailed(int index)
    {
        if (index < 0 || index >= items.Length)
        {
            return;
        }
        slotItems.Remove(index);
        items[index].SetFailedIcon(failedIcon);
    }

    /// <summary>
    /// A kept portrait's role was deleted: its slot is no longer marked as kept.
    /// </summary>
    public void DeleteRole(string id)
    {
        foreach (var pair in slotItems)
        {
            if (pair.Value.GetTalkingHeadId() == id)
            {
                items[pair.Key].SetSelect(false);
            }
        }
    }

    /// <summary>
    /// Shows the picked slot's portrait in the view and marks it as the one to keep.
    /// </summary>
    private void PickSlot(PanelTalkingHeadItem slot)
    {
        if (!slot.IsLoadImageOk)
        {
            return;
        }
        foreach (var other in items)
        {
            other.SetSelect(other == slot);
        }
        slot.ActiveRole();
    }

    private void ResetSlots()
    {
        slotItems.Clear();
        foreach (var slot in items)
        {
            slot.toggle.SetIsOnWithoutNotify(false);
            slot.ResetSelect();
        }
    }

    /// <summary>
    /// The portraits of the last batch whose images are still on disk.
    /// </summary>
    private void ShowLastRoles()
    {
        if (TalkingHeadManager.RequestRoleData == null)
        {
            TalkingHeadManager.Json2Instance();
        }
        string selectedId = TalkingHeadManager.GetSelectedId();
        foreach (var item in TalkingHeadManager.RequestRoleData.data)
        {
            if (item.index >= 0 && item.index < items.Length && File.Exists(item.GetDownloadPath()))
            {
                slotItems[item.index] = item;
                items[item.index].SetIcon(item.GetDownloadPath(), item.GetTalkingHeadId());
                bool selected = item.GetTalkingHeadId() == selectedId;
                items[item.index].SetSelect(selected);
                items[item.index].toggle.SetIsOnWithoutNotify(selected);
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using AppMain;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A role list of the menu (one toggle per role in content): what every kind of list shares. A left click loads
/// the role (a cloud-only role is downloaded first); the right-click menu's options (Panel_contextMenu) act on the
/// role right-clicked last (index_RightClick); the cloud signal on each toggle's icon shows where the role is
/// stored and whether it is downloading or uploading. The kind of list supplies its roles' store and how a role
/// is activated.
/// </summary>
public abstract class BaseRoleView : MonoBehaviour
{
    private const string cloudSignalPrefabPath = "uiprefab/CloudSignal";

    public Transform content;
    public ToggleGroup togglegroup;
    public ScrollRect scrollView;

    /// <summary>
    /// The role toggles by role id.
    /// </summary>
    protected Dictionary<string, GameObject> toggleObjsDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Index in the store of the role last clicked; -1 for none.
    /// </summary>
    protected int index_RightClick = -1;

    private readonly Dictionary<string, CloudSignal> cloudSignals = new Dictionary<string, CloudSignal>();
    private static GameObject s_CloudSignalPrefab;

    protected abstract BaseRoleJson GetRoleById(string roleId);

    protected abstract int GetRoleIndex(string roleId);

    protected abstract void UpdateRoleByIndex(int index, BaseRoleJson role);

    protected abstract BaseRoleJson GetRoleClickRole();

    /// <summary>
    /// Activates the role in the view (switch_role and the view's RoleManager).
    /// </summary>
    protected abstract IEnumerator ActiveRole(BaseRoleJson role);

    /// <summary>
    /// Saves the store and has the view reload it.
    /// </summary>
    protected abstract void SaveDataAndAsync();

    /// <summary>
    /// Opens the expression mapping of the right-clicked role; lists whose roles have none do nothing.
    /// </summary>
    public virtual void EditSelectRole(string roleId, int tabIndex)
    {
    }

    /// <summary>
    /// Removes the role from the store; delCloud also removes it from the cloud.
    /// </summary>
    public virtual void DeleteToggle(BaseRoleJson role, bool delCloud = false)
    {
    }

    protected virtual void OnEnable()
    {
        Panel_contextMenu.OnOptionClick += OnContextMenuOption;
    }

    protected virtual void OnDisable()
    {
        Panel_contextMenu.OnOptionClick -= OnContextMenuOption;
    }

    /// <summary>
    /// Selects the role's toggle and activates the role; finish gets true once it is active, false when a
    /// cloud-only role could not be downloaded.
    /// </summary>
    protected void clickToLoadModel(BaseRoleJson role, GameObject toggle, int index, Action<bool> finish)
    {
        if (role.state == StorageState.CloudOnly)
        {
            UpdateCloudDownloadSignal(role.id, true);
            CloudRoleHelper.DownlaodModel(role, retRole =>
            {
                // The downloaded role replaces the cloud-only entry and is now both local and in the cloud.
                int roleIndex = GetRoleIndex(retRole.id);
                retRole.isCloud = true;
                retRole.isLocal = true;
                UpdateRoleByIndex(roleIndex, retRole);
                SaveDataAndAsync();
                UpdateCloudSignal(retRole);
                UpdateCloudDownloadSignal(retRole.id, false);
                StartCoroutine(LoadModel(retRole, toggle, finish));
            },
            retRole =>
            {
                UpdateCloudDownloadSignal(retRole.id, false);
                finish(false);
            });
        }
        else
        {
            StartCoroutine(LoadModel(role, toggle, finish));
        }
    }

    private IEnumerator LoadModel(BaseRoleJson role, GameObject toggle, Action<bool> finish)
    {
        toggle.GetComponent<Toggle>().isOn = true;
        yield return StartCoroutine(ActiveRole(role));
        finish(true);
    }

    /// <summary>
    /// Puts a cloud signal on the toggle's icon.
    /// </summary>
    protected void CreateCloudSignal(GameObject toggle, Transform toggleIcon)
    {
        if (!s_CloudSignalPrefab)
        {
            s_CloudSignalPrefab = Resources.Load<GameObject>(cloudSignalPrefabPath);
        }
        GameObject signal = Instantiate(s_CloudSignalPrefab, toggleIcon);
        signal.SetActive(true);
        CloudSignal cloudSignal = signal.GetComponent<CloudSignal>();
        cloudSignal.SetDownloadingSignal(false);
        cloudSignal.SetUploadingSignal(false);
        cloudSignals[toggle.name] = cloudSignal;
    }

    /// <summary>
    /// Shows where the role is stored on its toggle (a role no longer listed has none).
    /// </summary>
    protected void UpdateCloudSignal(BaseRoleJson role)
    {
        if (cloudSignals.TryGetValue(role.id, out CloudSignal signal) && signal)
        {
            signal.SetStorageState(role.state);
        }
    }

    protected void UpdateCloudDownloadSignal(string roleId, bool isOn)
    {
        if (cloudSignals.TryGetValue(roleId, out CloudSignal signal) && signal)
        {
            signal.SetDownloadingSignal(isOn);
        }
        if (toggleObjsDic.TryGetValue(roleId, out GameObject toggle))
        {
            toggle.GetComponent<RoleTypeToggleExp>().IsDownloading = isOn;
        }
    }

    protected void UpdateCloudUploadSignal(string roleId, bool isOn)
    {
        if (cloudSignals.TryGetValue(roleId, out CloudSignal signal) && signal)
        {
            signal.SetUploadingSignal(isOn);
        }
    }

    /// <summary>
    /// Drops the toggle of a role that is no longer in the store.
    /// </summary>
    protected void RemoveToggle(string roleId)
    {
        if (toggleObjsDic.TryGetValue(roleId, out GameObject toggle))
        {
            toggleObjsDic.Remove(roleId);
            cloudSignals.Remove(roleId);
            Destroy(toggle);
        }
    }

    /// <summary>
    /// The right-click menu's options (see VRMRoleView.RightClickExecute), on the right-clicked role.
    /// </summary>
    private void OnContextMenuOption(string option)
    {
        BaseRoleJson role = GetRoleClickRole();
        if (role == null)
        {
            return;
        }
        switch (option)
        {
            case "复制位置":
                CallRoleManager("CopyRolePlayerPos");
                break;
            case "粘贴位置":
                CallRoleManager("PasteRolePlayerPos");
                break;
            case "表情映射":
                EditSelectRole(role.id, (int)role.GetRoleTabIndex());
                break;
            case "删除模型":
                DeleteRole(role, false);
                break;
            case "从云端删除":
                DeleteRole(role, true);
                break;
            case "上传云端":
                UploadRole(role);
                break;
        }
    }

    private void DeleteRole(BaseRoleJson role, bool delCloud)
    {
        DeleteToggle(role, delCloud);
        // A cloud role whose local copy was dropped stays listed as cloud-only.
        if (GetRoleIndex(role.id) == -1)
        {
            RemoveToggle(role.id);
        }
        else
        {
            UpdateCloudSignal(role);
        }
    }

    private void UploadRole(BaseRoleJson role)
    {
        UpdateCloudUploadSignal(role.id, true);
        CloudRoleHelper.UploadModelToCloud(role, retRole =>
        {
            SaveDataAndAsync();
            UpdateCloudSignal(retRole);
            UpdateCloudUploadSignal(retRole.id, false);
        },
        retRole =>
        {
            UpdateCloudUploadSignal(retRole.id, false);
        });
    }

    private static void CallRoleManager(string method)
    {
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = method,
        });
    }
}

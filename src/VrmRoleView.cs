/*
 * Lists the VRM roles in VRMRoleData as toggles and handles their selection, renaming, right-click
 * menu, deletion and expression mapping. index_RightClick holds the list index of the clicked
 * role; the context menu, EditSelectRole and ActiveRole all read it. Every change to the role list
 * is saved through SaveDataAndAsync, which writes the JSON and asks AppMain's VRMRoleData to
 * reload it over CdMsg. Role switches go out as "switch_role" notifications of the form
 * "VRM:id:false". Activation goes to RoleManager through CdMsg.ProcessSender.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using PureMVC.Patterns;
using AppMain;

/// <summary>
/// 人物Vrm界面管理
/// </summary>
public class VRMRoleView : BaseRoleView
{
    /// <summary>
    /// 根据传进来的id查找出对应的role
    /// </summary>
    /// <param name="roleId"></param>
    /// <returns></returns>
    protected override BaseRoleJson GetRoleById(string roleId)
    {
        return VRMRoleData.data.FindItem(roleId);
    }

    protected override int GetRoleIndex(string roleId)
    {
        // Returns -1 when no role has this id.
        return VRMRoleData.data.roles.FindIndex(f => f.id == roleId);
    }

    protected override void UpdateRoleByIndex(int index, BaseRoleJson role)
    {
        // The index must be in range; callers take it from GetRoleIndex.
        VRMRoleData.data.roles[index] = role as VRMRole;
    }

    /// <summary>
    /// 获取右键点击出的那个role
    /// </summary>
    /// <returns></returns>
    protected override BaseRoleJson GetRoleClickRole()
    {
        // After a delete index_RightClick is -1, so this returns null until another role is
        // clicked.
        if (index_RightClick >= 0 && index_RightClick < VRMRoleData.data.roles.Count)
        {
            return VRMRoleData.data.FindItem(index_RightClick);
        }
        return null;
    }

    /// <summary>
    /// 打开右键选中角色的表情映射
    /// </summary>
    /// <param name="roleId">要编辑的角色id</param>
    /// <param name="tabIndex">角色所在的tabindex</param>
    public override void EditSelectRole(string roleId, int tabIndex)
    {
        // Acts only when the right-clicked role matches both the requested id and tab; otherwise
        // the call does nothing.
        if (GetRoleClickRole() is VRMRole curVrmRole && roleId == curVrmRole.id && (int)curVrmRole.GetRoleTabIndex() == tabIndex)
        {
            // An empty bsMapper means the model carries no mapping data, so the user is told to
            // re-upload and the panel is not opened.
            if (curVrmRole.runtimeConfigInfo.bsMapper.Count == 0)
            {
                messageBox_manager.getOneButton("旧版本上传的VRM无法使用新版本配置，请重新上传模型，就可以使用升级后的表情映射啦！", "知道啦", messageBox_manager.Close, "提示");
                return;
            }
            // The mapping panel reads editingIndex, so it must be set before the notification
            // below.
            VRMRoleData.editingIndex = index_RightClick;
            Toggle[] allToggle = transform.GetComponentsInChildren<Toggle>();
            if (allToggle.Length > 0)
            {
                // Each role toggle is named after its role id, so the match holds whatever the
                // sibling order.
                foreach (Toggle t in allToggle)
                {
                    if (t.name == curVrmRole.id) { t.isOn = true; break; }
                }
            }
            // PanelExpMappingMediator handles this by activating the panel and calling its Init.
            Facade.Instance.SendNotification("show_ExpMapping", true);
        }
    }

    #region 重载右键事件

    /// <summary>
    /// 删除，delCloud == true 删除云端  or 取消云端标记
    /// </summary>
    /// <param name="role"></param>
    /// <param name="delCloud"></param>
    public override void DeleteToggle(BaseRoleJson role, bool delCloud = false)
    {
        // A cloud delete shows no toast here, only the local paths do.
        bool showTips = true;
        if (role != null && role.isCloud)//云端模型
        {
            if (delCloud)//是否删除云端
            {
                // The removal is asynchronous: the local entry is removed at once, and the
                // callback saves again and refreshes the cloud marker once the server answers.
                CloudRoleHelper.RemoveModelFromCloud(role, (retRole) =>
                {
                    SaveDataAndAsync();
                    UpdateCloudSignal(role);
                }, null);
                VRMRoleData.data.RemoveItem(role as VRMRole);
                BI.BILog.Instance().LogEvent_CLICK_SIMU_DELETE();
                showTips = false;
            }
            else
            {
                // Only the local flag is cleared; the role stays in the list as a cloud entry.
                role.isLocal = false;
            }
        }
        else//本地模型
        {
            VRMRoleData.data.RemoveItem(role as VRMRole);
        }
        // Runs on every path, so a local removal or flag change is saved before the current role
        // is destroyed.
        SaveDataAndAsync();
        //删除成功
        if (showTips) AppManager.Toast.NormalToast("删除成功", 2f);
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "DestroyCurRole",
        });
        // -9999 is sent as the role id.
        Facade.Instance.SendNotification("switch_role", RoleType.VRM.ToString() + ":-9999:false");
        // Clears the selection so GetRoleClickRole returns null until the next click.
        index_RightClick = -1;
        Facade.Instance.SendNotification("refresh_live2Drole");
    }

    #endregion

    #region loadtoggle重载

    /// <summary>
    /// 载入开启程序时候存储的toggle
    /// </summary>
    public void LoadToggles(string selectId, int tabIndex)
    {
        // Default roles get no toggle, but i still counts them, so j and index_RightClick are
        // indexes into the full roles list, not toggle positions.
        for (int i = 0; i < VRMRoleData.data.roles.Count; i++)
        {
            // The for variable is shared by every lambda in this loop; the copy gives each toggle
            // its own index.
            int j = i;
            VRMRole role = VRMRoleData.data.roles[i];
            if (!role.IsDefault())
            {
                string roleId = role.id;
                GameObject newToggle = CustomToggle_manager.GetBigToggle();
                newToggle.name = role.id;
                newToggle.transform.SetParent(content, false);
                newToggle.GetComponent<Toggle>().group = togglegroup;
                // Dictionary.Add throws if two roles share an id, so role ids must be unique.
                toggleObjsDic.Add(role.id, newToggle);
                Transform toggleIcon = newToggle.transform.Find("front");
                Texture2D texTemp = LoadUtils.loadTexture(role.icon, true);
                //更改toggle的icon
                if (texTemp)
                {
                    // Uses the whole texture with a bottom-left pivot; if no icon loads, the
                    // default image stays.
                    Sprite tempSprite = Sprite.Create(texTemp, new Rect(0, 0, texTemp.width, texTemp.height), new Vector2(0, 0));
                    toggleIcon.GetComponent<Image>().sprite = tempSprite;
                }
                //更改toggle的显示名字
                newToggle.GetComponentInChildren<InputField>().text = role.name;

                newToggle.GetComponent<PropogateDrag>().scrollView = scrollView;
                newToggle.GetComponentInChildren<InputField>().onEndEdit.AddListener((string value) =>
                {
                    // An empty name is replaced with a placeholder, so a role never ends up with a
                    // blank name.
                    role.name = string.IsNullOrEmpty(value) ? "未命名" : value;
                    Facade.Instance.SendNotification("modify_roleName", role);
                    BI.BILog.Instance().LogEvent_ROLE_LIST_MANAGE("命名", SceneData.data.cache.roleIndex, SceneData.data.cache.roleName, SceneData.data.cache.roleType.ToString(), "0", "2");
                });
                Text text2D = newToggle.transform.Find("Tags/Tag01/Text").GetComponent<Text>();
                text2D.text = role.Is2D() ? "2D" : "3D";

                Text textExp = newToggle.transform.Find("Tags/Tag02/Text").GetComponent<Text>();
                textExp.text = "表情";
                // The expression and action tags are shown only when the role has common
                // expressions or common actions.
                textExp.transform.parent.gameObject.SetActive(role.HaveCommonExp());

                Text textAction = newToggle.transform.Find("Tags/Tag03/Text").GetComponent<Text>();
                textAction.text = "动作";
                textAction.transform.parent.gameObject.SetActive(role.HaveCommonAction());
                newToggle.GetComponent<RoleTypeToggleExp>().detailBtn.onClick.AddListener(() =>
                {
                    Facade.Instance.SendNotification("show_detailRole");
                    BI.BILog.Instance().LogEvent_ROLE_LIST_MANAGE("详情", SceneData.data.cache.roleIndex, SceneData.data.cache.roleName, SceneData.data.cache.roleType.ToString(), "0", "2");
                });

                //左键选中触发
                EventListener.Get(newToggle).onLeftClick = (eventData) =>
                {
                    index_RightClick = j;
                    // The role is looked up again by id at click time, because UpdateRoleByIndex
                    // can replace the list entry after this toggle was built.
                    VRMRole temp = VRMRoleData.data.FindItem(roleId);
                    clickToLoadModel(temp, newToggle, j, (b) =>
                    {
                        //完成人物切换
                    });
                };
                //右键event
                EventListener.Get(newToggle).onRightClick =
                    (eventData) =>
                    {
                        VRMRole temp = VRMRoleData.data.FindItem(roleId);
                        RightClickEvent(temp, newToggle, j, eventData.position);
                    };

                CreateCloudSignal(newToggle, toggleIcon);
                UpdateCloudSignal(role);

                //初始化第一个toggle
                if (!string.IsNullOrEmpty(selectId) && newToggle.name == selectId && tabIndex == (int)RoleType.VRM)
                {
                    // Only the saved selection on the VRM tab is preselected, and it is moved to
                    // the top of the list.
                    index_RightClick = j;
                    newToggle.GetComponent<Toggle>().isOn = true;
                    newToggle.transform.SetAsFirstSibling();
                }
            }
        }
    }

    void RightClickEvent(BaseRoleJson role, GameObject newToggle, int j, Vector2 cursorPos)
    {
        // A cloud-only role is downloaded and activated instead of showing the context menu.
        if (role.state == StorageState.CloudOnly)
        {
            if (role != null)
            {
                UpdateCloudDownloadSignal(role.id, true);
                CloudRoleHelper.DownlaodModel(role, retRole =>
                {
                    // The downloaded role replaces its entry in the list, marked as both cloud and
                    // local, and becomes the clicked index before it is saved and activated.
                    int index = GetRoleIndex(retRole.id);
                    retRole.isCloud = true;
                    retRole.isLocal = true;
                    UpdateRoleByIndex(index, retRole);
                    index_RightClick = index;
                    SaveDataAndAsync();
                    UpdateCloudSignal(retRole);
                    UpdateCloudDownloadSignal(retRole.id, false);
                    StartCoroutine(ActiveRole(retRole));
                },
                retRole =>
                {
                    // On failure only the download marker is cleared; the role stays cloud-only.
                    UpdateCloudDownloadSignal(retRole.id, false);
                });
            }
        }
        else
        {

            StartCoroutine(RightClickExecute(role, newToggle, j, cursorPos));
        }
    }

    IEnumerator RightClickExecute(BaseRoleJson dataBase, GameObject newToggle, int j, Vector2 cursorPos)
    {
        bool finishSymbol = false;
        // The model is loaded only when another role is clicked or another tab is open;
        // right-clicking the role already shown opens the menu at once.
        if (index_RightClick != j || SceneData.data.cache.tabIndex != (int)RoleType.VRM)
        {
            index_RightClick = j;
            clickToLoadModel(dataBase, newToggle, j, (b) =>
            {
                finishSymbol = b;
            });
        }
        else
        {
            finishSymbol = true;
        }
        // Waits until the load callback reports true; until then no menu is shown.
        yield return new WaitUntil(() => finishSymbol);
        Facade.Instance.SendNotification("contextMenu_addOption", "复制位置");
        Facade.Instance.SendNotification("contextMenu_addOption", "粘贴位置");
        Facade.Instance.SendNotification("contextMenu_addOption", "表情映射");
        Facade.Instance.SendNotification("contextMenu_addOption", "删除模型");
        // A local-only role offers upload; any other state offers removal from the cloud.
        if(dataBase.state == StorageState.LocalOnly)
        {
            Facade.Instance.SendNotification("contextMenu_addOption", "上传云端");
        }
        else
        {
            Facade.Instance.SendNotification("contextMenu_addOption", "从云端删除");
        }
        Facade.Instance.SendNotification("contextMenu_window", cursorPos);
    }
    #endregion

    /// <summary>
    /// 加载VRM 管理器上的脚本接口
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    protected override IEnumerator ActiveRole(BaseRoleJson role)
    {
        // The switch notification goes out first, and the coroutine waits one frame before
        // RoleManager is told to activate the model.
        Facade.Instance.SendNotification("switch_role", RoleType.VRM.ToString() + ":" + role.id + ":false");
        yield return 1;
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "ActiveVRM",
            parameters = new CdMsg.FunParam[2]
            {
                    new CdMsg.FunParam()
                    {
                        // Both parameters are sent as strings, and index_RightClick must be a
                        // valid roles index, or the isMMD lookup throws.
                        IntValue = index_RightClick.ToString(),
                    },
                    new CdMsg.FunParam()
                    {
                        BoolValue = VRMRoleData.data.roles[index_RightClick].isMMD.ToString(),
                    }
            }
        });
        BI.BILog.Instance().LogEvent_ROLE_LIST_MANAGE("选中", SceneData.data.cache.roleIndex, SceneData.data.cache.roleName, SceneData.data.cache.roleType.ToString(), "0", "2");
    }

    void AutoMapperAnimoji()
    {
        // Always works on the first role in the list, index 0.
        VRMRole vrmRole = VRMRoleData.data.roles[0];
        VRMBSMapperUtility.AutoMapperAnimoji(vrmRole.runtimeConfigInfo);
        SaveDataAndAsync();

        // The saved data is sent for reload before this activation call goes out.
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "ActiveVRM",
            parameters = new CdMsg.FunParam[2]
            {
                new CdMsg.FunParam()
                {
                                IntValue = "0",
                },
                        new CdMsg.FunParam()
                        {
                            BoolValue = vrmRole.isMMD.ToString(),
                        }
            }
        });
        // The switch notification comes after activation here, unlike ActiveRole.
        Facade.Instance.SendNotification("switch_role", RoleType.VRM.ToString() + ":" + VRMRoleData.data.roles[0].id + ":false");
    }

    public void ModifyDataConfig(string id)
    {
        VRMRole role = VRMRoleData.data.FindItem(id);
        // Unknown ids and local-only roles are ignored; only cloud roles have their config sent.
        if (role != null && role.isCloud)
        {
            CloudRoleHelper.ModifyDataConfig(role, false);
        }
    }

    protected override void SaveDataAndAsync()
    {
        // The JSON on disk must be written before the reload request below, or the receiver would
        // reload old data.
        VRMRoleData.Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall() { Namespace = "AppMain", className = "VRMRoleData", MethodName = "Json2Instance" });
    }
}

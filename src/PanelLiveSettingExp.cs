/*
 * Builds expression toggles for the current role and ties them to one GiftReleConfig. A click
 * writes the expression's id and kind into that config, saves and syncs the live config and raises
 * OnSelChanged. When the config then holds an expId, it also asks GiftReleHandler to play it.
 * While building, the toggle matching the stored selection for the current role is switched on.
 * expTgs holds each toggle CreateToggle made, and ClearAll and the empty-list placeholder work
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppMain;
using CdMsg;
using UnityEngine;
using UnityEngine.UI;

public class PanelLiveSettingExp : MonoBehaviour
{
    public Transform content;
    public ToggleGroup toggleGroup;
    public ScrollRect scrollView;
    public GameObject noneExpGameObject;
    public Action OnSelChanged;
    /// <summary>
    /// The click handlers read this field when clicked, so they act on the config from the latest
    /// InitPanel.
    /// </summary>
    GiftReleConfig releSetting;

    List<GameObject> expTgs = new List<GameObject>();

    /// <summary>
    /// Rebuilds from scratch on every call, so old toggles are destroyed before new ones are made.
    /// The common expressions are built for every role kind but the talking head, then a Custom role's
    /// hand-drawn ones.
    /// </summary>
    public void InitPanel(GiftReleConfig releSetting)
    {
        this.releSetting = releSetting;
        ClearAll();
        var roleType = (RoleType)SceneData.data.cache.roleType; // 当前的角色类型
        // A string id, compared with releSetting.roleId when pre-selecting.
        var roleId = SceneData.data.cache.roleIndex;  //当前的角色id
        InitDefaultExp(roleType, roleId);
        //初始化手绘表情
        InitShouhuiExp(roleType, roleId);

        // A talking-head role gets no toggles, since neither builder accepts it, so the
        // placeholder shows.
        if (expTgs.Count() == 0)
        {
            noneExpGameObject.SetActive(true);
        }
        else
        {
            noneExpGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches off any selected toggle; releSetting is not changed here.
    /// </summary>
    public void DeleSelConfig()
    {
        foreach (var tgGo in expTgs)
        {
            var tg = tgGo.GetComponent<Toggle>();
            if (tg.isOn)
            {
                tg.isOn = false;
            }
        }
    }

    private void ClearAll()
    {
        if (expTgs.Count > 0)
        {
            for (int i = 0; i < expTgs.Count; i++)
            {
                // Destroyed immediately, so old toggles leave content before the rebuild adds new
                // ones in the same call.
                DestroyImmediate(expTgs[i]);
            }
            expTgs.Clear();
        }
    }

    //默认表情
    public void InitDefaultExp(RoleType roleType, string roleId)
    {
        if (roleType == RoleType.TALKINGHEAD)
        {
            return;
        }
        for (int i = 0; i < ExpressionData.data.exps.Count; i++)
        {
            var exp = ExpressionData.data.exps[i];

            Texture2D iconTex = LoadUtils.loadTexture(exp.icon, true);

            var go = CreateToggle(exp.name, iconTex);
            EventListener.Get(go).onLeftClick = (data) =>
            {
                // The kind is saved as the enum name, so this selection reads back as Expression
                // in the pre-select check below.
                releSetting.SetValue(exp.id, HotKeyType.Expression.ToString(), true);
                LiveConfigData.SaveDataAndSync();
                OnSelChanged?.Invoke();
                // expId is checked after SetValue, so nothing plays if SetValue left it empty; the
                // last argument is sent as True.
                if (!string.IsNullOrEmpty(releSetting.expId)) {
                    //播放
                    ProcessSender.Instance.DoProcessCall(
                        new FunCall() {
                            Namespace = "AppMain",
                            className = "GiftReleHandler",
                            MethodName = "PlayMedia",
                            parameters = new FunParam[] {
                                new FunParam(){ StringValue= releSetting.expId},
                                new FunParam(){StringValue= releSetting.expType},
                                new FunParam(){ BoolValue= true.ToString()}
                            }
                        });
                }
            };

            // Pre-selects only when the saved config belongs to this role. Setting isOn fires the
            // toggle's value change, not the click handler, so building neither saves nor plays.
            if (releSetting.roleId == roleId)
            {
                if (releSetting.expType == HotKeyType.Expression.ToString() && releSetting.expId == exp.id)
                {
                    go.GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }

    public void InitShouhuiExp(RoleType roleType, string roleId)
    {
        if (roleType != RoleType.Custom)
        {
            return;
        }
        CustomRole role = null;
        // tabIndex 1 finds the role by id among custom roles, and 0 treats roleId as a downloadId.
        // Any other tab leaves role null and adds nothing.
        if (SceneData.data.cache.tabIndex == 1)
        {
            role = CustomRoleData.data.FindRole(roleId);
        }
        else if (SceneData.data.cache.tabIndex == 0)
        {
            int thumbIndex;
            // For example, roleId 12 selects the download role whose downloadId is 12; a
            // non-numeric id adds nothing.
            if (int.TryParse(roleId, out thumbIndex))
            {
                var downloadRole = DefaultDownloadRoleSetData.data.roles.Find(defaultRole => { return defaultRole.downloadId.Equals(thumbIndex); });
                if (downloadRole != null && downloadRole.roleType == RoleType.Custom)
                {
                    // Looks up by the download role's ext first, then falls back to its name.
                    if (!BundleCustomRoleSetData.data.FindRole(downloadRole.ext, out role))
                    {
                        BundleCustomRoleSetData.data.FindRoleByName(downloadRole.name, out role);
                    }
                }
            }
        }

        if (role != null && role.shouhuiExps.Count > 0)
        {
            // Where is lazy, so Count() and ElementAt(i) run the filter again on each pass; only
            // shown, dynamic expressions are listed.
            var expsTemp = role.shouhuiExps.Where(f => { return f.isShow && f.IsDynamic(); });
            for (int i = 0; i < expsTemp.Count(); i++)
            {
                var exp = expsTemp.ElementAt(i);
                Texture2D iconTex;
                // A missing expression icon falls back to the role's own icon.
                if (!role.LoadIcon(exp, out iconTex))
                {
                    iconTex = LoadUtils.loadTexture(role.icon, true);
                }

                var go = CreateToggle(exp.name, iconTex);
                EventListener.Get(go).onLeftClick = (data) =>
                {
                    // Saved as ShouhuiExp, so it is matched only by this builder's pre-select
                    // check.
                    releSetting.SetValue(exp.id, HotKeyType.ShouhuiExp.ToString(), true);
                    LiveConfigData.SaveDataAndSync();
                    OnSelChanged?.Invoke();
                    if (!string.IsNullOrEmpty(releSetting.expId))
                    {
                        //播放
                        ProcessSender.Instance.DoProcessCall(
                            new FunCall()
                            {
                                Namespace = "AppMain",
                                className = "GiftReleHandler",
                                MethodName = "PlayMedia",
                                 parameters= new FunParam[]{
                                new FunParam() { StringValue=  releSetting.expId} ,
                                new FunParam() { StringValue = releSetting.expType},
                                new FunParam() { BoolValue = true.ToString()}
                                    }
                            });
                    }
                };

                if (releSetting.roleId == roleId)
                {
                    if (releSetting.expType == HotKeyType.ShouhuiExp.ToString() && releSetting.expId == exp.id)
                    {
                        go.GetComponent<Toggle>().isOn = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds toggles from a Live2D role's special poses, found by role id. Nothing is added for
    /// other role kinds, an unknown id or an empty pose set.
    /// </summary>
    public void InitLive2dExp(RoleType roleType, string roleId)
    {
        if (roleType != RoleType.Live2D)
        {
            return;
        }

        var role = Live2DRoleData.data.roles.Find(f => f.id == roleId);

        if (role == null || role.specialPosesSet == null || role.specialPosesSet.Count == 0)
        {
            return;
        }
        for (int i = 0; i < role.specialPosesSet.Count; i++)
        {
            var exp = role.specialPosesSet[i];
            Texture2D iconTex;
            if (!role.GetIcon(exp, out iconTex))
            {
                iconTex = LoadUtils.loadTexture(role.icon, true);
            }

            var go = CreateToggle(exp.name, iconTex);
            EventListener.Get(go).onLeftClick = (data) =>
            {
                //设置选择项
                releSetting.SetValue(exp.id.ToString(), HotKeyType.L2dSpecialExp.ToString(), true);
                LiveConfigData.SaveDataAndSync();
                OnSelChanged?.Invoke();
                if (!string.IsNullOrEmpty(releSetting.expId))
                {
                    //播放
                    ProcessSender.Instance.DoProcessCall(
                        new FunCall() {
                            Namespace = "AppMain",
                            className = "GiftReleHandler",
                            MethodName = "PlayMedia",
                             parameters= new FunParam[]{
                            new FunParam() { StringValue =releSetting.expId},
                            new FunParam(){ StringValue = releSetting.expType},
                            new FunParam(){ BoolValue = true.ToString()}
                                }
                        });
                }
            };
            if (releSetting.roleId == roleId)
            {
                // Pose ids are stored and compared as text, so pose id 3 matches only an expId
                // saved as the text 3.
                if (releSetting.expType == HotKeyType.L2dSpecialExp.ToString() && releSetting.expId == exp.id.ToString())
                {
                    go.GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }

    /// <summary>
    /// Turns the hot-key prefab into a read-only tile showing a name and an icon, and records it in
    /// expTgs.
    /// </summary>
    private GameObject CreateToggle(string name, Texture2D icon)
    {
        var go = UILoadManager.get("SubPrefab/CustomToggle_HotKey");
        // false keeps the prefab's local layout instead of preserving its world position.
        go.transform.SetParent(content, false);
        // Switched off before joining the group, so a new toggle does not clear the group's
        // current selection.
        go.GetComponent<Toggle>().isOn = false;
        go.GetComponent<Toggle>().group = toggleGroup;
        go.GetComponent<PropogateDrag>().scrollView = scrollView;
        go.GetComponent<RoleTypeToggleExp>().enabled = false;
        go.transform.Find("InputField").GetComponent<Image>().enabled = false;
        go.GetComponentInChildren<InputField>().text = name;
        // The name shows in the input field, which is then disabled so it cannot be edited.
        go.GetComponentInChildren<InputField>().enabled = false;
        var head = go.transform.Find("front").GetComponent<RectTransform>();
        // Unity's bool check fails for a null or destroyed texture, which leaves the prefab's
        // sprite.
        if (icon)
        {
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0, 0));
            head.GetComponent<Image>().sprite = sprite;
        }
        // Clears the color of the first Image found on the tile or its children.
        go.GetComponentInChildren<Image>().color = Color.clear;
        expTgs.Add(go);
        return go;
    }
}

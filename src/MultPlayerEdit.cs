/*
 * Drives the multiplayer edit panel: one row per player under content, sharing toggleGroup so at
 * most one row is on. Row toggles arrive in EditObj. For the local user it changes view
 * interactivity and local editing; for anyone else it requests EditRemotePlayer. Row drops arrive
 * in OnEditLayer as a layer index. Every request is a FunCall handed to ProcessSender, and both
 * exit paths end editing on selected rows before hiding the panel.
 */
using CdMsg;
using static MultPlayerRoom;
using MultPlayer.Toast;
using System.Collections.Generic;
using Config;
using UnityEngine;
using UnityEngine.UI;

public class MultPlayerEdit : MonoBehaviour
{
    public Button btnExitEdit;
    public Dropdown dpDefinition;
    public Transform content;
    public ToggleGroup toggleGroup;
    public MultPlayerToast toast;

    /// <summary>
    /// Rows built by CreateNewRemotePlayer; ClearCache destroys and empties them.
    /// </summary>
    private List<MultPlayerEditObj> editList = new List<MultPlayerEditObj>();

    /// <summary>
    /// Entry i holds the text after the underscore of config entry i, used for the clarity log.
    /// </summary>
    private string[] definitions;

    private void Start()
    {
        btnExitEdit.onClick.AddListener(BtnExitEdit);
        SetDpDefinitionOption();
        dpDefinition.onValueChanged.AddListener(OnDpDefinition);
    }

    /// <summary>
    /// Rebuilds the rows in list order, then shows the panel, its prompt and the edit toast.
    /// </summary>
    public void InitPanel(List<MultPlayerRoom.LinkPlayer> players)
    {
        ClearCache();

        foreach (var player in players)
        {
            CreateNewRemotePlayer(player.player);
        }

        gameObject.SetActive(true);

        toast.ShowPrompt2();
        SetMultPlayerEditToast(true);
    }

    private void ClearCache()
    {
        foreach (var item in editList)
        {
            // Destroyed immediately, so old rows named by userId are gone before new rows with the
            // same names are found with content.Find.
            DestroyImmediate(item.gameObject);
        }
        editList.Clear();
    }

    private void CreateNewRemotePlayer(Player player)
    {
        var go = UILoadManager.get("SubPrefab/MultPlayerEditObj");
        // The name lets SetEditObjLayer find this row with content.Find.
        go.name = player.userId;
        go.transform.SetParent(content, false);
        var editObj = go.GetComponent<MultPlayerEditObj>();
        editObj.Init(player, toggleGroup);
        editObj.OnEditPlayer = EditObj;
        // Wired after Init; the row invokes both callbacks with ?.Invoke, so a toggle change
        // during Init reaches nothing.
        editObj.OnDragLayer = OnEditLayer;

        editList.Add(editObj);
    }

    private void EditObj(string userId, bool isEdit)
    {
        if (userId == Login.UserData.CurUserID())
        {
            // 编辑本地对象的情况：编辑对象
            SetMultPlayerInterabled(isEdit);
            SetEditLocalPlayer(isEdit);
            return;
        }
     
        // Bools travel as strings, so isEdit true is sent as True.
        ProcessSender.Instance.DoProcessCall(
          new FunCall()
          {
              Namespace = "MultPlayer",
              className = "MultPlayerManager",
              MethodName = "EditRemotePlayer",
              parameters = new FunParam[] {
              new FunParam(){StringValue = userId},
              new FunParam(){ BoolValue = isEdit.ToString()}
                }
          });
    }

    /// <summary>
    /// layer is the row's sibling index after the drop, so dropping it into the third slot sends 2.
    /// </summary>
    private void OnEditLayer(string userId, int layer)
    {
        ProcessSender.Instance.DoProcessCall(
        new FunCall()
        {
            Namespace = "MultPlayer",
            className = "MultPlayerManager",
            MethodName = "EditRemotePlayerLayer",
            parameters = new FunParam[] {
            new FunParam(){ StringValue = userId},
            new FunParam(){ IntValue = layer.ToString()}
                             }
        });
    }

    /// <summary>
    /// SetEditState clears the toggle without notification, so no EditObj request goes back out.
    /// </summary>
    public void EndEdit(string userId)
    {
        foreach (var item in editList)
        {
            if (item.userId == userId)
            {
                item.SetEditState(false);
            }
        }
    }

    /// <summary>
    /// Moves the row one slot; index 2 with isUp becomes 1, and the first row going up or the last
    /// going down stays put.
    /// </summary>
    public void SetEditObjLayer(string userId, bool isUp)
    {
        var editObjTransform = content.Find(userId);
        int currentLayer = editObjTransform.GetSiblingIndex();
        if ((currentLayer == 0 && isUp) || (currentLayer == content.childCount - 1 && !isUp))
        {
            return;
        }
        editObjTransform.SetSiblingIndex(isUp ? --currentLayer : ++currentLayer);
    }

    public void SetMultPlayerInterabled(bool value)
    {
        ProcessSender.Instance.DoProcessCall(
        new FunCall()
        {
            Namespace = "AppMain",
            className = "ViewInteractive",
            MethodName = "SetMultPlayerInterabled",
            parameters = new FunParam[] {
            new FunParam(){ BoolValue = value.ToString()}
                }
        });
    }

    public void SetEditLocalPlayer(bool value)
    {
        ProcessSender.Instance.DoProcessCall(
          new FunCall()
          {
              Namespace = "MultPlayer",
              className = "MultPlayerManager",
              MethodName = "EditLocalPlayer",
              parameters = new FunParam[] {
              new FunParam(){ BoolValue = value.ToString()}
              }
          });
    }


    public void SetMultPlayerEditToast(bool value)
    {
        ProcessSender.Instance.DoProcessCall(
          new FunCall()
          {
              Namespace = "",
              className = "BackgroundCanvas",
              MethodName = "SetMultPlayerEditToast",
              parameters = new FunParam[] {
              new FunParam(){ BoolValue = value.ToString()}
              }
          });
    }

    /// <summary>
    /// Ends editing on the first selected row only, since the shared group keeps at most one on.
    /// </summary>
    void BtnExitEdit()
    {
        foreach (var item in editList)
        {
            if (item.tg.isOn)
            {
                EditObj(item.userId, false);
                break;
            }
        }

        gameObject.SetActive(false);
        toast.HidePrompt();
        SetMultPlayerEditToast(false);
    }

    /// <summary>
    /// Sends ResetPlayerTrans with no parameters.
    /// </summary>
    void BtnRestore()
    {
        ProcessSender.Instance.DoProcessCall(
          new FunCall()
          {
              Namespace = "MultPlayer",
              className = "MultPlayerManager",
              MethodName = "ResetPlayerTrans",
          });
    }

    /// <summary>
    /// Fills the dropdown from the startup config; for example, 高清_1080P adds the label 高清 and
    /// stores 1080P in definitions[i].
    /// </summary>
    void SetDpDefinitionOption()
    {
        dpDefinition.options.Clear();

        Dropdown.OptionData option;

        var configs = GlobalConfigData.AppStartUpConfig().definitionConfig;

        if (configs.Length == 0)
        {
            configs = new string[2] { "高清_1080P", "流畅_720P" };
        }

        definitions = new string[configs.Length];

        for (int i = 0; i < configs.Length; i++)
        {
            option = new Dropdown.OptionData();

            // Entries without an underscore add no option.
            if (configs[i].Contains("_"))
            {
                var segment = configs[i].Split('_');

                option.text = segment[0];

                dpDefinition.options.Add(option);

                definitions[i] = segment[1];
            }
        }
    }

    /// <summary>
    /// The index is always sent; the clarity log fires only for an index within definitions.
    /// </summary>
    void OnDpDefinition(int value)
    {
        ProcessSender.Instance.DoProcessCall(
          new FunCall()
          {
              Namespace = "MultPlayer",
              className = "MultPlayerManager",
              MethodName = "OnSetDefinition",
              parameters = new FunParam[] {
              new FunParam(){ IntValue = value.ToString()}
              }
          });

        if (value >= 0 && value < definitions.Length )
        {
            BI.BILog.Instance().LogEvent_SAME_CLARITY_LEVEL(definitions[value]);
         }
    }

    public void EnterMultMode()
    {
        SetMultPlayerInterabled(false);
    }

    /// <summary>
    /// Sends end-edit for every selected row while the rows still exist, then clears them, restores
    /// interactivity and stops local editing.
    /// </summary>
    public void CloseMultMode()
    {
        foreach (var item in editList)
        {
            if (item.tg.isOn)
            {
                EditObj(item.userId, false);
            }
        }

        ClearCache();

        SetMultPlayerInterabled(true);

        SetEditLocalPlayer(false);

        this.gameObject.SetActive(false);
    }
}

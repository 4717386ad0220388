using System.Collections.Generic;
using AppMain;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor of the current custom role's hand-drawn expressions: one row each (itemTemplate), whose name can be
/// changed and whose toggle sets whether the expression is offered in the live settings. A click on a row plays
/// the expression. Save writes the role list and has the view reload it; leaving with unsaved edits asks first
/// and then drops them.
/// </summary>
public class PanelEditExpView : MonoBehaviour
{
    /// <summary>
    /// The row copied for each expression: its toggle is "shown", its InputField the name.
    /// </summary>
    public Toggle itemTemplate;
    public Button btnSave;
    public Button btnExit;

    /// <summary>
    /// False while there are edits that are not saved.
    /// </summary>
    public bool completed;

    private readonly List<GameObject> rows = new List<GameObject>();

    private void Awake()
    {
        itemTemplate.gameObject.SetActive(false);
        btnSave.onClick.AddListener(OnSaveClick);
        btnExit.onClick.AddListener(OnExitClick);
    }

    private void OnEnable()
    {
        completed = true;
        CreateRows();
    }

    private void OnDisable()
    {
        ClearRows();
    }

    private void CreateRows()
    {
        ClearRows();
        CustomRole role = CustomRoleData.data.FindRole(SceneData.data.cache.roleIndex);
        if (role == null)
        {
            return;
        }
        for (int i = 0; i < role.shouhuiExps.Count; i++)
        {
            int expIndex = i;
            ShouhuiExp exp = role.shouhuiExps[i];
            Toggle row = Instantiate(itemTemplate, itemTemplate.transform.parent);
            row.name = exp.name;
            row.gameObject.SetActive(true);
            row.SetIsOnWithoutNotify(exp.isShow);
            row.onValueChanged.AddListener(isOn =>
            {
                exp.isShow = isOn;
                completed = false;
            });
            InputField inputName = row.GetComponentInChildren<InputField>(true);
            inputName.text = exp.name;
            inputName.onEndEdit.AddListener(value =>
            {
                // An empty name keeps the old one.
                if (!string.IsNullOrEmpty(value) && value != exp.name)
                {
                    exp.name = value;
                    completed = false;
                }
                inputName.SetTextWithoutNotify(exp.name);
            });
            EventListener.Get(row.gameObject).onLeftClick = e =>
            {
                CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
                {
                    Namespace = "AppMain",
                    className = "RoleExpManager",
                    MethodName = "PlayNumExp",
                    parameters = new CdMsg.FunParam[] { new CdMsg.FunParam() { IntValue = expIndex.ToString() } }
                });
            };
            rows.Add(row.gameObject);
        }
    }

    private void ClearRows()
    {
        foreach (var row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
    }

    private void OnSaveClick()
    {
        CustomRoleData.Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall() { Namespace = "AppMain", className = "CustomRoleData", MethodName = "Json2Instance" });
        completed = true;
        AppManager.Toast.NormalToast("保存成功", 2f);
        Facade.Instance.SendNotification(MessageList.show_editexp, false);
    }

    /// <summary>
    /// Closes the editor; with unsaved edits the user confirms first, and the edits are dropped (the role list is
    /// read again from its file).
    /// </summary>
    public void OnExitClick()
    {
        if (completed)
        {
            gameObject.SetActive(false);
            return;
        }
        messageBox_manager.getDoubleButton("退出编辑", "确定要退出编辑吗？", "确定", "继续编辑", delegate()
        {
            messageBox_manager.Close();
            CustomRoleData.Json2Instance();
            completed = true;
            gameObject.SetActive(false);
        }, delegate()
        {
            messageBox_manager.Close();
        }, true);
    }
}

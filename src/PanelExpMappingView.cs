using System.Collections.Generic;
using AppMain;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expression mapping of a VRM role (VRMRoleData.editingIndex): which of the model's own blend shapes each
/// captured expression drives. Left, the captured expressions (one per bsMapper slot, named by
/// Others/Animoji.txt); middle, the model's blend shapes (bsInfo, the pool); right, the blend shapes mapped to
/// the chosen expression with their range. The view shows the reference model beside the role while mapping
/// (RoleExpManager); the preview toggle drives the role with the edited mapping instead. Edits are made on a copy
/// of the role's config, which Save writes back.
/// </summary>
public class PanelExpMappingView : MonoBehaviour
{
    public Button btnExit;
    public Button btnSave;
    public Toggle tgPreview;
    public Text textCurExp;

    /// <summary>
    /// Row of a captured expression.
    /// </summary>
    public ExpMapperObj expTemplate;

    /// <summary>
    /// Row of one of the model's blend shapes; its setting button maps it to the chosen expression.
    /// </summary>
    public ExpMapperObjPool poolTemplate;

    /// <summary>
    /// Row of a blend shape mapped to the chosen expression.
    /// </summary>
    public ExpMapperObjSel selTemplate;

    /// <summary>
    /// False while there are edits that are not saved.
    /// </summary>
    public bool completed;

    private VRMRole role;
    private RuntimeConfig editConfig;
    private int curExpIndex = -1;

    private readonly List<GameObject> expRows = new List<GameObject>();
    private readonly List<GameObject> poolRows = new List<GameObject>();
    private readonly List<GameObject> selRows = new List<GameObject>();

    private void Awake()
    {
        expTemplate.gameObject.SetActive(false);
        poolTemplate.gameObject.SetActive(false);
        selTemplate.gameObject.SetActive(false);
        btnExit.onClick.AddListener(() => OnBtnExitClick());
        btnSave.onClick.AddListener(() =>
        {
            Save();
            Close();
        });
        tgPreview.onValueChanged.AddListener(isOn =>
        {
            SwitchMappingMode(!isOn);
        });
    }

    /// <summary>
    /// Opens the mapping of the role being edited.
    /// </summary>
    public void Init()
    {
        role = VRMRoleData.data.roles[VRMRoleData.editingIndex];
        editConfig = JsonUtility.FromJson<RuntimeConfig>(JsonUtility.ToJson(role.runtimeConfigInfo));
        completed = true;
        curExpIndex = -1;
        tgPreview.SetIsOnWithoutNotify(false);

        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleExpManager",
            MethodName = "ActiveExpMapping",
            parameters = new CdMsg.FunParam[]
            {
                new CdMsg.FunParam() { IntValue = VRMRoleData.editingIndex.ToString() },
                new CdMsg.FunParam() { StringValue = RoleType.VRM.ToString() },
            }
        });
        SwitchMappingMode(true);

        CreateExpRows();
        CreatePoolRows();
        SelectExp(editConfig.bsMapper.Count > 0 ? 0 : -1);
    }

    /// <summary>
    /// Leaves the mapping. isSwitch (the page is left for another): the edits are kept and the panel closes. Else
    /// the user confirms leaving without saving; cancelling with rollBack also restores the previous role choice.
    /// </summary>
    public void OnBtnExitClick(bool isSwitch = false, bool rollBack = false)
    {
        if (isSwitch)
        {
            Save();
            Close();
        }
        else if (completed)
        {
            Close();
        }
        else
        {
            messageBox_manager.getDoubleButton("取消匹配", "确定要退出编辑吗？", "确定", "继续编辑", delegate()
            {
                messageBox_manager.Close();
                Close();
            }, delegate()
            {
                if (rollBack)
                    Facade.Instance.SendNotification("rollback_lastroleindex");

                messageBox_manager.Close();
            }, true);
        }
    }

    /// <summary>
    /// Writes the edited mapping into the role and has the view reload the VRM roles.
    /// </summary>
    private void Save()
    {
        role.runtimeConfigInfo = editConfig;
        VRMRoleData.Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall() { Namespace = "AppMain", className = "VRMRoleData", MethodName = "Json2Instance" });
        completed = true;
        AppManager.Toast.NormalToast("保存成功", 2f);
    }

    private void Close()
    {
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall() { Namespace = "AppMain", className = "RoleExpManager", MethodName = "ExitExpMapping" });
        ClearRows(expRows);
        ClearRows(poolRows);
        ClearRows(selRows);
        completed = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Mapping mode shows the reference model; preview drives the role with the edited mapping.
    /// </summary>
    private void SwitchMappingMode(bool isMappingMode)
    {
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleExpManager",
            MethodName = "SwitchMappingMode",
            parameters = new CdMsg.FunParam[]
            {
                new CdMsg.FunParam() { objectValue = new CdMsg.ObjValue(editConfig, "RuntimeConfig", "AppMain") },
                new CdMsg.FunParam() { BoolValue = isMappingMode.ToString() },
            }
        });
    }

    private void CreateExpRows()
    {
        ClearRows(expRows);
        string[] expNames = TxtUtility.ReadTxtLine(FilePath.AssetsPath + "Others/Animoji.txt");
        for (int i = 0; i < editConfig.bsMapper.Count; i++)
        {
            int expIndex = i;
            ExpMapperObj row = Instantiate(expTemplate, expTemplate.transform.parent);
            row.gameObject.SetActive(true);
            row.textExp.text = GetExpName(expNames, i);
            row.btnSetting.onClick.AddListener(() => SelectExp(expIndex));
            row.btnPreivew.onClick.AddListener(() =>
            {
                // The reference model shows the captured expression; the role shows how it is mapped.
                PlayExp("PlayExpDefault", new CdMsg.FunParam() { IntValue = expIndex.ToString() });
                PlayExp("PlayExpRole", new CdMsg.FunParam() { objectValue = new CdMsg.ObjValue(editConfig.bsMapper[expIndex], "BSMapperList", "AppMain") });
            });
            expRows.Add(row.gameObject);
        }
    }

    /// <summary>
    /// The expression's name: the second word of its line in Animoji.txt (e.g. "EyeBlinkLeft").
    /// </summary>
    private static string GetExpName(string[] expNames, int index)
    {
        if (expNames != null && index < expNames.Length)
        {
            string[] words = expNames[index].Split(' ');
            if (words.Length >= 3)
            {
                return words[1];
            }
        }
        return (index + 1).ToString();
    }

    private void CreatePoolRows()
    {
        ClearRows(poolRows);
        foreach (var bs in editConfig.bsInfo)
        {
            ExpMapperObjPool row = Instantiate(poolTemplate, poolTemplate.transform.parent);
            row.gameObject.SetActive(true);
            row.OnPreviewClick = element =>
            {
                PlayExp("PlayExpRole", new CdMsg.FunParam() { objectValue = new CdMsg.ObjValue(element, "BsQudongElement", "AppMain") });
            };
            row.OnSettingClick = AddMapMeta;
            row.Init(bs);
            poolRows.Add(row.gameObject);
        }
    }

    private void SelectExp(int expIndex)
    {
        curExpIndex = expIndex;
        ClearRows(selRows);
        if (expIndex < 0)
        {
            textCurExp.text = "";
            return;
        }
        textCurExp.text = expRows[expIndex].GetComponent<ExpMapperObj>().textExp.text;
        foreach (var mapMeta in editConfig.bsMapper[expIndex].mapMetas)
        {
            ExpMapperObjSel row = Instantiate(selTemplate, selTemplate.transform.parent);
            row.gameObject.SetActive(true);
            row.OnPreviewClick = meta =>
            {
                PlayExp("PlayExpRole", new CdMsg.FunParam() { objectValue = new CdMsg.ObjValue(meta, "BSMapMeta", "AppMain") });
            };
            row.OnDeleteClick = RemoveMapMeta;
            row.Init(mapMeta);
            row.inputMin.onEndEdit.AddListener(v => completed = false);
            row.inputMax.onEndEdit.AddListener(v => completed = false);
            selRows.Add(row.gameObject);
        }
    }

    /// <summary>
    /// Maps the blend shape to the chosen expression, once.
    /// </summary>
    private void AddMapMeta(BsQudongElement bs)
    {
        if (curExpIndex < 0)
        {
            return;
        }
        List<BSMapMeta> mapMetas = editConfig.bsMapper[curExpIndex].mapMetas;
        if (mapMetas.Exists(f => f.index == bs.index))
        {
            return;
        }
        mapMetas.Add(new BSMapMeta(bs));
        completed = false;
        SelectExp(curExpIndex);
    }

    private void RemoveMapMeta(BSMapMeta mapMeta)
    {
        editConfig.bsMapper[curExpIndex].mapMetas.Remove(mapMeta);
        completed = false;
        SelectExp(curExpIndex);
    }

    private static void PlayExp(string method, CdMsg.FunParam param)
    {
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleExpManager",
            MethodName = method,
            parameters = new CdMsg.FunParam[] { param }
        });
    }

    private static void ClearRows(List<GameObject> rows)
    {
        foreach (var row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
    }
}

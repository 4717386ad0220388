/*
 * Edits the physics value of the role being edited through one slider, previewing each change and
 * storing it later. OnEnable caches the editing index and a starting value: the role's physics, or
 * the default when the index is -1. It enables the controls only if that role uses physics and
 * subscribes to slider changes only when a role is being edited. Each change sends the value as a
 * string to RoleManager.Live2DPhysicsApply. CheckAndSaveData runs on disable and on demand. When
 * the value moved from the cached start, it writes the value to the cached role, persists JSON,
 * requests a reload and sends modify_live2dParam with the role id.
 */
using AppMain;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Live2DPhysicsView : MonoBehaviour
{
    public Button retrieve;
    public SliderInputField slider;

    private float _physicsVal 
    {
        get;
        set;
    }
    
    public RectTransform panel;
    public RectTransform disableHint;
    /// <summary>
    /// Index captured at enable; CheckAndSaveData writes to this role even if editingIndex changes
    /// while the panel is open.
    /// </summary>
    private int _indexCache;
    /// <summary>
    /// Starting value, used as the baseline that decides whether anything is saved.
    /// </summary>
    private float _physicsCache;

    /// <summary>
    /// When no role is being edited, the index is -1 and the controls are disabled, and the default
    /// physics value is shown instead.
    /// </summary>
    private void OnEnable()
    {
        bool flag = false;
        if (Live2DRoleData.editingIndex != -1)
        {
            // A role with usePhysics false gets disabled controls, yet its listener is still
            // attached below because the index is not -1.
            flag = Live2DRoleData.data.roles[Live2DRoleData.editingIndex].usePhysics;
        }

        slider.slider.interactable = flag;
        retrieve.interactable = flag;
        disableHint.gameObject.SetActive(!flag);

        _indexCache = Live2DRoleData.editingIndex;
        _physicsCache = _indexCache != -1
            ? Live2DRoleData.data.roles[_indexCache].physics
            : Live2DRoleData.GetDefaultPhysics();
        
        retrieve.onClick.AddListener(SetToDefault);
        // The slider is set after its listener is added, so opening the panel also sends the
        // current physics value once to the renderer; with no role being edited nothing is sent.
        _physicsVal = _physicsCache;
        
        if (_indexCache != -1)
        {
            slider.slider.onValueChanged.AddListener(OnValueChanged);
        }
        slider.SetValue(_physicsVal);
    }
    
    private void SetToDefault()
    {
        // Only moves the slider; _physicsVal and the preview follow from OnValueChanged if the
        // slider raises a change event.
        slider.SetValue(Live2DRoleData.GetDefaultPhysics());
    }
    
    private void OnValueChanged(float val)
    {
        // Reads the value back from the field instead of using the event argument.
        _physicsVal = slider.GetValue();
        
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "Live2DPhysicsApply",
            parameters = new CdMsg.FunParam[]
            {
                new CdMsg.FunParam()
                {
                    // Sent as text via float.ToString(), which formats with the current culture.
                    FloatValue = _physicsVal.ToString()
                }
            }
        });
    }
    
    public void CheckAndSaveData()
    {
        // Differences up to 0.000001 count as unchanged, e.g. cache 0.5 and value 0.5 save
        // nothing. With no role being edited no listener updates _physicsVal, so it equals the
        // cache and this branch is skipped.
        if (Mathf.Abs(_physicsCache - _physicsVal) > 0.000001f)
        {
            var role = Live2DRoleData.data.roles[_indexCache];
            role.physics = _physicsVal;
            
            Live2DRoleData.Instance2Json();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "Live2DRoleData",
                MethodName = "Json2Instance"
            });
            
            // Sent after the reload request, carrying the id of the role just modified.
            Facade.Instance.SendNotification("modify_live2dParam", role.id);
        }
    }
    
    private void OnDisable()
    {
        CheckAndSaveData();
        
        retrieve.onClick.RemoveAllListeners();
        // Clears all slider listeners, including the case where none was added.
        slider.slider.onValueChanged.RemoveAllListeners();
    }
}

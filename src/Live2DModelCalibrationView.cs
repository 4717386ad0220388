/*
 * Lets the user tune six face-drive calibration values (eyes, brows, mouth) with sliders. Each
 * change is previewed, and the result is stored in the shared role data when the panel is disabled
 * or saved. OnEnable loads the stored settings into the sliders and into a private working copy,
 * then subscribes to the sliders. Every slider change rebuilds the working copy from all six
 * sliders and sends it through CdMsg.ProcessSender as a call to RoleManager.Live2DCalibrateModel.
 * CheckAndSaveData copies the working copy into the stored settings only when they differ, writes
 * them to JSON and sends a Json2Instance call. OnDisable saves first and then unsubscribes.
 */
using System;
using System.Data;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Live2DModelCalibrationView : MonoBehaviour
{
    /// <summary>
    /// Working copy that the sliders edit; the stored settings stay untouched until
    /// CheckAndSaveData compares against it and copies it across.
    /// </summary>
    private AppMain.DriveSettings _localSettings = new AppMain.DriveSettings();
    
    public Button retrieve;
    public SliderInputField eyeLeft;
    public SliderInputField eyeRight;
    public SliderInputField browLeft;
    public SliderInputField browRight;
    public SliderInputField mouthY;
    public SliderInputField mouthX;
    public RectTransform panel;

    private void OnEnable()
    {
        retrieve.onClick.AddListener(SetToDefault);
        
        var data = AppMain.Live2DRoleData.data.settings;
        // The sliders are filled before the value-changed listeners are added below, so any change
        // event raised while loading reaches no OnValueChanged.
        SetSlider(data);
        
        // Copies into the separately constructed working object rather than sharing the stored
        // reference, so the assignments in UpdateLocalData never alter the stored settings
        // directly.
        _localSettings.DeepCopy(AppMain.Live2DRoleData.data.settings);

        eyeLeft.slider.onValueChanged.AddListener(OnValueChanged);
        eyeRight.slider.onValueChanged.AddListener(OnValueChanged);
        browLeft.slider.onValueChanged.AddListener(OnValueChanged);
        browRight.slider.onValueChanged.AddListener(OnValueChanged);
        mouthY.slider.onValueChanged.AddListener(OnValueChanged);
        mouthX.slider.onValueChanged.AddListener(OnValueChanged);

        // Overwrites whatever the inspector assigned with the second child of this transform; the
        // cast gives null if that child is not a RectTransform.
        panel = transform.GetChild(1) as RectTransform;
    }

    private void SetSlider(AppMain.DriveSettings data)
    {
        eyeLeft.SetValue(data.eyeLeft);
        eyeRight.SetValue(data.eyeRight);
        browLeft.SetValue(data.browLeft);
        browRight.SetValue(data.browRight);
        mouthX.SetValue(data.mouthX);
        mouthY.SetValue(data.mouthY);
    }

    /// <summary>
    /// Shows the values of a freshly constructed DriveSettings and makes them the working copy;
    /// nothing is stored until CheckAndSaveData runs.
    /// </summary>
    private void SetToDefault()
    {
        AppMain.DriveSettings df = new AppMain.DriveSettings();
        SetSlider(df);
        _localSettings.DeepCopy(df);
    }

    /// <summary>
    /// Reads all six sliders, not just the one that moved, which lets a single handler serve every
    /// slider.
    /// </summary>
    void UpdateLocalData()
    {
        _localSettings.eyeLeft = eyeLeft.GetValue();
        _localSettings.eyeRight = eyeRight.GetValue();
        _localSettings.browLeft = browLeft.GetValue();
        _localSettings.browRight = browRight.GetValue();
        _localSettings.mouthX = mouthX.GetValue();
        _localSettings.mouthY = mouthY.GetValue();
    }

    /// <summary>
    /// The float argument is ignored; the whole working copy is sent, tagged with type name
    /// DriveSettings and namespace AppMain.
    /// </summary>
    private void OnValueChanged(float val)
    {
        UpdateLocalData();
        
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "RoleManager",
            MethodName = "Live2DCalibrateModel",
            parameters = new CdMsg.FunParam[]
            {
                new CdMsg.FunParam()
                {
                    objectValue = new CdMsg.ObjValue(_localSettings, "DriveSettings", "AppMain")
                }
            }
        });
    }
    
    /// <summary>
    /// Change is detected with DriveSettings.Equals; when equal, no copy, JSON write or reload call
    /// happens. The order is: update in memory, persist, then request the reload.
    /// </summary>
    public void CheckAndSaveData()
    {
        if (!AppMain.Live2DRoleData.data.settings.Equals(_localSettings))
        {
            AppMain.Live2DRoleData.data.settings.DeepCopy(_localSettings);
            
            AppMain.Live2DRoleData.Instance2Json();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "Live2DRoleData",
                MethodName = "Json2Instance"
            });
        }
    }
    
    private void OnDisable()
    {
        // Saving runs on every disable, so any path that deactivates this object stores pending
        // edits.
        CheckAndSaveData();
        
        // RemoveAllListeners clears every listener on the button, not only SetToDefault.
        retrieve.onClick.RemoveAllListeners();
        eyeLeft.slider.onValueChanged.RemoveListener(OnValueChanged);
        eyeRight.slider.onValueChanged.RemoveListener(OnValueChanged);
        browLeft.slider.onValueChanged.RemoveListener(OnValueChanged);
        browRight.slider.onValueChanged.RemoveListener(OnValueChanged);
        mouthY.slider.onValueChanged.RemoveListener(OnValueChanged);
        mouthX.slider.onValueChanged.RemoveListener(OnValueChanged);
    }
}

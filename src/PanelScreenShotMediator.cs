using System.Collections.Generic;
using CdMsg;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screenshot and recording panel (the settings' second tab): shows or hides it on show_screenShot. Its
/// btnScreenShot asks the view process's ScreenShotManager for a screenshot into SettingData.ScreenShotPath; its
/// tgRecord starts a recording into SettingData.RecordPath when switched on and ends it when switched off.
/// enable_record, the view's answer whether recording can run, makes the record switch usable or not.
/// </summary>
public class PanelScreenShotMediator : Mediator
{
    public new const string NAME = "PanelScreenShotMediator";

    private GameObject panel;
    private Button btnScreenShot;
    private Toggle tgRecord;

    public PanelScreenShotMediator(System.Object viewComponent) : base(NAME, viewComponent)
    {
        panel = (GameObject)ViewComponent;
        btnScreenShot = panel.transform.Find("btnScreenShot").GetComponent<Button>();
        tgRecord = panel.transform.Find("tgRecord").GetComponent<Toggle>();
        btnScreenShot.onClick.AddListener(OnScreenShot);
        tgRecord.onValueChanged.AddListener(OnRecord);
    }

    private void OnScreenShot()
    {
        ProcessSender.Instance.DoProcessCall(new FunCall()
        {
            Namespace = "AppMain",
            className = "ScreenShotManager",
            MethodName = "ScreenShot",
            parameters = new FunParam[] {
                new FunParam() { StringValue = AppMain.SettingData.ScreenShotPath },
            }
        });
    }

    private void OnRecord(bool isOn)
    {
        if (isOn)
        {
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "AppMain",
                className = "ScreenShotManager",
                MethodName = "ScreenRecordStart",
                parameters = new FunParam[] {
                    new FunParam() { StringValue = AppMain.SettingData.RecordPath },
                }
            });
        }
        else
        {
            ProcessSender.Instance.DoProcessCall(new FunCall()
            {
                Namespace = "AppMain",
                className = "ScreenShotManager",
                MethodName = "ScreenRecordEnd",
            });
        }
    }

    public override void HandleNotification(INotification notification)
    {
        if (notification.Name == "show_screenShot")
        {
            panel.SetActive((bool)notification.Body);
        }
        else if (notification.Name == "enable_record")
        {
            tgRecord.interactable = (bool)notification.Body;
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        var list = new List<string>();
        list.Add("show_screenShot");
        list.Add("enable_record");
        return list;
    }
}

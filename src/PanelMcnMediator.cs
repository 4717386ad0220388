/*
 * Lets the user pick a .txt file in a Windows open-file dialog and keeps its full path. Play and
 * stop send calls through CdMsg.ProcessSender to "PelsaNiaHandler", and play carries the path.
 * "show_mcn" shows or hides the view and, when showing, also requests the hotkey display.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

public class PanelMcnMediator : Mediator
{
    public const string NAME = "PanelMcnMediator";
    PanelMcnView View;

    /// <summary>
    /// Full path of the chosen file; it stays empty until a dialog succeeds, and while empty, play
    /// and stop do nothing.
    /// </summary>
    string path;
    public PanelMcnMediator(object viewComponent) : base(NAME, viewComponent)
    {
        if(ViewComponent != null)
        {
            View = ((GameObject)ViewComponent).GetComponent<PanelMcnView>();
        }

        View.btnSelectFile.onClick.AddListener(OnClickSelectFile);
        View.btnPlay.onClick.AddListener(OnPlayClick);
        View.btnStop.onClick.AddListener(OnStopClick);
    }

    private void OnClickSelectFile()
    {
        OpenFileName ofn = new OpenFileName();


        // The struct must report its own marshalled size before the dialog is shown.
        ofn.structSize = Marshal.SizeOf(ofn);

        // Null characters separate the display name from the pattern, and a double null ends the
        // list.
        ofn.filter = "txt(*.txt)\0*.txt\0\0";

        
        // A buffer of 256 null characters receives the chosen path, and maxFile gives its
        // capacity.
        ofn.file = new string(new char[256]);

        ofn.maxFile = ofn.file.Length;

        ofn.fileTitle = new string(new char[64]);

        ofn.maxFileTitle = ofn.fileTitle.Length;



        //UNITY路径默认 斜杠， windows 反斜杠
        ofn.initialDir = FilePath.AssetsPath.Replace('/', '\\');

        //以下2个标签用于控制选择文件窗口的选项
        //OFN_EXPLORER | OFN_FILEMUSTEXIST | OFN_PATHMUSTEXIST | OFN_NOCHANGEDIR
        //0x00080000 | 0x00001000 | 0x00000800 | 0x00000008

        ofn.flags = 0x00000008 | 0x00001000 | 0x00080000 | 0x00000800;


        //windows文件选择
        if (LocalDialog.ShowDialog(ofn, DialogType.Open, false))
        {
            path = ofn.file;
            // The input field shows only the file name, while path keeps the full path.
            View.inputFile.text = ofn.fileTitle;
        }
    }

    public void OnPlayClick()
    {
        if (!string.IsNullOrEmpty(path))
        {
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "PelsaNia",
                className = "PelsaNiaHandler",
                MethodName = "PlayMcnData",
                parameters = new CdMsg.FunParam[] {
                    new CdMsg.FunParam() { StringValue = path}
                }
            });
        }

    }

    public void OnStopClick()
    {
        // Stop is sent only after a file has been chosen, although the call carries no parameters.
        if (!string.IsNullOrEmpty(path))
        {
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "PelsaNia",
                className = "PelsaNiaHandler",
                MethodName = "StopMcnData"
            });
        }

    }

    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        switch (notification.Name)
        {
            case "show_mcn":
                bool isShow = (bool)notification.Body;
                View.gameObject.SetActive(isShow);
                // The hotkey display is requested only on show and is not hidden here.
                if (isShow) PureMVC.Patterns.Facade.Instance.SendNotification("show_hotkey", true);
                break;
        }
    }
    public override IList<string> ListNotificationInterests()
    {
        List<string> lstrNames = new List<string>();
        lstrNames.Add("show_mcn");
        return lstrNames;
    }

    public override void OnRegister()
    {
    }
    public override void OnRemove()
    {
    }
}

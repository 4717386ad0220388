/*
 * Startup screen for the menu process. Awake records the start time, sets the split and menu flags
 * and checks the command line, and UploadDone later swaps the loading bar for the image.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;

/*
启动引导界面，下载资源成功后，再进入主界面
 */

using BI;

public class LoadingSceneUI : MonoBehaviour
{
    public Text text;
    public Image image;
    public GameObject loadingBar;
    private float awakeTime;

    private string channel;

    private static LoadingSceneUI instance;
    /// <summary>
    /// Found lazily and cached; null when no active LoadingSceneUI is loaded.
    /// </summary>
    public static LoadingSceneUI GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<LoadingSceneUI>();
        }
        return instance;
    }
    // Use this for initialization
    void Awake()
    {
        awakeTime = Time.realtimeSinceStartup;
        HttpHelper.SetValidation();
        GameUtils.SetWantToQuit(true);
        Config.GlobalOtherConfig.IsSplit = true;
        Config.GlobalOtherConfig.IsSplitMenu = true;
        CheckStart();

    }

    private void CheckStart()
    {
        bool isValidUser = CheckCmdArgs();
        text.gameObject.SetActive(!isValidUser);
        UnityEngine.Debug.Log("LoadingSceneUI Start:true");

        if (isValidUser)
        {
            if (AppVar.IsNewPriveniaLive)
            {
                WindowsTools.HideTaskBar(WindowsTools.ThisWnd);
            }
        }
        else
        {
            text.text = "请登录后使用此软件!";
        }
    }

    private bool CheckCmdArgs()
    {
        string cmdLine = System.Environment.CommandLine;
        string[] args = System.Environment.GetCommandLineArgs();
        bool isValidLogin = false;

        for (int i = 0; i < args.Length; i++)
        {
            UnityEngine.Debug.Log("CommandLineArgs args :" + i + ":" + args[i]);
        }

        // args[0] is the executable path, args[1] must parse as true (bool.TryParse ignores case),
        // and an optional args[2] is compared case-insensitively with the two channel names. "app
        // True x" passes with no channel flag set; "app false", or a missing args[1], fails.
        if (args.Length >= 2 && bool.TryParse(args[1], out isValidLogin) && isValidLogin)
        {
            if (args.Length >= 3)
            {
                channel = args[2];
                if (channel.ToLower().Equals("acfunlive"))
                {
                    AppVar.IsFentaroLive = true;
                }
                else if (channel.ToLower().Equals("kwailive"))
                {
                    AppVar.IsNewPriveniaLive = true;
                }
            }
            return true;
        }
        else
        {
            UnityEngine.Debug.LogError("Command line args error.");
            return false;
        }
    }

    public void UploadDone(bool isOk)
    {
        image.gameObject.SetActive(isOk);
        loadingBar.SetActive(!isOk);
        // The launch duration is in seconds since Awake, unaffected by time scale, and is logged
        // only when isOk is false.
        if (!isOk)
        {
            BILog.Instance().LogEvent_LAUNCH_DURATION(Time.realtimeSinceStartup - awakeTime);
        }
    }

}

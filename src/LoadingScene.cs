using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Diagnostics;

/// <summary>
/// Startup scene for the view process. It validates the launch arguments and, for the fentaro and
/// privenia channels, starts the companion menu executable.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    public Text text;
    public Image image;

    private string channel;

    // Use this for initialization
    void Awake()
    {
        // Validation is set up before any other step, so later HTTP calls go through it.
        HttpHelper.SetValidation();
        Config.GlobalOtherConfig.IsSplit = true;
        Config.GlobalOtherConfig.IsSplitView = true;
        CheckStart();
    }

    private void CheckStart()
    {
        bool isValidUser = CheckCmdArgs();

        image.gameObject.SetActive(isValidUser);
        text.gameObject.SetActive(!isValidUser);

        UnityEngine.Debug.Log("LoadingSceneUI Start:true");

        if (isValidUser)
        {

            // Only the two recognised channels start the menu process; any other channel value is
            // still accepted as a valid login.
            if (AppVar.IsFentaroLive || AppVar.IsNewPriveniaLive)
            {
                StartProcess();
            }
              

            if (AppVar.IsNewPriveniaLive)
            {
                // For the privenia channel the window is hidden and removed from the taskbar, so only
                // the host shows it.
                WindowsTools.HideWindow(1280, 720);
                WindowsTools.HideTaskBar(WindowsTools.ThisWnd);
            }
        }
        else
        {
            text.text = "请登录后使用此软件!";
        }
    }

    /// <summary>
    /// Expects args[1] to be "true", case-insensitive through bool.TryParse, and an optional
    /// args[2] naming the channel. Anything else, including no arguments, counts as not logged in.
    /// </summary>
    private bool CheckCmdArgs()
    {
        channel = "";
        string cmdLine = System.Environment.CommandLine;
        string[] args = System.Environment.GetCommandLineArgs();
        bool isValidLogin = false;

        for (int i = 0; i < args.Length; i++)
        {
          UnityEngine.Debug.Log("CommandLineArgs args :" + i + ":" + args[i]);
        }

        // A value of "false" parses successfully but still fails the check, because isValidLogin
        // must also be true.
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

    private void StartProcess()
    {
        // The first ".." joins the data folder's name, so this climbs two directories, from
        // <install>/<view>/<view>_Data to <install>, and switches to forward slashes. The
        // executable path becomes <install>/FentaRoVirtualMenu/FentaRoVirtualMenu.exe.
        string installDir = new DirectoryInfo(Application.dataPath + @"..\..\..\").FullName.Replace(@"\", "/");
        string proceName= "FentaRoVirtualMenu";
        string path = string.Format("{0}{1}/{1}.exe", installDir, proceName);
        try
        {
            UnityEngine.Debug.Log(path + " " + "true" + " " + channel);
            //配置参数启动（无界面启动）
            Process.Start(path, "true" + " " + channel);
        }
        catch (Exception e)
        {
            // A failed launch is only logged, and the scene continues without the menu process.
            UnityEngine.Debug.Log("启动遇到错误:" + e.Message);
        }
    }

}

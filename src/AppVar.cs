/*
 * Holds app-wide settings in one static class. The constants fix window and process names, the
 * pixel sizes of the main window, toolbar window and title bar, and the default 16:9 aspect. The
 * public static fields below hold flags, screen size and scale values that any code can read and
 * reassign at runtime.
 */
using UnityEngine;

public class AppVar
{
    public const string LauncherName = "FentaRoVirtualTool";
    public const string MainName = "FentaRoVirtualView";
    public const string UIName = "FentaRoVirtualMenu";
    public const string UpdateTool = "../update.exe";
    public const string MainNameShow = "AcFun面捕助手";
    public const string UINameShow = "AcFun面捕助手工具栏";
    public const int UIWidth = 448;
    public const int UIHeight = 720;
    public const int MainWidth = 1280;
    public const int MainHeight = 720;
    public const int OffsetWidth = 0;
    public const int OffsetHeight = 0;
    public const int TitleHeight = 36;
    public const float MainDefAspect = 1.7777778f;//1280/720
    public const string PriveniaLiveName = "PriveniaLiveForPriveniaYTechVirtualTool_7075BDC8-641D-4623-A893-F0FB31DD6A6B";
    public const string PriveniaLiveClassName = "PriveniaLiveMessageWndClass";
    public const string UnityClassName = "UnityWndClass";
    public const bool IsPriveniaLive = false;
    public static bool IsNewUser = false;
    public static bool IsNewPriveniaLive = false;
    public static bool IsFentaroLive = false;
    /// <summary>
    /// Unlike the constants above these are plain static fields, so the values here are only
    /// starting defaults.
    /// </summary>
    public static int screenWidth = 1720;
    public static int screenHeight = 960;
    public static float appScale = 1.25f;
    public static float scaleRate = 1;
}

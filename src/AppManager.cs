/*
 * Acts as an app-wide service locator that lives across scene loads. Awake stores the instance in
 * a static field and then runs the Init steps in a fixed order. Some steps fetch a manager
 * component from this GameObject or its children and throw if it is absent. Others create a plain
 * object with new. The static properties hand those managers to any caller and throw
 * InvalidOperationException only when no instance has been stored. The class can also quit the
 * application and start an asynchronous load of the LiveToolUI scene.
 */
using ConfigurationAsset;
using System;
using UnityEngine;
 
using UnityEngine.SceneManagement;

public class AppManager : MonoBehaviour
{
    /// <summary>
    /// Set at the start of Awake and read by every static property below. It is null until Awake
    /// runs, so a lookup made before that, for example from another object's Awake that runs first,
    /// throws.
    /// </summary>
    public static AppManager appAppManager;

    private void Awake()
    {
        // Assigned before any Init step, so if a later step throws, the properties stop throwing
        // but return null for every manager not yet set.
        appAppManager = this;
        // Steps run top to bottom, and a throw leaves the method at once, so every later step and
        // the DontDestroyOnLoad call are skipped; keep this in mind when reordering or adding a
        // step.
        InitAppVersion();
        InitForceUpdateManager();
        InitBI();
        InitBugReport();
        InitFsm();
        InitMDManager();
        InitCustomHumanManager();
        InitDefaultRoleDownloadManager();
        InitGiftManager();
        InitAppSceneDownloadManager();
        InitTalkingHeadManager();
        InitToastManager();
        InitMocapInstallManager();

        // Keeps the object alive across scene loads such as LoadLiveToolUIScene. Without it, a
        // Single-mode load would destroy the object, and Unity's overloaded null check would then
        // make every property throw.
        DontDestroyOnLoad(this);
    }
    private ObsaTo.MDManager m_MDManager;
    private ObsaTo.OtherDownloadManger m_OtherManager;
    private TalkingHeadManager m_TalkingHeadManager;
    private ToastManager m_ToastManager;
    private JYCommon.FsmManager m_Fsm;
    private ForceUpdate.ForceUpdateManager m_ForceUpdateManager;
    private ObsaTo.AppVersionManager m_AppVersion;
    private BIManager m_Bi;
    private CustomHuman.CustomHumanManager m_CustomHumanManager;
    private CustomHuman.CustomHumanDownloadManager m_CustomHumanDownloadManager;
    private AppMain.DefaultRoleDownloadManager m_DefaultRoleDownloadManager;
    private Gift.GiftDownloadManager m_GiftDownloadManager;
    private Gift.GiftManager m_GiftManager;
    private AppSceneDownloadManager m_AppSceneDownloadManager;
    private MocapInstallManager m_MocapInstallManager;
    /// <summary>
    /// Like each property below, this checks only that the instance exists, not the field, so a
    /// manager whose Init step never ran comes back as null.
    /// </summary>
    public static ObsaTo.MDManager MDManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_MDManager;
        }
    }
    public static ObsaTo.OtherDownloadManger OtherDownload
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_OtherManager;
        }
    }
    public static TalkingHeadManager TalkingHead
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_TalkingHeadManager;
        }
    }
    public static ToastManager Toast
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_ToastManager;
        }
    }
    public static JYCommon.FsmManager Fsm
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_Fsm;
        }
    }
    public static ForceUpdate.ForceUpdateManager ForceUpdateManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.d");
            }

            return appAppManager.m_ForceUpdateManager;
        }
    }
    public static ObsaTo.AppVersionManager AppVersion
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_AppVersion;
        }
    }

    public static BIManager BI
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_Bi;
        }
    }

    public static CustomHuman.CustomHumanManager CustomHumanManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_CustomHumanManager;
        }
    }

    public static CustomHuman.CustomHumanDownloadManager CustomHumanDownloadManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_CustomHumanDownloadManager;
        }
    }

    public static AppMain.DefaultRoleDownloadManager DefaultRoleDownloadManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_DefaultRoleDownloadManager;
        }
    }

    public static Gift.GiftDownloadManager GiftDownloadManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_GiftDownloadManager;
        }
    }

    public static Gift.GiftManager GiftManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_GiftManager;
        }
    }

    public static AppSceneDownloadManager AppSceneDownloadManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_AppSceneDownloadManager;
        }
    }

    public static MocapInstallManager MocapInstallManager
    {
        get
        {
            if (appAppManager == null)
            {
                throw new InvalidOperationException("Game manager instance doesn't exist.");
            }

            return appAppManager.m_MocapInstallManager;
        }
    }

    void InitMDManager()
    {
        // GetComponentInChildren searches this GameObject first, then its descendants, and returns
        // the first match. Inactive objects are skipped by default, so a manager on a disabled
        // child counts as missing and the throw below fires.
        m_MDManager = GetComponentInChildren<ObsaTo.MDManager>();
        if (m_MDManager == null)
        {

            throw new NullReferenceException(
                "You don't have a MDManager along with the game manager.");
        }
        // Looked up only after MDManager was found, so a missing MDManager also leaves this field
        // null.
        m_OtherManager = GetComponentInChildren<ObsaTo.OtherDownloadManger>();
        if (m_OtherManager == null)
        {
            throw new NullReferenceException(
                "You don't have a OtherDownloadManger along with the game manager.");
        }
    }
    void InitForceUpdateManager()
    {
        // Created with new rather than looked up, so this step has no missing-component check.
        m_ForceUpdateManager = new ForceUpdate.ForceUpdateManager();
    }

    /// <summary>
    /// Runs first in Awake, before any other manager is looked up.
    /// </summary>
    void InitAppVersion()
    {
        m_AppVersion = GetComponentInChildren<ObsaTo.AppVersionManager>();
        if (m_AppVersion == null)
        {
            throw new NullReferenceException(
                "You don't have a AppVersionManager along with the game manager.");

        }
    }
    void InitBI()
    {
        m_Bi = GetComponentInChildren<BIManager>();
        if (m_Bi == null)
        {
            throw new NullReferenceException(
                "You don't have a BIManager along with the game manager.");

        }
    }
    void InitBugReport()
    {
    }
    void InitFsm()
    {
        m_Fsm = GetComponentInChildren<JYCommon.FsmManager>();
        if (m_Fsm == null)
        {
            throw new NullReferenceException(
                "You don't have a FSM component along with the game manager.");
        }

    }
    void InitCustomHumanManager()
    {
        m_CustomHumanManager = GetComponentInChildren<CustomHuman.CustomHumanManager>();
        if (m_CustomHumanManager == null)
        {
            throw new NullReferenceException(
                "You don't have a CustomHumanManager component along with the game manager.");
        }

        // Created only after the CustomHumanManager lookup succeeded; if that lookup throws, this
        // field stays null.
        m_CustomHumanDownloadManager = new CustomHuman.CustomHumanDownloadManager();
    }

    void InitDefaultRoleDownloadManager()
    {
        m_DefaultRoleDownloadManager = new AppMain.DefaultRoleDownloadManager();
    }

    void InitGiftManager()
    {
        // Created before the GiftManager lookup, so it is set even when that lookup throws.
        m_GiftDownloadManager = new Gift.GiftDownloadManager();
        m_GiftManager = GetComponentInChildren<Gift.GiftManager>();
        if (m_GiftManager == null)
        {
            throw new NullReferenceException(
                "You don't have a GiftManager component along with the game manager.");
        }
    }

    void InitAppSceneDownloadManager()
    {
        m_AppSceneDownloadManager = new AppSceneDownloadManager();
    }

    void InitTalkingHeadManager()
    {
        m_TalkingHeadManager = GetComponentInChildren<TalkingHeadManager>();
        if (m_TalkingHeadManager == null)
        {
            throw new NullReferenceException(
                "You don't have a TalkingHeadManager component along with the game manager.");
        }
    }

    void InitToastManager()
    {
        m_ToastManager = GetComponentInChildren<ToastManager>();
        if (m_ToastManager == null)
        {
            throw new NullReferenceException(
                "You don't have a ToastManager component along with the game manager.");
        }
    }
    void InitMocapInstallManager()
    {
        m_MocapInstallManager = new MocapInstallManager();
    }
    /// <summary>
    /// Application.Quit has no effect inside the Unity editor.
    /// </summary>
    public static void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// With only a name, LoadSceneAsync uses LoadSceneMode.Single and unloads the current scenes.
    /// The scene must be in the build settings, and the returned AsyncOperation is dropped, so
    /// callers cannot track the load.
    /// </summary>
    public void LoadLiveToolUIScene()
    {
        SceneManager.LoadSceneAsync("LiveToolUI");
    }
}

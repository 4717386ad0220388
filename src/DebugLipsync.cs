/*
 * Shows a debug panel for the lip-sync system, but only when a marker file exists. Awake creates
 * the panel and puts LipSyncHandler into debug mode. Start then loads every audio clip from an
 * asset bundle in StreamingAssets and looks up the UI. It then spreads the clips across pages of
 * buttons found under Layout_Main. Clicking a clip button plays that clip on an AudioSource taken
 * from the handler's processors. Every frame, Update picks that source again from the handler's
 * drive and audio modes and syncs the slider, time and mode text. Start depends on Awake having
 * created m_DebugDlgObj.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LipSync;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 口型驱动DEBUG专用
/// </summary>
public class DebugLipsync : MonoBehaviour
{
    /// <summary>
    /// Asset names from the bundle, in the same order as the clips added to m_AudioClips.
    /// </summary>
    public string[] m_Names;
    public string m_BundleFileName = "lipsync-debug-wav";
    public GameObject m_DebugDlgPrefab;
    public GameObject m_DebugDlgObj;
    public List<AudioClip> m_AudioClips = new List<AudioClip>();
    AudioSource m_AudioSource;

    // core UI
    private Button m_BtnPrePage;
    private Button m_BtnNextPage;
    private Button[] m_BtnGroup;
    private Text m_TxtAudioName;
    private Text m_TxtCurMode;
    private Text m_TxtCurPage;
    private Text m_TxtTimeStamp;
    private Text m_TxtAudioCount;

    private Slider m_Slider;
    private int m_CurPage = 0;
    /// <summary>
    /// Zero-based index of the last page, not a page count: 25 clips with 10 buttons gives
    /// ceil(2.5) - 1 = 2.
    /// </summary>
    private int m_TotalPageCount = 0;

    // drive select
    private Button m_Audio;
    private Button m_Mic;
    private Button m_Oculus;
    private Button m_FastApi;

    /// <summary>
    /// 获取组件
    /// </summary>
    /// <param name="debugDlg"></param>
    void GetUIComponent(GameObject debugDlg)
    {
        var panel = debugDlg.transform.GetChild(0);
        m_Slider = panel.Find("Slider").GetComponent<Slider>();
        m_TxtCurPage = panel.Find("Txt_CurPage").GetComponent<Text>();
        m_TxtAudioName = panel.Find("Txt_CurAudio").GetComponent<Text>();
        m_TxtCurMode = panel.Find("Txt_CurMode").GetComponent<Text>();
        m_TxtTimeStamp = panel.Find("Txt_TimeStamp").GetComponent<Text>();
        m_TxtAudioCount = panel.Find("Txt_AudioCount").GetComponent<Text>();

        m_BtnPrePage = panel.Find("Btn_PrePage").GetComponent<Button>();
        m_BtnNextPage = panel.Find("Btn_NextPage").GetComponent<Button>();
        // The number of buttons found here is the page size used for paging and for the index of
        // each page's first clip.
        m_BtnGroup = panel.Find("Layout_Main").GetComponentsInChildren<Button>();

        m_BtnPrePage.onClick.AddListener(OnBtnPrePage);
        m_BtnNextPage.onClick.AddListener(OnBtnNextPage);
        m_Slider.onValueChanged.AddListener(SeekTime);

        m_Audio = panel.Find("Btn_Audio").GetComponent<Button>();
        m_Mic = panel.Find("Btn_Mic").GetComponent<Button>();
        m_Oculus = panel.Find("Btn_Oculus").GetComponent<Button>();
        m_FastApi = panel.Find("Btn_FastApi").GetComponent<Button>();

        // These buttons only change the handler's modes; Update's UpdateAudioSource then switches
        // m_AudioSource to match.
        m_Audio.onClick.AddListener(() => { LipSyncHandler.GetInstance().m_AudioType = LipSyncHandler.AudioType.Audio; });
        m_Mic.onClick.AddListener(() => { LipSyncHandler.GetInstance().m_AudioType = LipSyncHandler.AudioType.Mic; });

        m_Oculus.onClick.AddListener(() => { LipSyncHandler.GetInstance().m_DriveType = LipSyncHandler.DriveType.Oculus; });
        m_FastApi.onClick.AddListener(() => { LipSyncHandler.GetInstance().m_DriveType = LipSyncHandler.DriveType.FastApi; });
    }

    private void OnBtnNextPage()
    {
        // Clamps to the last page index; SwitchPage runs even when the page did not change.
        if (m_CurPage < m_TotalPageCount)
            m_CurPage++;
        SwitchPage(m_CurPage);
    }

    private void OnBtnPrePage()
    {
        if (m_CurPage > 0)
            m_CurPage--;
        SwitchPage(m_CurPage);
    }

    /// <summary>
    /// 页翻转
    /// </summary>
    /// <param name="page"></param>
    void SwitchPage(int page)
    {
        // Shows one-based numbers, e.g. page index 0 of last index 2 reads "1 / 3".
        m_TxtCurPage.text = (m_CurPage + 1).ToString() + " / " + (m_TotalPageCount + 1).ToString();
        // First clip on a page is page times the button count, e.g. page 2 with 10 buttons starts
        // at clip 20.
        BindOnClickEvents(page * m_BtnGroup.Length);
        m_BtnPrePage.interactable = m_CurPage > 0;
        // With no clips the last index is -1, so both page buttons are disabled.
        m_BtnNextPage.interactable = m_CurPage < m_TotalPageCount;
    }

    /// <summary>
    /// 绑定点击事件
    /// </summary>
    /// <param name="id"></param>
    void BindOnClickEvents(int id)
    {
        for (var i = 0; i < m_BtnGroup.Length; i++)
        {
            var tempBtn = m_BtnGroup[i];
            // Clears the previous page's runtime listener so clicks do not stack handlers.
            tempBtn.onClick.RemoveAllListeners();
            // Buttons beyond the last clip are hidden, e.g. 5 visible on the last page of 25 clips
            // with 10 buttons.
            if (id >= m_AudioClips.Count)
            {
                tempBtn.gameObject.SetActive(false);
                continue;
            }
            // A per-iteration copy, so each lambda keeps its own clip index even though id is
            // incremented afterwards.
            var tempId = id;
            tempBtn.gameObject.SetActive(true);
            tempBtn.GetComponentInChildren<Text>().text = m_AudioClips[tempId].name;

            tempBtn.onClick.AddListener(() => { OnItemClick(tempId); });

            id++;
        }
    }

    void OnItemClick(int i)
    {
        m_TxtAudioName.text = "当前音频: " + m_AudioClips[i].name;
        m_AudioSource.clip = m_AudioClips[i];
        m_AudioSource.Play();
        // Rewinds the slider along with the newly started clip.
        m_Slider.value = 0.0f;
    }

    void SeekTime(float val)
    {
        if (m_AudioSource.clip == null) return;
        // A value of 1, the end of the slider, leaves the playback time unchanged.
        if (val < 1)
            m_AudioSource.time = val * m_AudioSource.clip.length;
    }

    void Awake()
    {
        // The marker file is checked separately in Awake, Start and Update, and the dialog is
        // created only if it existed at Awake.
        if (DebugLipsyncEnable())
        {
            m_DebugDlgObj = Instantiate(m_DebugDlgPrefab);
            LipSyncHandler.GetInstance().m_DebugMode = true;
        }
    }

    void Start()
    {
        if (DebugLipsyncEnable())
        {
            string filePath = Path.Combine(Application.streamingAssetsPath, m_BundleFileName);
            if (File.Exists(filePath))
            {
                // Each asset is loaded as an AudioClip in the bundle's name order.
                AssetBundle bundle = AssetBundle.LoadFromFile(filePath);
                m_Names = bundle.GetAllAssetNames();
                for (int i = 0; i < m_Names.Length; i++)
                {
                    AudioClip audio = bundle.LoadAsset<AudioClip>(m_Names[i]);
                    m_AudioClips.Add(audio);
                }
            }
            else
            {
                // When the bundle file is missing, the error text is shown and the clip list stays
                // empty; setup still continues, so every item button ends up hidden.
                m_DebugDlgObj.transform.GetChild(0).Find("Txt_Error").GetComponent<Text>().text =
                    "文件" + filePath + "不存在!\n\n请把" + m_BundleFileName + "文件放到" + Application.streamingAssetsPath + "下。";
            }

            // Processor 1 is the starting source; UpdateAudioSource later switches between
            // processors 1 and 3.
            m_AudioSource = LipSyncHandler.GetInstance().m_Processor[1].GetComponent<AudioSource>();
            m_AudioSource.loop = true;
            GetUIComponent(m_DebugDlgObj);

            m_TxtAudioCount.text = "音频数量: " + m_AudioClips.Count.ToString() + " 个";
            // Derived from the clip count and the page size found in GetUIComponent, so it must
            // run after that call.
            m_TotalPageCount = Mathf.CeilToInt((float)m_AudioClips.Count / (float)m_BtnGroup.Length) - 1;
            SwitchPage(m_CurPage);
        }
    }

    /// <summary>
    /// SDK内是否开启Debug模式
    /// </summary>
    /// <returns></returns>
    public static bool DebugLipsyncEnable()
    {
        // Checked on every call, including every frame from Update, so creating or removing the
        // marker file changes behaviour at runtime.
        return File.Exists(FilePath.DataPath + "/" + "LipsyncStaging.txt");
    }

    public string ConvertTime(float value)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(value);
        // Minutes:seconds, e.g. 75.4 s gives "1:15"; TimeSpan.Minutes excludes whole hours.
        return string.Format("{0}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }

    void Update()
    {
        if (DebugLipsyncEnable())
        {
            UpdateAudioSource();

            if (m_AudioSource.clip != null)
            {
                // Setting the slider here also fires SeekTime, which writes back the time the
                // slider was just computed from.
                m_Slider.value = m_AudioSource.time / m_AudioSource.clip.length;
                m_TxtTimeStamp.text = ConvertTime(m_AudioSource.time) + " / " + ConvertTime(m_AudioSource.clip.length);
            }
            m_TxtCurMode.text = string.Format("DriveEnable = {0}, DriveType = {1}, AudioType = {2} ",
                LipSyncHandler.GetInstance().m_DriveEnable.ToString(),
                LipSyncHandler.GetInstance().m_DriveType.ToString(),
                LipSyncHandler.GetInstance().m_AudioType.ToString());
        }
    }

    /// <summary>
    /// 更新音源
    /// </summary>
    void UpdateAudioSource()
    {
        LipSyncHandler handler = LipSyncHandler.GetInstance();
        // The source changes only in Audio mode; in Mic mode the last chosen source stays.
        if (handler.m_AudioType == LipSyncHandler.AudioType.Audio)
        {
            if (handler.m_DriveType == LipSyncHandler.DriveType.Oculus)
            {
                m_AudioSource = handler.m_Processor[1].GetComponent<AudioSource>();
            }
            else if (handler.m_DriveType == LipSyncHandler.DriveType.FastApi)
            {
                m_AudioSource = handler.m_Processor[3].GetComponent<AudioSource>();
            }
        }

        // Looping is reapplied every frame to whichever source is current.
        m_AudioSource.loop = true;
    }
}

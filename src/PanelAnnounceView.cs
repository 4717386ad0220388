/*
 * Drives the announcement panel. InitAnno fetches the announcement JSON once, creates one
 * AnnounceObj per entry under content, and compares the server version with the one cached in
 * SceneData to decide whether to open the panel by itself. The open and close buttons go through
 * "show_announce", so the mediator calls SetAnnounceShow. Closing after a new version shows a
 * TopBar toast for three seconds and marks the version read. A failed load shows an error block
 * whose reload button calls InitAnno again.
 */
using AppMain;
using GameLaunch;
using PureMVC.Patterns;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 此类仅为面板容器和逻辑交互
/// </summary>
public class PanelAnnounceView : MonoBehaviour
{
    //开关箭头
    public Button btnOpen;
    public Button btnClose;
    //显示区域
    public Transform content;
    public GameObject objContent;
    //新指引设置
    public GameObject objGuideBig;
    public GameObject objGuideNormal;
    public Button btnNewGuide2;
    public Button btnQus2;
    //异常提示
    public GameObject objError;
    public Button btnReload;

    AnnModel model;

    /// <summary>
    /// Set by CheckDiff when the server version is unread or newer than the cached one.
    /// </summary>
    bool isNew; //是否有新版本
    /// <summary>
    /// Limits the close toast to once per lifetime of this component.
    /// </summary>
    bool hasShow;//是否弹入Toast
    void Start()
    {
        //开关箭头
        btnOpen.onClick.AddListener(onOpen);
        btnClose.onClick.AddListener(onClose);

        //异常提示+重加载
        btnReload.onClick.AddListener(InitAnno);

        //新指引
        btnNewGuide2.onClick.AddListener(OnNewGuideClick);
        btnQus2.onClick.AddListener(OnQusClick);
    }

    private void onOpen()
    {
        Facade.Instance.SendNotification("show_announce", true);
    }

    private void onClose()
    {
        Facade.Instance.SendNotification("show_announce", false);
        Facade.Instance.SendNotification("enable_ShowCameraTips");
        //是否显示新版本
        if (isNew && !hasShow)
        {
            //TopBar弹出Toast提示
            if (TopBar.GetInstance() != null)
            {
                TopBar.GetInstance().AnnounceShowToast(true);
            }
            //3s后关闭Toast
            TimeDelaInvokeHelper.StartCountTime(3, () => 
            {
                if (TopBar.GetInstance() != null)
                {
                    TopBar.GetInstance().AnnounceShowToast(false);
                }
            });
            hasShow = true;
            //显示普通问题和更新的指引
            objGuideNormal.SetActive(true);
            if (SceneData.data != null && SceneData.data.cache != null)
            {
                SceneData.data.cache.annoVerRead = true;
                SceneData.SaveAndSync();
            }
        }
    }

    public void InitAnno()
    {
        // Only the first successful load creates entries. Later calls, such as each opening of the
        // panel, only mark the version read and save.
        if(model == null)
        {
            if (GetAnnoData())
            {
                CheckDiff();
                objError.SetActive(false);
            }
            else
            {
                objError.SetActive(true);
                Facade.Instance.SendNotification("enable_ShowCameraTips");
            }
        }
        else if (SceneData.data != null && SceneData.data.cache != null)
        {
            SceneData.data.cache.annoVerRead = true;
            SceneData.SaveAndSync();
        }
    }

    private bool GetAnnoData()
    {
        // The returned string is used straight away, so the request finishes before this method
        // goes on.
        string json = HttpHelper.GetAnnounce();
        Debug.Log("AnnoData:" + json);
        if (string.IsNullOrEmpty(json))
        {
            objError.SetActive(true);
        }
        else
        {
            GetAnnounceModel resModel = GetAnnounceModel.fromJson(json);
            // Any reply other than msg "OK" with data returns false and leaves model null, so
            // reload can try again.
            if (resModel.msg == "OK" && resModel.data != null)
            {
                model = resModel.data;
                InitAnnounce();
                return true;
            }
        }
        return false;
    }

    private void InitAnnounce()
    {
        if (model != null)
        {
            foreach (Announcement anno in model.data)
            {
                GameObject resObj = UILoadManager.get("SubPrefab/AnnounceObj");
                resObj.GetComponent<AnnounceObj>().InitObj(anno);
                // Passing false keeps the prefab's local layout under the content container.
                resObj.transform.SetParent(content, false);
            }
        }
    }

    /// <summary>
    /// 判断版本号是否一致
    /// </summary>
    private void CheckDiff()
    {

        if (model != null)
        {
            // Without cache data, the announcement always counts as new.
            if (SceneData.data == null || SceneData.data.cache == null)
            {
                isNew = true;
                SetGuideStyle(true);
            }
            else
            {
                // The guide is given true only when the cache has never read a version and still
                // holds version 0.
                SetGuideStyle(!SceneData.data.cache.annoVerRead && SceneData.data.cache.annoVer == 0);
                //版本号更大
                if (!SceneData.data.cache.annoVerRead
                    || model.version > SceneData.data.cache.annoVer)
                {
                    //更新版本信息
                    SceneData.data.cache.annoVer = model.version;
                    // Example: a cached version 3 marked read and a server version 4 store 4 as
                    // unread and set isNew. Version 4 read against server 4 changes nothing.
                    SceneData.data.cache.annoVerRead = false;
                    SceneData.SaveAndSync();
                    isNew = true;
                }
            }
        }

        if (isNew)
        {
            // Opening the panel calls InitAnno, which finds model set and marks this version read
            // again.
            SetAnnounceShow(true, false);
        }
        else
        {
            Facade.Instance.SendNotification("enable_ShowCameraTips");
        }
    }

    private void SetGuideStyle(bool isNew)
    {
        // The big guide is always hidden and the normal guide shown; isNew only decides whether
        // the panel opens.
        objGuideBig.SetActive(false);
        objGuideNormal.SetActive(true);
        if (isNew)
        {
            SetAnnounceShow(true, false);
        }
    }

    private void OnNewGuideClick()
    {
        ////临时链接
        System.Diagnostics.Process.Start("https://help.example/v/guide");
    }

    private void OnQusClick()
    {
        ////临时链接
        System.Diagnostics.Process.Start("https://help.example/a/faq");
    }

    public void SetAnnounceShow(bool isShow, bool isUserClick)
    {
        if (isUserClick)
            BI.BILog.Instance().LogEvent_ANNOUNCEMENT_ENTRANCE();
        else
            BI.BILog.Instance().LogEvent_ANNOUNCEMENT_POP();
        objContent.SetActive(isShow);
        if (isShow)
        {
            InitAnno();
        }
        // Asks listeners to show or hide the window mask to match the panel.
        Facade.Instance.SendNotification("mask_window", isShow);
    }

}

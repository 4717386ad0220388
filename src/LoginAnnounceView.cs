using GameLaunch;
using System;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one announcement row per entry under content, cloning rawAnnounceObj; objError shows when
/// loading fails.
/// </summary>
public class LoginAnnounceView : MonoBehaviour
{
    public Transform content;

    public GameObject objError;

    public GameObject rawAnnounceObj;

    private AnnModel model;

    private void Start()
    {
        InitAnno();
    }

    public void InitAnno()
    {
        // Only loads while no model is held, so a second call after success does not add duplicate
        // rows.
        if (model == null)
        {
            if (GetAnnoData())
            {
                objError.SetActive(false);
            }
            else
            {
                objError.SetActive(true);
            }
            // The retry listener ignores the result, so a failed retry leaves objError hidden
            // unless the reply was empty.
            objError.GetComponentInChildren<Button>().onClick.AddListener(delegate
            {
                objError.SetActive(false);
                GetAnnoData();
            });
        }
    }

    /// <summary>
    /// Returns true only when the reply is non-empty, msg is exactly "OK" and data is present; any
    /// other reply returns false.
    /// </summary>
    private bool GetAnnoData()
    {
        string announce = HttpHelper.GetAnnounce();
        Debug.Log("AnnoData:" + announce);
        if (string.IsNullOrEmpty(announce))
        {
            objError.SetActive(true);
        }
        else
        {
            GetAnnounceModel getAnnounceModel = GetAnnounceModel.fromJson(announce);
            if (getAnnounceModel.msg == "OK" && getAnnounceModel.data != null)
            {
                model = getAnnounceModel.data;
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
            // Rows are only added, never cleared, so each successful load appends its entries to
            // what content already holds.
            foreach (Announcement data in model.data)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(rawAnnounceObj);
                gameObject.SetActive(true);
                gameObject.GetComponent<AnnounceObj>().InitObj(data);
                gameObject.transform.SetParent(content, false);
            }
        }
    }
}

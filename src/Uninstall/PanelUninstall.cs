/*
 * Drives an uninstall feedback panel. Start runs a version check as a coroutine; when it finishes,
 * the callback loads user data, initializes BI logging and logs the window event. The uninstall
 * button writes registry flag "1", gathers the labels of checked reasons as a JSON array plus two
 * free-text fields, logs them and quits. Cancel writes "0" and quits. Focus on the "other" field
 * swaps two highlight images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using BI;

namespace Uninstall
{
    public class PanelUninstall : MonoBehaviour
    {
        public UninstallReasonItem[] items;
        public InputField other;
        public InputField otherTool;
        public Button uninstall;
        public Button cancelBtn;
        public GameObject selectImage;
        public GameObject deSelectImage;
        void Start()
        {
            StartCoroutine(BeginCheckAppVersion());
            uninstall.onClick.AddListener(SendReasonBI);
            cancelBtn.onClick.AddListener(Cancel);
            EventListener.Get(other.gameObject).onSelect = onSelect;
            EventListener.Get(other.gameObject).onDeselect = onDeselect;
        }
        public void onSelect(UnityEngine.EventSystems.BaseEventData data)
        {
            selectImage.SetActive(true);
            deSelectImage.SetActive(false);
        }
        public void onDeselect(UnityEngine.EventSystems.BaseEventData data)
        {
            selectImage.SetActive(false);
            deSelectImage.SetActive(true);
        }

        /// <summary>
        /// Yields on whatever CheckAppVersion returns; the bool passed to OnCheckAppVersionFinish
        /// is not read.
        /// </summary>
        public IEnumerator BeginCheckAppVersion()
        {
            yield return ObsaTo.AppVersionChecker.CheckAppVersion(OnCheckAppVersionFinish);
        }
        void OnCheckAppVersionFinish(bool result)
        {
            Login.UserData.Json2Instance();
            BILog.Instance().Init(FilePath.DataPath);
            BILog.Instance().LogEvent_UNINSTALL_WINDOW();
        }

        void SendReasonBI()
        {
            //标识 如果用户没有关闭弹窗
            Utils.WTRegedit("uninstall", "1");

            // Labels keep the order of the items array. With no box checked, the logged value is
            // an empty JSON array.
            List<string> strlist = new List<string>();
            foreach (var item in items)
            {
                if (item.toggle.isOn)
                {
                    strlist.Add(item.text.text);
                }
            }
            // Serialising the array and parsing it back gives a JsonData whose ToJson produces,
            // for example, ["slow","crash"].
            JsonData itemList = JsonMapper.ToObject(JsonMapper.ToJson(strlist.ToArray()));
            string ohthtreaon = other.text;
            string otherToolReason = otherTool.text;
            // Both free-text fields are sent as typed, empty or not.
            BILog.Instance().LogEvent_Uninstall(itemList.ToJson(), ohthtreaon, otherToolReason);
            Application.Quit();
        }

        void Cancel()
        {
            // Records "0" for the same registry value that the uninstall path sets to "1".
            Utils.WTRegedit("uninstall", "0");
            Application.Quit();
        }
    }
}

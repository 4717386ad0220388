/*
 * Shows one of three fixed face-detection tips chosen by index, opens the window's empty mask
 * through show_mask_windowEmpty and logs the toast. The tip hides after five seconds or when
 * HideCameraTips is called from outside, and isHappened holds off new tips until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTopMenuView : MonoBehaviour {
    public Toggle[] toggles;
    public GameObject tipObj;
    public Text tipText;
    private bool isHappened;

    private string[] tipsArr = new string[]{
            "检测到人脸，正常面捕中",
            "目前无法检测到人脸，请检查摄像头",
            "当前摄像头未开启或被占用，请检查摄像头",
        };

    
    /// <summary>
    /// 直播界面是否有检测到人脸 摄像头状态 (0:检测到人脸 1:没有检测到人脸 2：摄像头没有开启或被占用)
    /// </summary>
    public void ShowCameraTips(int tipsIndex)
    {
        if (tipsIndex < 0 || tipsIndex >= tipsArr.Length)
        {
            return;
        }
        // While set, this blocks later tips until the current one is hidden.
        if (isHappened)
        {
            return;
        }
        isHappened = true;
        var content = tipsArr[tipsIndex];

        if(tipsIndex == 1)
        {
            Debug.Log("1111111");
        }

        bool isNotice = !string.IsNullOrEmpty(content);
        tipObj.SetActive(isNotice);
        tipText.text = content;

        if (isNotice)
        {
            // Cancels any pending hide from an earlier tip before scheduling a new five-second
            // one; the analytics event numbers the tips 1 to 3.
            CancelInvoke();
            PureMVC.Patterns.Facade.Instance.SendNotification("show_mask_windowEmpty");
            BI.BILog.Instance().LogEvent_FACE_DETECTION_TOAST(tipsIndex + 1);
            Invoke("HideCameraTips", 5f);
        }
        else
        {
            HideCameraTips();
        }
    }

    public void HideCameraTips()
    {
        tipObj.SetActive(false);
        // Clearing the flag lets the next ShowCameraTips call through.
        isHappened = false;
    }
}

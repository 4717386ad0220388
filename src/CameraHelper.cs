using System.Collections.Generic;

/// <summary>
/// The menu's end of the face capture's calls: the camera names the view found, and the face-detection state,
/// which becomes the "setFaceFullMessage" tip of the top menu.
/// </summary>
public static class CameraHelper
{
    /// <summary>
    /// The names are sent joined by "$/$,$_".
    /// </summary>
    public static List<string> CamNames = new List<string>();

    public static void SetCamNames(string names)
    {
        CamNames = new List<string>(names.Split(new string[] { "$/$,$_" }, System.StringSplitOptions.None));
        UnityEngine.Debug.Log("[CameraHelper] cameras: " + string.Join(", ", CamNames));
    }

    public static void SetFaceFullMessage(bool isFull)
    {
        PureMVC.Patterns.Facade.Instance.SendNotification("setFaceFullMessage", isFull);
    }
}

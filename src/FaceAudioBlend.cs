using Config;
using PelsaNia;
using UnityEngine;

/// <summary>
/// Hands the mouth between the face and the voice: while a face is tracked the face drives it; once no face has
/// been seen (or the head is turned past the lip-sync setting's yaw or pitch limit) for noFaceWaitTime seconds,
/// the lip sync takes over, if the lip-sync setting is on. In lip sync's debug mode its drive switch is left as
/// it was set.
/// </summary>
public static class FaceAudioBlend
{
    static float s_no_face_time;

    public static void UpdateDriveEnable(KsFaceInfo face)
    {
        LipSyncSetting setting = GlobalConfigData.GlobalConfig().lipSyncSetting;
        bool no_face = !face.IsValid() || Mathf.Abs(face.yaw) > setting.noFaceYawAngle || Mathf.Abs(face.pitch) > setting.noFacePitchAngle;
        s_no_face_time = no_face ? s_no_face_time + Time.deltaTime : 0f;

        LipSync.LipSyncHandler handler = LipSync.LipSyncHandler.GetInstance();
        if (!handler.m_DebugMode)
        {
            handler.m_DriveEnable = setting.Enable() && no_face && s_no_face_time >= setting.noFaceWaitTime;
        }
    }
}

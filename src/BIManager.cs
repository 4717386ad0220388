using System.Collections;
using BI;
using UnityEngine;

/// <summary>
/// The analytics manager, a child of AppManager. It points BILog at the data folder, sends the launch report at
/// start, a heartbeat every BIConfig.heart_beat_frequency seconds and the face-check heartbeat every
/// BIConfig.check_face_heart_beat_frequency seconds, and the quit report when the application quits.
/// </summary>
public class BIManager : MonoBehaviour
{
    private float m_StartTime;
    private int m_HeartBeatSeq;

    private void Awake()
    {
        BILog.Instance().Init(FilePath.DataPath);
    }

    private void Start()
    {
        m_StartTime = Time.realtimeSinceStartup;
        BILog.Instance().LogStat_Launch();
        StartCoroutine(HeartBeat());
        StartCoroutine(CheckFaceHeartBeat());
    }

    /// <summary>
    /// Seconds since this manager started.
    /// </summary>
    private int UseDuration()
    {
        return (int)(Time.realtimeSinceStartup - m_StartTime);
    }

    private IEnumerator HeartBeat()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(BIConfig.heart_beat_frequency);
            // The sequence starts at 1.
            m_HeartBeatSeq++;
            BILog.Instance().LogStat_HeartBeat(m_HeartBeatSeq, UseDuration());
        }
    }

    private IEnumerator CheckFaceHeartBeat()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(BIConfig.check_face_heart_beat_frequency);
            BILog.Instance().LogStat_CheckFaceHeartBeat();
        }
    }

    private void OnApplicationQuit()
    {
        // The process ends right after this message: the quit report gets a few seconds to go out.
        BILog.Instance().LogStat_Quit(UseDuration()).Wait(3000);
    }
}

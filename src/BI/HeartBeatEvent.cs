/*
 * Data shapes for a heartbeat report: the constructor of StatPackage_HeartBeatEvent copies its
 * three numbers into a new HeartBeatEvent, and ReportStat_HeartBeatEvent carries that package in
 * its stat_package field.
 */
using UnityEngine;

namespace BI
{
    public class HeartBeatEvent
    {
        /// <summary>
        /// 上传心跳的频率，单位：秒
        /// </summary>
        public int upload_frequency;

        /// <summary>
        /// 心跳的次序号，从 1 开始持续累加
        /// </summary>
        public int seq;

        /// <summary>
        /// 应用使用时长(单位:秒)
        /// </summary>
        public int app_use_duration;
    }

    public class StatPackage_HeartBeatEvent
    {
        public HeartBeatEvent heart_beat_event;

        /// <summary>
        /// Arguments map in order to upload_frequency, seq and app_use_duration, e.g. (120, 3,
        /// 360).
        /// </summary>
        public StatPackage_HeartBeatEvent(int iFre, int iSeq, int iDur)
        {
            heart_beat_event = new HeartBeatEvent()
            {
                upload_frequency = iFre,
                seq = iSeq,
                app_use_duration = iDur
            };
        }
    }

    /// <summary>
    /// 心跳
    /// </summary>
    public class ReportStat_HeartBeatEvent : ReportEventBase
    {
        public StatPackage_HeartBeatEvent stat_package;
    }
}

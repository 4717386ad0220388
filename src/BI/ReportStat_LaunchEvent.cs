/*
 * Describes a launch report: StatPackage_LaunchEvent turns a source and a mode enum into their
 * names inside a LaunchEvent, and ReportStat_LaunchEvent carries that package.
 */
using UnityEngine;

namespace BI
{
    public class LaunchEvent
    {
        public enum Source
        {
            UNKNOWN_SOURCE = 0,
            LAUNCHER = 1,
            NOTIFICATION_BAR = 2,
            WEB_VIEW = 3,
            URI = 4,
            APP = 5,
            PUSH = 6,
        }

        /// <summary>
        /// Values 1 to 3 are named modes; 0 marks an unknown one.
        /// </summary>
        public enum Mode
        {
            UNKNOWN_MODE = 0,
            COLD = 1,
            HOT = 2,
            RESUME = 3,
        }

        public string source;
        public string mode;
    }

    public class StatPackage_LaunchEvent
    {
        public LaunchEvent launch_event;

        public StatPackage_LaunchEvent(LaunchEvent.Source iSource, LaunchEvent.Mode iMode)
        {
            // Names are stored, not numbers, so (LAUNCHER, COLD) gives source "LAUNCHER" and mode
            // "COLD".
            launch_event = new LaunchEvent()
            {
                source = iSource.ToString(),
                mode = iMode.ToString()
            };
        }
    }

    /// <summary>
    /// 启动
    /// </summary>
    public class ReportStat_LaunchEvent : ReportEventBase
    {
        public StatPackage_LaunchEvent stat_package;
    }
}

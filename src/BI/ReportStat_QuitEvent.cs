/*
 * Describes a quit report: StatPackage_QuitEvent wraps the given duration in an AppUsageStatEvent,
 * which ReportStat_QuitEvent carries as stat_package.
 */
using UnityEngine;

namespace BI
{
    public class AppUsageStatEvent
    {
        /// <summary>
        /// A long, unlike the int duration in the heartbeat event.
        /// </summary>
        public long app_use_duration;
    }

    public class StatPackage_QuitEvent
    {
        public AppUsageStatEvent app_usage_stat_event;

        public StatPackage_QuitEvent(long times)
        {
            app_usage_stat_event = new AppUsageStatEvent()
            {
                app_use_duration = times
            };
        }
    }

    /// <summary>
    /// 退出
    /// </summary>
    public class ReportStat_QuitEvent : ReportEventBase
    {
        public StatPackage_QuitEvent stat_package;
    }
}

/*
 * Builds the payload of a show report: EventPackage_Show creates a ShowEvent, which stores the
 * enum name as type and packs the action and the string map into an ElementPackage, carried by
 * ReportEvent_Show with an event_id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BI
{
    public class ShowEvent
    {
        public enum Type
        {
            UNKNOWN_TYPE = 1,
            PAGE_AUTO = 10,
            PAGE_CUSTOM = 11,
            ELEMENT = 12,
        }

        public string type;
        public ElementPackage element_package;

        public ShowEvent(Type type, string action, Dictionary<string, string> events)
        {
            // ToString yields the member name, so PAGE_AUTO is stored as "PAGE_AUTO", not 10.
            this.type = type.ToString();
            LitJson.JsonData data = new LitJson.JsonData();
            // A null events map throws here.
            foreach (var kv in events)
            {
                data[kv.Key] = kv.Value;
            }

            // The map becomes one JSON object string, e.g. {"id":"5"}, held in a field whose name
            // equals BIConfig.replace_old_value.
            element_package = new ElementPackage()
            {
                action = action,
                paramsReplaceXXX = data.ToJson(),
            };
        }
    }

    public class EventPackage_Show
    {
        public ShowEvent show_event;

        public EventPackage_Show(ShowEvent.Type type, string action, Dictionary<string, string> events)
        {
            show_event = new ShowEvent(type, action, events);
        }
    }

    /// <summary>
    /// 展示事件
    /// </summary>
    public class ReportEvent_Show : ReportEventBase
    {
        public string event_id;
        public EventPackage_Show event_package;
    }
}

/*
 * Builds the payload of a task (user action) report: EventPackage_Task creates a TaskEvent, which
 * stores the type and operation enum names as strings and packs the action and the string map into
 * an ElementPackage, carried by ReportEvent_Task with an event_id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BI
{
    public class TaskEvent
    {
        public enum Type
        {
            UNKNOWN_TYPE = 0,
            USER_OPERATION = 1,
            STAY_LENGTH_STAT_EVENT = 2,
            BACKGROUND_TASK_EVENT = 3,
        }

        public string type;

        public enum OperationType
        {
            UNKNOWN_OPERATION = 0,
            CLICK = 1,
            DOUBLE_CLICK = 2,
            TRIPLE_CLICK = 3,
            LONG_PRESS = 4,
            PULL = 5,
            DRAG = 6,
            SCALE = 7,
            PULL_DOWN = 8,
            PULL_UP = 9,
        }

        public string operation_type;

        public ElementPackage element_package;

        public TaskEvent(Type iType, OperationType operation, string action, Dictionary<string, string> events)
        {
            // Both enums are stored by name, so CLICK becomes "CLICK" rather than 1.
            type = iType.ToString();
            operation_type = operation.ToString();
            // Each key-value pair becomes a string property of one JSON object, e.g. {"btn":"ok"};
            // a null map throws in the loop.
            LitJson.JsonData data = new LitJson.JsonData();
            foreach (var kv in events)
            {
                data[kv.Key] = kv.Value;
            }

            // The serialized object goes in paramsReplaceXXX, a name equal to
            // BIConfig.replace_old_value.
            element_package = new ElementPackage()
            {
                action = action,
                paramsReplaceXXX = data.ToJson(),
            };
        }
    }

    public class EventPackage_Task
    {
        public TaskEvent task_event;

        public EventPackage_Task(TaskEvent.Type iType, TaskEvent.OperationType operation, string action,
            Dictionary<string, string> events)
        {
            task_event = new TaskEvent(iType, operation, action, events);
        }
    }

    /// <summary>
    /// 任务事件(操作行为埋点)
    /// </summary>
    public class ReportEvent_Task : ReportEventBase
    {
        public string event_id;
        public EventPackage_Task event_package;
    }
}

using System;
using UnityEngine;

namespace CdMsg
{
    /// <summary>
    /// An object argument of a FunCall: its fields as JSON, taken when the call is made, and the
    /// namespace and class that the receiving side rebuilds it as (e.g. "AppMain" and "DriveSettings").
    /// </summary>
    [Serializable]
    public class ObjValue
    {
        public string Namespace;
        public string className;
        public string JsonValue;

        // For the receiving side's JSON reader.
        public ObjValue()
        {
        }

        public ObjValue(object value, string className, string @namespace)
        {
            this.Namespace = @namespace;
            this.className = className;
            JsonValue = JsonUtility.ToJson(value);
        }
    }
}

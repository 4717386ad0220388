using System;

namespace AppMain
{
    /// <summary>
    /// A two-key combination that plays a default expression or motion (type Expression or Action, a HotKeyType
    /// name; mapId is the expression or action id).
    /// </summary>
    [Serializable]
    public class ModelHotKey2 : HotKeyCode
    {
        public string type;

        public string mapId;
    }
}

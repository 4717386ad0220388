using System;

namespace AppMain
{
    /// <summary>
    /// A hotkey of the roles: the main key with one of the listener keys (HotKeySet.models is in the order of
    /// keysListener). type is a HotKeyType name; mapId names what it plays: an action or effect id or an expression
    /// name, or two fields split by ':' whose second is the index (a Live2D action: "role index:action index"; a
    /// hand-drawn expression; a Live2D special expression: the model's id, then the index). An empty mapId means the
    /// key is not bound.
    /// </summary>
    [Serializable]
    public class ModelHotKey : HotKeyCode
    {
        public string type;

        public string mapId;
    }
}

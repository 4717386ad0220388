using System;

namespace CdMsg
{
    /// <summary>
    /// One argument of a FunCall. Values travel as text (callers pass x.ToString()); the one field that
    /// is set tells the argument's type, and objectValue carries an object with its type name.
    /// </summary>
    [Serializable]
    public class FunParam
    {
        public string StringValue;
        public string IntValue;
        public string BoolValue;
        public string FloatValue;
        public ObjValue objectValue;
    }
}

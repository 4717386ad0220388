using System;

namespace CdMsg
{
    /// <summary>
    /// A call of a method in the other process: the class is found there by Namespace and className,
    /// and MethodName is called with the parameters in order.
    /// </summary>
    [Serializable]
    public class FunCall
    {
        public string Namespace;
        public string className;
        public string MethodName;
        public FunParam[] parameters;
    }
}

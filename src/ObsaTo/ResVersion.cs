/*
 * Wraps one integer resource version; ResVersionStr is its decimal text, e.g. 5 gives "5", and
 * Empty holds 0.
 */
using UnityEngine;

namespace ObsaTo
{
    public class ResVersion
    {
        public static ResVersion Empty = new ResVersion(0);
        public int ResVersionNumber { get; private set; }     

        public ResVersion(int resVerisonStr)
        {         
            this.ResVersionNumber = resVerisonStr;
        }

        public string ResVersionStr
        {
            get
            {
                return string.Format("{0}",ResVersionNumber);
            }
        }
    }
}

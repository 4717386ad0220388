/*
 * CustomRole subtype with the same constructor; its icon is icon.png inside GetDir, as in the base
 * class.
 */
using System;

namespace AppMain
{
    [Serializable]
    public class TalkingHeadRole : CustomRole
    {
        public TalkingHeadRole(string name, string caseid, RoleType roleType) : base(name, caseid, roleType)
        {
        }

        public override string icon
        {
            get
            {
                return GetDir() + "/icon.png";
            }
        }
    }
}

using System;

namespace AppMain
{
    /// <summary>
    /// Per-gift trigger settings: the expression and the motion a gift plays on the role they were chosen for. The
    /// types are HotKeyType names; roleId and tabIndex are the scene role's at the time of the choice.
    /// </summary>
    [Serializable]
    public class GiftReleConfig
    {
        public int version = 1;
        public int id = -1;            //礼物id
        public string name;            //礼物名称
        public bool enable = true;     //是否开启礼物触发
        public string roleId;
        public int tabIndex;
        public string expId;
        public string expType;
        public string actionId;
        public string actionType;

        public GiftReleConfig() { }

        public GiftReleConfig(Gift.MessageGiftItem data)
        {
            id = data.giftId;
            name = data.giftName;
        }

        /// <summary>
        /// Chooses the expression (isExp) or the motion for the current scene role. Choosing the one already set
        /// takes it off again; a choice made for another role first clears that role's expression and motion.
        /// </summary>
        public void SetValue(string mediaId, string mediaType, bool isExp)
        {
            string curRoleId = SceneData.data.cache.roleIndex;
            if (roleId != curRoleId)
            {
                expId = expType = actionId = actionType = null;
                roleId = curRoleId;
                tabIndex = SceneData.data.cache.tabIndex;
            }
            if (isExp)
            {
                bool same = expId == mediaId && expType == mediaType;
                expId = same ? null : mediaId;
                expType = same ? null : mediaType;
            }
            else
            {
                bool same = actionId == mediaId && actionType == mediaType;
                actionId = same ? null : mediaId;
                actionType = same ? null : mediaType;
            }
        }
    }
}

using UnityEngine;

namespace Gift
{
    /// <summary>
    /// The live-room gifts manager, a child of AppManager. The other process reaches it by its class name
    /// ("GiftManager") through FunCall.
    /// </summary>
    public class GiftManager : MonoBehaviour
    {
        private static GiftManager instance;

        public static GiftManager GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GiftManager>();
            }
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }
    }
}

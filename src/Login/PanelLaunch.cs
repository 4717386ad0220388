using UnityEngine;
using UnityEngine.UI;

namespace Login
{
    /// <summary>
    /// Holds the avatar, name and loading text fields.
    /// </summary>
    public class PanelLaunch : MonoBehaviour
    {
        public Image imgAvatar;
        public Text textUserName;
        public Text textLoading;
    }
}

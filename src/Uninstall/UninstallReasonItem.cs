/*
 * Pairs one reason's checkbox with its label; PanelUninstall reads both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Uninstall
{
    public class UninstallReasonItem : MonoBehaviour
    {
        public Toggle toggle;
        public Text text;
    }
}

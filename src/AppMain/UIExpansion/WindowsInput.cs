/*
 * Makes the UI event system take mouse position from Unity's legacy Input API by registering
 * itself as the input override when it wakes.
 */
using UnityEngine;

namespace AppMain.UIExpansion
{
    public class WindowsInput : UnityEngine.EventSystems.BaseInput
    {
        protected override void Awake(){
            UnityEngine.EventSystems.BaseInputModule standAloneInputModule = base.GetComponent<UnityEngine.EventSystems.BaseInputModule>();
            if (standAloneInputModule)
            {
                standAloneInputModule.inputOverride = this;
            }
        }

        public override Vector2 mousePosition => Input.mousePosition;
    }
}

/*
 * Holds the controls that PanelMcnMediator wires up, and on Start sends one "GetCameraData" call
 * through CdMsg.ProcessSender.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelMcnView : MonoBehaviour
{
    public Button btnSelectFile;

    public InputField inputFile;
    public Button btnPlay;
    public Button btnStop;

    private void Start() { 
        GetCamData();
    }

    private void GetCamData()
    {
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "PelsaNia",
            className = "PelsaNiaHandler",
            MethodName = "GetCameraData"
        });
    }
}

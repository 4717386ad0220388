/*
 * Sets the canvas scale factor and the window placement from the shared AppVar.scaleRate.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIRootView : MonoBehaviour {
    
    void Awake()
    {
        ScaleCanvasCal.SetScale(0f);
    }

    /// <summary>
    /// 修改画布缩放
    /// </summary>
    public void ScaleCanvas(float scale = 0f)
    {
        this.GetComponent<CanvasScaler>().scaleFactor = AppVar.scaleRate;

        // With scaleRate 1.5 on a screen 1080 high, this passes 100, 216, 672 and 1080.
        WindowsTools.SetWndWithSystemMetrics(100, Screen.currentResolution.height / 5, (int)(448f * AppVar.scaleRate), (int)(720f * AppVar.scaleRate));
    }




}

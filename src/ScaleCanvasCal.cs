/*
 * Sets the UI scale and window size once at Awake. It first reads a design resolution from
 * ResolutionDefault.txt into AppVar and stores the startup DPI scale in AppVar.appScale. SetScale
 * then divides by both values, so they must be set before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 基于UI设计分辨率的动态UI显示
/// 主要控制UI的智能拉伸取景和定位在当前画面上的哪个区域
/// 需要配合CanvasScale、RectTransForm组件的约束方式使用
/// </summary>
public class ScaleCanvasCal : MonoBehaviour {

    private void Awake()
    {
        ReadSetResolution();
        SetDefaultScale();
        SetScale();
    }

    /// <summary>
    /// 获取系统DPi并换算为App默认缩放比
    /// </summary>
    void SetDefaultScale()
    {
        // 96 DPI is the Windows 100% scale.
        AppVar.appScale = DisplayAPI.DpiX / 96;
    }

    void ReadSetResolution()
    {
        // Expects at least two lines of the form name:value, width first and height second;
        // int.Parse throws on any other value.
        string[] proerty = TxtUtility.ReadTxtLine(Application.dataPath + "/ResolutionDefault.txt");
        if (proerty != null)
        {
            AppVar.screenWidth = int.Parse(proerty[0].Split(':')[1]);
            AppVar.screenHeight = int.Parse(proerty[1].Split(':')[1]);
        }
    }

    /// <summary>
    /// 获取系统Dpi并重写缩放
    /// </summary>
    /// <param name="scale"></param>
    public static void SetScale(float scale =0)
    {
        //基于系统缩放比例
        float scale1 = (scale == 0 ? DisplayAPI.DpiX / 96 : scale) / AppVar.appScale;

        //基于分辨率的缩放比例
        float scale2 = Mathf.Clamp((float)Screen.currentResolution.height / AppVar.screenHeight, .5f, 1.25f);

        // E.g. scale1 of 1 and a 1080-pixel screen against a 1440 design height give scale2 0.75,
        // so canvases scale by 0.75 and the window becomes 336x540.
        AppVar.scaleRate = scale1 * scale2;
        Debug.Log(string.Format("Scale:{0}*{1}={2}", scale1, scale2, AppVar.scaleRate));
        foreach (CanvasScaler canvas in FindObjectsOfType<CanvasScaler>())
        {
            //设置UI缩放比
            canvas.scaleFactor = AppVar.scaleRate;
        }
        //设置窗体大小
        if(AppVar.IsNewPriveniaLive)
        {
            WindowsTools.SetWndSizeWithCurPos((int)(448f * AppVar.scaleRate), (int)(720f * AppVar.scaleRate));
            WindowsTools.HideTaskBar(WindowsTools.ThisWnd);
        }
        else
        {
            WindowsTools.SetWndWithSystemMetrics(100, Screen.currentResolution.height / 5, (int)(448f * AppVar.scaleRate), (int)(720f * AppVar.scaleRate));
        }        
    }
}

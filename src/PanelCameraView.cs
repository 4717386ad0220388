using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The camera preview panel: while it is shown it draws the view's latest camera frame (MemoryMapper) into its
/// image each frame; it also holds the loading mark shown while the camera opens and the camera-window switch.
/// </summary>
public class PanelCameraView : MonoBehaviour
{
    public RawImage imgCamera;
    public GameObject objLoading;
    public Toggle tgCamWnd;

    bool m_update_cam;
    FaceImage m_frame;
    Texture2D m_tex;

    public void SetUpdateCam(bool isShow)
    {
        m_update_cam = isShow;
        gameObject.SetActive(isShow);
    }

    public void OnLoadingCam(bool isLoading)
    {
        objLoading.SetActive(isLoading);
    }

    public void SwitchCamWndTg(bool isSwitch)
    {
        tgCamWnd.SetIsOnWithoutNotify(isSwitch);
    }

    void Update()
    {
        if (!m_update_cam || !MemoryMapper.Read(ref m_frame))
        {
            return;
        }
        if (m_tex == null || m_tex.width != m_frame.width || m_tex.height != m_frame.height)
        {
            m_tex = new Texture2D(m_frame.width, m_frame.height, TextureFormat.RGB24, false);
        }
        // The frame's rows run from the top, a texture's from the bottom.
        Color32[] pixels = new Color32[m_frame.width * m_frame.height];
        for (int y = 0; y < m_frame.height; y++)
        {
            for (int x = 0; x < m_frame.width; x++)
            {
                int o = ((m_frame.height - 1 - y) * m_frame.width + x) * 3;
                pixels[y * m_frame.width + x] = new Color32(m_frame.bytes[o], m_frame.bytes[o + 1], m_frame.bytes[o + 2], 255);
            }
        }
        m_tex.SetPixels32(pixels);
        m_tex.Apply();
        imgCamera.texture = m_tex;
    }
}

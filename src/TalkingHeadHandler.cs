using PelsaNia;
using UnityEngine;

/// <summary>
/// The talking head: a still picture (the role's image) that the captured face moves. SetInputImage loads the
/// picture; each frame the latest face from the capture (Mocap4Face.TalkingHeadHandler) turns it into the output
/// texture shown in m_OutputImg: the picture shifts with the head's yaw and pitch, turns with its roll, and its
/// lower third stretches down as the jaw opens.
/// </summary>
public class TalkingHeadHandler : MonoBehaviour
{
    static TalkingHeadHandler s_instance;

    public static TalkingHeadHandler Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<TalkingHeadHandler>();
            }
            return s_instance;
        }
    }

    public TalkHeadRawImg m_OutputImg;
    public Texture2D m_OutputTex;

    Texture2D m_input;
    Color32[] m_input_pixels;
    KsFaceInfo m_drawn_face;

    public void SetInputImage(string path)
    {
        DestoyInputImage();
        m_input = LoadUtils.loadTexture(path, false);
        if (m_input == null)
        {
            Debug.LogError("[TalkingHeadHandler] no input image " + path);
            return;
        }
        m_input_pixels = m_input.GetPixels32();
        m_OutputTex = new Texture2D(m_input.width, m_input.height, TextureFormat.RGBA32, false);
        m_OutputTex.SetPixels32(m_input_pixels);
        m_OutputTex.Apply();
        if (m_OutputImg != null)
        {
            m_OutputImg.texture = m_OutputTex;
        }
    }

    public void DestoyInputImage()
    {
        if (m_input != null)
        {
            Destroy(m_input);
            m_input = null;
        }
        if (m_OutputTex != null)
        {
            Destroy(m_OutputTex);
            m_OutputTex = null;
        }
        m_input_pixels = null;
        m_drawn_face = null;
    }

    void Update()
    {
        KsFaceInfo face = Mocap4Face.TalkingHeadHandler.OriginFace;
        if (m_input == null || face == null || face == m_drawn_face)
        {
            return;
        }
        m_drawn_face = face;
        int w = m_input.width, h = m_input.height;
        float shift_x = -face.yaw / Mathf.PI * w * 0.5f;
        float shift_y = face.pitch / Mathf.PI * h * 0.5f;
        float cos = Mathf.Cos(face.roll), sin = Mathf.Sin(face.roll);
        float jaw = face.IsValid() ? face.expressions[(int)VCFExpressionIndex.jawOpen] : 0f;
        float mouth_line = h / 3f;
        float stretch = 1f + jaw * 0.25f;
        Color32[] output = new Color32[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Back from the output pixel to the picture: undo the shift, the roll about the centre, then the
                // jaw's stretch of the rows below the mouth line (rows count from the bottom).
                float px = x - shift_x - w * 0.5f, py = y - shift_y - h * 0.5f;
                float sx = cos * px + sin * py + w * 0.5f;
                float sy = -sin * px + cos * py + h * 0.5f;
                if (sy < mouth_line)
                {
                    sy = mouth_line - (mouth_line - sy) / stretch;
                }
                int ix = Mathf.RoundToInt(sx), iy = Mathf.RoundToInt(sy);
                output[y * w + x] = ix >= 0 && ix < w && iy >= 0 && iy < h ? m_input_pixels[iy * w + ix] : new Color32(0, 0, 0, 0);
            }
        }
        m_OutputTex.SetPixels32(output);
        m_OutputTex.Apply();
    }
}

/*
 * Builds one shared background canvas on demand and shows either a sprite or a looping video on
 * it. All state lives in static fields, and every image and video setter first calls init. Init
 * instantiates the Resources prefab once, puts it at distance 500 in front of the main camera and
 * wires a MediaPlayer to the canvas's video display. Image and video are switched by activating
 * their game objects. The toast overlay is a second prefab, also created on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundCanvas
{
    public static Image bkg;
    public static RenderHeads.Media.AVProVideo.DisplayUGUI disPlayer;
    public static RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;
    public static GameObject me;
    public static GameObject toast;
    /// <summary>
    /// Runs its body only while no canvas exists, so repeated calls reuse the same objects. If the
    /// canvas object has been destroyed, the next call builds a new canvas and a new MediaPlayer.
    /// </summary>
    private static void init()
    {
        if (!me)
        {
            me = Object.Instantiate(Resources.Load("uiprefab/BackgroundCanvas") as GameObject);
            me.GetComponent<Canvas>().worldCamera = Camera.main;
            me.GetComponent<Canvas>().planeDistance = 500;
            bkg = me.transform.Find("Image").GetComponent<Image>();
            mediaPlayer = new GameObject("MediaPlayer").AddComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
            mediaPlayer.m_AutoOpen = false;
            mediaPlayer.m_AutoStart = false;
            mediaPlayer.m_Loop = true;
            // The image stays visible while a video loads and is hidden only once the player
            // reports ReadyToPlay, so the current image stays in place until the video can play.
            mediaPlayer.Events.AddListener((a, b, c) => {
                if (b == RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.ReadyToPlay)
                {
                    ShowImage(false);
                }
            });
            disPlayer = me.GetComponentInChildren<RenderHeads.Media.AVProVideo.DisplayUGUI>();
            disPlayer.CurrentMediaPlayer = mediaPlayer;
            disPlayer._scaleMode = ScaleMode.StretchToFill;
            disPlayer.gameObject.SetActive(false);
        }
    }
    public static void setImage(Texture2D tex)
    {
        init();
        if (bkg)
        {
            ShowImage(true);
            ShowVideo(false);
            // Each call builds a new sprite over the whole texture, with its pivot at the
            // bottom-left corner.
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            bkg.sprite = sp;
        }
    }
    public static void setImage(Color color)
    {
        // Only tints the current image; it does not switch between image and video.
        init();
        if (bkg)
        {
            bkg.color = color;
        }
    }
    public static void setImage(Texture2D tex, Color color)
    {
        init();
        if (bkg)
        {
            ShowImage(true);
            ShowVideo(false);
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            bkg.sprite = sp;
            bkg.color = color;
        }
    }
    public static void setVideo(string path)
    {
        init();
        if (disPlayer)
        {
            ShowVideo(true);
            // Resets any tint set by the color overloads, because the image stays shown until the
            // video is ready.
            bkg.color = Color.white;

            mediaPlayer.m_VideoPath = path;
            mediaPlayer.Play();
            mediaPlayer.OpenVideoFromFile(mediaPlayer.m_VideoLocation, mediaPlayer.m_VideoPath, mediaPlayer.m_AutoStart);
        }
    }
    static void ShowImage(bool value) {
        if (bkg)
        {
            bkg.gameObject.SetActive(value);
        }
    }
    static void ShowVideo(bool value)
    {
        if (disPlayer)
        {
            disPlayer.gameObject.SetActive(value);
            if (!value)
            {
                mediaPlayer.Stop();
            }
        }
    }
    /// <summary>
    /// Does not call init, so the canvas must already exist from an earlier setter call.
    /// </summary>
    public static void SetBkgVisiable(bool value)
    {
        me.gameObject.SetActive(value);
    }
    public static void SetLiveToast(bool value)
    {
        if (!toast) {
            InitToast();
        }
        toast.transform.Find("PanelToast").Find("LiveFirst").gameObject.SetActive(value);
    }
    public static void SetToolToast(bool value)
    {
        if (!toast)
        {
            InitToast();
        }
        toast.transform.Find("PanelToast").Find("ToolFirst").gameObject.SetActive(value);
    }
    public static void SetMultPlayerEditToast(bool value)
    {
        if (!toast)
        {
            InitToast();
        }
        var liveToast = toast.transform.Find("PanelToast").Find("MultPlayer");
        liveToast.gameObject.SetActive(value);
        liveToast.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            liveToast.gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// Opens a one-button message box whose button closes it.
    /// </summary>
    public static void MultiModelEndMessage()
    {
        messageBox_manager.getOneButton("多模型批量测试完成", "知道了", () => {
			messageBox_manager.Close(); },"提示");
    }
    static void InitToast()
    {
        toast = GameObject.Instantiate(Resources.Load("uiprefab/BackgroundCanvasToast") as GameObject);
    }
    public static void OnAppQuit() {
        if (mediaPlayer) {
            mediaPlayer.OnClose();
        }
    }
}
public class BlankMono : MonoBehaviour {
}

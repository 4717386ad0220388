/*
 * Measures frames per second over updateInterval seconds of real time and, when fpsShow is on,
 * draws the latest value near the top right of the screen.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    private static ShowFPS instance;
    public int fpsTarget;
    private float lastInterval; // Last interval end time  
    private int frames = 0; // Frames over current interval  
    public float updateInterval = 0.5f; // How often should the number update?  
    private float fps;
    public bool fpsShow = false;

    /// <summary>
    /// Finds the component in the scene on first use and caches it; returns null if there is none.
    /// </summary>
    public static ShowFPS GetInstance()
    {
        if (instance == null)
        {
            instance = GameObject.FindObjectOfType<ShowFPS>();
        }
        return instance;
    }

    // Use this for initialization  
    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow >= lastInterval + updateInterval)
        {
            // Real time is used, so Time.timeScale does not affect the rate; e.g. 30 frames over
            // 0.5 s gives 60.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
    }

    void OnGUI()
    {
        if (fpsShow)
        {
            GUI.Label(new Rect(Screen.width - 100, 100, 200, 200), "<color=#ffffff><size=15>FPS:" + fps.ToString("f2") + "</size></color>");
        }
    }

    public void SwitchShowFPS(bool value)
    {
        fpsShow = value;
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using System.IO;

/// <summary>
/// Class to demonstrate batch mode off-screen rendering.
/// </summary>
public class OffscreenRendering : MonoBehaviour
{
    [Tooltip("The camera that is used for off-screen rendering.")]
    public Camera OffscreenCamera;

    [Tooltip("Number of screenshots per second.")]
    public int ScreenshotsPerSecond = 19;

    private int FrameCounter;

    private void Start()
    {
        this.StartCoroutine("CaptureAndSaveFrames");
    }

    private IEnumerator CaptureAndSaveFrames()
    {
        while (true)
        {
            // Waiting for end of frame lets the main render finish before the active render
            // texture is swapped.
            yield return new WaitForEndOfFrame();

            // Saved and restored around the read so other rendering keeps its own target.
            RenderTexture oldPriorityRT = RenderTexture.active;
            RenderTexture.active = OffscreenCamera.targetTexture;

            OffscreenCamera.Render();

            Texture2D image = new Texture2D(OffscreenCamera.targetTexture.width, OffscreenCamera.targetTexture.height, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, OffscreenCamera.targetTexture.width, OffscreenCamera.targetTexture.height), 0, 0, false);
            image.Apply();

            RenderTexture.active = oldPriorityRT;

            this.FrameCounter++;
            byte[] sceneScreenShotData = image.EncodeToPNG();
            
            // The counter makes names unique per run; it carries on across StopCapturing and
            // ResumeCapturing, so a resumed capture adds files after the earlier ones.
            System.IO.File.WriteAllBytes(Application.dataPath + "/../" + "capturedframe" + this.FrameCounter + ".png", sceneScreenShotData);
            Object.Destroy(image);

            // At 19 per second the wait is about 0.053 s; zero would divide to infinity and stall
            // capture.
            yield return new WaitForSeconds(1f / this.ScreenshotsPerSecond);
        }
    }

    /// <summary>
    /// Stop capturing frames
    /// </summary>
    public void StopCapturing()
    {
        this.StopCoroutine("CaptureAndSaveFrames");
    }

    /// <summary>
    /// Continue capturing frames
    /// </summary>
    public void ResumeCapturing()
    {
        this.StartCoroutine("CaptureAndSaveFrames");
    }
}

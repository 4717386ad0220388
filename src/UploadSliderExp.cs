/*
 * Plays a sequence of textures on a RawImage at 15 frames per second. StartGif loads the frames
 * from the uploadgiftex bundle when none are loaded yet, then starts a pass. Update picks frames
 * by elapsed time and shows the first frame after the last one. After that it replays once
 * timeInterval seconds pass when loop is set, or stops otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;

public class UploadSliderExp : MonoBehaviour
{
    public bool loop = true;
    public float timeInterval;
    public RawImage rawImage;
    private List<Texture2D> tex2DList = new List<Texture2D>();
    public const int Fps = 15;
    private bool play,playing;
    private float timer,loopTimer;

    public void StartGif()
    {
        // The load finishes later in a callback, so Update waits while fewer than two frames are
        // loaded.
        if (tex2DList.Count == 0)
        {
            LoadGifTexWithBundle();
        }
        play = true;
        playing = true;
        timer = 0;
        loopTimer = 0;
    }

    public void EndGif()
    {
        play = false;
        playing = false;
    }

    /// <summary>
    /// Reads image files from a folder under the assets path, one pattern at a time, and decodes
    /// each into a texture. LoadImage replaces the 100 by 100 starting size.
    /// </summary>
    void LoadGifTex()
    {
        string path = FilePath.AssetsPath + "Others/UploadGifTex";
        List<string> bgImageInfos = new List<string>();
        string[] Formats = ("*.BMP|*.JPG|*.GIF|*.PNG").Split('|');
        for (int i = 0; i < Formats.Length; i++)
        {
            string[] paths = Directory.GetFiles(path, Formats[i]);
            for (int j = 0; j < paths.Length; j++)
            {
                bgImageInfos.Add(paths[j]);
            }
        }
        for (int i = 0; i < bgImageInfos.Count; i++)
        {
            Texture2D texture = new Texture2D(100, 100);
            texture.LoadImage(LoadUtils.LoadImageByte(bgImageInfos[i]));
            this.tex2DList.Add(texture);
        }
    }

    void LoadGifTexWithBundle()
    {
        AssetsManager.GetInstance().LoadAssetsAsync<Texture2D>("uploadgiftex", (f) =>
        {
            tex2DList = new List<Texture2D>(f);
        });
    }

    static byte[] GetImageByte(String imagePath)
    {
        // Reads the whole file into one array; opening throws if the file is missing.
        FileStream files = new FileStream(imagePath, FileMode.Open);
        byte[] imgByte = new byte[files.Length];
        files.Read(imgByte, 0, imgByte.Length);
        files.Close();
        return imgByte;
    }

    void Update()
    {
        if (play)
        {
            if (playing)
            {
                if (tex2DList.Count < 2)
                {
                    return;
                }

                timer += Time.deltaTime;
                // The frame index comes from elapsed time: 0.5 s gives frame 7, so 30 frames take
                // 2 s per pass.
                int index = (int)(timer * Fps);
                if (index >= tex2DList.Count)//播放完成
                {
                    rawImage.texture = tex2DList[0];
                    playing = false;
                }
                else
                {
                    rawImage.texture = tex2DList[index];
                }
            }
            else
            {
                if (loop)
                {
                    loopTimer += Time.deltaTime;
                    if (loopTimer >= timeInterval)
                    {
                        playing = true;
						timer = 0;
                        loopTimer = 0;
                    }
                }
                else
                {
                    play = false;
                }
            }
        }
    }
}

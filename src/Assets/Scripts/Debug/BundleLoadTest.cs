/*
 * On Start, ensures a local folder exists, then starts three background threads that each download
 * one resource (model, face texture, body texture) for the same rawKey through
 * HttpDownload.DownloadSync to fixed local files. The threads are never joined, so "All completed"
 * is logged as soon as they start, not when the downloads finish.
 */
using System.IO;
using System.Threading;
using static HttpHelper;
using UnityEngine;

namespace Assets.scripts.Debug
{
    public class BundleLoadTest : MonoBehaviour
    {
        private void Start()
        {
            var rawKey = "7fe22652-1d7d-4089-8f57-e9f3b0e24865_1611140112";
            var dirPath = "C:/Users/Administrator/AppData/LocalLow/fentaro/ARLiveData/CustomRole/33dd99e0-3f9a-4be2-a439-cb7b4aba0780_1610542758/";
            // Each request appends a resource suffix to the key, e.g. rawKey=<key>_model.fbx.
            var downLoadPath1 = $"/belridex/api/virtual/reconstruct/resource?rawKey={rawKey}_model.fbx";
            var savePath1 = "C:/Users/Administrator/Desktop/model.fbx";
            var downLoadPath2 = $"/belridex/api/virtual/reconstruct/resource?rawKey={rawKey}_face_texture.png";
            var savePath2 = "C:/Users/Administrator/Desktop/face.png";
            var downLoadPath3 = $"/belridex/api/virtual/reconstruct/resource?rawKey={rawKey}_body_texture.png";
            var savePath3 = "C:/Users/Administrator/Desktop/body.png";

            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            UnityEngine.Debug.Log("Start download: "+downLoadPath1);
            // DownloadSync blocks, so each call runs on its own thread to keep Start off the wait,
            // and the three downloads run concurrently.
            var thread = new Thread(() =>
            {
                HttpDownload.DownloadSync(downLoadPath1, savePath1);
            });
            thread.Start();
            UnityEngine.Debug.Log("Start download: "+downLoadPath2);
            var thread2 = new Thread(() =>
            {
                HttpDownload.DownloadSync(downLoadPath2, savePath2);
            });
            thread2.Start();
            UnityEngine.Debug.Log("Start download: "+downLoadPath3);
            var thread3 = new Thread(() =>
            {
                HttpDownload.DownloadSync(downLoadPath3, savePath3);
            });
            thread3.Start();
            // Only means the threads were started.
            UnityEngine.Debug.Log("All completed");
        }
            
    }
}

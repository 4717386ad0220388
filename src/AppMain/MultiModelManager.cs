/*
 * Records videos of several avatar models in a batch. The files in one folder, either WAV audio or
 * MP4/MOV video, are handled one after another, and each file is played once per model id. For
 * each pair the role is activated, FFRecorder starts writing into OutputPath plus the role name,
 * and lip sync is driven by the audio or the video is played through the PelsaNia SDK until it
 * ends. Then recording stops. The shared isFFmpegRecording flag is cleared only in the stop
 * callback, so the next recording waits for the previous one to finish. When every file is done,
 * an end message goes to the other process.
 */
using BI;
using CdMsg;
using LipSync;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using PelsaNia;
using static LipSync.LipSyncHandler;

namespace AppMain
{
    public class MultiModelManager : MonoBehaviour
    {
        private static MultiModelManager m_instance;

        /// <summary>
        /// Holds the coroutine for the current file; a new one replaces it for each file.
        /// </summary>
        private IEnumerator m_batchModelDriveCorotuine;
        private IEnumerator m_traverseCorotuine;

        private bool isHandling;
        private FFRecorder fFRecorder;
        /// <summary>
        /// Set when a recording starts and cleared asynchronously in the StopRecording callback;
        /// every loop waits on it before starting another recording.
        /// </summary>
        private bool isFFmpegRecording;
        private AudioSource m_AudioSource;

        public static MultiModelManager GetInstance()
        {
            if (m_instance == null)
                m_instance = FindObjectOfType<MultiModelManager>();
            return m_instance;
        }
        private void OnDestroy()
        {
            if (fFRecorder != null && fFRecorder.isActiveAndEnabled)
            {
                fFRecorder.StopRecording(() =>
                {
                    isFFmpegRecording = false;
                });
            }
        }

        /// <summary>
        /// 批量角色驱动（外部调用）
        /// </summary>
        public void StartBatchModelDrive(string json)
        {
            // The recorder component is added once and then reused on later runs. Any traversal
            // still running is stopped before the new one starts.
            MultiModelData mmd = JsonConvert.DeserializeObject<MultiModelData>(json);

            if (fFRecorder == null) fFRecorder = gameObject.AddComponent<FFRecorder>(); // 添加Recorder组建
            fFRecorder.customOutputPath = mmd.OutputPath;

            isHandling = true;
            if (m_traverseCorotuine != null) StopCoroutine(m_traverseCorotuine);
            m_traverseCorotuine = DirectoryTraverse(mmd);
            StartCoroutine(m_traverseCorotuine);
        }

        /// <summary>
        /// Does nothing until a traversal has been started once. StopAllCoroutines ends the
        /// traversal and its current per-file coroutine together.
        /// </summary>
        public void StopMultiModelDrive()
        {
            if(m_traverseCorotuine != null)
            {
                StopAllCoroutines();
                if (fFRecorder != null && fFRecorder.IsRecording)
                {
                    fFRecorder.StopRecording(() =>
                    {
                        isFFmpegRecording = false;
                    });
                }
                isHandling = false;
            }
        }

        /// <summary>
        /// 文件遍历
        /// </summary>
        private IEnumerator DirectoryTraverse(MultiModelData mmd)
        {
            // Video mode is chosen when VideoPath is set; lip-sync driving is then turned off so
            // the video source moves the model instead.
            bool isVideo = !string.IsNullOrEmpty(mmd.VideoPath);
            if (!isVideo)
            {
                LipSyncHandler.GetInstance().m_DebugMode = true;
                LipSyncHandler.GetInstance().m_DriveEnable = true;
                LipSyncHandler.GetInstance().m_AudioType = LipSyncHandler.AudioType.Audio;
                LipSyncHandler.GetInstance().m_DriveType = LipSyncHandler.DriveType.FastApi;

                // The audio mode plays through the AudioSource of lip-sync processor 3, with
                // looping off so isPlaying becomes false at the end of the clip.
                m_AudioSource = LipSyncHandler.GetInstance().m_Processor[3].GetComponent<AudioSource>();
                m_AudioSource.loop = false;
            }
            else LipSyncHandler.GetInstance().m_DriveEnable = false;

            DirectoryInfo folder = new DirectoryInfo(isVideo ? mmd.VideoPath : mmd.AudioPath);
            FileInfo[] fileArray = folder.GetFiles("*.*");
            List<string> fileList = new List<string>();

            foreach (FileInfo f in fileArray)
            {
                // Paths are lower-cased, so the extension check ignores case and the queued paths
                // are in lower case.
                string path = f.FullName.ToLower();
                if (isVideo)
                {
                    if (path.EndsWith(".mp4") || path.EndsWith(".mov")) fileList.Add(path);
                }
                else
                {
                    if (path.EndsWith(".wav")) fileList.Add(path);
                }
            }
            
            if (m_batchModelDriveCorotuine != null) StopCoroutine(m_batchModelDriveCorotuine);
            // Waiting on StartCoroutine makes the files run strictly one after another. The end
            // message is sent even when no file matched.
            foreach (string path in fileList)
            {
                m_batchModelDriveCorotuine = isVideo ? VideoBatchModelDrive(mmd, path) : AudioBatchModelDrive(mmd, path);
                yield return StartCoroutine(m_batchModelDriveCorotuine);
            }

            // 发送结束消息
            ProcessSender.Instance.DoProcessCall(new FunCall
            {
                Namespace = "",
                className = "BackgroundCanvas",
                MethodName = "MultiModelEndMessage"
            });

            yield return null;
        }
        
        // ----------------------------------------- 音频批量驱动 ----------------------------------------- //

        private IEnumerator AudioBatchModelDrive(MultiModelData mmd, string filePath)
        {
            string[] fileArray = filePath.Split(Path.DirectorySeparatorChar);
            // The name is cut at the first dot, so "take.v2.wav" becomes "take".
            string fileName = fileArray[fileArray.Length - 1].Split('.')[0];

            AudioClip myClip = null;
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(filePath, UnityEngine.AudioType.WAV))
            {
                yield return www.SendWebRequest();

                // When the load fails, the error is logged and the clip stays null, but the models
                // are still iterated.
                if (www.isHttpError || www.isNetworkError)
                    Debug.Log(www.error);
                else
                    myClip = DownloadHandlerAudioClip.GetContent(www);
            }
            m_AudioSource.clip = myClip;

            foreach (string id in mmd.ModelsId)
            {
                while (isFFmpegRecording)
                {
                    yield return new WaitForEndOfFrame();
                }
                LipSyncHandler.GetInstance().m_DriveEnable = true;
                ActiveRole(id);

                // Plain concatenation, so OutputPath must end with a separator: "out/" with role
                // "Ami" gives "out/Ami".
                string theDir = mmd.OutputPath + SceneData.data.cache.roleName;
                Debug.Log(theDir);
                if (!Directory.Exists(theDir))
                    Directory.CreateDirectory(theDir);
                // fileName is changed in place, so a later model starts from the name picked for
                // the previous one.
                CheckOutPutFile(theDir, ref fileName, "mp4");

                fFRecorder.customOutputPath = theDir;

                fFRecorder.StartRecording(fileName);
                isFFmpegRecording = true;

                // Two real seconds pass before playback starts, and one more second after the clip
                // ends, before recording stops.
                yield return new WaitForSecondsRealtime(2);
                m_AudioSource.Play();

                while (m_AudioSource.isPlaying)
                {
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds(1);
                fFRecorder.StopRecording(() =>
                {
                    isFFmpegRecording = false;
                });
            }
            m_AudioSource.clip = null;
            isHandling = false;
        }


        // ----------------------------------------- 视频批量驱动 ----------------------------------------- //

        private IEnumerator VideoBatchModelDrive(MultiModelData mmd, string filePath)
        {
            string[] fileArray = filePath.Split(Path.DirectorySeparatorChar);
            string fileName = fileArray[fileArray.Length - 1].Split('.')[0];

            foreach (string id in mmd.ModelsId)
            {
                while (isFFmpegRecording)
                {
                    yield return new WaitForEndOfFrame();
                }

                ActiveRole(id);

                string theDir = mmd.OutputPath + SceneData.data.cache.roleName;
                if (!Directory.Exists(theDir))
                    Directory.CreateDirectory(theDir);
                CheckOutPutFile(theDir, ref fileName, "mp4");

                string tempFileName = fileName.Replace(".mp4", "999.mp4");
                fFRecorder.customOutputPath = theDir;
                fFRecorder.StartRecording(tempFileName);
                isFFmpegRecording = true;

                yield return new WaitForSecondsRealtime(1);
                // The recording keeps running until the SDK reports that the video has ended.
                PelsaNia.PelsaNia SDK = PelsaNiaHandler.GetInstance().SDK;
                SDK.SetVideoPath(filePath);
                while (!SDK.IsVideoEnd())
                {
                    yield return new WaitForEndOfFrame();
                }

                fFRecorder.StopRecording(() =>
                {
                    isFFmpegRecording = false;
                    // Runs only after the recorder has stopped, then passes the source video, the
                    // temporary recording and the final name to SetVideoTimeAsyn.
                    fFRecorder.SetVideoTimeAsyn(filePath, tempFileName, fileName);
                });
            }
            isHandling = false;
        }

        // ----------------------------------------- 其他功能函数 ----------------------------------------- //

        /// <summary>
        /// 文件名检查 检查是否重复
        /// </summary>
        private void CheckOutPutFile(string dirPath, ref string fileName, string suffix)
        {
            // Appends a growing number until no file with that name exists. For example, with
            // take.mp4 and take1.mp4 present, "take" becomes "take2".
            int index = 1;
            string temp = fileName;
            while (File.Exists(Path.Combine(dirPath, temp + "." + suffix)))
            {
                temp = fileName + index.ToString();
                index++;
            }
            fileName = temp;
        }

        private void ActiveRole(string id)
        {
            // The id needs at least three colon-separated parts, which go to FindRoleByTypeAndId.
            // Default roles are swapped for their download id, matched by ext for non-Live2D roles
            // and by name for Live2D roles.
            string[] segs = id.Split(':');
            BaseRoleJson theRole = RoleManager.FindRoleByTypeAndId(segs[0], segs[1], segs[2]);
            string roleId = theRole.id;
            if (theRole.IsDefault())
            {
                if (theRole.GetRoleType() != RoleType.Live2D)
                    roleId = DefaultDownloadRoleSetData.data.roles.Find(f => f.ext == theRole.id).downloadId.ToString();
                else
                    roleId = DefaultDownloadRoleSetData.data.roles.Find(f => f.name == theRole.name).downloadId.ToString();
            }
            RoleManager.ActiveRole((int)theRole.GetRoleType(), roleId, (int)theRole.GetRoleTabIndex());
        }
    }
}

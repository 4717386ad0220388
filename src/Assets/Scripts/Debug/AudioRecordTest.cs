/*
 * Records microphone audio by launching ffmpeg as a child process with a DirectShow audio input,
 * driven from the keyboard: A starts recording and S stops it. StartRecord picks the first
 * microphone and passes it to CreateAudio, which configures and starts the shared process.
 * StopRecord then sends "q" on stdin so ffmpeg finishes the file before the handle is closed and
 * disposed.
 */
using System;
using UnityEngine;

namespace Assets.scripts.Debug
{
    public class AudioRecordTest : MonoBehaviour
    {

        /// <summary>
        /// Single process object shared by CreateAudio and StopRecord; StopRecord writes to the one
        /// CreateAudio started.
        /// </summary>
        System.Diagnostics.Process AudioRecorderProcess = new System.Diagnostics.Process();

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                StartRecord();
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                StopRecord();
            }
        }

        public void CreateAudio(string audioName, string outFileName)
        {
            UnityEngine.Debug.Log(outFileName);
            string path1 = System.Environment.CurrentDirectory;
            {
                AudioRecorderProcess.StartInfo.FileName = RockVR.Video.PathConfig.ffmpegPath;
                // Quotes in names are backslash-escaped to stay inside the quoted values, e.g. Mic
                // "A" and out.wav give -f dshow -i audio="Mic \"A\"" "out.wav".
                string arg = string.Format("-f dshow -i audio=\"{0}\" \"{1}\"", EscapeQuotes(audioName), EscapeQuotes(outFileName));
                AudioRecorderProcess.StartInfo.Arguments = arg;
                // Shell execution must be off for stdin and stderr to be redirected.
                AudioRecorderProcess.StartInfo.UseShellExecute = false;
                AudioRecorderProcess.StartInfo.RedirectStandardError = true;
                AudioRecorderProcess.StartInfo.CreateNoWindow = true;
                AudioRecorderProcess.StartInfo.RedirectStandardInput = true;
                // ffmpeg logs to stderr; each line read asynchronously raises Output, which starts
                // only after BeginErrorReadLine, called after Start.
                AudioRecorderProcess.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(Output);
                AudioRecorderProcess.Start();
                AudioRecorderProcess.BeginErrorReadLine();
            }
        }

        private static string EscapeQuotes(string value)
        {
            // Null becomes an empty string rather than throwing.
            return (value ?? string.Empty).Replace("\"", "\\\"");
        }

        public void StartRecord()
        {
            string[] names = Microphone.devices;
            // With no microphone present nothing is started.
            if (names.Length > 0)
            {
                CreateAudio(names[0], string.Format(@"E:\中文路径测试\{0}.wav", "temp1"));
            }
        }
        public void StopRecord()
        {
            {
                AudioRecorderProcess.StandardInput.WriteLine("q");
                AudioRecorderProcess.Close();
                AudioRecorderProcess.Dispose();
            }
        }
        private void Output(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            UnityEngine.Debug.Log("Output");
        }
    }
}

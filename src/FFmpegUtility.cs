/*
 * Runs an external FFmpeg to convert a video into HAP with alpha, and blocks the calling thread
 * until the output looks finished. FFmpeg's stderr is streamed into the Unity log through Output.
 * The instance events start with empty handlers, so raising them needs no null check.
 */
using UnityEngine;
using System.IO;
using System.Diagnostics;

using Evereal.VideoCapture;


public class FFmpegUtility
{

    private static string LOG_FORMAT = "[FFmpegUtility] {0}";

	public delegate void OnCompleteEvent();
	public event OnCompleteEvent OnComplete = delegate {};

	public delegate void OnErrorEvent(EncoderErrorCode error);
	public event OnErrorEvent OnError = delegate {};


    public static bool ConvertMovHapCmd( string path1, string path2, System.Action<bool> onProcessEnd)
    {
        // When FFmpeg is missing, onProcessEnd receives false. onProcessEnd receives true only
        // after the polling loop ends normally.
        if (!FFmpeg.IsExist())
        {
            onProcessEnd.Invoke(false);
            return false;
        }

        
        try
        {
            Process p = new Process();
            p.StartInfo.FileName = FFmpeg.path;
            // Any old output is deleted first, so the size polling below watches only a file that
            // FFmpeg itself writes.
            if (File.Exists(path2))
            {
                File.Delete(path2);
            }
            // -y allows overwriting, and -c:v hap with -format hap_alpha selects the HAP variant
            // with alpha. Both paths are quoted so they can contain spaces.
            string arg = string.Format(" -y -i \"{0}\" -c:v hap -format hap_alpha \"{1}\"", path1, path2);
            UnityEngine.Debug.Log(FFmpeg.path+"\n"+ arg);
            p.StartInfo.Arguments = arg;
            p.StartInfo.UseShellExecute = false;        //是否使用操作系统shell启动
            p.StartInfo.RedirectStandardError = true;   //接受流程输出的信息
            p.StartInfo.CreateNoWindow = true;          //不显示程序窗口
            p.StartInfo.RedirectStandardInput = true;
            p.ErrorDataReceived += Output;              //开启异步输出
            p.Start();
            // FFmpeg writes its progress to stderr, which is read asynchronously from here on.
            p.BeginErrorReadLine();


            // Completion is judged by file growth. Every 600 ms the output size is compared with
            // the previous poll, and the loop ends once the size stops growing. A nonzero exit
            // aborts at once. After 1500 retries, about 1500 * 0.6 = 900 seconds, false is
            // returned.
            int numRetries = 0;
            long lastFileSize = 0;
            bool loopLock = true;
            while (loopLock) {
                if (p.HasExited && p.ExitCode != 0)
                {
                    UnityEngine.Debug.LogWarning("[FFmpegUtility][ConvertMovHapCmd] FFmpeg exited with code " + p.ExitCode);
                    p.Close();
                    return false;
                }

                if (File.Exists(path2))
                {
                    FileInfo fi = new FileInfo(path2);

                    if(fi != null)
                    {
                        var fileSize = fi.Length;

                        // loopLock stays true only if the size grew: 4 MB on one poll and 4 MB on
                        // the next ends the loop. A file that does not exist yet keeps the loop
                        // waiting.
                        loopLock = (fileSize > lastFileSize);
                        lastFileSize = fileSize;
                    }
                }
                else
                {
                    loopLock = true;
                }

                if (numRetries++ < 1500)
                {
                    System.Threading.Thread.Sleep(600);
                    continue;
                }

                UnityEngine.Debug.LogWarning("[VideoMuxing::MuxingCmdString] Mux process failed!");
                return false;

            }
            


            p.Close();
            p.Dispose();

            onProcessEnd.Invoke(true);


            UnityEngine.Debug.LogFormat(LOG_FORMAT, "ConvertMovHapCmd process finish!");


        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("[FFmpegUtility][ConvertMovHapCmd] error:" + e.ToString());
            return false;
        }

        return true;
    }

	static void Output(object sender, DataReceivedEventArgs e){
		UnityEngine.Debug.Log("FFmpeg Output:" + e.Data);
	}

	private void MuxerErrorLog( EncoderErrorCode error ){

		UnityEngine.Debug.LogWarningFormat(LOG_FORMAT, "Error Occured of type: "+ error ); 
	}

}

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Evereal.VideoCapture;
using UnityEngine;

/// <summary>
/// Records the screen into an mp4 through the ffmpeg program (FFmpeg.path, as FFmpegUtility runs it): each frame's
/// screen pixels are piped to ffmpeg as raw RGBA at a fixed frame rate kept to real time. StartRecording(name)
/// writes customOutputPath/name.mp4; StopRecording lets ffmpeg finish the file on a worker thread and then calls
/// back on the main thread. SetVideoTimeAsyn retimes a finished recording to the length of the video that drove
/// it, off the main thread.
/// </summary>
public class FFRecorder : MonoBehaviour
{
    private const int FRAME_RATE = 30;
    private static string LOG_FORMAT = "[FFRecorder] {0}";

    /// <summary>
    /// The folder StartRecording writes to; SetVideoTimeAsyn reads and writes there as well.
    /// </summary>
    public string customOutputPath;

    private Process m_Process;
    private BlockingCollection<byte[]> m_Frames;
    private Thread m_Writer;
    private string m_OutputFile;
    private string m_TempFile;
    private float m_StartTime;
    private long m_FrameCount;
    private Texture2D m_ScreenTex;

    public bool IsRecording
    {
        get { return m_Process != null; }
    }

    private string OutputFile(string fileName)
    {
        return Path.Combine(customOutputPath, fileName + ".mp4");
    }

    /// <summary>
    /// Starts recording into customOutputPath/fileName.mp4. A recording that is already running keeps on, and this
    /// call is refused with a warning; without ffmpeg nothing starts.
    /// </summary>
    public void StartRecording(string fileName)
    {
        if (IsRecording)
        {
            UnityEngine.Debug.LogWarningFormat(LOG_FORMAT, "already recording " + m_OutputFile + ", " + fileName + " not started");
            return;
        }
        if (!FFmpeg.IsExist())
        {
            UnityEngine.Debug.LogErrorFormat(LOG_FORMAT, "ffmpeg not found: " + FFmpeg.path);
            return;
        }

        int width = Screen.width;
        int height = Screen.height;
        m_OutputFile = OutputFile(fileName);
        // ffmpeg writes into the temporary folder; the finished file is moved with .NET's file calls.
        m_TempFile = Path.Combine(Path.GetTempPath(), "ffrecorder-" + Guid.NewGuid().ToString("N") + ".mp4");

        Process p = new Process();
        p.StartInfo.FileName = FFmpeg.path;
        p.StartInfo.Arguments = string.Format(
            "-hide_banner -loglevel error -y -f rawvideo -pix_fmt rgba -s {0}x{1} -r {2} -i - " +
            "-vf vflip,scale=trunc(iw/2)*2:trunc(ih/2)*2 -c:v libx264 -preset ultrafast -pix_fmt yuv420p \"{3}\"",
            width, height, FRAME_RATE, m_TempFile);
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardError = true;
        p.ErrorDataReceived += Output;
        p.Start();
        p.BeginErrorReadLine();
        m_Process = p;

        BlockingCollection<byte[]> frames = new BlockingCollection<byte[]>(FRAME_RATE);
        Stream stdin = p.StandardInput.BaseStream;
        m_Frames = frames;
        m_Writer = new Thread(() =>
        {
            try
            {
                foreach (byte[] frame in frames.GetConsumingEnumerable())
                    stdin.Write(frame, 0, frame.Length);
            }
            catch (IOException)
            {
                // ffmpeg has ended; its output says why.
            }
            finally
            {
                try { stdin.Close(); } catch (IOException) { }
            }
        });
        m_Writer.IsBackground = true;
        m_Writer.Start();

        m_ScreenTex = new Texture2D(width, height, TextureFormat.RGBA32, false);
        m_StartTime = Time.realtimeSinceStartup;
        m_FrameCount = 0;
        StartCoroutine(CaptureFrames(p));
        UnityEngine.Debug.LogFormat(LOG_FORMAT, "recording " + width + "x" + height + " to " + m_OutputFile);
    }

    private IEnumerator CaptureFrames(Process p)
    {
        while (m_Process == p)
        {
            yield return new WaitForEndOfFrame();
            if (m_Process != p)
                yield break;
            // As many frames as real time asks for; the same picture repeats when a game frame took longer.
            long due = (long)((Time.realtimeSinceStartup - m_StartTime) * FRAME_RATE) + 1;
            if (due <= m_FrameCount)
                continue;
            byte[] frame = GrabScreen();
            for (; m_FrameCount < due; m_FrameCount++)
            {
                if (!m_Frames.TryAdd(frame, 1000))
                    break;
            }
        }
    }

    private byte[] GrabScreen()
    {
        RenderTexture active = RenderTexture.active;
        RenderTexture.active = null;
        m_ScreenTex.ReadPixels(new Rect(0, 0, m_ScreenTex.width, m_ScreenTex.height), 0, 0);
        RenderTexture.active = active;
        Color32[] pixels = m_ScreenTex.GetPixels32();
        byte[] bytes = new byte[pixels.Length * 4];
        for (int i = 0, j = 0; i < pixels.Length; i++)
        {
            bytes[j++] = pixels[i].r;
            bytes[j++] = pixels[i].g;
            bytes[j++] = pixels[i].b;
            bytes[j++] = pixels[i].a;
        }
        return bytes;
    }

    /// <summary>
    /// Stops the recording. ffmpeg finishes the file on a worker thread; once it is moved to its place, onStopped
    /// is called on the main thread (also when the file could not be made: the log says why). Without a running
    /// recording onStopped is called at once.
    /// </summary>
    public void StopRecording(Action onStopped)
    {
        if (!IsRecording)
        {
            if (onStopped != null) onStopped();
            return;
        }
        Process p = m_Process;
        BlockingCollection<byte[]> frames = m_Frames;
        Thread writer = m_Writer;
        string temp = m_TempFile;
        string output = m_OutputFile;
        long count = m_FrameCount;
        m_Process = null;
        m_Frames = null;

        SynchronizationContext mainThread = SynchronizationContext.Current;
        Thread finish = new Thread(() =>
        {
            frames.CompleteAdding();
            writer.Join();
            p.WaitForExit();
            int exitCode = p.ExitCode;
            p.Close();
            if (exitCode == 0 && File.Exists(temp))
            {
                MoveFile(temp, output);
                UnityEngine.Debug.LogFormat(LOG_FORMAT, "saved " + output + " (" + count + " frames)");
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat(LOG_FORMAT, "ffmpeg exited with " + exitCode + ", " + output + " not written");
            }
            if (onStopped == null) return;
            if (mainThread != null) mainThread.Post(_ => onStopped(), null);
            else onStopped();
        });
        finish.IsBackground = true;
        finish.Start();
    }

    /// <summary>
    /// Retimes the recording customOutputPath/recordedName.mp4 to the length of the video at srcVideoPath (the
    /// video that drove it) and saves it as customOutputPath/fileName.mp4, on a worker thread; the two names may be
    /// the same. The recording is deleted when the names differ.
    /// </summary>
    public void SetVideoTimeAsyn(string srcVideoPath, string recordedName, string fileName)
    {
        string recorded = OutputFile(recordedName);
        string output = OutputFile(fileName);
        Thread t = new Thread(() =>
        {
            try
            {
                string tempSrc = Path.Combine(Path.GetTempPath(), "ffrecorder-src-" + Guid.NewGuid().ToString("N") + Path.GetExtension(srcVideoPath));
                string tempRec = Path.Combine(Path.GetTempPath(), "ffrecorder-rec-" + Guid.NewGuid().ToString("N") + ".mp4");
                string tempOut = Path.Combine(Path.GetTempPath(), "ffrecorder-out-" + Guid.NewGuid().ToString("N") + ".mp4");
                File.Copy(srcVideoPath, tempSrc, true);
                File.Copy(recorded, tempRec, true);
                double srcTime = VideoDuration(tempSrc);
                double recTime = VideoDuration(tempRec);
                File.Delete(tempSrc);
                if (srcTime <= 0 || recTime <= 0)
                {
                    File.Delete(tempRec);
                    UnityEngine.Debug.LogErrorFormat(LOG_FORMAT, "no duration for " + srcVideoPath + " or " + recorded);
                    return;
                }
                double factor = srcTime / recTime;
                string arg = string.Format(CultureInfo.InvariantCulture,
                    "-hide_banner -loglevel error -y -i \"{0}\" -filter:v setpts={1:0.######}*PTS -r {2} -an -c:v libx264 -preset ultrafast -pix_fmt yuv420p \"{3}\"",
                    tempRec, factor, FRAME_RATE, tempOut);
                int exitCode = RunFFmpeg(arg, null);
                File.Delete(tempRec);
                if (exitCode != 0 || !File.Exists(tempOut))
                {
                    UnityEngine.Debug.LogErrorFormat(LOG_FORMAT, "retiming " + recorded + " failed (ffmpeg exited with " + exitCode + ")");
                    return;
                }
                MoveFile(tempOut, output);
                if (!string.Equals(Path.GetFullPath(recorded), Path.GetFullPath(output), StringComparison.Ordinal))
                    File.Delete(recorded);
                UnityEngine.Debug.LogFormat(LOG_FORMAT, "set " + output + " to " + srcTime.ToString("0.###", CultureInfo.InvariantCulture) + " s (recorded " + recTime.ToString("0.###", CultureInfo.InvariantCulture) + " s)");
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[FFRecorder][SetVideoTimeAsyn] error:" + e.ToString());
            }
        });
        t.IsBackground = true;
        t.Start();
    }

    /// <summary>
    /// The duration ffmpeg reports for a file ("Duration: hh:mm:ss.xx"), 0 when it reports none.
    /// </summary>
    private static double VideoDuration(string path)
    {
        double seconds = 0;
        RunFFmpeg(string.Format("-hide_banner -i \"{0}\"", path), line =>
        {
            Match m = Regex.Match(line, @"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
            if (m.Success)
                seconds = int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60
                    + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
        });
        return seconds;
    }

    private static int RunFFmpeg(string arguments, Action<string> onLine)
    {
        Process p = new Process();
        p.StartInfo.FileName = FFmpeg.path;
        p.StartInfo.Arguments = arguments;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardError = true;
        p.Start();
        p.StandardInput.Close();
        string line;
        while ((line = p.StandardError.ReadLine()) != null)
        {
            if (onLine != null) onLine(line);
            else UnityEngine.Debug.Log("FFmpeg Output:" + line);
        }
        p.WaitForExit();
        int exitCode = p.ExitCode;
        p.Close();
        return exitCode;
    }

    private static void MoveFile(string from, string to)
    {
        string dir = Path.GetDirectoryName(to);
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            Directory.CreateDirectory(dir);
        File.Copy(from, to, true);
        File.Delete(from);
    }

    private static void Output(object sender, DataReceivedEventArgs e)
    {
        if (e.Data != null)
            UnityEngine.Debug.Log("FFmpeg Output:" + e.Data);
    }
}

// Stand-in for the face-capture SDK's main class and the webcam behind it (plugin stand-in). The SDK opens a
// camera, detects the face (and, when asked, the body and hands) in each captured frame and hands the results
// out as KsFaceInfo / KsBodyInfo / KsHandInfo. Here the camera is a device stand-in:
//
//   FACE_CAPTURE_CAMERAS  camera names separated by ';' (unset: one camera, "Stand-in Camera").
//   FACE_CAPTURE_FRAMES   a text file of captured frames (unset: every frame is a neutral face, centred).
//
// Frame file format: one frame per line; blank lines and lines starting with '#' are skipped. A line is a list
// of key=value tokens separated by spaces; a key left out keeps its neutral value (no expression, angles 0).
//   face=0                no face in this frame (rect all zero, no expressions)
//   rect=x,y,w,h          the face rectangle in the image, 0..1 (default 0.3,0.2,0.4,0.5)
//   pitch=P yaw=Y roll=R  head angles in radians
//   scale=S               face scale (default 1)      track=N   face track id (default 0)
//   <ARKit name>=V        one expression, a VCFExpressionIndex name, e.g. jawOpen=0.8 eyeBlinkLeft=1
//   emotions=h,s,su,a     emotion scores happy, sad, surprise, angry
//   body=1                a body was found; bN=x,y,z is SMPL joint N's local rotation in Euler degrees
//   lhand=ID rhand=ID     a hand was found, with its track id; lroot=/rroot=x,y,z its wrist, lN=/rN=x,y,z its
//                         finger joint N (Euler degrees)
// Example:  rect=0.3,0.2,0.4,0.5 yaw=0.2 jawOpen=0.7 eyeBlinkLeft=1
//
// Each UpdateInfo takes the next frame (one capture per call), and the camera's file loops round at its end; the
// work and model folders, the network type and the capture interval that the scripts pass are not needed for that.
// Body and hand results are kept only while body tracking is on (Init / SetBodyHand). A recorded source set
// with SetVideoPath plays once instead of the camera: a .txt path is read in the same format; another file (a
// video) reads the .txt beside it with the same name, for video is not decoded here. The camera image
// (GetCameraImage) is a 320x240 RGB frame: grey, with the face rectangle drawn in white.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace PelsaNia
{
    public class PelsaNia
    {
        public struct PerformanceInfo
        {
            public float captureTime;
            public float detectTime;
        }

        const int IMG_WIDTH = 320, IMG_HEIGHT = 240;
        static readonly float[] DEFAULT_RECT = { 0.3f, 0.2f, 0.4f, 0.5f };

        bool m_inited;
        bool m_use_body;
        int m_camera_index = -1;
        bool m_capturing;

        List<string> m_camera_frames;     // null: the neutral face
        int m_camera_pos;
        List<string> m_video_frames;      // a recorded source, while set
        int m_video_pos;

        IntPtr m_img = IntPtr.Zero;
        PerformanceInfo m_perf;

        public KsFaceInfo FaceInfo { get; private set; } = NoFace();
        public KsBodyInfo BodyInfo { get; private set; } = new KsBodyInfo();
        public KsHandInfo LeftHandInfo { get; private set; } = new KsHandInfo();
        public KsHandInfo RightHandInfo { get; private set; } = new KsHandInfo();
        public PerformanceInfo CurPerformanceInfo { get { return m_perf; } }

        public void SetWorkDir(string work_dir)
        {
        }

        public void Init(string model_dir, bool use_body, int net_type)
        {
            m_use_body = use_body;
            m_inited = true;
            string file = Environment.GetEnvironmentVariable("FACE_CAPTURE_FRAMES");
            if (!string.IsNullOrEmpty(file))
            {
                m_camera_frames = ReadFrames(file);
                Debug.Log(string.Format("[PelsaNia] camera frames from {0}: {1}", file, m_camera_frames == null ? "unreadable" : m_camera_frames.Count.ToString()));
            }
        }

        public void SetBodyHand(bool use_body, int net_type)
        {
            m_use_body = use_body;
        }

        public List<string> GetCameraNames()
        {
            string names = Environment.GetEnvironmentVariable("FACE_CAPTURE_CAMERAS");
            if (string.IsNullOrEmpty(names))
            {
                return new List<string> { "Stand-in Camera" };
            }
            return new List<string>(names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public void SetCameraIndex(int index)
        {
            m_camera_index = index;
            m_camera_pos = 0;
        }

        public void StartCapture(float time_seg)
        {
            m_capturing = true;
        }

        public void SetCaptureTimeSeg(float time_seg)
        {
        }

        bool CameraOpen { get { return m_inited && m_capturing && m_camera_index >= 0 && m_camera_index < GetCameraNames().Count; } }

        public void SetVideoPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                m_video_frames = null;
                return;
            }
            string file = path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? path : Path.ChangeExtension(path, ".txt");
            m_video_frames = ReadFrames(file) ?? new List<string>();
            m_video_pos = 0;
            Debug.Log(string.Format("[PelsaNia] recorded source {0}: {1} frames", file, m_video_frames.Count));
        }

        public bool IsVideoEnd()
        {
            return m_video_frames == null || m_video_pos >= m_video_frames.Count;
        }

        /// <summary>
        /// Takes the next frame from the recorded source or the camera and detects it.
        /// </summary>
        public void UpdateInfo()
        {
            float t0 = Time.realtimeSinceStartup;
            string line = null;
            bool captured = false;
            if (m_video_frames != null)
            {
                if (m_video_pos < m_video_frames.Count)
                {
                    line = m_video_frames[m_video_pos++];
                    captured = true;
                }
            }
            else if (CameraOpen)
            {
                captured = true;
                if (m_camera_frames != null && m_camera_frames.Count > 0)
                {
                    line = m_camera_frames[m_camera_pos];
                    m_camera_pos = (m_camera_pos + 1) % m_camera_frames.Count;
                }
                else if (m_camera_frames != null)
                {
                    captured = false;
                }
                else
                {
                    line = "";
                }
            }
            float t1 = Time.realtimeSinceStartup;

            var face = NoFace();
            var body = new KsBodyInfo();
            var left = new KsHandInfo();
            var right = new KsHandInfo();
            if (captured)
            {
                Detect(line ?? "", face, body, left, right);
            }
            if (!m_use_body)
            {
                body = new KsBodyInfo();
                left = new KsHandInfo();
                right = new KsHandInfo();
            }
            FaceInfo = face;
            BodyInfo = body;
            LeftHandInfo = left;
            RightHandInfo = right;
            if (captured)
            {
                DrawImage(face);
            }
            float t2 = Time.realtimeSinceStartup;
            m_perf.captureTime = (t1 - t0) * 1000f;
            m_perf.detectTime = (t2 - t1) * 1000f;
        }

        public KsCameraImg GetCameraImage()
        {
            KsCameraImg img = new KsCameraImg();
            if (m_img != IntPtr.Zero && (CameraOpen || m_video_frames != null))
            {
                img.data = m_img;
                img.width = IMG_WIDTH;
                img.height = IMG_HEIGHT;
                img.length = IMG_WIDTH * IMG_HEIGHT * 3;
            }
            return img;
        }

        /// <summary>
        /// Builds a face texture from part images in src_path: the face, then brow, eye, nose and mouth drawn over
        /// it where they are opaque; the result goes to tar_path as PNG. ret_info receives "success" or the error,
        /// as UTF-8 ending with a zero byte.
        /// </summary>
        public void GetFaceTex(string src_path, string tar_path, string face_name, string eye_name, string mouth_name, string nose_name, string brow_name, byte[] ret_info)
        {
            string result;
            try
            {
                Texture2D face = LoadPart(src_path, face_name);
                if (face == null)
                {
                    result = "error: no face image " + Path.Combine(src_path ?? "", face_name ?? "");
                }
                else
                {
                    foreach (string part in new[] { brow_name, eye_name, nose_name, mouth_name })
                    {
                        Texture2D tex = LoadPart(src_path, part);
                        if (tex == null) continue;
                        for (int y = 0; y < face.height; y++)
                            for (int x = 0; x < face.width; x++)
                            {
                                Color c = tex.GetPixelBilinear((x + 0.5f) / face.width, (y + 0.5f) / face.height);
                                if (c.a <= 0f) continue;
                                face.SetPixel(x, y, Color.Lerp(face.GetPixel(x, y), c, c.a));
                            }
                    }
                    string dir = Path.GetDirectoryName(tar_path);
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                    File.WriteAllBytes(tar_path, face.EncodeToPNG());
                    result = "success";
                }
            }
            catch (Exception e)
            {
                result = "error: " + e.Message;
            }
            if (ret_info != null)
            {
                Array.Clear(ret_info, 0, ret_info.Length);
                byte[] bytes = Encoding.UTF8.GetBytes(result);
                Array.Copy(bytes, ret_info, Math.Min(bytes.Length, ret_info.Length - 1));
            }
        }

        public void Close()
        {
            m_capturing = false;
            m_inited = false;
            if (m_img != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_img);
                m_img = IntPtr.Zero;
            }
        }

        static Texture2D LoadPart(string dir, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = Path.Combine(dir ?? "", name);
            if (!File.Exists(path) && File.Exists(path + ".png")) path += ".png";
            if (!File.Exists(path)) return null;
            var tex = new Texture2D(2, 2);
            return tex.LoadImage(File.ReadAllBytes(path)) ? tex : null;
        }

        static KsFaceInfo NoFace()
        {
            return new KsFaceInfo();
        }

        static List<string> ReadFrames(string file)
        {
            if (!File.Exists(file))
            {
                Debug.LogWarning("[PelsaNia] no frame file " + file);
                return null;
            }
            var frames = new List<string>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                frames.Add(line);
            }
            return frames;
        }

        static float F(string s)
        {
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static float[] Fs(string s)
        {
            string[] parts = s.Split(',');
            var r = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++) r[i] = F(parts[i]);
            return r;
        }

        static Quaternion Euler(string s)
        {
            float[] v = Fs(s);
            return Quaternion.Euler(v[0], v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f);
        }

        static bool Joint(string key, string prefix, int count, out int joint)
        {
            joint = -1;
            return key.Length > prefix.Length && key.StartsWith(prefix)
                && int.TryParse(key.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out joint)
                && joint >= 0 && joint < count;
        }

        /// <summary>
        /// "Detects" one frame line of the format above into the result objects.
        /// </summary>
        static void Detect(string line, KsFaceInfo face, KsBodyInfo body, KsHandInfo left, KsHandInfo right)
        {
            bool has_face = true;
            float[] rect = (float[])DEFAULT_RECT.Clone();
            face.track_id = 0;
            foreach (string token in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = token.IndexOf('=');
                if (eq <= 0) { Debug.LogWarning("[PelsaNia] frame token without a value: " + token); continue; }
                string key = token.Substring(0, eq), value = token.Substring(eq + 1);
                int joint;
                switch (key)
                {
                    case "face": has_face = value != "0"; break;
                    case "rect": rect = Fs(value); break;
                    case "pitch": face.pitch = F(value); break;
                    case "yaw": face.yaw = F(value); break;
                    case "roll": face.roll = F(value); break;
                    case "scale": face.scale = F(value); break;
                    case "track": face.track_id = (int)F(value); break;
                    case "emotions":
                        float[] e = Fs(value);
                        Array.Copy(e, face.emotions, Math.Min(e.Length, face.emotions.Length));
                        break;
                    case "body": body.valid = value != "0"; break;
                    case "lhand": left.id = (int)F(value); break;
                    case "rhand": right.id = (int)F(value); break;
                    case "lroot": left.root_rot = Euler(value); break;
                    case "rroot": right.root_rot = Euler(value); break;
                    default:
                        if (Joint(key, "b", KsBodyInfo.JOINT_COUNT, out joint)) body.rot[joint] = Euler(value);
                        else if (Joint(key, "l", KsHandInfo.JOINT_COUNT, out joint)) left.rot[joint] = Euler(value);
                        else if (Joint(key, "r", KsHandInfo.JOINT_COUNT, out joint)) right.rot[joint] = Euler(value);
                        else
                        {
                            VCFExpressionIndex index;
                            if (Enum.TryParse(key, out index) && index < VCFExpressionIndex.ARKit_EXPRESSION_COUNT)
                                face.expressions[(int)index] = Mathf.Clamp01(F(value));
                            else
                                Debug.LogWarning("[PelsaNia] unknown frame key: " + key);
                        }
                        break;
                }
            }
            if (!has_face)
            {
                face.track_id = -1;
                face.pitch = face.yaw = face.roll = 0f;
                Array.Clear(face.expressions, 0, face.expressions.Length);
                Array.Clear(face.emotions, 0, face.emotions.Length);
                return;
            }
            Array.Copy(rect, face.rect, Math.Min(rect.Length, 4));
            const float deg = 57.29578f;
            face.head_rot = Quaternion.Euler(-face.pitch * deg, -face.yaw * deg, -face.roll * deg);
            Array.Copy(face.expressions, face.expressions_before, face.expressions.Length);
        }

        /// <summary>
        /// The camera's picture: grey, with the face rectangle outlined in white.
        /// </summary>
        void DrawImage(KsFaceInfo face)
        {
            var bytes = new byte[IMG_WIDTH * IMG_HEIGHT * 3];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = 96;
            if (face.IsValid())
            {
                int x0 = (int)(face.rect[0] * IMG_WIDTH), y0 = (int)(face.rect[1] * IMG_HEIGHT);
                int x1 = (int)((face.rect[0] + face.rect[2]) * IMG_WIDTH), y1 = (int)((face.rect[1] + face.rect[3]) * IMG_HEIGHT);
                for (int y = Math.Max(0, y0); y <= Math.Min(IMG_HEIGHT - 1, y1); y++)
                    for (int x = Math.Max(0, x0); x <= Math.Min(IMG_WIDTH - 1, x1); x++)
                    {
                        if (x != x0 && x != x1 && y != y0 && y != y1) continue;
                        int o = (y * IMG_WIDTH + x) * 3;
                        bytes[o] = bytes[o + 1] = bytes[o + 2] = 255;
                    }
            }
            if (m_img == IntPtr.Zero)
            {
                m_img = Marshal.AllocHGlobal(bytes.Length);
            }
            Marshal.Copy(bytes, 0, m_img, bytes.Length);
        }
    }
}

using PelsaNia;

namespace Mocap4Face
{
    /// <summary>
    /// The talking head's feed from the face capture: each frame the capture hands over its face as it stands
    /// after lip sync and the eye and mouth shaping (before calibration and fading); the talking head reads the
    /// latest copy.
    /// </summary>
    public static class TalkingHeadHandler
    {
        static KsFaceInfo s_origin_face;
        static readonly object s_lock = new object();

        public static void getOriginFaceInfo(ref KsFaceInfo face)
        {
            KsFaceInfo copy = new KsFaceInfo
            {
                track_id = face.track_id,
                rect = (float[])face.rect.Clone(),
                pitch = face.pitch,
                yaw = face.yaw,
                roll = face.roll,
                scale = face.scale,
                head_rot = face.head_rot,
                expressions = (float[])face.expressions.Clone(),
                emotions = (float[])face.emotions.Clone(),
            };
            lock (s_lock)
            {
                s_origin_face = copy;
            }
        }

        /// <summary>
        /// The latest face handed over, or null before the first.
        /// </summary>
        public static KsFaceInfo OriginFace
        {
            get { lock (s_lock) { return s_origin_face; } }
        }
    }
}

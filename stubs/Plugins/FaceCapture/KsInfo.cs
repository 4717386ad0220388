// Stand-in for the face-capture SDK's result types (plugin stand-in): the face, body and hand results that the
// SDK fills each frame, the camera image it hands out, and its expression index (the 52 ARKit blend shapes in
// ARKit's order). They live with the SDK because the SDK builds them; the program reads them.
using System;
using UnityEngine;

/// <summary>
/// The 52 ARKit blend shapes in ARKit's order. KsFaceInfo.expressions holds one value (0..1) per entry, and one
/// more slot at ARKit_EXPRESSION_COUNT.
/// </summary>
public enum VCFExpressionIndex
{
    browDownLeft, browDownRight, browInnerUp, browOuterUpLeft, browOuterUpRight,
    cheekPuff, cheekSquintLeft, cheekSquintRight,
    eyeBlinkLeft, eyeBlinkRight,
    eyeLookDownLeft, eyeLookDownRight, eyeLookInLeft, eyeLookInRight, eyeLookOutLeft, eyeLookOutRight, eyeLookUpLeft, eyeLookUpRight,
    eyeSquintLeft, eyeSquintRight, eyeWideLeft, eyeWideRight,
    jawForward, jawLeft, jawOpen, jawRight,
    mouthClose, mouthDimpleLeft, mouthDimpleRight, mouthFrownLeft, mouthFrownRight, mouthFunnel, mouthLeft,
    mouthLowerDownLeft, mouthLowerDownRight, mouthPressLeft, mouthPressRight, mouthPucker, mouthRight,
    mouthRollLower, mouthRollUpper, mouthShrugLower, mouthShrugUpper, mouthSmileLeft, mouthSmileRight,
    mouthStretchLeft, mouthStretchRight, mouthUpperUpLeft, mouthUpperUpRight,
    noseSneerLeft, noseSneerRight, tongueOut,
    ARKit_EXPRESSION_COUNT
}

/// <summary>
/// One camera frame in native memory: length bytes of width x height RGB pixels at data (zero when there is none).
/// </summary>
public struct KsCameraImg
{
    public IntPtr data;
    public int width;
    public int height;
    public int length;
}

namespace PelsaNia
{
    /// <summary>
    /// The face found in one frame. Angles are in radians; rect is x, y, width, height in the image (0..1), all
    /// zero when no face was found.
    /// </summary>
    public class KsFaceInfo
    {
        const int EXPRESSION_LENGTH = (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT + 1;

        public int track_id = -1;
        public float[] rect = new float[4];
        public float pitch;
        public float yaw;
        public float roll;
        public float scale = 1f;
        public Quaternion head_rot = Quaternion.identity;
        public float[] expressions = new float[EXPRESSION_LENGTH];
        public float[] expressions_origin = new float[EXPRESSION_LENGTH];
        public float[] expressions_before = new float[EXPRESSION_LENGTH];
        /// <summary>Emotion scores in the order happy, sad, surprise, angry.</summary>
        public float[] emotions = new float[4];

        /// <summary>A face was found in the frame.</summary>
        public bool IsValid()
        {
            return rect[2] > 0f && rect[3] > 0f;
        }

        /// <summary>
        /// has_face tells whether a face was found; the result whether the whole face lies inside the image.
        /// </summary>
        public bool CheckFaceFull(out bool has_face)
        {
            has_face = IsValid();
            return has_face && rect[0] >= 0f && rect[1] >= 0f && rect[0] + rect[2] <= 1f && rect[1] + rect[3] <= 1f;
        }
    }

    /// <summary>
    /// The body found in one frame: the local rotations of the 24 SMPL joints (0 pelvis, 3/6/9 spine, 12 neck,
    /// 13/14 collars, 15 head, 16/17 shoulders, 18/19 elbows, 20/21 wrists ...). valid is false when no body was
    /// found or body tracking is off.
    /// </summary>
    public class KsBodyInfo
    {
        public const int JOINT_COUNT = 24;
        public bool valid;
        public Quaternion[] rot = Identities(JOINT_COUNT);

        internal static Quaternion[] Identities(int n)
        {
            var r = new Quaternion[n];
            for (int i = 0; i < n; i++) r[i] = Quaternion.identity;
            return r;
        }
    }

    /// <summary>
    /// One hand in one frame: the root (wrist) rotation and the local rotations of its 15 finger joints (thumb,
    /// index, middle, ring, little; three each from the palm out). id is the hand's track id, -1 when no hand was
    /// found.
    /// </summary>
    public class KsHandInfo
    {
        public const int JOINT_COUNT = 15;
        public int id = -1;
        public Quaternion root_rot = Quaternion.identity;
        public Quaternion[] rot = KsBodyInfo.Identities(JOINT_COUNT);
    }
}

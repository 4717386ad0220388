using PelsaNia;

namespace UI
{
    /// <summary>
    /// Calibrates the avatar to the user's resting face: after EnableAdjust(true) the next face found is taken as
    /// the rest pose; its head angles are then subtracted from every frame, and its brow and mouth shapes are kept
    /// as biases for the drivers. EnableAdjust(false) drops the calibration.
    /// </summary>
    public class AvatarAdjuster
    {
        bool m_adjust;
        bool m_save_next;
        float m_pitch, m_yaw, m_roll;

        public float Eyebrow_Form_Bias_Left { get; private set; }
        public float Eyebrow_Form_Bias_Right { get; private set; }
        public float Mouth_Form_Bias { get; private set; }
        public float Mouth_Y_Bias { get; private set; }
        public float Mouth_Pucker_Bias { get; private set; }

        public void EnableAdjust(bool setOrReset)
        {
            if (setOrReset)
            {
                m_save_next = true;
            }
            else
            {
                m_save_next = false;
                m_adjust = false;
                m_pitch = m_yaw = m_roll = 0f;
                Eyebrow_Form_Bias_Left = Eyebrow_Form_Bias_Right = Mouth_Form_Bias = Mouth_Y_Bias = Mouth_Pucker_Bias = 0f;
            }
        }

        public void SaveAndAdjust(KsFaceInfo face)
        {
            if (!face.IsValid())
            {
                return;
            }
            if (m_save_next)
            {
                float[] exps = face.expressions;
                m_pitch = face.pitch;
                m_yaw = face.yaw;
                m_roll = face.roll;
                Eyebrow_Form_Bias_Left = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownLeft];
                Eyebrow_Form_Bias_Right = exps[(int)VCFExpressionIndex.browInnerUp] - exps[(int)VCFExpressionIndex.browDownRight];
                Mouth_Form_Bias = (exps[(int)VCFExpressionIndex.mouthSmileLeft] + exps[(int)VCFExpressionIndex.mouthSmileRight]) * 0.5f
                    - (exps[(int)VCFExpressionIndex.mouthFrownLeft] + exps[(int)VCFExpressionIndex.mouthFrownRight]) * 0.5f;
                Mouth_Y_Bias = exps[(int)VCFExpressionIndex.jawOpen] - exps[(int)VCFExpressionIndex.mouthClose];
                Mouth_Pucker_Bias = exps[(int)VCFExpressionIndex.mouthPucker];
                m_save_next = false;
                m_adjust = true;
            }
            if (m_adjust)
            {
                face.pitch -= m_pitch;
                face.yaw -= m_yaw;
                face.roll -= m_roll;
            }
        }
    }
}

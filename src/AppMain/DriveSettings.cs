using System;

namespace AppMain
{
    /// <summary>
    /// Calibration of the Live2D face drive, shared by all Live2D roles (Live2DRoleData.data.settings) and copied
    /// onto live2Ddrive by RoleManager.Live2DCalibrateModel. Each value runs from -1 to 1 and shifts the tracked
    /// value that counts as the parameter's full range; 1 is the drive's own default. The class and namespace
    /// names travel as text in the calibration call (CdMsg.ObjValue).
    /// </summary>
    [Serializable]
    public class DriveSettings
    {
        public float eyeLeft = 1;

        public float eyeRight = 1;

        public float browLeft = 1;

        public float browRight = 1;

        public float mouthX = 1;

        public float mouthY = 1;

        /// <summary>
        /// Copies the values of other into this object.
        /// </summary>
        public void DeepCopy(DriveSettings other)
        {
            eyeLeft = other.eyeLeft;
            eyeRight = other.eyeRight;
            browLeft = other.browLeft;
            browRight = other.browRight;
            mouthX = other.mouthX;
            mouthY = other.mouthY;
        }

        /// <summary>
        /// Same values, compared exactly.
        /// </summary>
        public bool Equals(DriveSettings other)
        {
            return other != null
                && eyeLeft == other.eyeLeft
                && eyeRight == other.eyeRight
                && browLeft == other.browLeft
                && browRight == other.browRight
                && mouthX == other.mouthX
                && mouthY == other.mouthY;
        }
    }
}

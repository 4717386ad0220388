using PelsaNia;

namespace UI
{
    /// <summary>
    /// Tidies the mouth that the audio drives (FastApi lip sync): sound has no side, so each left/right mouth pair
    /// takes the mean of the two, and the lips cannot close further than the jaw is open (mouthClose at most
    /// jawOpen, as ARKit defines it).
    /// </summary>
    public class FastApiAdjuster
    {
        static readonly VCFExpressionIndex[,] PAIRS = new VCFExpressionIndex[,] {
            { VCFExpressionIndex.mouthDimpleLeft, VCFExpressionIndex.mouthDimpleRight },
            { VCFExpressionIndex.mouthFrownLeft, VCFExpressionIndex.mouthFrownRight },
            { VCFExpressionIndex.mouthLowerDownLeft, VCFExpressionIndex.mouthLowerDownRight },
            { VCFExpressionIndex.mouthPressLeft, VCFExpressionIndex.mouthPressRight },
            { VCFExpressionIndex.mouthSmileLeft, VCFExpressionIndex.mouthSmileRight },
            { VCFExpressionIndex.mouthStretchLeft, VCFExpressionIndex.mouthStretchRight },
            { VCFExpressionIndex.mouthUpperUpLeft, VCFExpressionIndex.mouthUpperUpRight },
        };

        public void Adjust_Expression(KsFaceInfo cur_face, KsFaceInfo last_face)
        {
            float[] exps = cur_face.expressions;
            for (int i = 0; i < PAIRS.GetLength(0); i++)
            {
                int l = (int)PAIRS[i, 0], r = (int)PAIRS[i, 1];
                exps[l] = exps[r] = (exps[l] + exps[r]) * 0.5f;
            }
            int jaw = (int)VCFExpressionIndex.jawOpen, close = (int)VCFExpressionIndex.mouthClose;
            if (exps[close] > exps[jaw])
            {
                exps[close] = exps[jaw];
            }
        }
    }
}

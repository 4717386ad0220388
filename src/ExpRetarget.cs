using UnityEngine;

/// <summary>
/// Retargets the tracked face (the 52 ARKit channels, in ARKit's alphabetical order) and the detected emotions
/// onto the preset face shapes of VRoid-style models, whose blend shape names end with one of bsNames. vrmDrive
/// calls setExp, setEmotion and calc each frame and reads the result from bs.exps (0 to 1, in bsNames order).
/// </summary>
public static class ExpRetarget
{
    /// <summary>
    /// Man: the model's "A" mouth shape opens the jaw (its mesh grows when it is applied), so jaw opening drives
    /// it alone. Woman: "A" only shapes the lips, so jaw opening is shared between "A" and "O".
    /// </summary>
    public enum ExpRetargetType
    {
        Man,
        Woman,
    }

    /// <summary>
    /// The result of the last calc.
    /// </summary>
    public class RetargetResult
    {
        public float[] exps = new float[bsNames.Length];
    }

    /// <summary>
    /// Name endings of the shapes this retargets onto, matched case-insensitively.
    /// </summary>
    public static readonly string[] bsNames =
    {
        "BRW_Angry", "BRW_Fun", "BRW_Joy", "BRW_Sorrow", "BRW_Surprised",
        "EYE_Angry", "EYE_Close_L", "EYE_Close_R", "EYE_Joy_L", "EYE_Joy_R", "EYE_Sorrow", "EYE_Surprised",
        "MTH_Angry", "MTH_Fun", "MTH_Joy", "MTH_Sorrow", "MTH_Surprised",
        "MTH_A", "MTH_I", "MTH_U", "MTH_E", "MTH_O",
    };

    public static RetargetResult bs = new RetargetResult();

    static ExpRetargetType curType = ExpRetargetType.Man;
    static float[] face = new float[52];
    static float happy, sad, surprise, angry;

    static int Index(string name)
    {
        return System.Array.IndexOf(bsNames, name);
    }

    public static void init(ExpRetargetType type)
    {
        curType = type;
        bs = new RetargetResult();
    }

    /// <summary>
    /// Takes this frame's tracked channels (a copy; the array itself is left as it is).
    /// </summary>
    public static void setExp(ref float[] expressions)
    {
        int n = Mathf.Min(face.Length, expressions.Length);
        for (int i = 0; i < n; i++)
        {
            face[i] = Mathf.Clamp01(expressions[i]);
        }
    }

    /// <summary>
    /// Takes this frame's emotion strengths (0 to 1).
    /// </summary>
    public static void setEmotion(float happyValue, float sadValue, float surpriseValue, float angryValue)
    {
        happy = Mathf.Clamp01(happyValue);
        sad = Mathf.Clamp01(sadValue);
        surprise = Mathf.Clamp01(surpriseValue);
        angry = Mathf.Clamp01(angryValue);
    }

    static void Set(string name, float value)
    {
        bs.exps[Index(name)] = Mathf.Clamp01(value);
    }

    /// <summary>
    /// Works out every shape of bsNames from the last setExp and setEmotion.
    /// </summary>
    public static void calc(ExpRetargetType type)
    {
        curType = type;
        if (bs.exps == null || bs.exps.Length != bsNames.Length)
        {
            bs = new RetargetResult();
        }
        // ARKit channels.
        float browDown = (face[0] + face[1]) * 0.5f;
        float browUp = Mathf.Max(face[2], (face[3] + face[4]) * 0.5f);
        float blinkL = face[8], blinkR = face[9];
        float squint = (face[18] + face[19]) * 0.5f;
        float wide = (face[20] + face[21]) * 0.5f;
        float jawOpen = face[24];
        float frown = (face[29] + face[30]) * 0.5f;
        float funnel = face[31];
        float pucker = face[37];
        float smile = (face[43] + face[44]) * 0.5f;
        float stretch = (face[45] + face[46]) * 0.5f;

        // Brows follow the tracked brows, coloured by the emotion.
        Set("BRW_Angry", Mathf.Max(browDown, angry));
        Set("BRW_Fun", smile * 0.5f);
        Set("BRW_Joy", happy * 0.5f);
        Set("BRW_Sorrow", Mathf.Max(sad, face[2] * (1 - browDown)));
        Set("BRW_Surprised", Mathf.Max(browUp, surprise));

        // Eyes: blinking per eye; a smiling squint closes them in an arc.
        float joy = Mathf.Max(happy, squint * smile);
        Set("EYE_Close_L", blinkL * (1 - joy));
        Set("EYE_Close_R", blinkR * (1 - joy));
        Set("EYE_Joy_L", Mathf.Min(joy, blinkL + squint));
        Set("EYE_Joy_R", Mathf.Min(joy, blinkR + squint));
        Set("EYE_Angry", angry * (1 - Mathf.Max(blinkL, blinkR)));
        Set("EYE_Sorrow", sad * (1 - Mathf.Max(blinkL, blinkR)));
        Set("EYE_Surprised", Mathf.Max(wide, surprise));

        // Mouth: emotions shape the lips, the vowels follow the jaw and lips.
        Set("MTH_Angry", Mathf.Max(angry, frown) * (1 - jawOpen));
        Set("MTH_Fun", smile * (1 - jawOpen));
        Set("MTH_Joy", Mathf.Max(happy, smile) * jawOpen);
        Set("MTH_Sorrow", Mathf.Max(sad, frown));
        Set("MTH_Surprised", surprise * jawOpen);
        float round = Mathf.Max(funnel, pucker);
        if (curType == ExpRetargetType.Man)
        {
            Set("MTH_A", jawOpen * (1 - round));
            Set("MTH_O", jawOpen * funnel);
        }
        else
        {
            Set("MTH_A", jawOpen * 0.6f * (1 - round));
            Set("MTH_O", jawOpen * Mathf.Max(0.4f, funnel));
        }
        Set("MTH_I", stretch * (1 - jawOpen));
        Set("MTH_U", pucker * (1 - jawOpen));
        Set("MTH_E", stretch * jawOpen);
    }
}

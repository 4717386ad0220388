using System.Text;

/// <summary>
/// Names of the capture's derived outputs, in the order PelsaNiaHandler.KsExtendData fills them (miscs and
/// extend_exps), and the SDK's text conversion.
/// </summary>
public static class DataDefine
{
    /// <summary>
    /// One 0..1 weight per direction: head angles (two sets) and gaze.
    /// </summary>
    public static readonly string[] ksface_miscs_options = new string[] {
        "HeadUp", "HeadDown", "HeadLeft", "HeadRight", "HeadTiltLeft", "HeadTiltRight",
        "BodyTiltLeft", "BodyTiltRight", "BodyUp", "BodyDown",
        "EyeLookUpLeft", "EyeLookDownLeft", "EyeLookInLeft", "EyeLookOutLeft",
        "EyeLookUpRight", "EyeLookDownRight", "EyeLookInRight", "EyeLookOutRight",
    };

    /// <summary>
    /// Head and body angles, the Live2D-style face parameters, the breath waves (triangles of 2, 6, 10 and 20 s,
    /// sawtooths of 1, 3, 5 and 10 s), the 52 ARKit expressions, and the end marker.
    /// </summary>
    public static readonly string[] ksface_extend_options = BuildExtendOptions();

    static string[] BuildExtendOptions()
    {
        string[] head = new string[] {
            "ParamAngleX", "ParamAngleY", "ParamAngleZ", "ParamBodyAngleX", "ParamBodyAngleY", "ParamBodyAngleZ",
            "ParamCheek", "ParamEyeLOpenSmile", "ParamEyeROpenSmile", "ParamEyeLOpen", "ParamEyeROpen",
            "ParamEyeBallX", "ParamEyeBallY", "ParamEyeBallForm", "ParamBrowLY", "ParamBrowLForm", "ParamBrowRY",
            "ParamBrowRForm", "ParamMouthForm", "ParamMouthOpenY", "ParamMouthUnpucker",
            "Breath2s", "Breath6s", "Breath10s", "Breath20s", "Saw1s", "Saw3s", "Saw5s", "Saw10s",
        };
        int count = (int)VCFExpressionIndex.ARKit_EXPRESSION_COUNT;
        string[] options = new string[head.Length + count + 1];
        head.CopyTo(options, 0);
        for (int i = 0; i < count; i++)
        {
            options[head.Length + i] = ((VCFExpressionIndex)i).ToString();
        }
        options[options.Length - 1] = "End";
        return options;
    }

    /// <summary>
    /// The text in a UTF-8 buffer that the SDK filled, up to its first zero byte.
    /// </summary>
    public static string ConvertUTF8ToUnicodeString(byte[] bytes)
    {
        int len = System.Array.IndexOf(bytes, (byte)0);
        return Encoding.UTF8.GetString(bytes, 0, len < 0 ? bytes.Length : len);
    }
}

/*
 * Holds a parsed progress response: a status code, a message and a nested body with completion
 * flags, a percentage and result URLs.
 */
using System;

[Serializable]
public class GetProgress_body {
    public int succ;
    public string errorMsg;
    public int finished;
    public int percent;
    public string inputPsdUrl;
    public string fbxUrl;
    public string faceUrl;
    public string bodyUrl;
}

[Serializable]
public class GetProgress {
    public int code;
    public string msg;
    public GetProgress_body data;
    
    /// <summary>
    /// JsonUtility fills public fields by matching key names, so keys missing from the JSON leave
    /// zero or null.
    /// </summary>
    public static GetProgress fromJson(string json) {
        return UnityEngine.JsonUtility.FromJson<GetProgress>(json);
    }
}

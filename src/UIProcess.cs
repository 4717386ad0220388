using UnityEngine;

/// <summary>
/// The menu program's window process. When it runs for a host live client, the client's message
/// managers close it once the client stops answering or asks for it.
/// </summary>
public class UIProcess : MonoBehaviour
{
    private static UIProcess instance;

    /// <summary>
    /// Null when the scene has no UIProcess.
    /// </summary>
    public static UIProcess GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<UIProcess>();
        }
        return instance;
    }

    public void Close()
    {
        Application.Quit();
    }
}

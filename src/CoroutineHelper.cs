/*
 * Exposes one MonoBehaviour through a static property and keeps its GameObject alive across scene
 * loads.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CoroutineHelper : MonoBehaviour
{
    private static CoroutineHelper instance;
    public static CoroutineHelper Instance
    {
        // Returns null until some instance's Awake has run.
        get { return instance; }
    }

    void Awake()
    {
        // Assigned unconditionally, so the most recently awakened component replaces any earlier
        // one.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

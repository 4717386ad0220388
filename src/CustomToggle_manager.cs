/*
 * Lazily loads the two toggle prefabs from Resources once each and returns a new active instance
 * on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Timers;

public class CustomToggle_manager
{
    private static GameObject s_LittleToggle;
    private static GameObject s_BigToggle;

    public static GameObject GetLittleToggle()
    {
        // Unity's overloaded bool check is false for an unassigned or destroyed object, so the
        // prefab is loaded again in either case.
        if (!s_LittleToggle)
        {
            s_LittleToggle = Resources.Load("uiprefab/LittleCustomToggle") as GameObject;
        }
        // Each call returns a separate clone. The cached prefab itself is never handed out.
        var go = GameObject.Instantiate(s_LittleToggle);
        go.SetActive(true);
        return go;
    }

    public static GameObject GetBigToggle()
    {
        if (!s_BigToggle)
        {
            s_BigToggle = Resources.Load("uiprefab/BigCustomToggle") as GameObject;
        }
        var go = GameObject.Instantiate(s_BigToggle);
        go.SetActive(true);
        return go;
    }
}

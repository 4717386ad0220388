using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads UI prefabs from Resources and returns a fresh active instance of each.
/// </summary>
public class UILoadManager
{
    private static Dictionary<string, GameObject> dic = new Dictionary<string, GameObject>();

    public static GameObject get(string prefabName)
    {
        if (!dic.ContainsKey(prefabName))
        {
            // A prefab is loaded once per name under "uiprefab/". Later calls instantiate the
            // cached copy.
            dic.Add(prefabName, Resources.Load("uiprefab/" + prefabName) as GameObject);
        }
        GameObject go = GameObject.Instantiate(dic[prefabName]);
        go.SetActive(true);
        return go;
    }

    //获得特例prefab，不做拓展。
    public static GameObject getWithPath(string prefabPath)
    {
        // Loads the prefab by its full Resources path on every call, with no caching.
        GameObject go = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject);
        go.SetActive(true);
        return go;
    }
}

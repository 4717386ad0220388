using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the sub-panels of a view, set in the scene, so that its mediator can find them by name without knowing
/// where they lie in the hierarchy.
/// </summary>
public class ViewObjBinder : MonoBehaviour
{
    public List<GameObject> bindObjs = new List<GameObject>();

    /// <summary>
    /// The bound object with that name, or null when none is bound.
    /// </summary>
    public GameObject GetBindObj(string name)
    {
        return bindObjs.Find(f => f != null && f.name == name);
    }
}

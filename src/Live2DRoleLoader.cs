using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Json;
using UnityEngine;

/// <summary>
/// Loads Live2D models for RoleManager through the Cubism framework: the model3.json names the model's files.
/// Only one Live2D model is loaded at a time; release frees the last one.
/// </summary>
public static class Live2DRoleLoader
{
    private static CubismModel current;

    /// <summary>
    /// Builds the model from its model3.json and returns its root, which carries live2Ddrive (the drive the
    /// rest of the program looks for at the role's child 0).
    /// </summary>
    public static Transform loadModel(string modelJsonPath)
    {
        CubismModel3Json json = CubismModel3Json.LoadAtPath(modelJsonPath);
        CubismModel model = json.ToModel();
        current = model;
        if (model.GetComponent<live2Ddrive>() == null)
        {
            model.gameObject.AddComponent<live2Ddrive>();
        }
        return model.transform;
    }

    /// <summary>
    /// Frees the last loaded model's resources; nothing when none is loaded.
    /// </summary>
    public static void release()
    {
        if (current != null)
        {
            Object.Destroy(current.gameObject);
        }
        current = null;
    }
}

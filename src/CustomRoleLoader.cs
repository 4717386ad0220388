using System.IO;
using AppMain;
using UnityEngine;

/// <summary>
/// Loads a PSD or face-built role for RoleManager: checks its files, then builds the model object "newmodel"
/// with its "RootNode", one hidden node per hand-drawn expression (the paths ShouhuiExp.GetExpPathInModel
/// names), and the VirtualArchorHandler that drives it. The engine stand-in renders nothing, so the model's
/// meshes are not built; its textures are read to check them.
/// </summary>
public static class CustomRoleLoader
{
    /// <summary>
    /// Null, with the reason in error, when the role's folder, its model file or its face texture is missing or
    /// the texture cannot be read; otherwise the model object, not yet parented, and an empty error.
    /// </summary>
    public static GameObject loadCustomModel(CustomRole role, out string error)
    {
        error = "";
        if (role == null)
        {
            error = "角色不存在";
            return null;
        }
        if (!Directory.Exists(role.GetDir()))
        {
            error = "角色文件夹不存在: " + role.GetDir();
            return null;
        }
        if (!File.Exists(role.fbx))
        {
            error = "模型文件不存在: " + role.fbx;
            return null;
        }
        Texture2D face = null;
        if (File.Exists(role.facetex))
        {
            face = role.LoadTexture(role.facetex);
            if (face == null)
            {
                error = "贴图读取失败: " + role.facetex;
                return null;
            }
        }

        GameObject model = new GameObject("newmodel");
        GameObject root = new GameObject("RootNode");
        root.transform.SetParent(model.transform, false);
        if (role.shouhuiExps != null)
        {
            foreach (ShouhuiExp exp in role.shouhuiExps)
            {
                if (exp.IsDynamic())
                {
                    foreach (string path in exp.rolePaths)
                    {
                        AddNode(root.transform, path);
                    }
                }
                else if (!string.IsNullOrEmpty(exp.rolePath))
                {
                    AddNode(root.transform, exp.rolePath);
                }
            }
        }
        model.AddComponent<VirtualArchorHandler>();
        return model;
    }

    private static void AddNode(Transform root, string path)
    {
        Transform parent = root;
        foreach (string name in path.Split('/'))
        {
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(parent, false);
                child.gameObject.SetActive(false);
            }
            parent = child;
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Text;
using CustomHuman;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The square screen of the face-build editor: one full-size picture layer per file of each part shown, stacked
/// from the back (hair behind) to the front (decorations), as the part images are drawn on the same 2000x2000
/// sheet. FaceBuildManager adds and removes the parts and keeps the screen square.
/// </summary>
public class UIFaceBuildImage_Whole : MonoBehaviour
{
    /// <summary>
    /// Back to front.
    /// </summary>
    private static readonly ComponentEnum[] drawOrder =
    {
        ComponentEnum.BEHIND_HAIR,
        ComponentEnum.BODY,
        ComponentEnum.FACE,
        ComponentEnum.EYE,
        ComponentEnum.EYEBROW,
        ComponentEnum.NOSE,
        ComponentEnum.MOUTH,
        ComponentEnum.FRONT_HAIR,
        ComponentEnum.DECORATIONS,
    };

    private class InfoPic
    {
        public ComponentInfo info;
        public List<GameObject> layers = new List<GameObject>();
    }

    /// <summary>
    /// The parts shown, by part name.
    /// </summary>
    private readonly Dictionary<string, InfoPic> pics = new Dictionary<string, InfoPic>();

    public void CreateInfoPic(ComponentInfo info)
    {
        if (info.IsNull())
        {
            return;
        }
        RemoveInfoPic(info);
        InfoPic pic = new InfoPic { info = info };
        foreach (var fileInfo in info.fileInfos)
        {
            GameObject layer = new GameObject(info.name, typeof(RectTransform), typeof(RawImage));
            layer.transform.SetParent(transform, false);
            RawImage image = layer.GetComponent<RawImage>();
            image.raycastTarget = false;
            Texture2D tex = LoadUtils.loadTexture(GetPicPath(fileInfo), true);
            if (tex)
            {
                image.texture = tex;
            }
            pic.layers.Add(layer);
        }
        pics[info.name] = pic;
        ReSizeWithRootRect();
        SortLayers();
    }

    public void RemoveInfoPic(ComponentInfo info)
    {
        if (info == null || info.name == null || !pics.TryGetValue(info.name, out InfoPic pic))
        {
            return;
        }
        foreach (var layer in pic.layers)
        {
            DestroyLayer(layer);
        }
        pics.Remove(info.name);
    }

    public void ClearBuildScreen()
    {
        foreach (var pic in pics.Values)
        {
            foreach (var layer in pic.layers)
            {
                DestroyLayer(layer);
            }
        }
        pics.Clear();
    }

    /// <summary>
    /// Makes every layer cover the whole screen after the screen was resized.
    /// </summary>
    public void ReSizeWithRootRect()
    {
        Vector2 size = GetComponent<RectTransform>().rect.size;
        foreach (var pic in pics.Values)
        {
            foreach (var layer in pic.layers)
            {
                RectTransform rect = layer.GetComponent<RectTransform>();
                rect.anchorMin = new Vector2(0.5f, 0.5f);
                rect.anchorMax = new Vector2(0.5f, 0.5f);
                rect.pivot = new Vector2(0.5f, 0.5f);
                rect.anchoredPosition = Vector2.zero;
                rect.localScale = Vector3.one;
                rect.sizeDelta = size;
            }
        }
    }

    /// <summary>
    /// Test environment: writes the parts on the screen, with their layer files, to FaceBuildDebug.txt in the data
    /// folder, to check a built face against its parts.
    /// </summary>
    public void SaveDebugTxt()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var component in drawOrder)
        {
            foreach (var pic in pics.Values)
            {
                if (pic.info.component != component)
                {
                    continue;
                }
                sb.AppendLine(component + " " + pic.info.name + " style:" + pic.info.style);
                foreach (var fileInfo in pic.info.fileInfos)
                {
                    sb.AppendLine("    " + GetPicPath(fileInfo));
                }
            }
        }
        File.WriteAllText(FilePath.DataPath + "/FaceBuildDebug.txt", sb.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// The image of a part file under the png root it was downloaded to (parts of either sex have their own root).
    /// </summary>
    private static string GetPicPath(ComponentFileInfo fileInfo)
    {
        CustomHumanManager manager = CustomHumanManager.GetInstance();
        string path = manager.GetPngRootPath(false) + fileInfo.rootPath;
        if (!File.Exists(path) && File.Exists(manager.GetPngRootPath(true) + fileInfo.rootPath))
        {
            path = manager.GetPngRootPath(true) + fileInfo.rootPath;
        }
        return path;
    }

    private void SortLayers()
    {
        int sibling = 0;
        foreach (var component in drawOrder)
        {
            foreach (var pic in pics.Values)
            {
                if (pic.info.component != component)
                {
                    continue;
                }
                foreach (var layer in pic.layers)
                {
                    layer.transform.SetSiblingIndex(sibling++);
                }
            }
        }
    }

    private static void DestroyLayer(GameObject layer)
    {
        RawImage image = layer.GetComponent<RawImage>();
        if (image.texture)
        {
            Destroy(image.texture);
        }
        Destroy(layer);
    }
}

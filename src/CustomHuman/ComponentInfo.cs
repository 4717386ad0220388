using System;
using System.IO;
using UnityEngine;

namespace CustomHuman
{
    /// <summary>
    /// One face-build part, as its part JSON file (&lt;name&gt;.json in the png root) and the role's componentList
    /// store it. style groups the variants of a part; decorations hold one part per style.
    /// </summary>
    [Serializable]
    public class ComponentInfo
    {
        public string name;
        public ComponentEnum component;
        public string style;
        public string checksum;
        public ComponentFileInfo[] fileInfos = new ComponentFileInfo[0];

        /// <summary>
        /// Reads a part JSON file; null when the file is missing or cannot be read.
        /// </summary>
        public static ComponentInfo FromJsonPath(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return JsonUtility.FromJson<ComponentInfo>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogError("ComponentInfo " + path + ": " + e.Message);
                return null;
            }
        }
    }

    /// <summary>
    /// A file of a part; rootPath names its image under the png root.
    /// </summary>
    [Serializable]
    public class ComponentFileInfo
    {
        public string rootPath;
    }

    public static class ComponentInfoExtensions
    {
        /// <summary>
        /// True for no part at all or a part without a name, such as a lookup that found nothing.
        /// </summary>
        public static bool IsNull(this ComponentInfo info)
        {
            return info == null || string.IsNullOrEmpty(info.name);
        }
    }
}

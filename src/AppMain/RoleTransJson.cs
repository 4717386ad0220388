using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class RoleTransSet
    {
        public List<RoleTrans> roleTranss = new List<RoleTrans>();

        /// <summary>
        /// Callers add only ids that have no entry yet, so this appends without looking for one.
        /// </summary>
        public void AddItem(string id, Vector3 pos, Vector3 ang, float size, float scale)
        {
            roleTranss.Add(new RoleTrans(id, pos, ang, size, scale));
        }
    }

    /// <summary>
    /// The framing that "copy position" took, with the kind of role it came from so that a paste can refuse to
    /// cross between 2D and 3D roles. type stays RoleType.Null until something is copied.
    /// </summary>
    public class RoleTransClipboard
    {
        public RoleType type = RoleType.Null;

        public RoleTrans roletrans = new RoleTrans();
    }

    /// <summary>
    /// Static store of every role's saved framing, in RoleTransSet.json in the data folder, and the framing
    /// clipboard, which lives only in memory.
    /// </summary>
    public class RoleTransJson
    {
        public static RoleTransSet data;

        public static RoleTransClipboard clipboardData = new RoleTransClipboard();

        /// <summary>
        /// Start-up: an empty clipboard and the saved framings.
        /// </summary>
        public static void init()
        {
            clipboardData = new RoleTransClipboard();
            Json2Instance();
        }

        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/RoleTransSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/RoleTransSet.json";
                data = null;
                if (File.Exists(path))
                {
                    data = JsonUtility.FromJson<RoleTransSet>(File.ReadAllText(path));
                }
                if (data == null)
                {
                    data = new RoleTransSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new RoleTransSet();
            }
        }

        /// <summary>
        /// Forgets every saved framing, in memory and on disk; the caller writes the empty set out.
        /// </summary>
        public static void Reset()
        {
            string path = FilePath.DataPath + "/RoleTransSet.json";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            data = new RoleTransSet();
        }
    }
}

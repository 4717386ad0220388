using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class Live2DRoleSet
    {
        public List<Live2DRole> roles = new List<Live2DRole>();

        /// <summary>
        /// Face-drive calibration shared by every Live2D role.
        /// </summary>
        public DriveSettings settings = new DriveSettings();

        /// <summary>
        /// Null for a null or empty id or an id no role has.
        /// </summary>
        public Live2DRole FindItem(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return roles.Find((Live2DRole f) => f.id == id);
        }
    }

    /// <summary>
    /// Static store of the user's Live2D roles and the Live2D calibration, saved to Live2DRoleSet.json in the
    /// data folder; the roles' files are under Live2DRole/.
    /// </summary>
    public class Live2DRoleData
    {
        public static Live2DRoleSet data;

        /// <summary>
        /// Index of the role whose settings are being edited; -1 when none.
        /// </summary>
        public static int editingIndex = -1;

        /// <summary>
        /// Physics strength the physics slider's reset button goes back to: the model's own physics, unscaled.
        /// </summary>
        public static float GetDefaultPhysics()
        {
            return 1f;
        }

        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/Live2DRoleSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// No file yet means no roles and the default calibration; data always ends non-null.
        /// </summary>
        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/Live2DRoleSet.json";
                data = null;
                if (File.Exists(path))
                {
                    data = JsonUtility.FromJson<Live2DRoleSet>(File.ReadAllText(path));
                }
                if (data == null)
                {
                    data = new Live2DRoleSet();
                }
                if (data.settings == null)
                {
                    data.settings = new DriveSettings();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new Live2DRoleSet();
            }
        }

        /// <summary>
        /// Deletes the saved list and every Live2D role folder; data in memory is left unchanged until the next
        /// Json2Instance.
        /// </summary>
        public static void Reset()
        {
            string file = FilePath.DataPath + "/Live2DRoleSet.json";
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            string dir = FilePath.DataPath + "/Live2DRole";
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

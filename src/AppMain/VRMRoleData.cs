using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class VRMRoleSet
    {
        public List<VRMRole> roles = new List<VRMRole>();

        /// <summary>
        /// Null for a null or empty id or an id no role has.
        /// </summary>
        public VRMRole FindItem(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return roles.Find((VRMRole f) => f.id == id);
        }

        /// <summary>
        /// Throws on an out-of-range index, unlike the id lookup.
        /// </summary>
        public VRMRole FindItem(int index)
        {
            return roles[index];
        }

        /// <summary>
        /// Deletes the role's folder, if it has one, and drops the entry.
        /// </summary>
        public void RemoveItem(VRMRole role)
        {
            if (role == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(role.modelAddress) && Directory.Exists(role.GetDir()))
            {
                Directory.Delete(role.GetDir(), true);
            }
            roles.Remove(role);
        }
    }

    /// <summary>
    /// Static store of the user's VRM and MMD roles, saved to VRMRoleSet.json in the data folder; their files
    /// are under VRMRole/.
    /// </summary>
    public class VRMRoleData
    {
        public static VRMRoleSet data;

        /// <summary>
        /// Index of the role whose expression mapping is being edited; -1 when none.
        /// </summary>
        public static int editingIndex = -1;

        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/VRMRoleSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// No file yet means no roles; data always ends non-null.
        /// </summary>
        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/VRMRoleSet.json";
                data = null;
                if (File.Exists(path))
                {
                    data = JsonUtility.FromJson<VRMRoleSet>(File.ReadAllText(path));
                }
                if (data == null)
                {
                    data = new VRMRoleSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new VRMRoleSet();
            }
        }

        /// <summary>
        /// Deletes the saved list and every VRM role folder; data in memory is left unchanged until the next
        /// Json2Instance.
        /// </summary>
        public static void Reset()
        {
            string file = FilePath.DataPath + "/VRMRoleSet.json";
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            string dir = FilePath.DataPath + "/VRMRole";
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

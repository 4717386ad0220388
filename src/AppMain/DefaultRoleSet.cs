using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// The list of a kind of default role (Live2D, VRM), found by the default role list's ext id or name.
    /// </summary>
    [Serializable]
    public class DefaultRoleSet<T> where T : BaseRoleJson
    {
        public List<T> roles = new List<T>();

        /// <summary>
        /// True only when a role with that id exists; role is null otherwise.
        /// </summary>
        public bool FindRoleById(string id, out T role)
        {
            role = null;
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                role = roles.Find(f => f.id == id);
                return role != null;
            }
            return false;
        }

        public bool FindRoleByName(string name, out T role)
        {
            role = null;
            if (!string.IsNullOrEmpty(name) && roles != null)
            {
                role = roles.Find(f => f.name == name);
                return role != null;
            }
            return false;
        }

        /// <summary>
        /// Reads fileName in the data folder, copied from the packaged list on first run; never null.
        /// </summary>
        public static TSet Load<TSet>(string fileName) where TSet : DefaultRoleSet<T>, new()
        {
            try
            {
                string text = FilePath.DataPath + "/" + fileName;
                string package = FilePath.AssetsPath + "defaultRes/" + fileName;
                if (!File.Exists(text) && File.Exists(package))
                {
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(package, text);
                }
                TSet set = File.Exists(text) ? JsonUtility.FromJson<TSet>(File.ReadAllText(text)) : null;
                return set ?? new TSet();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return new TSet();
            }
        }
    }
}

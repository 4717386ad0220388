/*
 * Loads and saves the list of default 3D roles as a JSON file in the data path, seeding it from
 * the bundled copy on first run, with Default3dRoleSetData holding the loaded set in static state.
 * Each Default3dRole can also be read from or written to its own JSON file. It resolves its folder
 * and bundle path from isDownloadRes: downloaded roles live under defaultRoles in the data path,
 * others under the assets path.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
    public class Default3dRoleSetData
    {
        public static Default3dRoleSet data;

        /// <summary>
        /// Copies the bundled file first if none exists; any failure, including an absent bundled
        /// file, is logged and leaves an empty set.
        /// </summary>
        public static void Json2Instance()
        {
            try
            {
                string filePath = FilePath.DataPath + "/Default3dRoleSet.json";
                if (!File.Exists(filePath))
                {
                    string filePathAsset = FilePath.AssetsPath + "defaultRes/Default3dRoleSet.json";
                    // Creating the data folder first lets File.Copy succeed on a fresh install.
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(filePathAsset, filePath);
                }

                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<Default3dRoleSet>(File.ReadAllText(filePath));
                }

                if (data == null)
                {
                    data = new Default3dRoleSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new Default3dRoleSet();
            }
        }

        /// <summary>
        /// Overwrites the saved list; errors are only logged.
        /// </summary>
        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/Default3dRoleSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    [Serializable]
    public class Default3dRoleSet
    {
        public List<Default3dRole> roles = new List<Default3dRole>();

        /// <summary>
        /// Inserts at the head, so the newest role comes first.
        /// </summary>
        public void AddItem(Default3dRole item)
        {
            roles.Insert(0, item);
        }
    }

    [Serializable]
    public class Default3dRole
    {
        public string name;

        public string modelAddress = "";

        public string assetAddress = "";

        public bool isDownloadRes;

        public Default3dRole()
        {
        }

        public Default3dRole(string name, string modelAddress, string assetAddress, bool isDownloadRes)
        {
            this.name = name;
            this.modelAddress = modelAddress;
            this.assetAddress = assetAddress;
            this.isDownloadRes = isDownloadRes;
        }

        /// <summary>
        /// E.g. an empty assetAddress gives "model.prefab", and "hero" gives "hero.prefab".
        /// </summary>
        public string GetAssetAddress()
        {
            if (string.IsNullOrEmpty(assetAddress))
            {
                return "model.prefab";
            }
            return assetAddress + ".prefab";
        }

        /// <summary>
        /// Returns null for an absent file or a parse error, so callers have to check the result.
        /// </summary>
        public static Default3dRole Json2Instance(string path)
        {
            try
            {
                Default3dRole result = null;
                if (File.Exists(path))
                {
                    result = JsonUtility.FromJson<Default3dRole>(File.ReadAllText(path));
                }
                return result;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        public void Instance2Json(string path)
        {
            try
            {
                // Creates the parent folder first so a write into a new role folder succeeds.
                FileUtils.CreateDirectory(Path.GetDirectoryName(path));
                string text = JsonUtility.ToJson(this, true);
                File.WriteAllText(path, text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// E.g. modelAddress "abc" gives "defaultRoles/abc/abc" when downloaded and just "abc"
        /// otherwise.
        /// </summary>
        public string GetBundlePath
        {
            get
            {
                if (isDownloadRes)
                {
                    return "defaultRoles/" + modelAddress + "/" + modelAddress;
                }
                return modelAddress;
            }
        }

        /// <summary>
        /// Downloaded roles use DataPath/defaultRoles/ plus modelAddress; others share the assets
        /// root, without modelAddress.
        /// </summary>
        public string dir
        {
            get
            {
                if (isDownloadRes)
                {
                    return FilePath.DataPath + "/defaultRoles/" + modelAddress;
                }
                return FilePath.AssetsPath;
            }
        }
    }
}

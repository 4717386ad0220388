using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// One of the common expressions every role kind but the talking head offers: its id (what hotkeys and gift
    /// settings store), its name and the path of its icon. Its place in the list is the expression's number on
    /// the default roles' drive (DefaultRoleDrive.PlayExpBlendShape).
    /// </summary>
    [Serializable]
    public class ExpressionItem
    {
        public string id;

        public string name;

        public string icon;
    }

    [Serializable]
    public class ExpressionSet
    {
        public List<ExpressionItem> exps = new List<ExpressionItem>();
    }

    /// <summary>
    /// Static store of the common expressions, ExpressionSet.json in the data folder, copied from the packaged
    /// list on first run; data always ends non-null.
    /// </summary>
    public class ExpressionData
    {
        public static ExpressionSet data;

        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/ExpressionSet.json";
                string package = FilePath.AssetsPath + "defaultRes/ExpressionSet.json";
                data = null;
                if (!File.Exists(path) && File.Exists(package))
                {
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(package, path);
                }
                if (File.Exists(path))
                {
                    data = JsonUtility.FromJson<ExpressionSet>(File.ReadAllText(path));
                }
                if (data == null)
                {
                    data = new ExpressionSet();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new ExpressionSet();
            }
        }

        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/ExpressionSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Deletes the saved list, so the next Json2Instance starts again from the packaged one.
        /// </summary>
        public static void Reset()
        {
            string path = FilePath.DataPath + "/ExpressionSet.json";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}

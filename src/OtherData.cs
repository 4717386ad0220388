using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Static store of the menu's one-off flags by name (for example whether the new-feature tip was closed), saved to
/// OtherDataSet.json in the data folder.
/// </summary>
public class OtherData
{
    [Serializable]
    public class OtherItem
    {
        public string key;
        public bool boolValue;
    }

    [Serializable]
    public class OtherDataSet
    {
        public List<OtherItem> items = new List<OtherItem>();

        /// <summary>
        /// Adds a flag with that name, off.
        /// </summary>
        public void AddItem(string key)
        {
            items.Add(new OtherItem { key = key });
        }

        /// <summary>
        /// Null when no flag has that name.
        /// </summary>
        public OtherItem FindItem(string key)
        {
            return items.Find(f => f.key == key);
        }
    }

    public static OtherDataSet data;

    public static void Instance2Json()
    {
        try
        {
            string text = JsonUtility.ToJson(data, true);
            File.WriteAllText(FilePath.DataPath + "/OtherDataSet.json", text, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// No file yet means no flags; data always ends non-null.
    /// </summary>
    public static void Json2Instance()
    {
        try
        {
            string path = FilePath.DataPath + "/OtherDataSet.json";
            data = null;
            if (File.Exists(path))
            {
                data = JsonUtility.FromJson<OtherDataSet>(File.ReadAllText(path));
            }
            if (data == null)
            {
                data = new OtherDataSet();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            data = new OtherDataSet();
        }
    }
}

/*
 * Loads, saves and syncs the gift-drop settings kept in GiftDropSet.json under the data path, with
 * the drop textures beside it. GiftDropData.data is the shared in-memory copy. Json2Instance seeds
 * the data path from the packaged defaults on first use, reads the file, recomputes each config's
 * weight and upgrades the version. After any change written by Instance2Json (in Update, GetMDData
 * or a version upgrade), a CdMsg call asks for Json2Instance to run again so both copies match.
 * GiftDropSet holds the configs, keyed by id, and the id of the config being edited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Gift;

namespace AppMain
{
public class GiftDropData
{
    public static GiftDropSet data;
    public static int version = 1;

    public static void Instance2Json()
    {
        try
        {
            string str = JsonUtility.ToJson(data, true);
            File.WriteAllText(FilePath.DataPath + "/GiftDropSet.json", str, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public static void Json2Instance()
    {
        try
        {
            string path = FilePath.DataPath + "/GiftDropSet.json";
            // On first run, copies the packaged textures and JSON into the data path, so the check
            // below then reads the copied file.
            if (! File.Exists(path))
            {
                string srcdir = FilePath.AssetsPath + "defaultRes/GiftDropTexture";
                string dstdir = FilePath.DataPath + "/GiftDropTexture";
                if (!Directory.Exists(dstdir))
                {
                    Directory.CreateDirectory(dstdir);
                }
                LoadUtils.CopyFolder(srcdir, dstdir);
                File.Copy(FilePath.AssetsPath + "defaultRes/GiftDropSet.json", FilePath.DataPath + "/GiftDropSet.json");
            }
            if(File.Exists(path))
            {
                data = JsonUtility.FromJson<GiftDropSet>(File.ReadAllText(path));
            }
            // If reading the data-path file yields null, the packaged JSON is tried next, then an
            // empty set.
            if (data == null)
            {
                data = JsonUtility.FromJson<GiftDropSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/GiftDropSet.json"));
                if (data == null)
                {
                    data = new GiftDropSet();
                }
            }

            // UpdateWeight runs on each config after every load, in this path and in the catch
            // path alike.
            foreach(GiftDropConfig config in data.configs)
            {
                config.UpdateWeight();
            }
            CheckVersion();
        }
        catch(Exception e)
        {
            // On any failure the packaged JSON is read directly without being copied, and
            // CheckVersion is skipped.
            Debug.LogError(e.ToString());
            data = JsonUtility.FromJson<GiftDropSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/GiftDropSet.json"));
            if (data == null)
            {
                data = new GiftDropSet();
            }
            foreach (GiftDropConfig config in data.configs)
            {
                config.UpdateWeight();
            }
        }
    }

    public static void Update(MessageGiftData giftData)
    {
        // Reloads from disk first, so the write below starts from the file's current contents
        // rather than an older in-memory copy.
        Json2Instance();
        if (data.cache == null)
        {
            data.cache = new GiftDropCache();
        }
        data.cache.allGiftInfo = giftData;

        Instance2Json();
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "AppMain",
            className = "GiftDropData",
            MethodName = "Json2Instance",
        });
    }

    public static void GetMDData()
    {
        try
        {
            if (data == null)
            {
                Json2Instance();
            }
            string path = FilePath.DataPath + "/Config/MDGiftInfo.json";
            if (File.Exists(path))
            {
                string str = File.ReadAllText(path);
                // When Config/MDGiftInfo.json exists, it replaces the cached gift info. Each gift
                // id without a config then gets a new GiftDropConfig. While curEditingID is still
                // negative (default -1), each gift's id is taken in turn, so the first
                // non-negative id becomes the edited config.
                data.cache.mdGiftInfo = JsonUtility.FromJson<MDGiftInfo>(str);
            }
            for (int i = 0; i < data.cache.mdGiftInfo.data.Count; i++)
            {
                var item = data.cache.mdGiftInfo.data[i];
                if(data.curEditingID < 0)
                {
                    data.curEditingID = item.id;
                }
                if(data.GetConfig(item.id) == null)
                {
                    data.configs.Add(new GiftDropConfig(item));
                }
            }

            Instance2Json();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "GiftDropData",
                MethodName = "Json2Instance",
            });
        }
        catch(Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }


    private static void CheckVersion()
    {
        bool save = false;
        // A set below version 1 is raised to 1 and saved; a set already at 1 or above writes
        // nothing.
        if (data.version < 1)
        {
            data.version = 1;
            save = true;
        }

        if(save)
        {
            Instance2Json();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "GiftDropData",
                MethodName = "Json2Instance",
            });
        }
    }

    /// <summary>
    /// Deletes the saved file and the copied textures, so the next Json2Instance copies the
    /// packaged defaults again. The data in memory is untouched.
    /// </summary>
    public static void Reset()
    {
        string path = FilePath.DataPath + "/GiftDropSet.json";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        string dstdir = FilePath.DataPath + "/GiftDropTexture";
        if(Directory.Exists(dstdir))
        {
            Directory.Delete(dstdir, true);
        }
    }
}

[Serializable]
public class GiftDropSet
{
    public const int curVersion = 1;
    /// <summary>
    /// A new set starts at curVersion with curEditingID at defaultConfigID, so GetConfig() first
    /// returns the default config (id -1), if one exists.
    /// </summary>
    public int version = curVersion;

    public const int defaultConfigID = -1;
    public int curEditingID = defaultConfigID;
    public bool enable = true;
    public List<GiftDropConfig> configs = new List<GiftDropConfig>();
    public GiftDropCache cache = new GiftDropCache();
    public bool isDirty = false;

    public GiftDropConfig GetConfig(int id)
    {
        return configs.Find(f => f.id == id);
    }

    public GiftDropConfig GetConfig()
    {
        return configs.Find(f => f.id == curEditingID);
    }

    public GiftDropConfig GetDefaultConfig()
    {
        return configs.Find(f => f.id == defaultConfigID);
    }
}
}

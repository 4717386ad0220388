/*
 * Keeps the list of downloadable face-building resources and answers lookups over it.
 * FBDownLoadData holds one shared FBDownLoadDataSet in a static field. PackageJson2Instance loads
 * the copy shipped under the assets path, DownloadJson2Instance loads the copy in the data path,
 * and Instance2Json writes to the data path; each loader leaves a non-null set, falling back to an
 * empty one. The set finds entries by name or id, filters them by type string, and groups a list
 * by style into a sorted dictionary whose lists are each ordered by name. Each FBDownloadRes
 * derives its style, color and sex from its name and type when constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using ObsaTo;
using MaterialDownload;
using CustomHuman;
using STEVEDORE = CustomHuman.CustomHumanManager;

namespace AppMain
{
public class FBDownLoadData
{
    public static FBDownLoadDataSet data;
    public static void Instance2Json()
    {
        try
        {
            string str = JsonUtility.ToJson(data, true);
            File.WriteAllText(FilePath.DataPath + "/FBDownLoadDataSet.json", str, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    public static void PackageJson2Instance()
    {
        try
        {
            data = JsonUtility.FromJson<FBDownLoadDataSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/FBDownLoadDataSet.json"));
            if (data == null)
            {
                data = new FBDownLoadDataSet();
            }
        }
        catch (Exception e)
        {
            data = new FBDownLoadDataSet();
            Debug.LogError(e.ToString());
        }
    }

    public static void DownloadJson2Instance()
    {
        try
        {
            string path = FilePath.DataPath + "/FBDownLoadDataSet.json";
            // When the file is missing, data keeps whatever it held before, such as the packaged
            // set. It is replaced by an empty set only when it is still null.
            if (File.Exists(path))
                data = JsonUtility.FromJson<FBDownLoadDataSet>(File.ReadAllText(path));

            if (data == null)
            {
                data = new FBDownLoadDataSet();
            }
        }
        catch (Exception e)
        {
            data = new FBDownLoadDataSet();
            Debug.LogError(e.ToString());
        }
    }
};


[Serializable]
public class FBDownLoadDataSet
{
    public List<FBDownloadRes> downicons = new List<FBDownloadRes>();

    /// <summary>
    /// Find FB download resource by its name.
    /// </summary>
    /// <param name="name">Name of resource. It should be unique in FBDownLoadDataSet.</param>
    /// <returns></returns>
    public FBDownloadRes FindRes(string name)
    {
        return downicons.Find(f => f.name == name);
    }

    public FBDownloadRes FindRes(int id)
    {
        return downicons.Find(f => f.downloadId == id);
    }

    /// <summary>
    /// name must match an entry, since that entry's type and style are read inside the filter. The
    /// result holds every entry sharing both, the named one included, sorted by name.
    /// </summary>
    public List<FBDownloadRes> GetFBListByName(string name)
    {
        var info = FindRes(name);
        List<FBDownloadRes> result = downicons.FindAll(f => f.type == info.type && f.style == info.style);
        result.Sort(new InfoColorStyleComp());
        return result;
    }

    public List<FBDownloadRes> GetFBTypeList(MaterialGroupType type)
    {
        // Matches each entry's type string against the enum value's name.
        List<FBDownloadRes> result = downicons.FindAll(f => f.type == type.ToString());
        return result;
    }

    public List<FBDownloadRes> GetFBTypeList(ComponentEnum type, bool isMale = false)
    {
        // Each component maps to the male or the female group of the same part. A component with
        // no case falls back to that sex's eye list.
        if(isMale)
        {
            switch (type)
            {
                case ComponentEnum.EYE: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_EYE);
                case ComponentEnum.EYEBROW: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_EYEBROW);
                case ComponentEnum.NOSE: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_NOSE);
                case ComponentEnum.MOUTH: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_MOUTH);
                case ComponentEnum.FACE: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_FACE);
                case ComponentEnum.FRONT_HAIR: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_FRONT_HAIR);
                case ComponentEnum.BEHIND_HAIR: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_BEHIND_HAIR);
                case ComponentEnum.BODY: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_BODY);
                case ComponentEnum.DECORATIONS: return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_DECORATIONS);
            }
            return GetFBTypeList(MaterialGroupType.WELTERIA_MALE_RES_EYE);
        }
        else
        {
            switch (type)
            {
                case ComponentEnum.EYE: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_EYE);
                case ComponentEnum.EYEBROW: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_EYEBROW);
                case ComponentEnum.NOSE: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_NOSE);
                case ComponentEnum.MOUTH: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_MOUTH);
                case ComponentEnum.FACE: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_FACE);
                case ComponentEnum.FRONT_HAIR: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_FRONT_HAIR);
                case ComponentEnum.BEHIND_HAIR: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_BEHIND_HAIR);
                case ComponentEnum.BODY: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_BODY);
                case ComponentEnum.DECORATIONS: return GetFBTypeList(MaterialGroupType.WELTERIA_RES_DECORATIONS);
            }
        }

        return GetFBTypeList(MaterialGroupType.WELTERIA_RES_EYE);
    }

    public SortedDictionary<string, List<FBDownloadRes>> GetFBTypeSortedList(ComponentEnum type, bool isMale = false)
    {
        return GetFBTypeSortedList(GetFBTypeList(type, isMale));
    }

    public static SortedDictionary<string, List<FBDownloadRes>> GetFBTypeSortedList(List<FBDownloadRes> list, bool descend = false)
    {
        // Returns null, not an empty dictionary, for a null or empty list, so callers must check.
        if(null == list || list.Count == 0)
        {
            return null;
        }

        SortedDictionary<string, List<FBDownloadRes>> result;
        // descend picks the key order. Keys are styles, compared with STEVEDORE's InfoLayerComp or
        // InfoLayerCompDesc.
        if (descend)
            result = new SortedDictionary<string, List<FBDownloadRes>>(new STEVEDORE.InfoLayerCompDesc());
        else
            result = new SortedDictionary<string, List<FBDownloadRes>>(new STEVEDORE.InfoLayerComp());

        //按照UI的样式：{203:list<203-1,203-2,203-3>}  {10:list<10-1,10-2,10-3>}
        foreach (var item in list)
        {
            // Entries sharing a style go into one list. For example, styles 203, 10, 203 give two
            // keys, with lists of two entries and one entry.
            if (result.ContainsKey(item.style))
            {
                result[item.style].Add(item);
            }
            else
            {
                result.Add(item.style, new List<FBDownloadRes>() {
                item
                });
            }
        }

        //需要把同一个style中的不同颜色排序，方便在UI上自左到右排序
        foreach (var item in result.Values)
        {
            item.Sort(new InfoColorStyleComp());
        }
        return result;
    }

    private class InfoColorStyleComp : IComparer<FBDownloadRes>
    {
        public int Compare(FBDownloadRes x, FBDownloadRes y)
        {
            // Orders by name with string.CompareTo, which is a culture-sensitive comparison.
            return x.name.CompareTo(y.name);
        }
    }
}

[Serializable]
public class FBDownloadRes
{
    public int downloadId;
    public string name;
    public string type;
    public string style;
    public string color;
    public int sex;

    public FBDownloadRes(int downloadId, string name, string type)
    {
        this.downloadId = downloadId;
        this.name = name;
        this.type = type;
        // sex is 1 when the type string contains MALE and -1 otherwise; IsMaleRes tests for 1.
        this.sex = type.Contains("MALE") ? 1 : -1;

        // Example: name "A010_x_red" splits into three parts. The first part keeps only its
        // digits, "010", which parses to 10, so style is "10" and color is "red". A first part
        // with no digits gives an empty style, and a name with fewer than three parts leaves color
        // null.
        var tmp = name.Split('_');
        if (tmp.Length != 0)
        {
            string result = Regex.Replace(tmp[0], "[^0-9]+", "");
            int value;
            if (int.TryParse(result, out value))
                style = value.ToString();
            else
                style = result;
        }

        if (tmp.Length > 2)
            color = tmp[2];
    }

    public bool IsDownloadRes()
    {
        // A negative downloadId marks an entry not tied to a download; any id of 0 or more counts.
        return downloadId >= 0;
    }

    public bool IsDownloadData()
    {
        // Looks for name.json under the png root for this entry's sex, so an entry can be listed
        // without its data being on disk.
        string jsonPath = STEVEDORE.GetInstance().GetPngRootPath(IsMaleRes()) + name + ".json";
        return File.Exists(jsonPath);
    }

    public bool IsMaleRes()
    {
        return sex == 1;
    }

    public string GetIcon()
    {
        // Example: downloadId 57 gives the icon directory for 57 followed by "Icon_57.png".
        return AppManager.MDManager.GetDataIconPath(downloadId) + "Icon_" + downloadId.ToString() + ".png";
    }

    public ComponentEnum GetEnumType()
    {
        // Each branch accepts the female and the male type name of one part. A type matching none
        // of them, the decorations types included, yields DECORATIONS.
        if (type == MaterialGroupType.WELTERIA_RES_EYE.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_EYE.ToString())
        {
            return ComponentEnum.EYE;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_EYEBROW.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_EYEBROW.ToString())
        {
            return ComponentEnum.EYEBROW;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_NOSE.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_NOSE.ToString())
        {
            return ComponentEnum.NOSE;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_MOUTH.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_MOUTH.ToString())
        {
            return ComponentEnum.MOUTH;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_FACE.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_FACE.ToString())
        {
            return ComponentEnum.FACE;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_FRONT_HAIR.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_FRONT_HAIR.ToString())
        {
            return ComponentEnum.FRONT_HAIR;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_BEHIND_HAIR.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_BEHIND_HAIR.ToString())
        {
            return ComponentEnum.BEHIND_HAIR;
        }
        else if (type == MaterialGroupType.WELTERIA_RES_BODY.ToString()
            || type == MaterialGroupType.WELTERIA_MALE_RES_BODY.ToString())
        {
            return ComponentEnum.BODY;
        }
        return ComponentEnum.DECORATIONS;
    }

    public bool GetLatestResVersion(out string checksum)
    {
        checksum = null;
        // Returns true with the checksum when the material manager knows this downloadId;
        // otherwise it returns false and leaves checksum null.
        MaterialDetailInfo materialDetailInfo = AppManager.MDManager.GetMaterialDetailInfo(downloadId);
        if (materialDetailInfo != null)
        {
            checksum = materialDetailInfo.checksum;
            return true;
        }

        return false;
    }
}
}

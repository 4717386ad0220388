/*
 * Loads and saves material info records in a JSON file under the download path, through the shared
 * static data field. There is no packaged default: a missing or unreadable file yields an empty
 * set.
 */
using System;
using System.IO;
using ObsaTo;
using UnityEngine;
namespace AppMain
{
    [Serializable]    
    public class MaterialDBInfo
    {
        public string checksum;
        public int id;
        public MaterialItemType itemType;
    }

    //管理素材信息数据的工具
    public class MaterialDBInfoData
    {
        public static MaterialDBInfoSet data;
        
        //实例同步到json文件
        public static void Instance2Json()
        {
           
            try
            {
                string  json = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DownloadPath + "/MaterialInfoSet.json", json, System.Text.Encoding.UTF8);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        //初始化实例
        public static void Json2Instance()
        {

            try
            {
                var filePath = FilePath.DownloadPath + "/MaterialInfoSet.json";
                // A missing file gives an empty set rather than an error.
                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<MaterialDBInfoSet>(File.ReadAllText(filePath));
                }
                else
                {
                    data = new MaterialDBInfoSet();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                data = new MaterialDBInfoSet();
            }
        }
    }
}

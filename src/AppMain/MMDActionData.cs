/*
 * Holds the list of MMD motion entries, stored as JSON under the data path, and each entry keeps
 * its files in its own folder under MMDAction. Json2Instance creates that folder and copies the
 * packaged list on first run, then loads the list into the shared static data field; Instance2Json
 * writes data back. Reset deletes both the list file and the whole folder, so the next
 * Json2Instance starts again from the packaged defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace AppMain
{
    [Serializable]
    public class MMDActionSet
    {
        public int version;
        public List<MMDAction> actions; //动作列表

        public MMDActionSet()
        {
            actions = new List<MMDAction>();
        }
        //添加新的动作
        public void AddItem(MMDAction role)
        {
            // New actions go to the front, so the list runs newest first.
            actions.Insert(0, role);
        }
        //删除一个动作，index为list中第几个
        public void RemoveItem(int index)
        {
            // An out-of-range index throws; otherwise Remove deletes the first element equal to
            // the one found at that index.
            actions.Remove(actions[index]);
        }
    }
    [Serializable]
    public class MMDAction
    {
        public string id;
        public string name = "未命名"; //动作名称
        public string modelAddress = ""; //模型地址
        public string action { get { return dir + "/action.vmd"; } } // vmd动作信息文件
        public string icon { get { return dir + "/icon.png"; } } // icon
        public RuntimeConfig runtimeConfigInfo; // 透传的config
        /// <summary>
        /// Every file path is recomputed from modelAddress on each read, so changing modelAddress
        /// moves where action and icon point.
        /// </summary>
        public string dir { get
                            {
                                return FilePath.DataPath + "/MMDAction/" + modelAddress;
                            }
        } // 动作文件夹
        public MMDAction(string name, string caseid)
        {
            // Stores the name lowercased and uses caseid as the folder key.
            this.name = name.ToLower();
            this.modelAddress = caseid;
        }
    }
    //管理动作数据的工具
    public class MMDActionData
    {
        public static MMDActionSet data;
        public static int version;
        //实例同步到json文件
        public static void Instance2Json()
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/MMDActionSet.json", json, System.Text.Encoding.UTF8);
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
                string filePath = FilePath.DataPath + "/MMDActionSet.json";
                // The MMDAction folder is created only together with the first copy of the list,
                // not when the list file already exists.
                if (!File.Exists(filePath))
                {
                    string mmdActionPath = FilePath.DataPath + "/MMDAction";
                    if (!Directory.Exists(mmdActionPath))
                    {
                        Directory.CreateDirectory(mmdActionPath);
                    }
                    File.Copy(FilePath.AssetsPath + "defaultRes/MMDActionSet.json", FilePath.DataPath + "/MMDActionSet.json");
                }
                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<MMDActionSet>(File.ReadAllText(filePath));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                // On failure, callers still get an empty set.
                data = new MMDActionSet();
            }
        }
        //重置为默认列表
        public static void Reset()
        {
            // Leaves data untouched; the in-memory list stays until Json2Instance runs again.
            var filePath = FilePath.DataPath + "/MMDActionSet.json";
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            var mmdActionPath = FilePath.DataPath + "/MMDAction";
            if (Directory.Exists(mmdActionPath))
            {
                Directory.Delete(mmdActionPath, true);
            }
        }
        private static void CheckVersion()
        {
        }
    }
}

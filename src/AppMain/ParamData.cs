/*
 * Keeps the named model parameter list in ParamSet.json under the data path, copies the packaged
 * version when the file is absent, and exposes the list through the static data field.
 * ModelParamSet offers add, remove and name lookup over the list, while ParamData loads and saves
 * it. Json2Instance_default separately parses a packaged single default parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace AppMain
{
    [Serializable]
    public class ModelParamSet
    {
        public int version;
        public List<ModelParam> models = new List<ModelParam>(); //数据对象列表

        //添加一项模型修改参数
        public void AddItem(string name)
        {
            // No duplicate check: adding an existing name gives two entries, and FindItem then
            // returns the earlier one.
            models.Add(new ModelParam(name));
        }

        //删除一个item ，index表示第几个，模型修改参数列表中第一个的index是0，最后一个的index是length-1
        public void RemoveItem(int index)
        {
            // An out-of-range index throws; otherwise Remove deletes the first element equal to
            // the one at that index.
            models.Remove(models[index]);
        }

        //查找一个模型修改参数
        public ModelParam FindItem(string paramname)
        {
            // Linear scan by exact, case-sensitive name; returns null when nothing matches.
            foreach(ModelParam item in models)
            {
                if(item.name==paramname)
                {
                    return item;
                }
            }
            return null;
        }

        private static void CheckVersion()
        {

        }
    }
    //管理外观修改参数数据的工具
    public class ParamData
    {
        public static ModelParamSet data;
        public static bool modelSetUpdated;//模型对象表是否已经更新了
        static bool isLoaded=false;
        public static int version;
        //实例同步到json文件
        public static void Instance2Json()
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                string filePath = FilePath.DataPath + "/ParamSet.json";
                Debug.Log(filePath);
                File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);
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
                var filePath = FilePath.DataPath + "/ParamSet.json";
                if (!File.Exists(filePath))
                {
                    File.Copy(FilePath.AssetsPath + "defaultRes/ParamSet.json", FilePath.DataPath + "/ParamSet.json");
                }
                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<ModelParamSet>(File.ReadAllText(filePath));
                    // isLoaded becomes true only when the local file was read, not when falling
                    // back to an empty set.
                    isLoaded = true;
                }
                if (data == null)
                {
                    data = new ModelParamSet();
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
                data = new ModelParamSet();
            }

        }
        /// <summary>
        /// 获取默认的参数
        /// </summary>
        /// <returns></returns>
        public static ModelParam Json2Instance_default()
        {

            // Reads the packaged file on every call, so each call returns a newly parsed object;
            // any failure returns null, which callers must check.
            try
            {
                var filePath = FilePath.AssetsPath + "defaultRes/ParamSet_default.json";
                return JsonUtility.FromJson<ModelParam>(File.ReadAllText(filePath));               


            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());               
                return null;
            }

        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class ModelEffectSet
    {
        public List<ModelEffect> effects = new List<ModelEffect>();

        /// <summary>
        /// Null for an id no effect has.
        /// </summary>
        public ModelEffect FindItem(string id)
        {
            return effects.Find((ModelEffect f) => f.id == id);
        }
    }

    /// <summary>
    /// Static store of the model effects, ModelEffectSet.json in the data folder, copied from the packaged list on
    /// first run. Without either file there is one effect per ModelEffectType, with the type's name as id.
    /// </summary>
    public class ModelEffectData
    {
        public static ModelEffectSet data;

        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/ModelEffectSet.json";
                string package = FilePath.AssetsPath + "defaultRes/ModelEffectSet.json";
                data = null;
                if (!File.Exists(path) && File.Exists(package))
                {
                    FileUtils.CreateDirectory(FilePath.DataPath);
                    File.Copy(package, path);
                }
                if (File.Exists(path))
                {
                    data = JsonUtility.FromJson<ModelEffectSet>(File.ReadAllText(path));
                }
                if (data == null)
                {
                    data = new ModelEffectSet();
                    foreach (ModelEffectType type in Enum.GetValues(typeof(ModelEffectType)))
                    {
                        data.effects.Add(new ModelEffect { id = type.ToString(), name = type.ToString(), modelEffectType = type });
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                data = new ModelEffectSet();
            }
        }

        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/ModelEffectSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}

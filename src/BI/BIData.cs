/*
 * Keeps one shared counter record in the static data field and saves it to a Bi.json file under a
 * given folder as Base64-encoded UTF-8 JSON. Json2Instance must run first to load or create the
 * record; AutoIncrease then raises the counter and rewrites the file.
 */
using System;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

namespace BI
{
    public class BIData
    {
        public static BIDataItem data;

        public static void AutoIncrease(string path)
        {
            // Runs outside any try block, so it throws if Json2Instance has not yet set data.
            data.AutoIncrease();
            Instance2Json(path);
        }

        public static void Instance2Json(string path)
        {
            try
            {
                string json1 = JsonMapper.ToJson(data);
                string json2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json1)); //Base64编码
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                File.WriteAllText(path + "/Bi.json", json2, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        public static void Json2Instance(string iPath)
        {
            try
            {
                string aPath = iPath + "/Bi.json";
                if (!File.Exists(aPath))
                {
                    data = new BIDataItem();
                }

                if (File.Exists(aPath))
                {
                    // Any Base64 or JSON failure falls to the catch, which logs it and resets data
                    // to a new record starting at 1.
                    byte[] bytes = Convert.FromBase64String(File.ReadAllText(aPath));
                    data = JsonMapper.ToObject<BIDataItem>(Encoding.UTF8.GetString(bytes));
                }
            }
            catch (Exception e)
            {
                data = new BIDataItem();
                Debug.LogError(e.ToString());
            }
        }
    }
}

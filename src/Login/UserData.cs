using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Login
{
    [Serializable]
    public class UserSet
    {
        public User user;
        public bool agree;
        public bool auto;
    }

    /// <summary>
    /// A static store of the saved login, kept in UserSet.json under the data path and loaded on first use.
    /// </summary>
    public class UserData
    {
        public static UserSet data;

        static UserData()
        {
            Json2Instance();
        }

        public static UserSet Data
        {
            get
            {
                if (null == data)
                {
                    Json2Instance();
                }
                return data;
            }
        }

        public static User CurUser()
        {
            return Data.user;
        }

        public static string CurUserID()
        {
            return CurUser() == null ? "" : CurUser().id;
        }

        public static void Instance2Json()
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/UserSet.json", json, Encoding.UTF8);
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
                string path = FilePath.DataPath + "/UserSet.json";
                data = File.Exists(path) ? JsonUtility.FromJson<UserSet>(File.ReadAllText(path)) : null;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                data = null;
            }
            if (data == null)
            {
                data = new UserSet();
            }
        }
    }
}

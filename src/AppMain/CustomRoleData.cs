/*
 * Keeps the app's custom role collection in static state and syncs it with a JSON file under the
 * data path. Json2Instance seeds that file and the role folder from bundled defaults on first run,
 * parses the file into data, then runs CheckVersion, which upgrades each role's fields step by
 * step to the current model version and writes the file back only when a version changed.
 * Instance2Json saves data, RestRoleType saves only when role types were filled in, and Reset
 * deletes the file and role folder so the next load reseeds from defaults. The load has to run
 * first, since the other calls read data.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using UnityEngine;

namespace AppMain
{
    public class CustomRoleData
    {
        /// <summary>
        /// Null until Json2Instance runs and not null after it returns, because its null and
        /// failure paths assign an empty set.
        /// </summary>
        public static CustomRoleSet data;

        public static bool ifDirty;

        public static string selId;

        public static string createId;

        public static bool isLoaded;

        public static CustomRole temp;

        public static string cacheModelAdress;

        public static int version;

        /// <summary>
        /// Serializes data with pretty printing and overwrites the file; errors are logged, not
        /// thrown, so callers cannot tell whether the save succeeded.
        /// </summary>
        public static void Instance2Json()
        {
            try
            {
                string text = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/CustomRoleSet.json", text, Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public static void Json2Instance()
        {
            try
            {
                string filePath = FilePath.DataPath + "/CustomRoleSet.json";

                // First run only: the bundled JSON is copied before the role folders, so if that
                // copy throws, the catch leaves an empty set and the folder copy is skipped.
                if (!File.Exists(filePath))
                {
                    string assetRoleDir = FilePath.AssetsPath + "defaultRes/CustomRole";
                    string dataRoleDir = FilePath.DataPath + "/CustomRole";
                    //拷贝原默认捏脸模型
                    if (!Directory.Exists(dataRoleDir))
                    {
                        Directory.CreateDirectory(dataRoleDir);
                    }

                    File.Copy(FilePath.AssetsPath + "defaultRes/CustomRoleSet.json", FilePath.DataPath + "/CustomRoleSet.json");

                    if (Directory.Exists(assetRoleDir))
                    {
                        // The target folder was created above either way; content is copied only
                        // when the bundled role folder exists.
                        LoadUtils.CopyFolder(assetRoleDir, dataRoleDir);
                    }
                }

                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<CustomRoleSet>(File.ReadAllText(filePath));
                }

                // Covers a null parse result, so later code can read data.roles without a null
                // check.
                if (data == null)
                {
                    data = new CustomRoleSet();
                }
                // Runs before any caller sees the roles, so upgraded fields apply at once; it may
                // save the file again.
                CheckVersion();
            }
            catch (Exception e)
            {
                // Any exception here, including one thrown inside CheckVersion, replaces whatever
                // was parsed with an empty set in memory; the file on disk is left as is.
                data = new CustomRoleSet();
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Fills untyped roles through CustomRoleSet.RestRoleType and saves only if at least one
        /// role changed; before a load it does nothing.
        /// </summary>
        public static void RestRoleType()
        {
            if (data != null && data.RestRoleType())
            {
                Instance2Json();
            }
        }

        /// <summary>
        /// Deletes the saved set and every custom role folder but leaves data in memory untouched;
        /// the next Json2Instance then reseeds both from the bundled defaults.
        /// </summary>
        public static void Reset()
        {
            string file = FilePath.DataPath + "/CustomRoleSet.json";
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            string dir = FilePath.DataPath + "/CustomRole";
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }


        /// <summary>
        /// 检查角色数据版本
        /// </summary>
        private static void CheckVersion()
        {
            // An empty set has nothing to migrate, so nothing is saved.
            if (data.roles.Count <= 0)
            {
                return;
            }
            // Set when any role's version changed; it alone decides the final save.
            bool flag = false;
            for (int i = 0; i < data.roles.Count; i++)
            {
                CustomRole customRole = data.roles[i];

                //修改人物没有控制口红和牙齿颜色的参数
                if (customRole.version < CustomRole.MODEL_VERSION)
                {
                    // The blocks are cumulative thresholds, not a switch: a role at version 4
                    // skips this one but gets the steps for below 5, 6, 7, 8 and 10, while a
                    // version 1 role gets all of them.
                    if (customRole.version < 2)
                    {
                        customRole.yachiColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        // Same color values as the skinColor field default.
                        customRole.zuiOutlineColor = new Color(94f / 255.0f, 57 / 255.0f, 57 / 255.0f, 1.0f);
                        customRole.zuiOutlineWidth = 0.1f;
                    }
                    if (customRole.version < 5)
                    {
                        //增加摇摆参数
                        if ((customRole.roleType == RoleType.Custom || customRole.roleType == RoleType.WELTERIA) && customRole.modelParams.Any())
                        {
                            // Roles with an empty modelParams list have no parameters to update
                            // and are skipped.
                            ModelParam p = customRole.modelParams.First();
                            // Only the first entry of modelParams is updated here and in the later
                            // steps; any other entries keep their values.
                            p.hipFlex = 1f;
                            p.spineFlex = 1f;
                            p.chestFlex = 0f;
                            p.neckFlex = 0f;
                            p.headFlex = 1f;
                            p.flexEnabled = false;
                        }
                    }
                    // Only Custom and WELTERIA roles get a value here; other role types keep
                    // windStrength as loaded.
                    if (customRole.version < 6)
                    {
                        //设置风力大小
                        if (customRole.roleType == RoleType.Custom)
                        {
                            customRole.windStrength = 0.5f;
                        }
                        else if (customRole.roleType == RoleType.WELTERIA)
                        {
                            customRole.windStrength = 1;
                        }
                    }

                    // Repeats the flexEnabled = false of the step below 5, so roles already at
                    // version 5 or 6 also get it.
                    if (customRole.version < 7)
                    {
                        if ((customRole.roleType == RoleType.Custom || customRole.roleType == RoleType.WELTERIA) && customRole.modelParams.Any())
                        {
                            // 修改人物身体肩膀是否启动摇摆默认为false：关闭状态
                            ModelParam p = customRole.modelParams.First();
                            p.flexEnabled = false;
                        }
                    }
                  

                    if (customRole.version < 8)
                    {
                        if((customRole.roleType == RoleType.Custom || customRole.roleType == RoleType.WELTERIA) && customRole.modelParams.Any())
                        {
                            ModelParam p = customRole.modelParams.First();
                            p.jawopen = 0.9f;
                            p.mouth_2 = 0.0f;
                            p.jawYBias = 0.1f;
                            p.jawYGain = 1.2f;
                            p.browBias = 0.0f;
                            p.browGain = 2.0f;
                        }
                    }

                    if (customRole.version < 10)
                    {
                        if (customRole.roleType == RoleType.Custom || customRole.roleType == RoleType.WELTERIA)
                        {
                            // 如果角色之前设置成只保存到云端,需要设置下只保存到本地模式才能查看到
                            customRole.isLocal = true;
                            customRole.isCloud = false;
                        }
                    }


                    // Stamping the current version stops these steps from running again on the
                    // next load.
                    customRole.version = CustomRole.MODEL_VERSION;
                    flag = true;
                }
                else if (customRole.version > CustomRole.MODEL_VERSION)
                {
                    customRole.version = CustomRole.MODEL_VERSION;
                    flag = true;
                }
                //角色设置默认为动态
                if (customRole.roleType == RoleType.WELTERIA)
                {
                    // Applied on every load whatever the version, but written to disk only if some
                    // role also caused a version save.
                    customRole.isDynamicExpEnabled = true;
                }
            }
            // One save covers all migrated roles.
            if (flag)
            {
                Instance2Json();
            }
        }
    }
}

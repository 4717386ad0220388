/*
 * Keeps the bundled custom role list as a writable JSON copy under the data path and migrates it.
 * Json2Instance copies the packaged file on first run. On later runs it loads the local file, runs
 * CheckVersion, replaces local roles whose version is negative or below the capped package
 * version, and writes the result back. CheckVersion adds missing package roles when the set
 * version is below 1, then applies field defaults to each role in steps by version, up to 10. The
 * static data field is the shared state that callers read after Json2Instance.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class BundleCustomRoleSet
    {
        /// <summary>
        /// CheckVersion compares data.version against this and then sets the version to 1.
        /// </summary>
        public const int MODEL_VERSION = 1;
        public int version;
        public List<BundleCustomRole> roles = new List<BundleCustomRole>();
        /// <summary>
        /// Back-fills roleType for roles whose value is still the enum's zero default: face-build
        /// roles become WELTERIA and the rest Custom. Returns true if any role changed.
        /// </summary>
        public bool RestRoleType()
        {
            bool ret = false;
            foreach(var v in roles)
            {
                if(v.roleType == default(RoleType))
                {
                    v.roleType = v.IsFaceBuild ? RoleType.WELTERIA : RoleType.Custom;
                    ret = true;
                }
            }
            return ret;
        }
        /// <summary>
        /// Exact id lookup. A null or empty id, or a null list, returns false with role set to
        /// null; with duplicate ids the first match wins.
        /// </summary>
        public bool FindRole(string id, out CustomRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                role = roles.Find(f => f.id == id);
                return role != null;
            }
            return false;
        }

        /// <summary>
        /// Same as FindRole but matches on exact name, so with duplicate names the first one wins.
        /// </summary>
        public bool FindRoleByName(string name, out CustomRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(name) && roles != null)
            {
                role = roles.Find(f => f.name == name);
                return role != null;
            }
            return false;
        }
        //实例同步到json文件
        public void Instance2Json()
        {
            try
            {
                string json = JsonUtility.ToJson(this, true);
                File.WriteAllText(FilePath.DataPath + "/DefaultCustomRoleSet.json", json, System.Text.Encoding.UTF8);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }
    /// <summary>
    /// 管理默认的自定义版型,包括内置和包体的版型。
    /// 如果本地文件DefaultCustomRoleSet.json不存在，则将包中的版型文件拷到本地，否则用包中版本更高的版型覆盖本地的同名版型。
    /// </summary>
    public class BundleCustomRoleSetData
    {
        /// <summary>
        /// Assigned by Json2Instance, upgraded in place by CheckVersion and written back by
        /// Instance2Json.
        /// </summary>
        public static BundleCustomRoleSet data;
        /// <summary>
        /// Lazily parsed packaged set, cached by PackageSet for the rest of the session.
        /// </summary>
        static BundleCustomRoleSet packageData;
        //实例同步到json文件
        public static void Instance2Json()
        {
            try
            {
                string json = JsonUtility.ToJson(data, true);
                File.WriteAllText(FilePath.DataPath + "/DefaultCustomRoleSet.json", json, System.Text.Encoding.UTF8);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
        /// <summary>
        /// The first access reads and parses the packaged JSON and later accesses reuse the cache.
        /// Read or parse errors propagate to the caller.
        /// </summary>
        static BundleCustomRoleSet PackageSet {
            get {
                if(packageData == null) {
                    packageData = JsonUtility.FromJson<BundleCustomRoleSet>(File.ReadAllText(FilePath.AssetsPath + "defaultRes/DefaultCustomRoleSet.json"));
                }
                return packageData;
            }
        }
        //初始化实例
        public static void Json2Instance()
        {
            try
            {
                var filePath = FilePath.DataPath + "/DefaultCustomRoleSet.json";
                var filePathAsset = FilePath.AssetsPath + "defaultRes/DefaultCustomRoleSet.json";
                BundleCustomRoleSet packageSet = null;
                // On first run the packaged file is copied and packageSet stays null, so the merge
                // and its save below are skipped. Otherwise the package is parsed for the merge.
                if (!File.Exists(filePath))
                {
                    File.Copy(filePathAsset, filePath);
                }
                else {
                    packageSet = JsonUtility.FromJson<BundleCustomRoleSet>(File.ReadAllText(filePathAsset));
                }
                if (File.Exists(filePath))
                {
                    data = JsonUtility.FromJson<BundleCustomRoleSet>(File.ReadAllText(filePath));
                }
                // Covers a parse that yields null, so CheckVersion always has a set to work on.
                if (data == null)
                {
                    data = new BundleCustomRoleSet();
                }
                // CheckVersion runs before the merge, so local role versions are already clamped
                // to 10 when they are compared below.
                CheckVersion();
                if(packageSet != null) {
                    foreach(var item in packageSet.roles) {
                        var index = data.roles.FindIndex(tmp => tmp.id.Equals(item.id));
                        if(index >= 0 && index < data.roles.Count) {
                            // The package version is capped at 10 before comparing. For example, a
                            // local version of 7 against a package version of 12 compares 7 < 10.
                            // Package roles whose id has no local match are not added here.
                            if(data.roles[index].version < 0 || data.roles[index].version < Math.Min(item.version, 10)) {
                                data.roles[index] = item;
                            }
                        }
                    }
                    // Saves after every load that is not a first run, whether or not any role was
                    // replaced.
                    Instance2Json();
                }
            }
            catch (System.Exception e)
            {
                // Any failure is logged and still leaves data non-null, possibly holding a partly
                // processed set or an empty one.
                Debug.LogError(e.ToString());
                if (data == null)
                {
                    data = new BundleCustomRoleSet();
                }
            }
        }

        /// <summary>
        /// The set-level step only merges package roles when the set version is below 1, adding
        /// those whose id is absent locally. Role steps are cumulative by threshold: a role at
        /// version 4 skips the below-2 colour defaults, gets every step from below-5 through
        /// below-9, then is stamped 10. Roles above 10 are clamped down to 10 with no other change.
        /// </summary>
        private static void CheckVersion()
        {
            bool needUpdate = false;
            if (data.version < BundleCustomRoleSet.MODEL_VERSION)
            {
                //先更新数据
                //第一次更新version数据，此时需要把本地内置数据模型库更新进来
                if (data.version < 1)
                {
                    foreach (var item in PackageSet.roles)
                    {
                        if (data.roles.Exists(f => f.id == item.id) == false)
                        {
                            data.roles.Add(item);
                        }
                    }
                }
                data.version = 1;
                needUpdate = true;
            }
            if (data.roles.Count > 0)
            {
                for (int i = 0; i < data.roles.Count; i++)
                {
                    BundleCustomRole item = data.roles[i];//唯一进行数据刷新的地方
                    // This name-matched role has dynamic expressions forced on at every load,
                    // regardless of its version.
                    if (item.name == "盘盘")
                    {
                        item.isDynamicExpEnabled = true;
                    }
                    if (item.version < 10)
                    {
                        if (item.version < 2) {
                            item.yachiColor = new Color(1,1,1, 1);
                            item.zuiOutlineColor = new Color32(94, 57, 57, 255);
                            item.zuiOutlineWidth = 0.1f;
                        }
                        if (item.version < 5) {
                            if (item.roleType == RoleType.Custom || item.roleType == RoleType.WELTERIA) {
                                // First() expects at least one model parameter entry and throws on
                                // an empty list; that exception ends the loop and is logged by
                                // Json2Instance.
                                var param = item.modelParams.First();
                                param.hipFlex = 1;
                                param.spineFlex = 1;
                                param.chestFlex = 0;
                                param.neckFlex = 0;
                                param.headFlex = 1;
                                param.flexEnabled = false;
                            }
                        }
                        if (item.version < 6) {
                            if (item.roleType == RoleType.Custom) {
                                item.windStrength = 0.5f;
                            }
                            else if (item.roleType == RoleType.WELTERIA) {
                                item.windStrength = 1f;
                            }
                        }
                        if (item.version < 7) {
                            if (item.roleType == RoleType.Custom || item.roleType == RoleType.WELTERIA) {
                                var param = item.modelParams.First();
                                param.flexEnabled = false;
                            }
                        }
                        if(item.version < 8){
                            // This step and the next also cover roles whose roleType is still the
                            // enum's zero default, which the below-5 and below-7 steps skip.
                            if (item.roleType == RoleType.Custom || item.roleType == RoleType.WELTERIA || item.roleType == default(RoleType)) {
                                var param = item.modelParams.First();

                                param.jawopen = 0.9f;
                                param.mouth_2 = 0f;
                                param.jawYBias = 0.1f;
                                param.jawYGain = 1.2f;

                                param.browBias = 0f;
                                param.browGain = 2f;
                            }
                        }
                        if(item.version < 9){

                            if (item.roleType == RoleType.Custom || item.roleType == RoleType.WELTERIA || item.roleType == default(RoleType)) {
                                var param = item.modelParams.First();
                            
                                param.jawopen = 0.9f;
                                param.mouth_2 = 0f;
                                param.jawYBias = 0.1f;
                                param.jawYGain = 1.2f;

                                param.browBias = 0f;
                                param.browGain = 2f;
                            }
                        }
                        // Every role below 10 ends at exactly 10, so these steps run at most once
                        // per role; needUpdate triggers the save below.
                        item.version = 10;
                        needUpdate = true;
                    }
                    else if (item.version > 10)
                    {
                        item.version = 10;
                        needUpdate = true;
                    }
                }
            }
            if (needUpdate)
            {
                Instance2Json();
            }
        }
    }
}

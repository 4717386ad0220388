/*
 * Defines the serializable role data: CustomRoleSet, the list that CustomRoleData loads and saves,
 * with lookup, insert and delete helpers; CustomRole, one role whose file paths derive from
 * GetDir, which picks the face-build folder when componentList has entries and the plain role
 * folder otherwise; and ShouhuiExp, an expression entry whose icon sits under the role's exp
 * folder. Removing a role deletes its folders on disk as well as the list entry. Clones are deep
 * copies made by a JSON round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
    [Serializable]
    public class CustomRoleSet
    {
        /// <summary>
        /// Ordered newest first, since both AddItem overloads insert at index 0.
        /// </summary>
        public List<CustomRole> roles = new List<CustomRole>();
        public int version;

        /// <summary>
        /// Gives untyped roles a type from their content: face-built roles become WELTERIA, others
        /// Custom. Returns whether anything changed.
        /// </summary>
        public bool RestRoleType()
        {
            bool result = false;

            foreach (var item in roles)
            {
                if (item.roleType == RoleType.None)
                {
                    item.roleType = item.IsFaceBuild ? RoleType.WELTERIA : RoleType.Custom;
                    result = true;
                }
            }

            return result;
        }

        public void AddItem(string name, string caseid, RoleType roleType)
        {
            // Inserting at the head shifts every existing index by one, so indexes held by callers
            // go stale.
            roles.Insert(0, new CustomRole(name, caseid, roleType));
        }

        public void AddItem(CustomRole item)
        {
            roles.Insert(0, item);
        }

        public CustomRole FindItem(string id)
        {
            // Returns null when no role has the id; unlike FindRole it does not check for an empty
            // id or a null list.
            return roles.Find((CustomRole f) => f.id == id);
        }

        public CustomRole FindItem(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
            return roles[index];
        }

        public void RemoveItem(int index)
        {
            // Only the GetDir folder is deleted: for a face-built role that is customHumanDir, for
            // others the CustomRole folder.
            CustomRole tmp = roles[index];
            if (Directory.Exists(tmp.GetDir()))
            {
                Directory.Delete(tmp.GetDir(), true);
            }
            roles.RemoveAt(index);
        }

        public void RemoveItem(string id)
        {
            // The id has to match a role: if FindRole returns null, the GetDir call below throws
            // before anything is deleted.
            CustomRole tmp = FindRole(id);
            if (Directory.Exists(tmp.GetDir()))
            {
                Directory.Delete(tmp.GetDir(), true);
            }
            // For a face-built role this is the folder GetDir already named, so it is gone by now;
            // for other roles it removes a second folder.
            if (Directory.Exists(tmp.customHumanDir))
            {
                Directory.Delete(tmp.customHumanDir, true);
            }
            roles.Remove(tmp);
        }

        /// <summary>
        /// Null for an empty or null id, a null list, or no match; the first matching role wins.
        /// </summary>
        public CustomRole FindRole(string id)
        {
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                return roles.Find((CustomRole f) => f.id == id);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as above, reporting success as a bool so callers can branch without a null
        /// check.
        /// </summary>
        public bool FindRole(string id, out CustomRole role)
        {
            role = null;
            if (!string.IsNullOrEmpty(id) && roles != null)
            {
                role = roles.Find((CustomRole f) => f.id == id);
                return role != null;
            }
            return false;
        }
    }

    /// <summary>
    /// One user role; most paths are virtual or go through the virtual GetDir, which
    /// BundleCustomRole overrides, so subclasses can place files elsewhere.
    /// </summary>
    [Serializable]
    public class CustomRole : BaseRoleJson
    {
        /// <summary>
        /// 模型版本号
        /// 人物配置表是否加入新字段, 请将此字段递增 1
        /// </summary>
        public const int MODEL_VERSION = 10;

        /// <summary>
        /// New roles start at the current version, so the migration in CustomRoleData skips them.
        /// </summary>
        public int version = MODEL_VERSION;

        public bool isDynamicExpEnabled;

        public string fbxVer = "1";

        public string paramName = "推荐";

        public Color skinColor = new Color(94f / 255.0f, 57 / 255.0f, 57 / 255.0f, 1.0f);

        public float skinWidth = 0.1f;

        public Color mouthColor = new Color(1.0f, 125.0f / 255.0f, 126.0f / 255.0f, 1.0f);

        public string mouthType = "通用嘴";

        public Color yachiColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        public string yachiType = "普通";

        public Color zuiOutlineColor = new Color(94f / 255.0f, 57 / 255.0f, 57 / 255.0f, 1.0f);

        public float zuiOutlineWidth = 0.1f;

        public List<ModelParam> modelParams = new List<ModelParam>();

        public float yachiSize;

        public List<CustomHuman.ComponentInfo> componentList = new List<CustomHuman.ComponentInfo>();

        /// <summary>
        /// Parses fbxVer, e.g. "1" gives 1, while null or any text that is not an integer gives 0.
        /// </summary>
        public int FbxVer
        {
            get
            {
                if (int.TryParse(fbxVer, out int ver))
                {
                    return ver;
                }
                return 0;
            }
        }

        /// <summary>
        /// A role counts as face-built as soon as it has one component; this switches GetDir and so
        /// every path built on it.
        /// </summary>
        public bool IsFaceBuild
        {
            get
            {
                return componentList.Count > 0;
            }
        }

        /// <summary>
        /// Role asset files sit directly inside GetDir: model.fbx, face.png, body.png and icon.png.
        /// </summary>
        public virtual string fbx
        {
            get
            {
                return GetDir() + "/model.fbx";
            }
        }

        public virtual string facetex
        {
            get
            {
                return GetDir() + "/face.png";
            }
        }

        public virtual string bodytex
        {
            get
            {
                return GetDir() + "/body.png";
            }
        }
        public virtual string icon
        {
            get
            {
                return GetDir() + "/icon.png";
            }
        }

        public string curParam;

        public List<ShouhuiExp> shouhuiExps = new List<ShouhuiExp>();

        /// <summary>
        /// 自定义人物的文件夹, 用于保存捏脸系统的所有配置和材质, 模型等资源
        /// </summary>
        public virtual string customHumanDir
        {
            get
            {
                // Depends only on modelAddress, unlike GetDir, so it names the face-build folder
                // even for roles that are not face-built.
                return FilePath.DataPath + "/CustomHuman/" + modelAddress;
            }
        }

        /// <summary>
        /// 捏脸的身体模型文件夹路径
        /// </summary>
        public virtual string customHumanBodyFbxDir
        {
            get
            {
                return customHumanDir + CustomHuman.CustomHumanConfig.body_fbx_dir_name;
            }
        }

        /// <summary>
        /// 捏脸的身体贴图文件夹路径
        /// </summary>
        public virtual string customHumanBodyPngDir
        {
            get
            {
                return customHumanDir + CustomHuman.CustomHumanConfig.body_png_dir_name;
            }
        }

        /// <summary>
        /// 捏脸的脸部模型文件路径
        /// </summary>
        public virtual string customHumanFaceFbxPath
        {
            get
            {
                return customHumanDir + CustomHuman.CustomHumanConfig.face_fbx_name;
            }
        }

        /// <summary>
        /// 捏脸的脸部贴图文件路径
        /// </summary>
        public virtual string customHumanFacePngPath
        {
            get
            {
                return customHumanDir + CustomHuman.CustomHumanConfig.face_png_name;
            }
        }

        /// <summary>
        /// 捏脸的眼睛UV文件夹路径
        /// </summary>
        public virtual string customHumanEyeUvPath
        {
            get
            {
                return customHumanDir + CustomHuman.CustomHumanConfig.eye_uv_dir_name;
            }
        }

        public string ShouhuiExpDir
        {
            get
            {
                // Ends with a slash, so names from ShouhuiExp.GetIconName append directly.
                return GetDir() + "/exp/";
            }
        }

        /// <summary>
        /// Returns false when the icon file is not there or the loader returns null; texture is
        /// null in both cases.
        /// </summary>
        public bool LoadIcon(ShouhuiExp exp, out Texture2D texture)
        {
            texture = null;
            string path = ShouhuiExpDir + exp.GetIconName();
            if (File.Exists(path))
            {
                texture = LoadUtils.loadTexture(path, false);
                return texture != null;
            }
            return false;
        }

        /// <summary>
        /// Default equals the value the migration gives Custom roles.
        /// </summary>
        public float windStrength = 0.5f;


        /// <summary>
        /// Stores caseid as modelAddress, which every folder path derives from.
        /// </summary>
        public CustomRole(string name, string caseid, RoleType roleType)
        {
            this.name = name;
            modelAddress = caseid;
            this.roleType = roleType;
            this.version = CustomRole.MODEL_VERSION;
        }

        /// <summary>
        /// Plain custom roles are not defaults; BundleCustomRole and DefaultDownloadRole return
        /// true instead.
        /// </summary>
        public override bool IsDefault()
        {
            return false;
        }

        /// <summary>
        /// E.g. modelAddress "abc" gives DataPath/CustomHuman/abc when face-built and
        /// DataPath/CustomRole/abc otherwise.
        /// </summary>
        public override string GetDir()
        {
            if(IsFaceBuild)
            {
                return customHumanDir;
            }
            return FilePath.DataPath + "/CustomRole/" + modelAddress;
        }

        public override string GetIcon()
        {
            return icon;
        }

        public override RoleType GetRoleType()
        {
            return roleType;
        }

        public virtual Texture2D LoadTexture(string tex)
        {
            return LoadUtils.loadTexture(tex, false);
        }

        /// <summary>
        /// On Windows players and the editor forward slashes become backslashes before reading;
        /// elsewhere the path is used as given. File.ReadAllBytes throws if the file is absent.
        /// </summary>
        public virtual byte[] LoadGameObject(string file)
        {
            string vfile = file;
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                vfile = vfile.Replace("/", "\\");
            }
            return File.ReadAllBytes(vfile);
        }

        public bool isTemp;

        public int templateIndex;

        public bool isMale;

        /// <summary>
        /// RoleType.None means untyped; RestRoleType fills it in from IsFaceBuild.
        /// </summary>
        public RoleType roleType;

        /// <summary>
        /// Deep copy through JSON; the result is a CustomRole even when called on a subclass that
        /// does not override Clone, such as TalkingHeadRole.
        /// </summary>
        public override BaseRoleJson Clone()
        {
            return JsonUtility.FromJson<CustomRole>(JsonUtility.ToJson(this, true));
        }

        /// <summary>
        /// 获取当前角色捏脸id应有的uv映射文件
        /// </summary>
        public string GetFaceUvMapping
        {
            get
            {
                return customHumanDir + "/" + CustomHuman.CustomHumanConfig.eye_uv_map_path;
            }
        }

        /// <summary>
        /// 根据id获取一个UV映射
        /// </summary>
        /// <param name="eyeName">眼睛名称, 例如 e30</param>
        /// <returns></returns>
        public Dictionary<uint, Vector2> GetMeshUV(string eyeName)
        {
            // Key-to-index pairs read fresh from the role's mapping file on every call.
            Dictionary<int, int> mapping = new Dictionary<int, int>();
            FileUtils.ReadFilesParseInt(GetFaceUvMapping, mapping);
            // E.g. eyeName "e30" gives "Be30.txt" for a male role and "Ae30.txt" otherwise.
            string name = (isMale ? "B" : "A") + eyeName + ".txt";
            // 先从角色目录中查找
            string path = customHumanEyeUvPath + name;
            if (!File.Exists(path))
            {
                // 如果不存在, 就从公共目录中查找
                path = AppManager.CustomHumanManager.GetFaceUvPath(isMale) + name;
            }

            // Returns null when neither the role folder nor the shared folder has the file.
            if (File.Exists(path))
            {
                Dictionary<int, Vector2> copyUVMatch = new Dictionary<int, Vector2>();
                FileUtils.ReadFilesParse(path, copyUVMatch);
                Dictionary<uint, Vector2> meshUV = new Dictionary<uint, Vector2>();
                // Each mapping pair k to v becomes meshUV[k] = copyUVMatch[v], so a v absent from
                // the UV file throws KeyNotFoundException; keys cannot repeat since they come from
                // a dictionary.
                foreach (var item in mapping)
                {
                    meshUV.Add((uint)item.Key, copyUVMatch[item.Value]);
                }
                return meshUV;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// An expression that is static when it names one node in rolePath and dynamic when rolePaths
    /// has entries; IsDynamic decides which field the methods read.
    /// </summary>
    [Serializable]
    public class ShouhuiExp
    {
        public int version;

        public string id;

        public string name;

        public string rolePath;

        public List<string> rolePaths;

        public const float defDelayTime = 0.1f;

        public float delayTime = defDelayTime;

        public const float defLoopDelay = 0;

        public float loopDelay;

        public const int defLoopTimes = 1;

        public int loopTimes = defLoopTimes;

        public bool loop;

        public bool isShow = true;

        public string modelId;

        public ShouhuiExp()
        { }

        /// <summary>
        /// Each new entry gets a fresh GUID as id.
        /// </summary>
        public ShouhuiExp(string roleId, string rolePath, string modelId)
        {
            this.rolePath = rolePath;
            this.modelId = modelId;
            id = Guid.NewGuid().ToString();
        }

        public ShouhuiExp(string roleId, List<string> rolePaths, string modelId)
        {
            this.rolePaths = rolePaths;
            this.modelId = modelId;
            id = Guid.NewGuid().ToString();
        }

        /// <summary>
        ///  匹配模型中的变形名称
        ///  表情模型中所有结点都带 "newmodel/RootNode/" 前缀
        /// </summary>
        /// <returns></returns>
        public string GetExpPathInModel()
        {
            return "newmodel/RootNode/" + rolePath;
        }

        /// <summary>
        /// Null for static entries; otherwise every path gets the same prefix as GetExpPathInModel.
        /// </summary>
        public List<string> GetDynamicExpPathInModel()
        {
            if (!IsDynamic())
            {
                return null;
            }
            return rolePaths.Select(f => "newmodel/RootNode/" + f).ToList();
        }

        public string GetIconName()
        {
            // Dynamic entries use their first path, e.g. rolePaths starting with "smile" gives
            // "smile.png".
            return (IsDynamic() ? rolePaths[0] : rolePath) + ".png";
        }

        public bool IsDynamic()
        {
            return rolePaths != null && rolePaths.Count > 0;
        }
        public ShouhuiExp Clone(string modelId)
        {
            // The round trip copies the timing and display fields; only id and modelId are
            // replaced, so the clone can sit beside its source without an id clash.
            var clone = JsonUtility.FromJson<ShouhuiExp>(JsonUtility.ToJson(this, true));
            clone.id = System.Guid.NewGuid().ToString();
            clone.modelId = modelId;
            return clone;
        }
    }
}

/*
 * Serializable gift-drop settings. Each GiftDropConfig holds one gift's drop parameters and a
 * weighted list of GiftDropTexture entries, and picks one at random in proportion to weight using
 * a prefix-sum array. A GiftDropTexture resolves to image files in one of two places: default
 * entries use the shared MDGiftDropData icon folder, and other entries use a per-guid folder that
 * MakeTextureFromLocal fills with a full image and a 100x100 icon. GiftDropCache, MDGiftInfo and
 * MDGiftDropData hold the gift lists those configs are built from.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;


namespace AppMain
{
    [Serializable]
    public class GiftDropConfig
    {
        public int version = 1;
        public int id = -1;           //礼物id
        public string name = "默认";    //礼物名称
        public bool dropUserIcon;     //掉落用户头像
        public bool enable = true;            //是否开启礼物功能
        public int triggerThreshold = 1;      //触发阈值
        public int dropNum = 1;               //掉落数量
        public float giftScale = 1;           //礼物大小
        public float giftExistTime = 1;       //礼物存在时间
        public bool enablePhysics = true;     //是否允许物理化
        public float giftSpeed = 3;           //礼物飞行速度
        public float giftMass = 3;            //礼物质量(物理化参数)
        public List<GiftDropTexture> textures = new List<GiftDropTexture>();
        public GiftDropTexture defaultTexture;          //默认贴图

        //前缀和
        float[] m_pre_weights;
        public GiftDropConfig() { }
        /// <summary>
        /// The random guid is always replaced, by the gift's iconUrl or by the shared default guid
        /// when iconUrl is null. The list receives a copy, so defaultTexture and the list entry are
        /// separate objects with the same guid.
        /// </summary>
        public GiftDropConfig( MDGiftDropData data)
        {
            id = data.id;
            name = data.name;

            string guid = Guid.NewGuid().ToString();
            defaultTexture = new GiftDropTexture(guid);
            defaultTexture.isDefault = true;
            if (data.iconUrl == null)
                defaultTexture.guid = GiftDropCache.defTextureGUID;
            else
                defaultTexture.guid = data.iconUrl;

            textures.Add(new GiftDropTexture(defaultTexture));
            UpdateWeight();
        }





        /// <summary>
        /// Here the default texture keeps its random guid, so its path is that guid inside
        /// MDGiftDropData.dir.
        /// </summary>
        public GiftDropConfig(Gift.MessageGiftItem data)
        {
            id = data.giftId;
            name = data.giftName;

            string guid = Guid.NewGuid().ToString();
            defaultTexture = new GiftDropTexture(guid);
            defaultTexture.isDefault = true;
            textures.Add(new GiftDropTexture(defaultTexture));
            UpdateWeight();
        }

        /// <summary>
        /// The url becomes the guid of a non-default texture, so its files resolve to a folder
        /// named after the url; defaultTexture stays null.
        /// </summary>
        public GiftDropConfig(string name, string url)
        {
            this.name = name;
            textures.Add(new GiftDropTexture(url));
            UpdateWeight();
        }

        public void AddTexture(GiftDropTexture texture)
        {
            textures.Add(texture);
            UpdateWeight();
        }

        /// <summary>
        /// The folder is deleted only when the texture is neither the shared default nor this
        /// config's default. List.Remove uses reference equality here, so passing a copy deletes
        /// files but removes no entry.
        /// </summary>
        public void RemoveTexture(GiftDropTexture texture)
        {
            if (texture.guid != GiftDropCache.defTextureGUID && (defaultTexture == null || texture.guid!=defaultTexture.guid))
            {
                if (Directory.Exists(texture.dir))
                    Directory.Delete(texture.dir, true);
            }
            textures.Remove(texture);
            UpdateWeight();
        }

        /// <summary>
        /// id is a list position; positions at or past the end are ignored.
        /// </summary>
        public void RemoveTexture(int id)
        {
            if (id >= textures.Count)
                return;
            GiftDropTexture texture = textures[id];
            RemoveTexture(texture);
        }

        /// <summary>
        /// Stores running weight totals, so weights 1, 2, 1 become 1, 3, 4. An empty list leaves
        /// the previous array in place.
        /// </summary>
        public void UpdateWeight()
        {
            if (textures.Count == 0)
                return;
            m_pre_weights = new float[textures.Count];
            m_pre_weights[0] = textures[0].weight;
            for (int i = 1; i < textures.Count; i++)
            {
                m_pre_weights[i] = m_pre_weights[i - 1] + textures[i].weight;
            }
        }

        /// <summary>
        /// 随机贴图
        /// </summary>
        /// <returns></returns>
        public GiftDropTexture GetRandomTexture()
        {
            // Returns defaultTexture for an empty list, which is null for configs built from a
            // name and url.
            if (textures.Count == 0)
                return defaultTexture;
            // Recomputed on every call so weight edits made since the last update count.
            UpdateWeight();
            float rnd = UnityEngine.Random.Range(0, m_pre_weights[m_pre_weights.Length - 1]);
            //二分搜
            int l = 0, r = m_pre_weights.Length - 1;
            // Finds the first prefix total at or above rnd. With totals 1, 3, 4 and rnd 2.5, this
            // gives r=1, then l=1, which picks the second texture.
            while (l < r)
            {
                // Addition binds tighter than the shift, so this is (l + r) / 2.
                int mid = l + r >> 1;
                if (m_pre_weights[mid] >= rnd)
                    r = mid;
                else l = mid + 1;
            }
            return textures[l];
        }
    }


    [Serializable]
    public class GiftDropTexture
    {
        public int version = 1;
        public string guid;           //唯一标识用以加载
        public float weight = 1;      //权重默认为1
        public bool isDefault;        //是否为预设贴图

        /// <summary>
        /// 实际文件路径
        /// </summary>
        public string filePath
        {
            // A default texture points at the file named by its guid in the shared icon folder;
            // any other points at raw.png in its own folder.
            get
            {
                if (isDefault)
                    return MDGiftDropData.dir + guid;
                 return dir + "/raw.png";
            }
        }
        public string iconPath {
            get {
                // For defaults the icon is the same file as filePath.
                if (isDefault)
                    return MDGiftDropData.dir + guid;
                return dir + "/icon.png";
            }
        }
        
        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string dir => FilePath.DataPath + "/GiftDropTexture/" + guid;

        public GiftDropTexture() { }
        public GiftDropTexture(string id)
        {
            guid = id;
            weight = 1;
        }

        public GiftDropTexture(GiftDropTexture tex)
        {
            version = tex.version;
            guid = tex.guid;
            weight = tex.weight;
            isDefault = tex.isDefault;
        }


        /// <summary>
        /// 从本地文件创建,如果创建失败返回null
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static GiftDropTexture MakeTextureFromLocal(string path)
        {
            GiftDropTexture tex= new GiftDropTexture(Guid.NewGuid().ToString());
            if(!File.Exists(path))
            {
                Debug.Log("Error! file not exist "+path);
                return null;
            }
            Texture2D tex2D = LoadUtils.loadTexture(path, true);    
            LoadUtils.saveTexture(tex2D, tex.dir + "/raw.png");
            TextureScale.Bilinear(tex2D, 100, 100);
            LoadUtils.saveTexture(tex2D, tex.dir + "/icon.png");
            return tex;
        }
    }

    [Serializable]
    public class GiftDropCache
    {
        /// <summary>
        /// Guid of the shared default texture; RemoveTexture never deletes its folder.
        /// </summary>
        public static string defTextureGUID = "88df3c19-9ddb-4a82-9ff6-493d6f81d441";
        public Gift.MessageGiftData allGiftInfo;
        public MDGiftInfo mdGiftInfo;
        /// <summary>
        /// Looks only in the data list. priveniaData is not searched.
        /// </summary>
        public bool isMDDataContainsID(int id)
        {
            // Linear scan that returns on the first id match.
            for (int i = 0; i < mdGiftInfo.data.Count; i++)
                if (mdGiftInfo.data[i].id == id)
                    return true;
            return false;
        }
    }
    [Serializable]
    public class MDGiftInfo
    {
        public List<MDGiftDropData> data = new List<MDGiftDropData>();
        public List<MDGiftDropData> priveniaData = new List<MDGiftDropData>();
    }


    [Serializable]
    public class MDGiftDropData
    {
        public int id;
        public string name;
        public string iconUrl;
        /// <summary>
        /// Gives the same file a default GiftDropTexture built from this gift reaches, because that
        /// texture's guid is this iconUrl.
        /// </summary>
        public string GetPath()
        {
          return dir + iconUrl;
        }

        public static string dir
        {
            get
            {
                return FilePath.DataPath + "/Config/Icon/";
            }
        }

        public MDGiftDropData(string url , string name)
        {
            iconUrl = url;
            this.name = name;
        }
    }
}

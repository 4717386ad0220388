using System.Collections.Generic;

namespace MaterialDownload
{
    /// <summary>
    /// Answer of the material server's briefs request: the materials of a kpn, grouped. LitJson fills the public
    /// fields; Init indexes them by group id and by material id.
    /// </summary>
    public class MaterialDownloadBriefInfo
    {
        public int result;
        public string error_msg;
        public List<GroupMaterials> groupMaterials;

        private Dictionary<int, GroupMaterials> m_GroupMaterialsDic = new Dictionary<int, GroupMaterials>();
        private Dictionary<int, MaterialBriefInfo> m_MaterialDic = new Dictionary<int, MaterialBriefInfo>();

        public bool IsSuccess()
        {
            return result == 1;
        }

        /// <summary>
        /// Indexes the groups and their materials; a later entry with the same id replaces an earlier one.
        /// </summary>
        public void Init()
        {
            if (groupMaterials == null)
            {
                return;
            }
            foreach (GroupMaterials group in groupMaterials)
            {
                m_GroupMaterialsDic[group.groupId] = group;
                if (group.material == null)
                {
                    continue;
                }
                foreach (MaterialBriefInfo material in group.material)
                {
                    m_MaterialDic[material.id] = material;
                }
            }
        }

        public Dictionary<int, GroupMaterials> GetGroupMaterialsDic()
        {
            return m_GroupMaterialsDic;
        }

        public GroupMaterials GetGroupMaterial(int groupId)
        {
            GroupMaterials group;
            return m_GroupMaterialsDic.TryGetValue(groupId, out group) ? group : null;
        }

        public MaterialBriefInfo GetMaterial(int id)
        {
            MaterialBriefInfo material;
            return m_MaterialDic.TryGetValue(id, out material) ? material : null;
        }

        /// <summary>
        /// Merges another kpn's briefs into this one; its groups and materials replace those with the same id.
        /// </summary>
        public void Add(MaterialDownloadBriefInfo other)
        {
            foreach (KeyValuePair<int, GroupMaterials> group in other.GetGroupMaterialsDic())
            {
                m_GroupMaterialsDic[group.Key] = group.Value;
            }
            foreach (KeyValuePair<int, MaterialBriefInfo> material in other.m_MaterialDic)
            {
                m_MaterialDic[material.Key] = material.Value;
            }
        }
    }

    public class GroupMaterials
    {
        public int groupId;
        public string groupName;
        public MaterialBriefInfo[] material;
    }

    /// <summary>
    /// The checksum changes whenever one of the material's files changes.
    /// </summary>
    public class MaterialBriefInfo
    {
        public int id;
        public string name;
        public string checksum;
    }

    /// <summary>
    /// Answer of the material server's multi request: the details of the materials asked for by id.
    /// </summary>
    public class MaterialDownloadDetailInfo
    {
        public int result;
        public string error_msg;
        public List<MaterialDetailInfo> materialList;
    }

    /// <summary>
    /// md5 is the lower-case MD5 of the resource file. resource and cover list the same file at the main URL
    /// first and at the fallback URL second.
    /// </summary>
    public class MaterialDetailInfo
    {
        public int id;
        public string name;
        public int groupId;
        public string groupType;
        public string checksum;
        public string md5;
        public long size;
        public List<MaterialFileInfo> resource;
        public List<MaterialFileInfo> cover;
    }

    public class MaterialFileInfo
    {
        public string url;
        public string md5;
        public long size;

        /// <summary>
        /// The last segment of the URL, e.g. ".../config/GlobalConfig.zip" gives "GlobalConfig.zip".
        /// </summary>
        public string FileName()
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }
    }
}

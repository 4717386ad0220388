using System;
using System.Collections.Generic;
using ObsaTo;

namespace AppMain
{
    /// <summary>
    /// The downloaded materials' checksums (MaterialInfoSet.json), one entry per id and item type.
    /// </summary>
    [Serializable]
    public class MaterialDBInfoSet
    {
        public List<MaterialDBInfo> materials = new List<MaterialDBInfo>();

        public MaterialDBInfo GetMaterialInfo(int id, MaterialItemType itemType)
        {
            return materials.Find(f => f.id == id && f.itemType == itemType);
        }

        /// <summary>
        /// Replaces the entry of the same id and item type, or adds one.
        /// </summary>
        public void AddItem(MaterialDBInfo info)
        {
            int index = materials.FindIndex(f => f.id == info.id && f.itemType == info.itemType);
            if (index >= 0)
            {
                materials[index] = info;
            }
            else
            {
                materials.Add(info);
            }
        }
    }
}

using System.Collections.Generic;

namespace Gift {
    /// <summary>
    /// Kind of a gift item; the catalogue holds at most one item per kind. Stored as its number in the gift JSON
    /// files.
    /// </summary>
    public enum GiftType {
    }

    /// <summary>
    /// One gift of the catalogue; assetId is the material id it was downloaded under.
    /// </summary>
    [System.Serializable]
    public class GiftItem {
        public GiftType giftType;
        public int assetId;
    }

    /// <summary>
    /// The items of one gift file: GiftItem.json for the whole catalogue, data.json in a downloaded gift folder.
    /// </summary>
    [System.Serializable]
    public class GiftItemData {
        public List<GiftItem> data = new List<GiftItem>();

        /// <summary>
        /// Reads a gift file; a missing or unreadable file gives an empty list.
        /// </summary>
        public static GiftItemData Json2Instance(string path) {
            GiftItemData itemData = null;
            try {
                if (System.IO.File.Exists(path)) {
                    itemData = UnityEngine.JsonUtility.FromJson<GiftItemData>(System.IO.File.ReadAllText(path));
                }
            } catch (System.Exception e) {
                UnityEngine.Debug.LogError(e.ToString());
            }
            return itemData ?? new GiftItemData();
        }

        /// <summary>
        /// Marks every item as coming from the material with this id.
        /// </summary>
        public void SetAssetId(int assetId) {
            foreach (GiftItem item in data) {
                item.assetId = assetId;
            }
        }
    }
}

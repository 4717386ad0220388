/*
 * Keeps one static gift list loaded from GiftItem.json under the data path, merges incoming
 * entries by gift type, and writes the list back as indented JSON.
 */
namespace Gift {
    [System.Serializable]
    public class GiftTransform {
        /// <summary>
        /// 位置
        /// </summary>
        public UnityEngine.Vector3 position;
        /// <summary>
        /// 旋转
        /// </summary>
        public UnityEngine.Vector3 rotation;
        /// <summary>
        /// 缩放
        /// </summary>
        public UnityEngine.Vector3 scale;
    }

    public class GiftItemDataSet {
        /// <summary>
        /// Must be loaded by Json2Instance before the add, lookup or save methods use it.
        /// </summary>
        public static GiftItemData itemDataList;
        private static string jsonFile = "/GiftItem.json";

        public static void AddGiftItemData(GiftItemData itemData) {
            foreach (GiftItem item in itemData.data) {
                // An item whose giftType matches an existing one replaces it and moves to the end
                // of the list; for example, A,B plus a new B gives A,B'.
                GiftItem oldItem = itemDataList.data.Find((giftItem) => { return giftItem.giftType.Equals(item.giftType); });
                if (oldItem == null) {
                    itemDataList.data.Add(item);
                } else {
                    itemDataList.data.Remove(oldItem);
                    itemDataList.data.Add(item);
                }
            }
        }

        public static GiftItem GetGiftItem(GiftType giftType) {
            return itemDataList.data.Find((giftItem) => { return giftItem.giftType.Equals(giftType); });
        }

        /// <summary>
        /// Returns the first item with that assetId, or null if none matches.
        /// </summary>
        public static GiftItem GetGiftItem(int assetId) {
            return itemDataList.data.Find((giftItem) => { return giftItem.assetId.Equals(assetId); });
        }

        public static void Json2Instance() {
            itemDataList = GiftItemData.Json2Instance(FilePath.DataPath + jsonFile);
        }

        /// <summary>
        /// Write failures are logged, not thrown, so callers cannot tell that the file was not
        /// updated.
        /// </summary>
        public static void Instance2Json() {
            try {
                string json = UnityEngine.JsonUtility.ToJson(itemDataList, true);
                System.IO.File.WriteAllText(FilePath.DataPath + jsonFile,
                           json, System.Text.Encoding.UTF8);
            } catch (System.Exception e) {
                UnityEngine.Debug.LogError(e.ToString());
            }
        }
    }
}

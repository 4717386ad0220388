/*
 * Holds the client counter, which starts at 1 and rises by one per AutoIncrease call.
 */
using LitJson;
using UnityEngine;

namespace BI
{
    public class BIDataItem
    {
        public int biClientIncreaseId;

        public BIDataItem()
        {
            biClientIncreaseId = 1;
        }

        public void AutoIncrease()
        {
            biClientIncreaseId++;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JYCommon
{
    /// <summary>
    /// 时间记录器数据
    /// </summary>
    public struct TimeRecordData
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public int Id { get; internal set; }

        /// <summary>
        /// 业务Key
        /// </summary>
        public string Key { get; internal set; }

        /// <summary>
        /// 处理业务开始时间
        /// </summary>
        public DateTime StartTime { get; internal set; }

        /// <summary>
        /// 一个业务处理完成的时间
        /// </summary>
        public DateTime StopTime { get; internal set; }

        /// <summary>
        /// 一个业务处理完成所使用的时间
        /// </summary>
        public TimeSpan TimeUsed
        {
            get
            {
                return this.StopTime - this.StartTime;
            }
        }
    }

    /// <summary>
    /// Records start and stop times per key. Completed records are grouped by key in the order Stop
    /// was called.
    /// </summary>
    public class TimeRecorder : ITimeRecorder
    {
        private static int s_Id = 0;

        private Dictionary<string, IList<TimeRecordData>> m_DoneDataDict = new Dictionary<string, IList<TimeRecordData>>();
        private Dictionary<int, TimeRecordData> m_OngoingDataDict = new Dictionary<int, TimeRecordData>();

        public IEnumerable<string> Keys
        {
            get
            {
                return m_DoneDataDict.Keys;
            }
        }

        private static int GetNextId()
        {
            // Ids come from a static counter and are unique across all instances; the counter is
            // not thread-safe.
            return ++s_Id;
        }

        /// <summary>
        /// 清空所有类型的时间记录数据。
        /// </summary>
        public void Clear()
        {
            m_DoneDataDict.Clear();
            m_OngoingDataDict.Clear();
        }

        /// <summary>
        /// 获取某业务所有已统计的时间记录数据（使用开始时间排序）
        /// </summary>
        /// <param name="key">业务的Key</param>
        /// <returns>某业务所有已统计的时间记录数据（使用开始时间排序）</returns>
        /// 使用时通过foreach遍历
        public ReadOnlyCollection<TimeRecordData> GetDataList(string key)
        {
            IList<TimeRecordData> list;
            m_DoneDataDict.TryGetValue(key, out list);
            // Unknown keys give an empty list. The read-only view is live, so later Stops on that
            // key appear in it.
            return ((list as List<TimeRecordData>) ?? new List<TimeRecordData>()).AsReadOnly();
        }

        /// <summary>
        /// 开始一个业务的时间统计，返回唯一标识本次业务的记录Id
        /// </summary>
        /// <param name="key">业务Key</param>
        /// <returns>记录Id，唯一标识本次业务</returns>
        public int Start(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Cannot be empty.", "key");
            }

            int id = GetNextId();

            m_OngoingDataDict.Add(id, new TimeRecordData()
            {
                Id = id,
                Key = key,
                StartTime = DateTime.Now
            });

            return id;
        }

        /// <summary>
        /// 结束一次业务统计
        /// </summary>
        /// <param name="id"></param>
        /// <returns>true:成功；false:不成功</returns>
        public bool Stop(int id)
        {
            TimeRecordData data;
            // Unknown ids, or ids that were already cleared, return false.
            if (!m_OngoingDataDict.TryGetValue(id, out data))
            {
                return false;
            }

            // The record is a struct, so this sets StopTime on a copy; the ongoing entry is then
            // removed, so a second Stop returns false.
            data.StopTime = DateTime.Now;
            m_OngoingDataDict.Remove(id);

            EnsureDoneDataListForKey(data.Key).Add(data);
            return true;
        }

        private IList<TimeRecordData> EnsureDoneDataListForKey(string key)
        {
            IList<TimeRecordData> result;
            if (!m_DoneDataDict.TryGetValue(key, out result))//Faster than ContainsKey and direct assignment
            {
                result = new List<TimeRecordData>();
                m_DoneDataDict[key] = result;
            }

            return result;
        }
    }
}

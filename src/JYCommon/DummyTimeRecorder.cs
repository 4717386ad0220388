using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JYCommon
{
    /// <summary>
    /// 时间记录器（空实现）
    /// </summary>
    public class DummyTimeRecorder : ITimeRecorder
    {
        /// <summary>
        /// 所有时间记录业务的键。
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// 清空所有类型的时间记录数据。
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// 获取某业务所有已统计的时间记录数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ReadOnlyCollection<TimeRecordData> GetDataList(string key)
        {
            return new List<TimeRecordData>().AsReadOnly();
        }

        /// <summary>
        /// 开始一个业务的时间统计，返回唯一标识本次业务的记录Id
        /// </summary>
        /// <param name="key">业务Key</param>
        /// <returns></returns>
        public int Start(string key)
        {
            // Returns 0 as the id; Stop ignores it and always returns false.
            return 0;
        }

        /// <summary>
        /// 结束一个业务的时间统计
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Stop(int id)
        {
            return false;
        }
    }
}

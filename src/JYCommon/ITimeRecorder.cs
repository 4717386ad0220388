using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JYCommon
{
    /// <summary>
    /// 时间记录器
    /// </summary>
    public interface ITimeRecorder
    {
        /// <summary>
        /// 所有时间记录业务的键。
        /// </summary>
        IEnumerable<string> Keys { get; }

        /// <summary>
        /// 开始一个业务的时间统计，返回唯一标识本次业务的记录Id
        /// </summary>
        int Start(string key);

        /// <summary>
        /// 结束一个业务的时间统计
        /// </summary>
        bool Stop(int id);

        /// <summary>
        /// 获取某业务所有已统计的时间记录数据
        /// </summary>
        ReadOnlyCollection<TimeRecordData> GetDataList(string key);

        /// <summary>
        /// 清空所有类型的时间记录数据。
        /// </summary>
        void Clear();
    }
}

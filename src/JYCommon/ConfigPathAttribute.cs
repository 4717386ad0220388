/*
 * Marker attribute that carries no data; its constructor takes no path.
 */
using System;

namespace JYCommon
{
    /// <summary>
    /// 加载配置表的路径
    /// </summary>
    public class ConfigPathAttribute : Attribute
    {
        public ConfigPathAttribute() { }
    }
}

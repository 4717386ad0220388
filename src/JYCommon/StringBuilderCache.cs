using System.Text;

namespace JYCommon
{
    /// <summary>
    /// StringBuilder 工具类
    /// </summary>
    public static class StringBuilderCache
    {
        /// <summary>
        /// Only builders with a capacity of 360 or less are cached, so one large string cannot pin
        /// a big buffer.
        /// </summary>
        private const int MAX_BUILDER_SIZE = 360;

        /// <summary>
        /// Each thread has its own cached builder, so no locking is needed.
        /// </summary>
        [System.ThreadStaticAttribute]
        private static StringBuilder CachedInstance;

        /// <summary>
        /// 获取字符串缓存工具
        /// </summary>
        /// <param name="capacity">缓存容量</param>
        /// <returns></returns>
        public static StringBuilder Acquire(int capacity = 256 /* StringBuilder.DefaultCapacity */)
        {
            if (capacity <= MAX_BUILDER_SIZE)
            {
                StringBuilder sb = StringBuilderCache.CachedInstance;

                // Avoid stringbuilder block fragmentation by getting a new StringBuilder
                // when the requested size is larger than the current capacity
                if (sb != null && capacity <= sb.Capacity)
                {
                    // The cache is cleared while the builder is lent out, so a second Acquire
                    // cannot get the same instance.
                    StringBuilderCache.CachedInstance = null;
                    sb.Length = 0;
                    return sb;
                }
            }
            return new StringBuilder(capacity);
        }

        /// <summary>
        /// 释放字符串缓存工具
        /// </summary>
        /// <param name="sb"></param>
        public static void Release(StringBuilder sb)
        {
            // Release keeps only one builder per thread; releasing another one replaces it.
            if (sb.Capacity <= MAX_BUILDER_SIZE)
            {
                CachedInstance = sb;
            }
        }

        /// <summary>
        /// 获取String之后释放stringBuilder
        /// </summary>
        /// <param name="sb"></param>
        /// <returns></returns>
        public static string GetStringAndRelease(StringBuilder sb)
        {
            string result = sb.ToString();
            Release(sb);
            return result;
        }
    }
}

using System;

namespace CommonData
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static class Function
    {
        /// <summary>
        /// sql字符串中的单引号转义
        /// </summary>
        /// <param name="s">字符串</param>
        public static string Quote(string s)
        {
            return s.Replace("'", "''");
        }

        /// <summary>
        /// 转为整数，不是数字时为0
        /// </summary>
        /// <param name="s">字符串</param>
        public static int toInt32(string s)
        {
            int value;
            return int.TryParse(s, out value) ? value : 0;
        }

        /// <summary>
        /// 字节数组是否为空
        /// </summary>
        /// <param name="b">字节数组</param>
        public static bool isEmpty(byte[] b)
        {
            return b == null || b.Length == 0;
        }
    }
}

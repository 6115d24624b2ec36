/*
 * Keeps one string per DataTable column, looked up without regard to case. It turns these strings
 * into N'...' literals for SQL text built by concatenation: quotes are doubled through
 * Function.Quote, and GetNullSqlParam writes NULL for a missing or empty value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CommonData
{
    /// <summary>
    /// 工作参数对象<br/>
    /// 参数名是数据表的列名，不区分大小写
    /// </summary>
    public class WorkParameters
    {
        private readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="table">参数表</param>
        /// <param name="firstRow">true：取第一行的值；false：每列所有行的值用','连接</param>
        public WorkParameters(DataTable table, bool firstRow)
        {
            foreach (DataColumn column in table.Columns)
            {
                IEnumerable<DataRow> rows = table.Rows.Cast<DataRow>();
                if (firstRow)
                    rows = rows.Take(1);
                // Null and DBNull cells become empty strings. With rows A and B and firstRow
                // false, a column gives "A,B", and a table with no rows gives "" for every column.
                Values[column.ColumnName] = string.Join(",", rows.Select(row => Convert.ToString(row[column])));
            }
        }

        /// <summary>
        /// 是否有此参数（值可以为空）
        /// </summary>
        /// <param name="name">参数名</param>
        public bool Contains(string name)
        {
            return Values.ContainsKey(name);
        }

        /// <summary>
        /// 参数值，没有此参数时为null
        /// </summary>
        /// <param name="name">参数名</param>
        public string GetParam(string name)
        {
            string value;
            return Values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// 参数值的sql写法：N'...'
        /// </summary>
        /// <param name="name">参数名</param>
        public string GetSqlParam(string name)
        {
            return "N'" + Function.Quote(GetParam(name) ?? string.Empty) + "'";
        }

        /// <summary>
        /// 参数值的sql写法，值为空时为NULL
        /// </summary>
        /// <param name="name">参数名</param>
        public string GetNullSqlParam(string name)
        {
            return string.IsNullOrEmpty(GetParam(name)) ? "NULL" : GetSqlParam(name);
        }
    }
}

/*
 * Reads and writes rows of the DAssemblyLineImport table, which holds plan numbers per product,
 * line, work date and shift, and also reads the shift and product lookup tables. Every statement
 * is built as SQL text in a StringBuilder. The queries and the two batch methods run at once
 * through the DBManager that the connection-string constructor sets up, while _Add, _Update and
 * _Delete only return their text. Removal never deletes a row: it sets ValidFlag to 0, and the
 * parameterised GetList hides those rows because it always filters on ValidFlag=1. AddAndUpdate
 * replaces a product, line and date range by invalidating it and inserting fresh rows in one
 * command.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using CommonData;

namespace BusinessDao
{
    /// <summary>
    /// DAssemblyLineImport
    /// </summary>
    public class DAssemblyLineImport:BaseDao
    {
        /// <summary>
        /// This constructor assigns no DBManager, so methods that execute SQL rely on it having
        /// been set some other way.
        /// </summary>
        public DAssemblyLineImport()
        {
        }

        public DAssemblyLineImport(string SqlConnectStr)
        {
            // Every executing method in this class goes through this manager.
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetList(string sql)
        {
            // Returns every column of the table with the caller's text appended unchanged after
            // the FROM clause, so that text must be a complete SQL tail such as a WHERE and an
            // ORDER BY. An empty string returns all rows, including those with ValidFlag 0.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ProductID] ");
            sb.AppendLine(" ,[ProductName] ");
            sb.AppendLine(" ,[Line] ");
            sb.AppendLine(" ,[WorkDate] ");
            sb.AppendLine(" ,[ShiftNum] ");
            sb.AppendLine(" ,[PlanNum] ");
            sb.AppendLine(" ,[Memo] ");
            sb.AppendLine(" ,[ValidFlag] ");
            sb.AppendLine(" ,[CreateTime] ");
            sb.AppendLine(" ,[CreateUser] ");
            sb.AppendLine(" ,[UpdateTime] ");
            sb.AppendLine(" ,[UpdateUser] ");
            sb.AppendLine(" FROM [dbo].[DAssemblyLineImport]");
            sb.AppendLine(sql);
            return DBManager.ExecuteDataSet(sb.ToString());
        }

        public DataSet GetList(WorkParameters param)
        {
            // Unlike the raw overload, this one always keeps ValidFlag=1, so soft-deleted rows
            // never appear. Each optional key that is present adds one AND condition, and absent
            // keys add nothing.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ProductID] ");
            sb.AppendLine(" ,[ProductName] ");
            sb.AppendLine(" ,[Line] ");
            sb.AppendLine(" ,[WorkDate] ");
            sb.AppendLine(" ,[ShiftNum] ");
            sb.AppendLine(" ,[PlanNum] ");
            sb.AppendLine(" ,[Memo] ");
            sb.AppendLine(" ,[ValidFlag] ");
            sb.AppendLine(" ,[CreateTime] ");
            sb.AppendLine(" ,[CreateUser] ");
            sb.AppendLine(" ,[UpdateTime] ");
            sb.AppendLine(" ,[UpdateUser] ");
            sb.AppendLine(" FROM [dbo].[DAssemblyLineImport] ");
            sb.AppendLine(" WHERE ValidFlag=1 ");

            // GetSqlParam's result is spliced in as the whole right-hand operand, so it has to
            // come back as a complete SQL literal.
            if (param.Contains("GUID")) sb.AppendLine(" AND [GUID]=" + param.GetSqlParam("GUID"));
            if (param.Contains("ProductID")) sb.AppendLine(" AND [ProductID]=" + param.GetSqlParam("ProductID"));
            // ProductName is a prefix match: the raw value goes through Function.Quote and is
            // wrapped in N'...%', so AB matches ABC and AB-1 but not XAB.
            if (param.Contains("ProductName")) sb.AppendLine(" AND [ProductName] like N'" + Function.Quote(param.GetParam("ProductName")) + "%'");
            // BeginDate and EndDate are both inclusive bounds on WorkDate, and either can be given
            // alone for an open-ended range.
            if (param.Contains("BeginDate")) sb.AppendLine(" AND [WorkDate] >=" + param.GetSqlParam("BeginDate"));
            if (param.Contains("EndDate")) sb.AppendLine(" AND [WorkDate] <=" + param.GetSqlParam("EndDate"));
            if (param.Contains("Line")) sb.AppendLine(" AND [Line] =" + param.GetSqlParam("Line"));
            if (param.Contains("SortColumn"))
            {
                // ORDER BY has to be the last clause, so it comes after every filter. The column
                // goes through SortColumnName inside brackets, and the direction is reduced to asc
                // or desc.
                sb.Append(" ORDER BY [" + SortColumnName(param.GetParam("SortColumn")) + "] " + SortDirection(param.GetParam("SortType")));
            }
            return DBManager.ExecuteDataSet(sb.ToString());
        }

        //增
        public override string _Add(WorkParameters Param)
        {
            // Returns the INSERT text without executing it. Every listed key is read whether or
            // not it is present. GUID, ValidFlag, CreateTime and UpdateTime are not written here,
            // so they take whatever the table supplies.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" INSERT INTO [dbo].[DAssemblyLineImport] ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" [ProductID] ");
            sb.AppendLine(" ,[ProductName] ");
            sb.AppendLine(" ,[Line] ");
            sb.AppendLine(" ,[WorkDate] ");
            sb.AppendLine(" ,[ShiftNum] ");
            sb.AppendLine(" ,[PlanNum] ");
            sb.AppendLine(" ,[Memo] ");
            sb.AppendLine(" ,[CreateUser] ");
            sb.AppendLine(" ,[UpdateUser] ");
            sb.AppendLine(" ) ");
            sb.AppendLine(" VALUES ");
            sb.AppendLine(" ( ");
            sb.AppendLine(" " + Param.GetSqlParam("ProductID"));
            sb.AppendLine(" ," + Param.GetSqlParam("ProductName"));
            sb.AppendLine(" ," + Param.GetSqlParam("Line"));
            sb.AppendLine(" ," + Param.GetSqlParam("WorkDate"));
            sb.AppendLine(" ," + Param.GetSqlParam("ShiftNum"));
            sb.AppendLine(" ," + Param.GetSqlParam("PlanNum"));
            sb.AppendLine(" ," + Param.GetSqlParam("Memo"));
            sb.AppendLine(" ," + Param.GetSqlParam("CreateUser"));
            sb.AppendLine(" ," + Param.GetSqlParam("UpdateUser"));
            sb.AppendLine(" ) ");
            return sb.ToString();
        }

        //改
        public override string _Update(WorkParameters Param)
        {
            // Returns UPDATE text without executing it. UpdateTime is always assigned first, so
            // the SET list is never empty and every optional assignment can start with a comma.
            // With only GUID given, the statement just refreshes UpdateTime. CreateUser cannot be
            // changed here.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [dbo].[DAssemblyLineImport]");
            sb.AppendLine(" SET ");
            sb.AppendLine(" [UpdateTime] = getdate()");
            if (Param.Contains("ProductID")) sb.AppendLine(",[ProductID] = " + Param.GetSqlParam("ProductID"));
            if (Param.Contains("ProductName")) sb.AppendLine(",[ProductName] = " + Param.GetSqlParam("ProductName"));
            if (Param.Contains("Line")) sb.AppendLine(",[Line] = " + Param.GetSqlParam("Line"));
            if (Param.Contains("WorkDate")) sb.AppendLine(",[WorkDate] = " + Param.GetSqlParam("WorkDate"));
            if (Param.Contains("ShiftNum")) sb.AppendLine(",[ShiftNum] = " + Param.GetSqlParam("ShiftNum"));
            if (Param.Contains("PlanNum")) sb.AppendLine(",[PlanNum] = " + Param.GetSqlParam("PlanNum"));
            if (Param.Contains("Memo")) sb.AppendLine(",[Memo] = " + Param.GetSqlParam("Memo"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(",[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));


            sb.AppendLine(" WHERE ");
            // GUID is converted to nvarchar(40) so it can be compared with the string literal from
            // GetSqlParam; a GUID that matches no row updates nothing.
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return sb.ToString();
        }

        //删
        public override string _Delete(WorkParameters Param)
        {
            // Soft delete: returns text that sets ValidFlag to 0 for one GUID. The row stays in
            // the table, but the parameterised GetList then filters it out.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [dbo].[DAssemblyLineImport]");
            sb.AppendLine(" SET ");
            sb.AppendLine(" [ValidFlag] = 0");
            sb.AppendLine(" ,[UpdateTime] = getdate() ");
            sb.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            sb.AppendLine(" WHERE ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return sb.ToString();
        }
        //作废
        public void DeleteBatch(DataTable param)
        {
            // Only the first row of the table is read, as a set of named values. UpdateUser,
            // BeginDate, EndDate, ProductID and Line must all exist as columns, and an empty table
            // throws before any SQL runs.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [dbo].[DAssemblyLineImport]");
            sb.AppendLine(" SET ");
            sb.AppendLine(" [ValidFlag] = 0");
            sb.AppendLine(" ,[UpdateTime] = getdate() ");
            // Each value becomes a quoted literal after its single quotes are doubled, so a value
            // 5'A is written as '5''A'.
            sb.AppendLine(" ,[UpdateUser] = '" + param.Rows[0]["UpdateUser"].ToString().Replace("'", "''") + "'");
            // The WorkDate bounds are inclusive and all four conditions must hold, so other
            // products or lines in the same range stay untouched. Rows already at ValidFlag 0 also
            // match and get their UpdateTime refreshed.
            sb.AppendLine(" WHERE WorkDate>='" + param.Rows[0]["BeginDate"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND WorkDate<='" + param.Rows[0]["EndDate"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND ProductID='" + param.Rows[0]["ProductID"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND Line='" + param.Rows[0]["Line"].ToString().Replace("'", "''") + "'");

            // Executes immediately, unlike _Delete, which only returns text.
            DBManager.ExecuteNonQuery(sb.ToString());
        }

        /// <summary>
        /// 班次信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetShift()
        {
            // Lists every row of tb_shift with no filter; shiftNum is right-trimmed so trailing
            // spaces are removed from the returned value.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT ");
            sb.AppendLine(" [shiftNo] ");
            sb.AppendLine(" ,rtrim(shiftNum) as shiftNum");
            sb.AppendLine(" ,[shiftIllm]");
            sb.AppendLine(" ,[shiftTime]");
            sb.AppendLine(" ,[BeginTime]");
            sb.AppendLine(" ,[EndTime]");
            sb.AppendLine(" FROM ");
            sb.AppendLine(" [dbo].[tb_shift]");
            return DBManager.ExecuteDataSet(sb.ToString());

        }
        /// <summary>
        /// 型号信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetProduct()
        {
            StringBuilder sb = new StringBuilder();
            // DISTINCT collapses rows that repeat the same part number and trimmed names, but a
            // part number stored with two different names still yields two rows.
            sb.AppendLine("SELECT distinct allPartNum,engName=rtrim(engName),chnName=rtrim(chnName) FROM tb_productInformation ORDER BY allPartNum");
            return DBManager.ExecuteDataSet(sb.ToString());

        }

        //插入
        public void AddAndUpdate(DataTable param,DataTable dtval)
        {
            // Builds a single batch. It starts with the same range invalidation as DeleteBatch,
            // driven by the first row of param, and then adds one INSERT per row of dtval.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" UPDATE [dbo].[DAssemblyLineImport]");
            sb.AppendLine(" SET ");
            sb.AppendLine(" [ValidFlag] = 0");
            sb.AppendLine(" ,[UpdateTime] = getdate() ");
            sb.AppendLine(" ,[UpdateUser] = '" + param.Rows[0]["UpdateUser"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" WHERE WorkDate>='" + param.Rows[0]["BeginDate"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND WorkDate<='" + param.Rows[0]["EndDate"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND ProductID='" + param.Rows[0]["ProductID"].ToString().Replace("'", "''") + "'");
            sb.AppendLine(" AND Line='" + param.Rows[0]["Line"].ToString().Replace("'", "''") + "'");

            // The UPDATE comes before the INSERTs so the new rows, which would match the same
            // filter, are not invalidated right after being written. With 3 rows in dtval the
            // batch holds one UPDATE and three INSERTs; an empty dtval only invalidates.
            foreach (DataRow dr in dtval.Rows)
            {
                sb.AppendLine(" INSERT INTO [dbo].[DAssemblyLineImport] ");
                sb.AppendLine(" ( ");
                sb.AppendLine(" [ProductID] ");
                sb.AppendLine(" ,[ProductName] ");
                sb.AppendLine(" ,[Line] ");
                sb.AppendLine(" ,[WorkDate] ");
                sb.AppendLine(" ,[ShiftNum] ");
                sb.AppendLine(" ,[PlanNum] ");
                sb.AppendLine(" ,[Memo] ");
                sb.AppendLine(" ,[CreateUser] ");
                sb.AppendLine(" ,[UpdateUser] ");
                sb.AppendLine(" ) ");
                sb.AppendLine(" VALUES ");
                sb.AppendLine(" ( ");
                // Every value, including PlanNum and WorkDate, is written as a quoted string
                // literal built from DataRow ToString, which leaves conversion to the column type
                // to the database. A DBNull value becomes an empty string.
                sb.AppendLine(" '" + dr["ProductID"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["ProductName"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["Line"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["WorkDate"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["ShiftNum"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["PlanNum"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["Memo"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["UpdateUser"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ,'" + dr["UpdateUser"].ToString().Replace("'", "''") + "'");
                sb.AppendLine(" ) ");
            }
            // The whole batch is sent to the database in one ExecuteNonQuery call.
            DBManager.ExecuteNonQuery(sb.ToString());
        }

        private static string SortColumnName(string column)
        {
            // Doubles any closing bracket so the name stays inside the [ ] the caller adds: a]b
            // becomes a]]b. A null column yields an empty name, which gives ORDER BY [].
            return column == null ? "" : column.Replace("]", "]]");
        }

        private static string SortDirection(string sortType)
        {
            // Only desc gives descending order, matched in any case and after trimming surrounding
            // spaces, so " DESC " becomes desc. Null, empty or any other text falls back to asc,
            // so descending becomes asc.
            string direction = sortType == null ? "" : sortType.Trim();
            return direction.Equals("desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
        }

    }
}

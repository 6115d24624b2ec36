/*
 * Builds and runs T-SQL text for the MSequence table, with the same layout as the other Dao
 * classes derived from BaseDao. GetList overloads query through DBManager, which the
 * connection-string constructor assigns. _Add, _Update and _Delete return statement text without
 * running it. Queries return only rows with ValidFlag 1, and deleting sets ValidFlag to 0. Rows
 * can be filtered by LineID.
 */
using System;
using CommonData;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace BusinessDao
{
    /// <summary>
    /// 工序Dao
    /// </summary>
    public class MSequence : BaseDao
    {

        /// <summary>
        /// Does not assign DBManager, so GetList depends on it being set some other way first.
        /// </summary>
        public MSequence()
        { }

        public MSequence(string SqlConnectStr)
        {
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        #region 字典表操作
        /// <summary>
        /// 将SQL查询结果转为DataSet
        /// </summary>
        /// <param name="sql">附加的查询条件</param>
        /// <returns></returns>
        public DataSet GetList(string sql)
        {
            // The caller's sql goes right after the ValidFlag filter, so it must start with AND.
            // No ORDER BY is added, so any sorting has to come in that text.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[SequenceNumber] ");
            strSql.AppendLine(" ,[SequenceName] ");
            strSql.AppendLine(" ,[CreateTime]");
            strSql.AppendLine(" ,[CreateUser]");
            strSql.AppendLine(" ,[UpdateTime]");
            strSql.AppendLine(" ,[UpdateUser]");
            strSql.AppendLine(" ,[LineID]");
            strSql.AppendLine(" FROM [dbo].[MSequence] WHERE ValidFlag=1 ");
            strSql.AppendLine(sql);
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 将SQL查询结果转为DataSet
        /// </summary>
        /// <param name="Param">查询参数</param>
        /// <returns></returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[SequenceNumber] ");
            strSql.AppendLine(" ,[SequenceName] ");
            strSql.AppendLine(" ,[CreateTime]");
            strSql.AppendLine(" ,[CreateUser]");
            strSql.AppendLine(" ,[UpdateTime]");
            strSql.AppendLine(" ,[UpdateUser]");
            strSql.AppendLine(" ,[LineID]");
            strSql.AppendLine(" FROM [dbo].[MSequence] WHERE ValidFlag=1");
            if (Param.Contains("GUID")) strSql.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            // LineID narrows the result to one line, and it can be combined with the GUID filter.
            if (Param.Contains("LineID")) strSql.AppendLine(" AND [LineID] =" + Param.GetSqlParam("LineID"));
            if (Param.Contains("SortColumn"))
            {
                // Doubling ']' keeps the column name inside its brackets. SortType is kept only
                // when it is ASC or DESC after trimming and upper-casing.
                string sortColumn = (Param.GetParam("SortColumn") ?? "").Replace("]", "]]");
                string sortType = (Param.GetParam("SortType") ?? "").Trim().ToUpper();
                if (sortType != "ASC" && sortType != "DESC") sortType = "";
                strSql.Append(" order by [" + sortColumn + "] " + sortType);
            }
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="Param"></param>
        public override string _Add(WorkParameters Param)
        {
            // The column list and the VALUES list must stay aligned. SequenceName is the only
            // value built with GetNullSqlParam; the rest use GetSqlParam.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" INSERT INTO [MSequence] ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" [SequenceNumber] ");
            strSql.AppendLine(" ,[SequenceName] ");
            strSql.AppendLine(" ,[CreateUser]");
            strSql.AppendLine(" ,[UpdateUser]");
            strSql.AppendLine(" ,[LineID]");
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" ,[GUID] ");
            }
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" " + Param.GetSqlParam("SequenceNumber"));
            strSql.AppendLine(" , " + Param.GetNullSqlParam("SequenceName"));
            strSql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            strSql.AppendLine(" , " + Param.GetSqlParam("UpdateUser"));
            strSql.AppendLine(" , " + Param.GetSqlParam("LineID"));
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" , " + Param.GetSqlParam("GUID"));
            }
            strSql.AppendLine(" ) ");
            return strSql.ToString();
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="Param"></param>
        public override string _Update(WorkParameters Param)
        {
            // GUID is required for the WHERE clause. The no-op GUID assignment lets each optional
            // column start with a comma, and UpdateTime is always refreshed.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" UPDATE [MSequence] ");
            strSql.AppendLine(" SET  ");
            strSql.AppendLine(" [GUID] =  [GUID] ");
            strSql.AppendLine(" ,[UpdateTime]= getdate()");
            if (Param.Contains("SequenceName")) strSql.AppendLine(" ,[SequenceName] =  " + Param.GetSqlParam("SequenceName"));
            if (Param.Contains("SequenceNumber")) strSql.AppendLine(" ,[SequenceNumber] =  " + Param.GetSqlParam("SequenceNumber"));
            if (Param.Contains("UpdateUser")) strSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
            if (Param.Contains("LineID")) strSql.AppendLine(" ,[LineID] = " + Param.GetSqlParam("LineID"));
            strSql.AppendLine(" WHERE  ");
            strSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return strSql.ToString();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Param"></param>
        public override string _Delete(WorkParameters Param)
        {
            // A comma-separated GUID list produces one soft-delete UPDATE per id, all in one
            // returned batch.
            string[] guids = Param.GetParam("GUID").Split(',');
            StringBuilder strSql = new StringBuilder();
            foreach (string guid in guids)
            {
            strSql.AppendLine(" UPDATE [MSequence] ");
            strSql.AppendLine(" SET ValidFlag=0");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + Function.Quote(guid) + "'");
            }
            return strSql.ToString();
        }
        #endregion
    }
}

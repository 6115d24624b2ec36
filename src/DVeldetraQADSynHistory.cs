/*
 * Reads and writes DVeldetraQADSynHistory, which records synchronization runs with their date,
 * type and file directory. Both GetList overloads select the same columns and run at once through
 * DBManager: one appends caller text after the FROM clause, and the other builds a GUID filter and
 * ordering from a WorkParameters. GetFileCount counts the current month's rows for one SynType and
 * adds one to give the next sequence number. _Add returns INSERT text that stamps SynDate with the
 * server time, so a row added after GetFileCount is counted by the next call in the same month.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommonData;
namespace BusinessDao
{
    /// <summary>
    /// 同步历史
    /// </summary>
    public class DVeldetraQADSynHistory : BaseDao
    {
        public DVeldetraQADSynHistory() 
        {
  
        }

        public DVeldetraQADSynHistory(string SqlConnectStr)
        { 

        
            DBManager=new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 获取同步历史
        /// </summary>
        public DataSet GetList(string sql)
        {
           
          
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[SynDate] ");
            strSql.AppendLine(" ,[SynType] ");
            strSql.AppendLine(" ,[SynFileDir] ");

            strSql.AppendLine(" ,[CreateTime] ");
            strSql.AppendLine(" ,[CreateUser] ");
            strSql.AppendLine(" ,[UpdateTime] ");
            strSql.AppendLine(" ,[UpdateUser] ");
            strSql.AppendLine(" FROM [dbo].[DVeldetraQADSynHistory] ");
            
            // The string is appended as-is right after FROM with no WHERE of its own, so it must
            // supply its own WHERE, JOIN or ORDER BY text.
            strSql.AppendLine(sql);


            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 获取同步历史
        /// </summary>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[SynDate] ");
            strSql.AppendLine(" ,[SynType] ");
            strSql.AppendLine(" ,[SynFileDir] ");

            strSql.AppendLine(" ,[CreateTime] ");
            strSql.AppendLine(" ,[CreateUser] ");
            strSql.AppendLine(" ,[UpdateTime] ");
            strSql.AppendLine(" ,[UpdateUser] ");
            strSql.AppendLine(" FROM [dbo].[DVeldetraQADSynHistory] ");

            // "where 1=1" lets the optional filter below begin with "and".
            strSql.AppendLine(" where 1=1 ");


            if (Param.Contains("GUID"))
                strSql.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));





            if (Param.Contains("SortColumn"))
            {
                // The sort column is put inside brackets with each "]" doubled, so a]b becomes
                // [a]]b]. The direction is desc only when SortType, after trimming, equals "desc"
                // in any case; for example " DESC " gives desc, while "descending" or a missing
                // SortType gives asc.
                strSql.Append(" order by [" + (Param.GetParam("SortColumn") ?? "").Replace("]", "]]") + "] " + ("desc".Equals((Param.GetParam("SortType") ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }


            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 获取序号
        /// </summary>
        public int GetFileCount(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT  ");
            // The result is the row count plus one: four matching rows this month return 5, and
            // none return 1.
            strSql.AppendLine(" count(1)+1 ");
            strSql.AppendLine(" FROM [dbo].[DVeldetraQADSynHistory] ");

            strSql.AppendLine(" where 1=1 ");
            // datediff by month from now to SynDate is 0 only within the current calendar month. A
            // row from the same month a year earlier differs by 12 and is left out.
            strSql.AppendLine(" and datediff(month,getdate(),[SynDate])=0 ");
            strSql.AppendLine(" and [SynType] = " + Param.GetSqlParam("SynType"));

            // count always yields exactly one row, so Rows[0][0] exists even when no history
            // matches.
            return Convert.ToInt32(DBManager.ExecuteDataSet(strSql.ToString()).Tables[0].Rows[0][0]);
 

           
        }
        /// <summary>
        /// 新增
        /// </summary>
        public override string _Add(WorkParameters Param)
        { 

            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" INSERT INTO [DVeldetraQADSynHistory] ");
            strSql.AppendLine(" ( ");
            // SynDate is always the first column, filled by getdate() at 262, so every optional
            // column after it can take a leading comma.
            strSql.AppendLine("  [SynDate] ");
            if (Param.Contains("SynType"))
                strSql.AppendLine(" , [SynType] ");
            if (Param.Contains("SynFileDir"))
                strSql.AppendLine(" , [SynFileDir] ");

        
            // "User" fills both CreateUser and UpdateUser. These two checks pair with the two at
            // 268 and 270, keeping columns and values aligned.
            if (Param.Contains("User"))
                strSql.AppendLine(" , [CreateUser] ");
            if (Param.Contains("User"))
                strSql.AppendLine(" , [UpdateUser] ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine("  getdate() ");
            if (Param.Contains("SynType"))
                strSql.AppendLine(" , " + Param.GetSqlParam("SynType"));
            if (Param.Contains("SynFileDir"))
                strSql.AppendLine(" , " + Param.GetSqlParam("SynFileDir"));
 
            if (Param.Contains("User"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("User"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            strSql.AppendLine(" ) ");

            return strSql.ToString();
        }
    }
}

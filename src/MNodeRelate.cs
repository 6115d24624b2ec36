/*
 * Manages node-to-parent links in MNodeRelate, where ValidFlag=1 marks a live link and removal
 * sets ValidFlag to 0 instead of deleting the row. The GetList overloads return only live rows and
 * run at once through DBManager. _Add, _Update and _Delete return statement text, while
 * ChangeValidFlag builds and runs its own UPDATE. A row is addressed either by GUID, compared as
 * nvarchar(40) text, or by NodeID, together with ParentNodeID in ChangeValidFlag.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommonData;
namespace BusinessDao
{
    /// <summary>
    /// 节点关系
    /// </summary>
    public class MNodeRelate : BaseDao
    {
        public MNodeRelate() 
        {
  
        }

        public MNodeRelate(string SqlConnectStr)
        { 

        
            DBManager=new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 获取节点关系
        /// </summary>
        public DataSet GetList(string sql)
        {
        
          
            StringBuilder strSql = new StringBuilder();
             
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" * ");
            // select * returns every column, so the result shape follows the table. Rows with
            // ValidFlag other than 1 are never returned.
            strSql.AppendLine(" FROM [dbo].[MNodeRelate] WHERE ValidFlag=1 ");


            // The caller text follows "WHERE ValidFlag=1", so it should begin with "and"
            // conditions or an ORDER BY.
            strSql.AppendLine(sql);

            return DBManager.ExecuteDataSet(strSql.ToString());
        }
        /// <summary>
        /// 获取节点关系
        /// </summary>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" * ");
            strSql.AppendLine(" FROM [dbo].[MNodeRelate] WHERE ValidFlag=1 ");


            if (Param.Contains("GUID"))
                strSql.AppendLine(" and  convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));

            if (Param.Contains("SortColumn"))
            {
                strSql.Append(" order by [" + (Param.GetParam("SortColumn") ?? "").Replace("]", "]]") + "] " + ("desc".Equals((Param.GetParam("SortType") ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }


            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        


        /// <summary>
        /// 新增节点关系
        /// </summary>
        public override string _Add(WorkParameters Param)
        {



            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" INSERT INTO [MNodeRelate] ");
            strSql.AppendLine(" ( ");
            // NodeID, NodeName, ParentNodeID, NodeType and User are written unconditionally.
            // "User" fills both CreateUser and UpdateUser.
            strSql.AppendLine(" [NodeID] ");

            strSql.AppendLine(" ,[NodeName]");
            strSql.AppendLine(" ,[ParentNodeID] ");
            strSql.AppendLine(" , [NodeType] ");
            strSql.AppendLine(" ,[CreateUser]");
            strSql.AppendLine(" ,[UpdateUser]");

            // GUID and Beat are optional. Their checks are repeated at 473 and 477 in the same
            // order so the column list and the value list stay aligned.
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" ,[GUID] ");
            }
            if (Param.Contains("Beat"))
            {
                strSql.AppendLine(",[Beat] ");
            }
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" " + Param.GetSqlParam("NodeID"));

            strSql.AppendLine(" ," + Param.GetSqlParam("NodeName"));
            strSql.AppendLine(" , " + Param.GetSqlParam("ParentNodeID"));
            strSql.AppendLine(" , " + Param.GetSqlParam("NodeType"));
              strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" , " + Param.GetSqlParam("GUID"));
            }
            if (Param.Contains("Beat"))
            {
                strSql.AppendLine(" , " + Param.GetSqlParam("Beat"));
            }
            strSql.AppendLine(" ) ");

            return strSql.ToString();
        }

        /// <summary>
        /// 修改节点关系
        /// </summary>
        public override string _Update(WorkParameters Param)
        {


            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" UPDATE [MNodeRelate] ");
            strSql.AppendLine(" SET  ");
            // UpdateTime is always the first SET item, so every optional item can start with a
            // comma.
            strSql.AppendLine(" [UpdateTime]= getdate()");
            if (Param.Contains("NodeID"))
                strSql.AppendLine(" ,[NodeID] =  " + Param.GetSqlParam("NodeID"));

            if (Param.Contains("ParentNodeID"))
                strSql.AppendLine(" ,[ParentNodeID] = " + Param.GetSqlParam("ParentNodeID"));

            if (Param.Contains("NodeName"))
                strSql.AppendLine(" ,[NodeName] =" + Param.GetSqlParam("NodeName"));

            if (Param.Contains("NodeType"))
                strSql.AppendLine(" ,[NodeType] =" + Param.GetSqlParam("NodeType"));

            if (Param.Contains("ValidFlag"))
                strSql.AppendLine(" ,[ValidFlag] =" + Param.GetSqlParam("ValidFlag"));

            if (Param.Contains("User"))//更新人
                strSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("User"));

            // The row is chosen by GUID when present, otherwise by NodeID. With a GUID, a NodeID
            // key changes that column; without a GUID, NodeID both selects the row and is written
            // back with the same value.
            strSql.AppendLine(" WHERE  ");
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            }
            else
            {
                strSql.AppendLine(" [NodeID] =  " + Param.GetSqlParam("NodeID"));

            }
            return strSql.ToString();
        }


        /// <summary>
        /// 删除节点关系
        /// </summary>
        public override string _Delete(WorkParameters Param)
        {

            StringBuilder strSql = new StringBuilder();

            // GUID holds a comma-separated list. For example, "g1,g2" yields two UPDATE statements
            // in one returned string, separated only by line breaks.
            string[] guids =Param.GetParam("GUID").Split(',');

            foreach(string guid in guids)
            {
                strSql.AppendLine(" UPDATE [MNodeRelate] ");
                strSql.AppendLine(" SET ValidFlag=0");
                strSql.AppendLine(" where ");
                // Each value is wrapped in single quotes with embedded quotes doubled, so O'x
                // becomes 'O''x'. Values are not trimmed, so in "g1, g2" the second GUID keeps its
                // leading space.
                strSql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + guid.Replace("'", "''") + "'");

            }


           
            return  strSql.ToString();
        }

        #region 自定义函数

        /// <summary>
        /// 删除节点关系
        /// </summary>
        public  void ChangeValidFlag(WorkParameters param)
        {

            StringBuilder strSql = new StringBuilder();

           
            // Marks as invalid every link that matches both NodeID and ParentNodeID. Unlike
            // _Delete, it runs at once through ExecuteNonQuery and can record UpdateUser.
            strSql.AppendLine(" UPDATE [MNodeRelate] ");
            strSql.AppendLine(" SET ValidFlag=0");

            if (param.Contains("User"))//更新人
                strSql.AppendLine(" ,[UpdateUser] = " + param.GetSqlParam("User"));
            strSql.AppendLine(" where ");

            // NodeID and ParentNodeID are required here; the second condition sits on its own line
            // starting with "and".
            strSql.AppendLine("NodeID=" + param.GetSqlParam("NodeID"));
            strSql.AppendLine("and ParentNodeID=" + param.GetSqlParam("ParentNodeID"));




            DBManager.ExecuteNonQuery(strSql.ToString());
        }

        #endregion
  
    }
}

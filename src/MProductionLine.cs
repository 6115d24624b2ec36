/*
 * Reads and writes the MProductionLine table: listings of active lines, a query joining lines to
 * their sequences, and the insert, update and soft-delete SQL that the BaseDao overrides return as
 * strings. GetWorkCenter and GetAsset build picker lists for a node in the MNodeRelate tree,
 * marking which work centers or assets are already related to it. Only GetLineAndSequence passes
 * its filter as a SqlParameter; the other methods splice values into the SQL text.
 */
using CommonData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace BusinessDao
{
    public class MProductionLine : BaseDao
    {
        public MProductionLine()
        {

        }

        public MProductionLine(string SqlConnectStr)
        {
            this.DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 获取有效的生产线及其工序，参数中有GUID时只取该生产线
        /// </summary>
        /// <param name="param">参数集</param>
        /// <returns></returns>
        public DataSet GetLineAndSequence(WorkParameters param)
        {
            // The left join keeps every active line: a line with three active sequences yields
            // three rows, and a line with none yields one row whose sequence columns are NULL.
            // Rows are ordered by line number, then by sequence number. The optional GUID filter
            // is bound as @GUID, an nvarchar(40) parameter, and matched against the line key
            // converted to text.
            StringBuilder sbSql = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" convert(nvarchar(40),a.[GUID]) as [GUID] ");
            sbSql.AppendLine(" ,a.[LineNumber] ");
            sbSql.AppendLine(" ,a.[LineName] ");
            sbSql.AppendLine(" ,convert(nvarchar(40),b.[GUID]) as [SequenceID] ");
            sbSql.AppendLine(" ,b.[SequenceNumber] ");
            sbSql.AppendLine(" ,b.[SequenceName] ");
            sbSql.AppendLine(" FROM [dbo].[MProductionLine] as a ");
            sbSql.AppendLine(" left join [dbo].[MSequence] as b ");
            sbSql.AppendLine(" on b.[LineID] = convert(nvarchar(40),a.[GUID]) and b.[ValidFlag] = 1 ");
            sbSql.AppendLine(" WHERE a.[ValidFlag] = 1 ");
            if (param.Contains("GUID"))
            {
                sbSql.AppendLine(" and convert(nvarchar(40),a.[GUID]) = @GUID ");
                parameters.Add(new SqlParameter("@GUID", SqlDbType.NVarChar, 40) { Value = param.GetParam("GUID") });
            }
            sbSql.AppendLine(" order by a.[LineNumber],b.[SequenceNumber] ");
            return this.DBManager.ExecuteDataSet(sbSql.ToString(), parameters.ToArray());
        }

        /// <summary>
        /// 查询生产线列表
        /// </summary>
        /// <param name="sql">查询条件</param>
        /// <returns></returns>
        public System.Data.DataSet GetList(string sql)
        {
            // Returns only active lines. The sql argument is appended unchanged after ValidFlag=1,
            // so it should be empty or start with AND; since no ORDER BY is added here, it may end
            // with one.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" [GUID] ");
            sbSql.AppendLine(" ,[LineNumber] ");
            sbSql.AppendLine(" ,[LineName] ");
            sbSql.AppendLine(" ,[CreateTime]");
            sbSql.AppendLine(" ,[CreateUser]");
            sbSql.AppendLine(" ,[UpdateTime]");
            sbSql.AppendLine(" ,[UpdateUser]");
            sbSql.AppendLine(" FROM [dbo].[MProductionLine] WHERE ValidFlag=1 ");

            sbSql.AppendLine(sql);

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }


        /// <summary>
        /// 获取生产线列表信息
        /// </summary>
        /// <param name="Param">参数集</param>
        /// <returns></returns>
        public System.Data.DataSet GetList(WorkParameters Param)
        {
            // Returns only active lines, optionally narrowed to a single GUID compared as
            // nvarchar(40) text.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" [GUID] ");
            sbSql.AppendLine(" ,[LineNumber] ");
            sbSql.AppendLine(" ,[LineName] ");
            sbSql.AppendLine(" ,[CreateTime]");
            sbSql.AppendLine(" ,[CreateUser]");
            sbSql.AppendLine(" ,[UpdateTime]");
            sbSql.AppendLine(" ,[UpdateUser]");
            sbSql.AppendLine(" FROM [dbo].[MProductionLine] WHERE ValidFlag=1 ");

            if (Param.Contains("GUID"))
                sbSql.AppendLine(" and  convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));

            // Any ] in the column name is doubled to keep it a single bracketed identifier. A
            // SortType other than asc or desc in any letter case, null included, is dropped, which
            // leaves ascending order.
            if (Param.Contains("SortColumn"))
            {
                string sortColumn = (Param.GetParam("SortColumn") ?? string.Empty).Replace("]", "]]");
                string sortType = Param.GetParam("SortType");
                if (!"asc".Equals(sortType, StringComparison.OrdinalIgnoreCase) && !"desc".Equals(sortType, StringComparison.OrdinalIgnoreCase))
                    sortType = string.Empty;
                sbSql.Append(" order by [" + sortColumn + "] " + sortType);
            }

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }

        /// <summary>
        /// 拼接更新（新增时）调用的sql语句
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Add(WorkParameters Param)
        {
            // Returns INSERT text only. GUID is added to both the column list and VALUES only when
            // supplied; otherwise the table default fills it. LineName goes through
            // GetNullSqlParam and the other values through GetSqlParam.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" INSERT INTO [MProductionLine] ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" [LineNumber] ");
            sbSql.AppendLine(" ,[LineName] ");
            sbSql.AppendLine(" ,[CreateUser]");
            sbSql.AppendLine(" ,[UpdateUser]");
            if (Param.Contains("GUID"))
            {
                sbSql.AppendLine(" ,[GUID] ");
            }
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" VALUES ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" " + Param.GetSqlParam("LineNumber"));
            sbSql.AppendLine(" , " + Param.GetNullSqlParam("LineName"));
            sbSql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            sbSql.AppendLine(" , " + Param.GetSqlParam("UpdateUser"));
            if (Param.Contains("GUID"))
            {
                sbSql.AppendLine(" , " + Param.GetSqlParam("GUID"));
            }
            sbSql.AppendLine(" ) ");

            return sbSql.ToString();
        }

        /// <summary>
        /// 拼接更新（修改）时，调用的sql语句
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Update(WorkParameters Param)
        {
            // [GUID] = [GUID] leaves the key unchanged and gives the SET list a first item, so
            // every assignment after it can start with a comma. UpdateTime is always refreshed,
            // while LineName, LineNumber and UpdateUser are written only when present. The row is
            // matched by its GUID as nvarchar(40) text.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" UPDATE [MProductionLine] ");
            sbSql.AppendLine(" SET  ");
            sbSql.AppendLine(" [GUID] =  [GUID] ");
            sbSql.AppendLine(" ,[UpdateTime]= getdate()");

            if (Param.Contains("LineName"))
                sbSql.AppendLine(" ,[LineName] =  " + Param.GetSqlParam("LineName"));

            if (Param.Contains("LineNumber"))
                sbSql.AppendLine(" ,[LineNumber] =  " + Param.GetSqlParam("LineNumber"));

            if (Param.Contains("UpdateUser"))
                sbSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));

            sbSql.AppendLine(" WHERE  ");
            sbSql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return sbSql.ToString();
        }

        /// <summary>
        /// 拼接更新（删除时）调用的sql语句
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Delete(WorkParameters Param)
        {
            // Soft delete: each comma-separated GUID gets its own UPDATE setting ValidFlag=0 in
            // the returned batch, e.g. "a,b" yields two statements.
            StringBuilder sbSql = new StringBuilder();

            string[] ids = Param.GetParam("GUID").Split(',');
            foreach (string item in ids)
            {
                sbSql.AppendLine(" UPDATE [MProductionLine] ");
                sbSql.AppendLine(" SET ValidFlag=0");
                sbSql.AppendLine(" where ");
                sbSql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + Function.Quote(item) + "'");
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// 获取默认工作中心数据集
        /// </summary>
        /// <param name="id">当前节点ID</param>
        /// <returns></returns>
        public DataSet GetWorkCenter(string id)
        {
            // Lists active work centers for node id. Count is the number of active relations
            // placing id under each center; it shows as LightStar when non-zero and BlackStar when
            // 0, and related centers sort first, then by name.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" select ");
            sbSql.AppendLine(" convert(nvarchar(40),t.[GUID]) as [GUID] ");
            sbSql.AppendLine(" ,t.[WorkCenterName] ");
            sbSql.AppendLine(" ,t.[ValidFlag] ");
            sbSql.AppendLine(" ,case t.[Count] ");
            sbSql.AppendLine(" when '0' then 'BlackStar' ");
            sbSql.AppendLine(" else 'LightStar' end as [Icon] ");
            sbSql.AppendLine(" from ( ");
            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" a.[GUID] ");
            sbSql.AppendLine(" ,a.[WorkCenterName] ");
            sbSql.AppendLine(" ,a.[ValidFlag] ");
            sbSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" ParentNodeID=a.[GUID] and [NodeID] = '"+Function.Quote(id)+"' and [ValidFlag] = '1') as [Count] ");
            sbSql.AppendLine(" FROM [dbo].[MWorkCenter] as a ");
            sbSql.AppendLine(" ) as t ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" t.[ValidFlag] = '1' ");
            sbSql.AppendLine(" order by t.[Count] desc,[WorkCenterName] ");

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }

        /// <summary>
        /// 获取默认资产数据集
        /// </summary>
        /// <param name="id">当前节点ID</param>
        /// <returns></returns>
        public DataSet GetAsset(string id)
        {
            // Lists active assets for parent node id. Count is the number of active relations
            // placing the asset under id, and EctCount counts its active relations under any other
            // parent. Only assets with an EctCount of 0 are kept, so an asset already attached
            // elsewhere is hidden. Example: asset A under id gives Count 1 and LightStar; asset B
            // under another node is dropped; unattached asset C gives Count 0 and BlackStar and is
            // listed after A.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" select ");
            sbSql.AppendLine(" convert(nvarchar(40),t.[GUID]) as [GUID] ");
            sbSql.AppendLine(" ,t.[AssetBarcode]");
            sbSql.AppendLine(" ,t.[AssetName] ");
            sbSql.AppendLine(" ,t.[ValidFlag] ");
            sbSql.AppendLine(" ,case t.[Count] ");
            sbSql.AppendLine(" when '0' then 'BlackStar' ");
            sbSql.AppendLine(" else 'LightStar' end as [Icon] ");
            sbSql.AppendLine(" from ( ");
            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" a.[GUID] ");
            sbSql.AppendLine(" ,a.[AssetBarcode]");
            sbSql.AppendLine(" ,a.[AssetName] ");
            sbSql.AppendLine(" ,a.[ValidFlag] ");
            sbSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] = '"+Function.Quote(id)+"' and [ValidFlag] = '1') as [Count] ");
            sbSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate  ");
            sbSql.AppendLine(" where  ");
            sbSql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] <> '"+Function.Quote(id)+"' and [ValidFlag] = '1') as [EctCount]  ");
            sbSql.AppendLine(" FROM [dbo].[DAsset] as a ");
            sbSql.AppendLine(" ) as t ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" t.[ValidFlag] = '1' ");
            sbSql.AppendLine(" and t.[EctCount] =0");
            sbSql.AppendLine(" order by t.[Count] desc,[AssetName] ");

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }
    }
}

/*
 * Builds and runs SQL Server text for the DAsset table. It covers barcode existence checks,
 * filtered and sorted listings, and the insert, update and soft-delete statements that the BaseDao
 * overrides return as strings. Two pickers list active work centers and production lines and mark
 * those an MNodeRelate row already places a given node under. UpdateNodeChange copies a node's
 * position in the MNodeRelate tree onto DAsset rows: for each input table it reads the node's
 * latest relation, resolves its ancestors through GetParentNode, and collects one UPDATE. It then
 * passes the whole list to ExecuteSqlTran in a single call.
 */
using CommonData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BusinessDao
{
    /// <summary>
    /// 资产信息报转数据层
    /// </summary>
    public class DAsset : BaseDao
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DAsset()
        {

        }

        /// <summary>
        /// 带参数构造函数
        /// </summary>
        /// <param name="SqlConnectStr">参数</param>
        public DAsset(string SqlConnectStr)
        {
            // Gives this instance its own DataBaseManager built from the connection string; the
            // parameterless constructor does not touch DBManager here.
            this.DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 判定资产条码唯一性
        /// </summary>
        /// <param name="AssetCode"></param>
        /// <returns></returns>
        public bool Exists(string AssetCode)
        {
            // A null code becomes an empty string before going through Function.Quote and being
            // placed between single quotes. No ValidFlag filter is applied, so a barcode held only
            // by a soft-deleted row (ValidFlag=0) still counts as taken. The method returns true
            // only when the first result table has at least one row.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("SELECT * FROM DAsset WHERE AssetBarcode='" + Function.Quote(AssetCode ?? string.Empty) + "'");
            DataSet ds = this.DBManager.ExecuteDataSet(sbSql.ToString());
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 根据sql查询资产信息集
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public System.Data.DataSet GetList(string sql)
        {
            // Only ValidFlag=1 rows are listed. The sql argument is appended unchanged right after
            // that condition and before the fixed ORDER BY. It must therefore be empty or a
            // condition starting with AND, e.g. " and [AssetType]='1'", and must not carry its own
            // ORDER BY.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" * ");
            sbSql.AppendLine(" FROM [dbo].[DAsset] WHERE ValidFlag=1");

            sbSql.AppendLine(sql);

            sbSql.AppendLine(" order by [AssetBarcode] ");

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }

        /// <summary>
        /// 获取资产信息集
        /// </summary>
        /// <param name="Param">查询条件参数</param>
        /// <returns></returns>
        public System.Data.DataSet GetList(WorkParameters Param)
        {
            // Unlike the string overload, this query applies no ValidFlag filter, so soft-deleted
            // assets are returned too. WHERE 1=1 lets each optional filter below begin with AND
            // whether or not an earlier one was added.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" * ");
            sbSql.AppendLine(" FROM [dbo].[DAsset] WHERE 1=1");

            // Key columns are converted to nvarchar(40) before comparison, so each filter value is
            // matched as text against the key's string form.
            if (Param.Contains("GUID"))
                sbSql.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("ProductLineID"))
                sbSql.AppendLine(" and Convert(nvarchar(40),[ProductLineID]) = " + Param.GetSqlParam("ProductLineID"));
            if (Param.Contains("WorkCenterID"))
                sbSql.AppendLine(" and Convert(nvarchar(40),[WorkCenterID]) = " + Param.GetSqlParam("WorkCenterID"));
            if (Param.Contains("ManagementBodyID"))
                sbSql.AppendLine(" and Convert(nvarchar(40),[ManagementBodyID]) = " + Param.GetSqlParam("ManagementBodyID"));

            // Any ] in the column name is doubled so it stays inside the bracketed identifier,
            // e.g. a]b becomes [a]]b]. SortType is kept only when it is asc or desc in any letter
            // case; anything else, null included, becomes empty, which leaves SQL Server's default
            // ascending order. Without SortColumn the rows come back in no defined order.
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
            // Returns INSERT text only; nothing is executed here. The column list and the VALUES
            // list below must stay in the same order, one value per column.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" INSERT INTO [DAsset] ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" [AssetBarcode]");
            sbSql.AppendLine(" ,[AssetName]");
            sbSql.AppendLine(" ,[ParentAssetID]");
            sbSql.AppendLine(" ,[DepartmentID]");
            sbSql.AppendLine(" ,[DepartmentName]");
            sbSql.AppendLine(" ,[CreateUserID]");
            sbSql.AppendLine(" ,[UpdateUserID]");
            sbSql.AppendLine(" ,[ProductLineID]");
            sbSql.AppendLine(" ,[ProductLineName]");
            sbSql.AppendLine(" ,[SeqID]");
            sbSql.AppendLine(" ,[SeqName]");
            sbSql.AppendLine(" ,[WorkCenterID]");
            sbSql.AppendLine(" ,[WorkCenterName]");
            sbSql.AppendLine(" ,[ManagementBodyID]");
            sbSql.AppendLine(" ,[ManagementBodyName]");
            sbSql.AppendLine(" ,[LandID]");
            // GUID and AssetType are added to the column list only when supplied, and the matching
            // checks at the end of VALUES add their values under the same condition. When absent,
            // the column is left out and the table default applies.
            if (Param.Contains("GUID"))
            {
                sbSql.AppendLine(" ,[GUID] ");
            }
            if (Param.Contains("AssetType"))
                sbSql.AppendLine(" ,[AssetType] ");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" VALUES ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" " + Param.GetSqlParam("AssetBarcode"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("AssetName"));
            // Parent, department, sequence, work center, management body and land IDs, plus
            // DepartmentName, go through GetNullSqlParam; every other value uses GetSqlParam.
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("ParentAssetID"));
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("DepartmentID"));
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("DepartmentName"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("CreateUserID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("UpdateUserID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("ProductLineID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("ProductLineName"));
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("SeqID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("SeqName"));
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("WorkCenterID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("WorkCenterName"));
            sbSql.AppendLine(" ," + Param.GetNullSqlParam("ManagementBodyID"));
            sbSql.AppendLine(" ," + Param.GetSqlParam("ManagementBodyName"));
            sbSql.AppendLine(" , " + Param.GetNullSqlParam("LandID"));
            if (Param.Contains("GUID"))
            {
                sbSql.AppendLine(" , " + Param.GetSqlParam("GUID"));
            }
            if (Param.Contains("AssetType"))
                sbSql.AppendLine(" , " + Param.GetSqlParam("AssetType"));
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
            // Only keys present in Param are written, so absent columns keep their stored values.
            // The row is chosen by its GUID compared as nvarchar(40) text.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" UPDATE [DAsset] ");
            sbSql.AppendLine(" SET  ");
            // UpdateTime is always refreshed and sits first in the SET list, so every assignment
            // after it can begin with a comma.
            sbSql.AppendLine(" [UpdateTime]= getdate()");

            if (Param.Contains("AssetBarcode"))
                sbSql.AppendLine(" ,[AssetBarcode]=" + Param.GetSqlParam("AssetBarcode"));
            if (Param.Contains("ParentAssetID"))
                sbSql.AppendLine(" ,[ParentAssetID]=" + Param.GetNullSqlParam("ParentAssetID"));
            if (Param.Contains("DepartmentID"))
                sbSql.AppendLine(" ,[DepartmentID]=" + Param.GetNullSqlParam("DepartmentID"));

            // Unlike the other columns, UpdateUserID is written whether or not Param contains it.
            sbSql.AppendLine(" ,[UpdateUserID]=" + Param.GetSqlParam("UpdateUserID"));

            if (Param.Contains("ProductLineID"))
                sbSql.AppendLine(" ,[ProductLineID]=" + Param.GetNullSqlParam("ProductLineID"));
            if (Param.Contains("SeqID"))
                sbSql.AppendLine(" ,[SeqID]=" + Param.GetNullSqlParam("SeqID"));
            if (Param.Contains("WorkCenterID"))
                sbSql.AppendLine(",[WorkCenterID]=" + Param.GetNullSqlParam("WorkCenterID"));
            if (Param.Contains("ManagementBodyID"))
                sbSql.AppendLine(",[ManagementBodyID]=" + Param.GetNullSqlParam("ManagementBodyID"));
            if (Param.Contains("LandID"))
                sbSql.AppendLine(",[LandID]=" + Param.GetNullSqlParam("LandID"));
            if (Param.Contains("AssetName"))
                sbSql.AppendLine(",[AssetName]=" + Param.GetSqlParam("AssetName"));
            if (Param.Contains("DepartmentName"))
                sbSql.AppendLine(",[DepartmentName]=" + Param.GetSqlParam("DepartmentName"));
            if (Param.Contains("ProductLineName"))
                sbSql.AppendLine(",[ProductLineName]=" + Param.GetSqlParam("ProductLineName"));
            if (Param.Contains("SeqName"))
                sbSql.AppendLine(",[SeqName]=" + Param.GetSqlParam("SeqName"));
            if (Param.Contains("WorkCenterName"))
                sbSql.AppendLine(",[WorkCenterName]=" + Param.GetSqlParam("WorkCenterName"));
            if (Param.Contains("ManagementBodyName"))
                sbSql.AppendLine(",[ManagementBodyName]=" + Param.GetSqlParam("ManagementBodyName"));
            if (Param.Contains("AssetType"))
                sbSql.AppendLine(",[AssetType]=" + Param.GetSqlParam("AssetType"));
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
            // Soft delete: rows are flagged ValidFlag=0 rather than removed, which is why the
            // listings filter on ValidFlag. GUID may hold several IDs separated by commas, and
            // each one yields its own UPDATE in the returned batch, e.g. "a,b" gives two
            // statements.
            StringBuilder sbSql = new StringBuilder();

            string[] ids = Param.GetParam("GUID").Split(',');
            foreach (string item in ids)
            {
                sbSql.AppendLine(" UPDATE [DAsset] ");
                sbSql.AppendLine(" SET ValidFlag=0");
                sbSql.AppendLine(" WHERE ");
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
            // Lists every active work center for the node picker. The inner query counts active
            // MNodeRelate rows that put node id under each center, and the outer CASE maps a count
            // of 0 to BlackStar and anything else to LightStar. Sorting by that count descending
            // puts the centers the node already sits under first, then the rest by name. Example:
            // node N related to center C gives C a Count of 1 and LightStar, so C is listed first.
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
            sbSql.AppendLine(" ParentNodeID=a.[GUID] and [NodeID] = '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            sbSql.AppendLine(" FROM [dbo].[MWorkCenter] as a ");
            sbSql.AppendLine(" ) as t ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" t.[ValidFlag] = '1' ");
            sbSql.AppendLine(" order by t.[Count] desc,[WorkCenterName] ");

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }

        /// <summary>
        /// 获取默认生产线数据集
        /// </summary>
        /// <param name="id">当前节点ID</param>
        /// <returns></returns>
        public DataSet GetProductLine(string id)
        {
            // Uses the same scheme as GetWorkCenter, applied to active production lines; after the
            // related lines, rows are ordered by LineNumber.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" select ");
            sbSql.AppendLine(" convert(nvarchar(40),t.[GUID]) as [GUID] ");
            sbSql.AppendLine(" ,t.[LineName] ");
            sbSql.AppendLine(" ,t.[LineNumber]");
            sbSql.AppendLine(" ,t.[ValidFlag] ");
            sbSql.AppendLine(" ,case t.[Count] ");
            sbSql.AppendLine(" when '0' then 'BlackStar' ");
            sbSql.AppendLine(" else 'LightStar' end as [Icon] ");
            sbSql.AppendLine(" from ( ");
            sbSql.AppendLine(" SELECT  ");
            sbSql.AppendLine(" a.[GUID] ");
            sbSql.AppendLine(" ,a.[LineName] ");
            sbSql.AppendLine(" ,a.[LineNumber]");
            sbSql.AppendLine(" ,a.[ValidFlag] ");
            sbSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" ParentNodeID=a.[GUID] and [NodeID] = '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [Count] ");
            sbSql.AppendLine(" FROM [dbo].[MProductionLine] as a ");
            sbSql.AppendLine(" ) as t ");
            sbSql.AppendLine(" where ");
            sbSql.AppendLine(" t.[ValidFlag] = '1' ");
            sbSql.AppendLine(" order by t.[Count] desc,[LineNumber] ");

            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }


        /// <summary>
        /// Writes a node's place in the MNodeRelate tree onto DAsset rows, reading each table in ds
        /// for its NodeID. With isDelete false, the asset's work center, production line,
        /// management body and department columns are filled from the node's ancestors. With
        /// isDelete true, the columns tied to the node's own NodeType are set to NULL instead.
        /// Statements are collected first and executed together at the end.
        /// </summary>
        public void UpdateNodeChange(DataSet ds , bool isDelete = false)
        {
            // Shared by the parallel iterations below; List<T> is not thread-safe, so each Add
            // happens under lock (sqls).
            List<string> sqls = new List<string>();

            //更新资产--并行
            Parallel.For(0,ds.Tables.Count,t => {
                StringBuilder sql = new StringBuilder();

                WorkParameters work = new WorkParameters(ds.Tables[t], true);
                // Reads the node's most recent relation row, ranked by UpdateTime or, when that is
                // null, CreateTime. ValidFlag is not filtered, so a relation already marked
                // invalid can still be the one found.
                sql.AppendLine(" \t ");
                sql.AppendLine(" \tSELECT  ");
                sql.AppendLine(" \ttop 1 ");
                sql.AppendLine(" \t[GUID] ");
                sql.AppendLine(" \t,[NodeID] ");
                sql.AppendLine(" \t,[NodeName] ");
                sql.AppendLine(" \t,[ParentNodeID] ");
                sql.AppendLine(" \t,[NodeType] ");
                sql.AppendLine(" \t,isnull([UpdateTime],CreateTime) as [Time] ");
                sql.AppendLine(" \t,[ValidFlag] ");
                sql.AppendLine(" \tFROM [dbo].[MNodeRelate] ");
                sql.AppendLine(" \twhere ");
                sql.AppendLine(" \t[NodeID]=" + work.GetSqlParam("NodeID"));
                sql.AppendLine(" \torder by [Time] desc ");

                DataTable dt = DBManager.ExecuteDataSet(sql.ToString()).Tables[0];

                // A node with no relation row produces no statement at all.
                if (dt.Rows.Count > 0)
                {
                    sql = new StringBuilder();
                    sql.AppendLine(" UPDATE [dbo].[DAsset] ");
                    sql.AppendLine(" SET  ");
                    sql.AppendLine(" [UpdateTime] = getdate() ");
                    if (!isDelete)
                    {
                        // Ancestors come back ordered by NodeType descending, so a type 5 row is
                        // handled before any type 4 row. That order drives isworkCenter: once a
                        // type 5 ancestor has set WorkCenterID, a type 4 ancestor only sets the
                        // production line. With no type 5 ancestor, the type 4 ancestor's ID is
                        // written to both WorkCenterID and ProductLineID. Example: ancestors 5:W
                        // and 4:L give WorkCenterID=W and ProductLineID=L.
                        DataTable parents = GetParentNode(work);
                        bool isworkCenter = true;
                        for (int i = 0; i < parents.Rows.Count;i++)
                        {
                            switch (parents.Rows[i]["NodeType"].ToString())
                            {
                                case "5":
                                    isworkCenter = false;
                                    // Each name comes from a subquery against the matching table's
                                    // active row with that GUID, so it becomes NULL when no such
                                    // active row exists.
                                    sql.AppendLine(" ,[WorkCenterID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "'");
                                    sql.AppendLine(" ,[WorkCenterName] = (select top 1 WorkCenterName from dbo.MWorkCenter where [ValidFlag] = '1' and [GUID] ='" + parents.Rows[i]["ParentNodeID"].ToString() + "') ");
                                    break;
                                case "4":
                                    if (isworkCenter)
                                    {
                                        sql.AppendLine(" ,[WorkCenterID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "'");
                                        sql.AppendLine(" ,[WorkCenterName] = (select top 1 WorkCenterName from dbo.MWorkCenter where [ValidFlag] = '1' and [GUID] ='" + parents.Rows[i]["ParentNodeID"].ToString() + "') ");
                                    }
                                    sql.AppendLine(" ,[ProductLineID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "'");
                                    sql.AppendLine(" ,[ProductLineName] = (select top 1 LineName from dbo.MProductionLine where [ValidFlag] = '1' and [GUID] ='" + parents.Rows[i]["ParentNodeID"].ToString() + "') ");
                                    break;
                                case "3":
                                    sql.AppendLine(" ,[ManagementBodyID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "'");
                                    sql.AppendLine(" ,[ManagementBodyName] = (select top 1 ManagementBodyName from dbo.MManagementBody where [ValidFlag] = '1' and [GUID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "') ");
                                    break;
                                case "2":
                                    sql.AppendLine(" ,[DepartmentID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "'");
                                    sql.AppendLine(" ,[DepartmentName] =  (select top 1 [DepartmentName] from dbo.MDepartment where [ValidFlag] = '1' and [GUID] = '" + parents.Rows[i]["ParentNodeID"].ToString() + "') ");
                                     break;
                            }
                        }
                    }
                    else
                    {
                        // On delete, the columns to clear depend on the node's own type from its
                        // latest relation row. Type 2 clears the department; type 3 also clears
                        // the management body; type 5 also clears the work center; type 4 clears
                        // all of those plus the production line. Any other type only refreshes
                        // UpdateTime.
                        switch( dt.Rows[0]["NodeType"].ToString())
                        {
                            case "5":
                                sql.AppendLine(" ,[DepartmentID] = NULL ");
                                sql.AppendLine(" ,[DepartmentName] =  NULL ");
                                sql.AppendLine(" ,[ManagementBodyID] = NULL ");
                                sql.AppendLine(" ,[ManagementBodyName] = NULL ");
                                sql.AppendLine(" ,[WorkCenterID] = NULL ");
                                sql.AppendLine(" ,[WorkCenterName] = NULL ");
                                break;
                            case "4":
                                sql.AppendLine(" ,[ProductLineID] = NULL ");
                                sql.AppendLine(" ,[ProductLineName] = NULL ");
                                sql.AppendLine(" ,[DepartmentID] = NULL ");
                                sql.AppendLine(" ,[DepartmentName] =  NULL ");
                                sql.AppendLine(" ,[ManagementBodyID] = NULL ");
                                sql.AppendLine(" ,[ManagementBodyName] = NULL ");
                                sql.AppendLine(" ,[WorkCenterID] = NULL ");
                                sql.AppendLine(" ,[WorkCenterName] = NULL ");
                                break;
                            case "3":
                                sql.AppendLine(" ,[DepartmentID] = NULL ");
                                sql.AppendLine(" ,[DepartmentName] =  NULL ");
                                sql.AppendLine(" ,[ManagementBodyID] = NULL ");
                                sql.AppendLine(" ,[ManagementBodyName] = NULL ");
                                break;
                            case "2":
                                sql.AppendLine(" ,[DepartmentID] = NULL ");
                                sql.AppendLine(" ,[DepartmentName] =  NULL ");
                                break;

                        }
                    }

                    // A type 4 node updates only the active DAsset row whose GUID equals NodeID.
                    // Every other type updates all active assets returned by the GetAllChildAsset
                    // table function for the node.
                    if (!(dt.Rows[0]["NodeType"].ToString().Equals("4")))
                    {
                        sql.AppendLine("  WHERE  ");
                        sql.AppendLine(" [ValidFlag]='1'  ");
                        sql.AppendLine(" and [GUID] in (select * from [dbo].[GetAllChildAsset]("+ work.GetSqlParam("NodeID")+")) ");
                    }
                    else
                    {
                        sql.AppendLine("  WHERE  ");
                        sql.AppendLine(" [ValidFlag]='1'  ");
                        sql.AppendLine(" and [GUID]=" + work.GetSqlParam("NodeID"));
                    }
                    lock (sqls)
                    {
                        sqls.Add(sql.ToString());
                    }
                }
            } );

            // Parallel.For returns only after every iteration has finished, so the list is
            // complete when it is handed to ExecuteSqlTran in one call.
            DBManager.ExecuteSqlTran(sqls);
        }

        /// <summary>
        /// Walks up the tree with a recursive CTE. The anchor takes the node's active relation
        /// rows, and each recursive step adds the active rows whose NodeID is the previous row's
        /// ParentNodeID. Only types 2 to 5 are returned, ordered 5, 4, 3, 2, which is the order
        /// UpdateNodeChange depends on. A node with no active relation yields an empty table.
        /// </summary>
        private DataTable GetParentNode(WorkParameters p)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(" WITH GetAllParent ");
            sql.AppendLine(" AS ");
            sql.AppendLine(" ( ");
            sql.AppendLine(" SELECT  ");
            sql.AppendLine(" [GUID] ");
            sql.AppendLine(" ,[NodeID] ");
            sql.AppendLine(" ,[NodeName] ");
            sql.AppendLine(" ,[ParentNodeID] ");
            sql.AppendLine(" ,[NodeType] ");
            sql.AppendLine(" FROM [dbo].[MNodeRelate] ");
            sql.AppendLine(" where ");
            sql.AppendLine(" [ValidFlag] = '1' ");
            sql.AppendLine(" and [NodeID]=" + p.GetSqlParam("NodeID"));
            sql.AppendLine(" UNION ALL ");
            sql.AppendLine(" SELECT  ");
            sql.AppendLine(" A.[GUID] ");
            sql.AppendLine(" ,A.[NodeID] ");
            sql.AppendLine(" ,A.[NodeName] ");
            sql.AppendLine(" ,A.[ParentNodeID] ");
            sql.AppendLine(" ,A.[NodeType] ");
            sql.AppendLine(" FROM [MNodeRelate]  A ");
            sql.AppendLine(" INNER JOIN GetAllParent B  ");
            sql.AppendLine(" ON B.[ParentNodeID] = A.[NodeID] ");
            sql.AppendLine(" Where ");
            sql.AppendLine(" A.[ValidFlag] = '1' ");
            sql.AppendLine(" ) ");
            sql.AppendLine(" SELECT  ");
            sql.AppendLine(" [GUID] ");
            sql.AppendLine(" ,[NodeID] ");
            sql.AppendLine(" ,[NodeName] ");
            sql.AppendLine(" ,[ParentNodeID] ");
            sql.AppendLine(" ,[NodeType] ");
            sql.AppendLine(" FROM GetAllParent ");
            sql.AppendLine(" where [NodeType] in ('2','3','4','5') ");
            sql.AppendLine(" order by [NodeType] desc ");
            return DBManager.ExecuteDataSet(sql.ToString()).Tables[0];
        }
    }
}

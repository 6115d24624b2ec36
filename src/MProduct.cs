/*
 * Builds and runs T-SQL text for the MProduct table and for lookups that relate products to work
 * centers, assets, production lines and management bodies through MNodeRelate. Query methods build
 * a statement in a StringBuilder and run it through DBManager.ExecuteDataSet to return a DataSet,
 * while _Add, _Update and _Delete only return statement text and run nothing themselves. DBManager
 * must be assigned before any query runs, which the connection-string constructor does. Every list
 * method returns only rows whose ValidFlag is 1, and deleting sets ValidFlag to 0 instead of
 * removing rows. The lookup methods share one shape: an inner query counts active relation rows
 * for each record, and the outer query turns that count into an Icon column.
 */
using System;
using CommonData;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace BusinessDao
{
    /// <summary>
    /// 产品Dao
    /// </summary>
    public class MProduct : BaseDao
    {

        /// <summary>
        /// Does not assign DBManager, so query methods rely on it being set some other way before
        /// they are called.
        /// </summary>
        public MProduct()
        { }

        public MProduct(string SqlConnectStr)
        {
            // Every query method in this class runs its SQL through this manager.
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
            // The caller's sql text is placed right after the ValidFlag filter, so it has to start
            // with AND, as in " and ProductType='A'". Results are always sorted by ProductID.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" [GUID] ");
            strSql.AppendLine(" ,[ProductID] ");
            strSql.AppendLine(" ,[ProductEngName] ");
            strSql.AppendLine(" ,[ProductChnName] ");
            strSql.AppendLine(" ,[ProductType] ");
            strSql.AppendLine(" FROM [dbo].[MProduct] ");
            strSql.AppendLine(" WHERE ValidFlag=1 ");
            strSql.AppendLine(sql);
            strSql.AppendLine(" order by [ProductID]");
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
            strSql.AppendLine(" * ");
            strSql.AppendLine(" FROM [dbo].[MProduct] WHERE ValidFlag=1 ");

            // GUID is converted to nvarchar(40) so it is compared as text with the parameter
            // value.
            if (Param.Contains("GUID")) strSql.AppendLine(" and  convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            // The result has no ORDER BY unless SortColumn is given.
            if (Param.Contains("SortColumn"))
            {
                // Any ']' is doubled so the name stays inside one bracketed identifier, e.g.
                // "Na]me" becomes "[Na]]me]".
                string sortColumn = (Param.GetParam("SortColumn") ?? "").Replace("]", "]]");
                string sortType = (Param.GetParam("SortType") ?? "").Trim().ToUpper();
                // SortType is trimmed and upper-cased first, so " desc " becomes DESC. Any other
                // value is dropped and the server's default ascending order applies.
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
            // Returns the INSERT text without running it. The column list and the VALUES list must
            // stay in the same order and both include GUID or both leave it out.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" INSERT INTO [MProduct] ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" [ProductID] ");
            strSql.AppendLine(" ,[CreateUser]");
            strSql.AppendLine(" ,[UpdateUser]");
            // GUID is written only when the caller supplies one; otherwise the table's own
            // default, if any, fills it.
            if (Param.Contains("GUID"))
            {
                strSql.AppendLine(" ,[GUID] ");
            }
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            strSql.AppendLine(" " + Param.GetSqlParam("ProductID"));
            strSql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));
            strSql.AppendLine(" , " + Param.GetSqlParam("UpdateUser"));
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
            // Returns the UPDATE text without running it. GUID must be present in Param, because
            // it is the only WHERE condition.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" UPDATE [MProduct] ");
            strSql.AppendLine(" SET  ");
            // This no-op assignment keeps the SET list non-empty, so each optional assignment
            // below can start with a comma.
            strSql.AppendLine(" [GUID] =  [GUID] ");
            // UpdateTime is set on every update, even when no optional column is given.
            strSql.AppendLine(" ,[UpdateTime]= getdate()");
            if (Param.Contains("ProductID")) strSql.AppendLine(" ,[ProductID] = " + Param.GetSqlParam("ProductID"));
            if (Param.Contains("UpdateUser")) strSql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));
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
            // Soft-deletes by setting ValidFlag to 0. Param GUID may hold several comma-separated
            // ids; "a,b" yields two UPDATE statements in one returned batch.
            StringBuilder strSql = new StringBuilder();
            string[] guids = Param.GetParam("GUID").Split(',');
            foreach (string guid in guids)
            {
            strSql.AppendLine(" UPDATE [MProduct] ");
            strSql.AppendLine(" SET ValidFlag=0");
            strSql.AppendLine(" where ");
            // The output of Function.Quote is placed inside single quotes to form the text literal
            // compared with the converted GUID.
            strSql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + Function.Quote(guid) + "'");
            }
            return strSql.ToString();
        }

        //被引用
        /// <summary>
        /// 工作中心列表直接引用
        /// </summary>
        public DataSet GetWorkCenter(string id)
        {
            // Lists active work centers for node id. Count is the number of active relation rows
            // whose NodeID is id and whose parent is an active asset in that work center. Icon is
            // BlackStar when that count is 0 and LightStar otherwise.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[WorkCenterName] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[WorkCenterName] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] in (Select [GUID] from dbo.DAsset WHERE WorkCenterID=a.GUID and [ValidFlag] = '1') and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MWorkCenter] as a ");
            strSql.AppendLine(" ) as t ");
            // ValidFlag is checked on the outer query, so the count is computed per work center
            // first and inactive centers are dropped afterwards.
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [WorkCenterName] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 设备列表直接引用
        /// </summary>
        public DataSet GetAsset(string id)
        {
            // Lists active assets for node id. Count uses relation rows whose parent is the asset
            // itself, not assets grouped under it.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[AssetBarcode] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            // Beat comes from the left-joined relation row and is 0 when the asset has no active
            // relation to id.
            strSql.AppendLine(" ,isnull(o.Beat,0) as Beat ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[AssetBarcode] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[DAsset] as a ");
            strSql.AppendLine(" ) as t ");
            // The left join returns one row for each matching active relation, so an asset linked
            // to id twice also appears twice.
            strSql.AppendLine(" left join [dbo].[MNodeRelate] o on t.GUID = o.ParentNodeID and o.NodeID='" + Function.Quote(id) + "' and o.[ValidFlag]='1'");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [AssetBarcode] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 产线列表直接引用
        /// </summary>
        public DataSet GetProductLine(string id)
        {
            // Same pattern as GetWorkCenter, grouping assets by ProductLineID and sorting by
            // LineNumber.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[LineNumber] ");
            strSql.AppendLine(" ,t.[LineName] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[LineNumber] ");
            strSql.AppendLine(" ,a.[LineName] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] in (SELECT [GUID] from dbo.DAsset WHERE ProductLineID=a.GUID and [ValidFlag] = '1') and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MProductionLine] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [LineNumber] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 部门列表直接引用
        /// </summary>
        public DataSet GetManagementBody(string id)
        {
            // Same pattern as GetWorkCenter, grouping assets by ManagementBodyID and sorting by
            // ManagementBodyName.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ManagementBodyName] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ManagementBodyName] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] in (select [GUID] FROM dbo.DAsset WHERE ManagementBodyID=a.GUID and [ValidFlag] = '1') and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MManagementBody] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [ManagementBodyName] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 产品列表直接引用
        /// </summary>
        public DataSet GetProductByProductLineID(string id)
        {
            // Here id is a production line and the rows are active products, with ProductID
            // returned as ProductNumber. Count is taken from active relation rows whose parent is
            // an asset with ProductLineID equal to id, with NodeID matched to the product's GUID.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ProductNumber] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ProductID] as [ProductNumber] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" ParentNodeID in (select GUID FROM dbo.DAsset WHERE ProductLineID='" + Function.Quote(id) + "' and [NodeID] = a.[GUID]) and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MProduct] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [ProductNumber] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 产品列表直接引用
        /// </summary>
        public DataSet GetProductByManagementBodyID(string id)
        {
            // Same as GetProductByProductLineID, but the assets are selected by ManagementBodyID.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ProductNumber] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ProductID] as [ProductNumber] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" ParentNodeID in (select GUID FROM dbo.DAsset WHERE ManagementBodyID='" + Function.Quote(id) + "' and [NodeID] = a.[GUID]) and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MProduct] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [ProductNumber] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 产品列表直接引用
        /// </summary>
        public DataSet GetProductByWorkCenterID(string id)
        {
            // Same as GetProductByProductLineID, but the assets are selected by WorkCenterID.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ProductNumber] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ProductID] as [ProductNumber] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" ParentNodeID in (select GUID FROM dbo.DAsset WHERE WorkCenterID='" + Function.Quote(id) + "' and [NodeID] = a.[GUID]) and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MProduct] as a ");
            strSql.AppendLine(" ) as t ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [ProductNumber] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 产品列表直接引用
        /// </summary>
        public DataSet GetProductByAssetID(string id)
        {
            // Here id is one asset GUID. The count and the joined Beat both describe the relation
            // between that asset and each product.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select ");
            strSql.AppendLine(" t.[GUID] ");
            strSql.AppendLine(" ,t.[ProductNumber] ");
            strSql.AppendLine(" ,t.[ValidFlag] ");
            strSql.AppendLine(" ,case t.[Count] ");
            strSql.AppendLine(" when '0' then 'BlackStar' ");
            strSql.AppendLine(" else 'LightStar' end as [Icon] ");
            strSql.AppendLine(" ,isnull(o.Beat,0) as Beat");
            strSql.AppendLine(" from ( ");
            strSql.AppendLine(" SELECT  ");
            strSql.AppendLine(" a.[GUID] ");
            strSql.AppendLine(" ,a.[ProductID] as [ProductNumber] ");
            strSql.AppendLine(" ,a.[ValidFlag] ");
            strSql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" ParentNodeID in (select GUID FROM dbo.DAsset WHERE GUID='" + Function.Quote(id) + "' and [NodeID] = a.[GUID]) and [ValidFlag] = '1') as [Count] ");
            strSql.AppendLine(" FROM [dbo].[MProduct] as a ");
            strSql.AppendLine(" ) as t ");
            // The join matches the product as NodeID and the asset as ParentNodeID, the reverse of
            // the join in GetAsset.
            strSql.AppendLine(" left join [dbo].[MNodeRelate] o on t.GUID=o.NodeID and o.ParentNodeID='" + Function.Quote(id) + "' and o.[ValidFlag]='1'");
            strSql.AppendLine(" where ");
            strSql.AppendLine(" t.[ValidFlag] = '1' ");
            strSql.AppendLine(" order by [ProductNumber] ");
            return DBManager.ExecuteDataSet(strSql.ToString());
        }
        /// <summary>
        /// 存在
        /// </summary>
        public bool Exists(string id)
        {
            // Checks tb_productInformation, not MProduct, and matches id against either allPartNum
            // or finProductNum.
            StringBuilder strSql = new StringBuilder();
            // A null id becomes an empty string rather than throwing, so it is compared with empty
            // part numbers.
            string quotedId = id == null ? "" : Function.Quote(id);
            strSql.AppendLine(" SELECT * FROM tb_productInformation WHERE (allPartNum='" + quotedId + "' or finProductNum='" + quotedId + "')");
            DataSet ds = DBManager.ExecuteDataSet(strSql.ToString());
            // Only the first result table is read. Any matching row makes the result true.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}

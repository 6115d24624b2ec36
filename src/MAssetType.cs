/*
 * Reads asset types from MAssetType, each row holding a parent type ID, name, preset type,
 * template flag, sort value, audit columns and a company ID. Both GetList overloads select the
 * same column list and run the query at once through DBManager. One appends caller SQL after
 * "WHERE 1=1"; the other adds only optional ordering taken from a WorkParameters.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommonData;
namespace BusinessDao
{
    /// <summary>
    /// 资产类型
    /// </summary>
    public class MAssetType : BaseDao
    {
        public MAssetType() 
        {
  
        }

        public MAssetType(string SqlConnectStr)
        { 

        
            DBManager=new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 获取资产类型
        /// </summary>
        public DataSet GetList(string sql)
        {
        
          
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(" [AssetTypeID] ");
            strSql.AppendLine(" ,[ParentAssetTypeID]");
            strSql.AppendLine(" ,[AssetTypeName]");
            strSql.AppendLine(" ,[PresetType]");
            strSql.AppendLine(" ,[TemplateFlag]");
            strSql.AppendLine(" ,[Sort]");
            strSql.AppendLine(" ,[CreateTime]");
            strSql.AppendLine(" ,[CreateUserID]");
            strSql.AppendLine(" ,[UpdateTime]");
            strSql.AppendLine(" ,[UpdateUserID]");
            strSql.AppendLine(" ,[CompanyID]");
            // The trailing "WHERE 1=1" means the text appended at 327 should start with "and"
            // conditions or an ORDER BY.
            strSql.AppendLine(" FROM [dbo].[MAssetType] WHERE 1=1");
            
            strSql.AppendLine(sql);


            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 获取资产类型
        /// </summary>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" SELECT ");
            strSql.AppendLine(" [AssetTypeID] ");
            strSql.AppendLine(" ,[ParentAssetTypeID]");
            strSql.AppendLine(" ,[AssetTypeName]");
            strSql.AppendLine(" ,[PresetType]");
            strSql.AppendLine(" ,[TemplateFlag]");
            strSql.AppendLine(" ,[Sort]");
            strSql.AppendLine(" ,[CreateTime]");
            strSql.AppendLine(" ,[CreateUserID]");
            strSql.AppendLine(" ,[UpdateTime]");
            strSql.AppendLine(" ,[UpdateUserID]");
            strSql.AppendLine(" ,[CompanyID]");
            // This overload has no WHERE clause, so it always returns every row. SortColumn and
            // SortType only affect the order.
            strSql.AppendLine(" FROM [dbo].[MAssetType]");

            if (Param.Contains("SortColumn"))
            {
                // Uses the same bracketed column with doubled "]", and gives desc only for a
                // trimmed, case-insensitive "desc"; any other value gives asc.
                strSql.Append(" order by [" + (Param.GetParam("SortColumn") ?? "").Replace("]", "]]") + "] " + ("desc".Equals((Param.GetParam("SortType") ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? "desc" : "asc"));
            }


            return DBManager.ExecuteDataSet(strSql.ToString());
        }
    }
}

/*
 * Builds and runs SQL for the MDepartment table, and for selection lists that show which
 * departments, management bodies or regions are linked to a node through MNodeRelate. _Add,
 * _Update and _Delete only return SQL text. GetList and the Get queries run through DBManager and
 * return a DataSet. ValidFlag = 1 marks a live row: _Delete sets it to 0 instead of removing the
 * row, and the list queries filter on it. In the link queries, a count of live MNodeRelate rows
 * sets an Icon column, 'BlackStar' for zero and 'LightStar' otherwise, and linked rows sort first.
 */
using System;
using System.Text;
using System.Data;
using CommonData;
namespace BusinessDao
{
    /// <summary>
    /// 组织机构表的数据库接口实现类
    /// </summary>
    public class MDepartment : BaseDao
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public MDepartment()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="SqlConnectStr">数据库连接字符串</param>
        public MDepartment(string SqlConnectStr)
        {
            // Only this constructor sets DBManager, which every query method in this class uses.
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        #region 自定义函数

        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 参数中的名字默认是小写
        /// </summary>
        /// <param name="sql">sql语句</param>
        ///  <returns>数据集</returns>
        public DataSet GetList(string sql)
        {
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" SELECT  ");
            Strsql.AppendLine(" * ");
            Strsql.AppendLine(" FROM [dbo].[MDepartment] WHERE ValidFlag=1 ");
            // The caller's text follows WHERE ValidFlag=1 directly, so it should start with AND.
            // No ordering is added here, so any ORDER BY the caller needs must be part of this
            // text. Example: " and DepartmentNumber like 'D%' order by DepartmentName".
            Strsql.AppendLine(sql);
            return DBManager.ExecuteDataSet(Strsql.ToString());
        }

        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 参数中的名字默认是小写
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>数据集</returns>
        public DataSet GetList(WorkParameters Param)
        {
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" SELECT  ");
            Strsql.AppendLine(" * ");
            Strsql.AppendLine(" FROM [dbo].[MDepartment] WHERE ValidFlag=1 ");
            // Without a GUID key, every live department is returned.
            if (Param.Contains("GUID"))
                Strsql.AppendLine(" and  convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("SortColumn"))
            {
                // Any closing bracket in the column name is doubled so that the whole name stays
                // one bracketed identifier. Example: SortColumn 'Name]x' becomes order by
                // [Name]]x].
                string sortColumn = (Param.GetParam("SortColumn") ?? "").Replace("]", "]]");
                string sortType = (Param.GetParam("SortType") ?? "").Trim();
                // SortType is kept only when it is asc or desc, in any letter case. Anything else,
                // including a missing value, becomes empty, which leaves SQL's default ascending
                // order. Example: ' DESC ' is trimmed to 'DESC' and kept, while 'down' is dropped.
                if (!sortType.Equals("asc", StringComparison.OrdinalIgnoreCase) && !sortType.Equals("desc", StringComparison.OrdinalIgnoreCase))
                    sortType = "";
                Strsql.Append(" order by [" + sortColumn + "] " + sortType);
            }
            return DBManager.ExecuteDataSet(Strsql.ToString());
        }
        #endregion

        #region 必须重载的函数

        /// <summary>
        /// 创建添加Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public override string _Add(WorkParameters Param)
        {
            StringBuilder Strsql = new StringBuilder();


            // Columns and values are built in matching order. The optional GUID comes last in both
            // lists under the same Contains check, so the two lists stay aligned.
            Strsql.AppendLine(" INSERT INTO [MDepartment] ");
            Strsql.AppendLine(" ( ");
            Strsql.AppendLine(" [DepartmentName] ");                        //  部门名称

            Strsql.AppendLine(" ,[DepartmentNumber] ");                     //  部门编码

            Strsql.AppendLine(" ,[CreateUser]");                            //  创建人
            Strsql.AppendLine(" ,[UpdateUser]");                            //  更新人
            // When no GUID is supplied the column is omitted, and the database provides the value.
            if (Param.Contains("GUID"))
            {
                Strsql.AppendLine(" ,[GUID] ");                             //  部门内码
            }

            Strsql.AppendLine(" ) ");
            Strsql.AppendLine(" VALUES ");
            Strsql.AppendLine(" ( ");
            Strsql.AppendLine(" " + Param.GetSqlParam("DepartmentName"));                 //  部门名称

            Strsql.AppendLine(" , " + Param.GetSqlParam("DepartmentNumber"));              //  部门编码

            Strsql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));                    //  创建人
            Strsql.AppendLine(" , " + Param.GetSqlParam("UpdateUser"));                    //  更新人
            if (Param.Contains("GUID"))
            {
                Strsql.AppendLine(" , " + Param.GetSqlParam("GUID"));                      //  部门内码
            }

            Strsql.AppendLine(" ) ");

            return Strsql.ToString();
        }

        /// <summary>
        /// 创建修改Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public override string _Update(WorkParameters Param)
        {

            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" UPDATE [MDepartment] ");
            Strsql.AppendLine(" SET  ");

            // Assigning GUID to itself changes nothing, but it gives the SET list a fixed first
            // item. Every following assignment can then start with a comma, whichever keys are
            // present.
            Strsql.AppendLine(" [GUID] =  [GUID] ");                    //  部门内码
            Strsql.AppendLine(" ,[UpdateTime]= getdate()");
            if (Param.Contains("DepartmentName"))
                Strsql.AppendLine(" ,[DepartmentName] =  " + Param.GetSqlParam("DepartmentName"));       //  部门名称

            if (Param.Contains("DepartmentNumber"))
                Strsql.AppendLine(" ,[DepartmentNumber] = " + Param.GetSqlParam("DepartmentNumber"));    //  部门编码

            // UpdateUser is written only when supplied. Without it the previous user stays, even
            // though UpdateTime changes.
            if (Param.Contains("UpdateUser"))
                Strsql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("UpdateUser"));                //  更新人
            Strsql.AppendLine(" WHERE  ");

            // There is no ValidFlag condition, so a department already soft-deleted can still be
            // updated by its GUID.
            Strsql.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
            return Strsql.ToString();
        }

        /// <summary>
        /// 创建删除Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public override string _Delete(WorkParameters Param)
        {
            StringBuilder Strsql = new StringBuilder();
            // The GUID value may hold several ids separated by commas. Each id produces its own
            // UPDATE, and all of them are returned as one batch. Example: 'a,b' yields two
            // statements, setting ValidFlag=0 for a and then for b. Spaces around the ids are kept
            // as part of each id.
            string[] guids = Param.GetParam("GUID").Split(',');
            foreach (string guid in guids)
            {
                Strsql.AppendLine(" UPDATE [MDepartment] ");
                Strsql.AppendLine(" SET ValidFlag=0");
                Strsql.AppendLine(" where ");
                // Each id is passed through Function.Quote and then wrapped in single quotes here,
                // rather than going through GetSqlParam like the single-row builders.
                Strsql.AppendLine(" convert(nvarchar(40),[GUID]) = '" + Function.Quote(guid) + "'");
            }
            return Strsql.ToString();
        }

        #endregion
        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 列：GUID DepartmentName
        /// ValidFlag Icon
        /// </summary>
        /// <param name="id">部门ID</param>
        ///  <returns>数据集</returns>
        public DataSet GetDepartment(string id)
        {
            // For each department, Count is the number of live MNodeRelate rows whose NodeID is id
            // and whose ParentNodeID is that department's GUID.
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" select ");
            Strsql.AppendLine(" convert(nvarchar(40),t.[GUID]) as [GUID] ");
            Strsql.AppendLine(" ,t.[DepartmentName] ");
            Strsql.AppendLine(" ,t.[ValidFlag] ");
            // The count is compared with '0', which SQL Server converts to a number. Zero gives
            // 'BlackStar' and any match gives 'LightStar'. Example: a department with one match is
            // 'LightStar', and because of the order by Count desc it is listed before every
            // unmatched department. Rows with equal counts are sorted by name.
            Strsql.AppendLine(" ,case t.[Count] ");
            Strsql.AppendLine(" when '0' then 'BlackStar' ");
            Strsql.AppendLine(" else 'LightStar' end as [Icon] ");
            Strsql.AppendLine(" from ( ");
            Strsql.AppendLine(" SELECT  ");

            Strsql.AppendLine(" a.[GUID] ");
            Strsql.AppendLine(" ,a.[DepartmentName] ");
            Strsql.AppendLine(" ,a.[ValidFlag] ");

            Strsql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            Strsql.AppendLine(" where ");
            Strsql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");

            Strsql.AppendLine(" FROM [dbo].[MDepartment] as a ");

            Strsql.AppendLine(" ) as t ");

            Strsql.AppendLine(" where ");
            Strsql.AppendLine(" t.[ValidFlag] = '1' ");
            Strsql.AppendLine(" order by t.[Count] desc,[DepartmentName] ");

            return DBManager.ExecuteDataSet(Strsql.ToString());
        }

        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 列：GUID ManagementBodyName ValidFlag
        /// Icon
        /// </summary>
        /// <param name="id">部门ID</param>
        ///  <returns>数据集</returns>
        public DataSet GetManagementBody(string id)
        {
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" select ");
            // Unlike GetDepartment, this query returns GUID in its stored type rather than
            // converted to nvarchar(40).
            Strsql.AppendLine(" t.[GUID] ");
            Strsql.AppendLine(" ,t.[ManagementBodyName] ");
            Strsql.AppendLine(" ,t.[ValidFlag] ");
            Strsql.AppendLine(" ,case t.[Count] ");
            Strsql.AppendLine(" when '0' then 'BlackStar' ");
            Strsql.AppendLine(" else 'LightStar' end as [Icon] ");
            Strsql.AppendLine(" from ( ");
            Strsql.AppendLine(" SELECT  ");

            Strsql.AppendLine(" a.[GUID] ");
            Strsql.AppendLine(" ,a.[ManagementBodyName] ");
            Strsql.AppendLine(" ,a.[ValidFlag] ");

            // Here the direction is reversed from GetDepartment: Count looks for live links whose
            // ParentNodeID is id and whose NodeID is the management body.
            Strsql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            Strsql.AppendLine(" where ");
            Strsql.AppendLine("  [ParentNodeID]='" + Function.Quote(id) + "' and [NodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");

            // EctCount counts the body's live links to any parent other than id.
            Strsql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate  ");
            Strsql.AppendLine(" where  ");
            Strsql.AppendLine(" NodeID=a.[GUID] and [ParentNodeID] <> '" + Function.Quote(id) + "' and [ValidFlag] = '1') as [EctCount]  ");


            Strsql.AppendLine(" FROM [dbo].[MManagementBody] as a ");

            Strsql.AppendLine(" ) as t ");

            Strsql.AppendLine(" where ");
            Strsql.AppendLine(" t.[ValidFlag] = '1' ");
            // Bodies with EctCount above zero are excluded, so the list holds only bodies that are
            // either unlinked or linked to id alone. Example: a body linked to id and to one other
            // parent has EctCount 1 and is left out.
            Strsql.AppendLine(" and t.[EctCount] = 0");
            Strsql.AppendLine(" order by t.[Count] desc,[ManagementBodyName] ");


            return DBManager.ExecuteDataSet(Strsql.ToString());
        }

        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 列：GUID RegionName ValidFlag Icon
        /// </summary>
        /// <param name="id">地区ID</param>
        ///  <returns>数据集</returns>
        public DataSet GetRegion(string id)
        {
            // This query has the same shape as GetDepartment, but over MRegion: Count is the
            // number of live links from node id to each region. Regions linked elsewhere are not
            // excluded, and GUID is returned unconverted.
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" select ");
            Strsql.AppendLine(" t.[GUID] ");
            Strsql.AppendLine(" ,t.[RegionName] ");
            Strsql.AppendLine(" ,t.[ValidFlag] ");
            Strsql.AppendLine(" ,case t.[Count] ");
            Strsql.AppendLine(" when '0' then 'BlackStar' ");
            Strsql.AppendLine(" else 'LightStar' end as [Icon] ");
            Strsql.AppendLine(" from ( ");
            Strsql.AppendLine(" SELECT  ");

            Strsql.AppendLine(" a.[GUID] ");
            Strsql.AppendLine(" ,a.[RegionName] ");
            Strsql.AppendLine(" ,a.[ValidFlag] ");

            Strsql.AppendLine(" ,(Select count(1) from dbo.MNodeRelate ");
            Strsql.AppendLine(" where ");
            Strsql.AppendLine(" NodeID='" + Function.Quote(id) + "' and [ParentNodeID] = a.[GUID] and [ValidFlag] = '1') as [Count] ");

            Strsql.AppendLine(" FROM [dbo].[MRegion] as a ");

            Strsql.AppendLine(" ) as t ");

            Strsql.AppendLine(" where ");
            Strsql.AppendLine(" t.[ValidFlag] = '1' ");
            Strsql.AppendLine(" order by t.[Count] desc,[RegionName] ");

            return DBManager.ExecuteDataSet(Strsql.ToString());
        }
    }

}

/*
 * Builds the SQL text that inserts, updates and deletes rows of DOrganizationProduct, which pairs
 * an organization GUID with a product ID and stores both names. Each override reads its values
 * from a WorkParameters and splices in the text GetSqlParam gives for each key. It returns the
 * statement as a string without running it. Only the constructor that takes a connection string
 * sets DBManager, and none of the three statement builders use DBManager.
 */
using System;

using System.Data.SqlClient;
using System.Text;

using CommonData;

namespace BusinessDao
{
    /// <summary>
    ///  组织产品Log关系
    /// </summary>
    public class DOrganizationProduct : BaseDao
    {
        public DOrganizationProduct() 
        {
  
        }

        public DOrganizationProduct(string SqlConnectStr)
        { 

           // Gives this instance its own DataBaseManager bound to the given connection string; the
           // parameterless constructor leaves DBManager to BaseDao.
           DBManager=new DataBaseManager(SqlConnectStr);
        }

     
        /// <summary>
        /// 新增
        /// </summary>
        public override string _Add(WorkParameters Param)
        { 

            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" INSERT INTO [DOrganizationProduct] ");
            strSql.AppendLine(" ( ");
            //--1.组织GUID 2.产品ID 3.组织名称 4.产品名称
            strSql.AppendLine(" [OrgGUID] ");
            strSql.AppendLine(" ,[ProductID] ");
            strSql.AppendLine(" ,[OrgName] ");
            strSql.AppendLine(" ,[ProductName] ");
                    
            // The single "User" key fills both CreateUser and UpdateUser, so it is tested twice
            // here and twice again at 55 and 57. These checks must stay paired so the column list
            // and the VALUES list keep the same count and order.
            if (Param.Contains("User"))
                strSql.AppendLine(" , [CreateUser] ");
            if (Param.Contains("User"))
                strSql.AppendLine(" , [UpdateUser] ");
            strSql.AppendLine(" ) ");
            strSql.AppendLine(" VALUES ");
            strSql.AppendLine(" ( ");
            // Values follow the column order above: OrgGUID, ProductID, OrgName, ProductName, then
            // User twice. The first four are written whether or not their keys are present.
            strSql.AppendLine("  " + Param.GetSqlParam("OrgGUID"));
            strSql.AppendLine(" , " + Param.GetSqlParam("ProductID"));
            strSql.AppendLine(" , " + Param.GetSqlParam("OrgName"));
            strSql.AppendLine(" , " + Param.GetSqlParam("ProductName"));
            if (Param.Contains("User"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("User"))
                strSql.AppendLine(" , " + Param.GetSqlParam("User"));
            strSql.AppendLine(" ) ");

            return strSql.ToString();
        }


 /// <summary>
        /// 修改
        /// </summary>
        public override string _Update(WorkParameters Param)
        {


            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" UPDATE [DOrganizationProduct] ");
            strSql.AppendLine(" SET  ");
            // UpdateTime comes from the server clock and is always the first SET item, so every
            // later item, optional or not, can begin with a comma.
            strSql.AppendLine(" [UpdateTime] =  getdate()");
            strSql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            //1.组织GUID 2.产品ID 3.组织名称 4.产品名称 5.有效标志
            if (Param.Contains("OrgGUID"))//组织GUID
                strSql.AppendLine(" ,[OrgGUID] =  " + Param.GetSqlParam("OrgGUID"));

            if (Param.Contains("ProductID"))//产品ID
                strSql.AppendLine(" ,[ProductID] =  " + Param.GetSqlParam("ProductID"));
           if (Param.Contains("OrgName"))
               strSql.AppendLine(" ,[OrgName] =  " + Param.GetSqlParam("OrgName"));

           if (Param.Contains("ProductName"))//产品名称
               strSql.AppendLine(" ,[ProductName] =  " + Param.GetSqlParam("ProductName"));

            if (Param.Contains("ValidFlag"))//有效标志
                strSql.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));

        
           
       
           

            // "WHERE 1=1" is always true and lets every following condition start with "and".
            strSql.AppendLine(" WHERE 1=1 ");

            // OrgGUID is converted to nvarchar(40) and compared as text. The same OrgGUID and
            // ProductID keys that may set columns above also select the row here.
            strSql.AppendLine(" and convert(nvarchar(40),[OrgGUID]) =  " + Param.GetSqlParam("OrgGUID"));
            if (Param.Contains("ProductID"))//产品ID
                strSql.AppendLine(" and [ProductID] =  " + Param.GetSqlParam("ProductID"));
            return strSql.ToString();
        }
        /// <summary>
        /// 删除
        /// </summary>
        public override string _Delete(WorkParameters Param)
        {


            StringBuilder strSql = new StringBuilder();


            strSql.AppendLine(" delete from [DOrganizationProduct] ");

            strSql.AppendLine(" WHERE 1=1 ");
            // Both conditions are optional. With neither key present, the WHERE is only 1=1 and
            // the delete applies to every row of the table.
            if (Param.Contains("OrgGUID"))//组织GUID
                strSql.AppendLine(" and convert(nvarchar(40),[OrgGUID]) =  " + Param.GetSqlParam("OrgGUID"));

            if (Param.Contains("ProductID"))//产品ID
                strSql.AppendLine(" and [ProductID] =  " + Param.GetSqlParam("ProductID"));
            return strSql.ToString();
        }
    }
}

/*
 * Fetches stored curve data. GetUpc1UpcvCurveData takes the newest curve name recorded in
 * tblUpc1Upcv for optional UpcId1 and UpcIdv keys and returns the CurveData joined from
 * tblUpcvFile. GetProductFileData reads Data from tblProductFileData by UPC1 and returns it under
 * the same column name, CurveData. Both run at once through DBManager and return a DataSet.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Text;
using CommonData;
namespace BusinessDao
{
    /// <summary>
    /// tblUpc1Upcv
    /// </summary>
    public class tblUpc1Upcv : BaseDao
    {
        public tblUpc1Upcv()
        {
  
        }

        public tblUpc1Upcv(string SqlConnectStr)
        { 

        
            DBManager=new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 获取UPC1的曲线数据
        /// </summary>
        public DataSet GetUpc1UpcvCurveData(WorkParameters Param)
        {
           
          
            StringBuilder strSql = new StringBuilder();

            // top 1 combined with ordering by CuvOperateDate descending returns only the most
            // recently operated matching row.
            strSql.AppendLine(" SELECT top 1 ");
            strSql.AppendLine(" b.CurveData ");
            strSql.AppendLine(" FROM [dbo].[tblUpc1Upcv] as a ");
            // The left join still returns a row when no file has that curve name, with CurveData
            // null.
            strSql.AppendLine(" Left Join dbo.tblUpcvFile as b ");
            strSql.AppendLine(" On a.[CurveName] = b.[CurveName] ");

            strSql.AppendLine(" Where ");
            // isnull turns a null CurveName into an empty string, so rows with a null or empty
            // name are both skipped.
            strSql.AppendLine(" isnull(a.[CurveName],'')<>'' ");

            // Both keys are optional. With neither present, the query returns the newest named
            // curve in the whole table.
            if (Param.Contains("UpcId1"))
                strSql.AppendLine(" and a.[UpcId1]= " + Param.GetSqlParam("UpcId1"));
          
            if (Param.Contains("UpcIdv"))
                strSql.AppendLine(" and a.[UpcIdv]= " + Param.GetSqlParam("UpcIdv"));

            strSql.AppendLine(" order by a.[CuvOperateDate] desc ");
            strSql.AppendLine("  ");
            
            return DBManager.ExecuteDataSet(strSql.ToString());
        }

        /// <summary>
        /// 获取曲线数据
        /// </summary>
        public DataSet GetProductFileData(WorkParameters Param)
        {


            StringBuilder strSql = new StringBuilder();

            // The alias gives callers the same CurveData column name that GetUpc1UpcvCurveData
            // returns.
            strSql.AppendLine(" SELECT [Data] as CurveData ");
            strSql.AppendLine(" FROM [dbo].[tblProductFileData] ");
            strSql.AppendLine(" WHERE [UPC1] = " + Param.GetSqlParam("UPC1"));
            
            return DBManager.ExecuteDataSet(strSql.ToString());
        }
    }
}

/*
 * Stores TC barcodes with a worker name in DTcBarCodeSku and lists product details for the stored
 * barcodes, drawing on tables in the zfss database.
 */
using System;
using System.Linq;
using System.Text;
using CommonData;
using System.Data;

namespace BusinessDao
{
    public class DTcBarCodeSku:BaseDao
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DTcBarCodeSku()
        {

        }

        /// <summary>
        /// 带参数构造函数
        /// </summary>
        /// <param name="SqlConnectStr">参数</param>
        public DTcBarCodeSku(string SqlConnectStr)
        {
            this.DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// 拼接更新（新增时）调用的sql语句
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Add(WorkParameters Param)
        {
            // Returns INSERT text only; the two values follow the column order above.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" INSERT INTO [DTcBarCodeSku] ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" [TcBarCode] ");
            sbSql.AppendLine(" ,[WorkerName]");
            sbSql.AppendLine(" ) ");
            sbSql.AppendLine(" VALUES ");
            sbSql.AppendLine(" ( ");
            sbSql.AppendLine(" " + Param.GetSqlParam("TcBarCode"));
            sbSql.AppendLine(" , " + Param.GetSqlParam("WorkerName"));
            sbSql.AppendLine(" ) ");

            return sbSql.ToString();
        }

        public DataSet GetGridList(WorkParameters Param)
        {
            // Rows come from zfss.dbo.tb_productInformation joined to tblTcExtend on part number.
            // Because the WHERE tests t.[TcBarCode], only products with a matching tblTcExtend row
            // whose barcode appears in ZFWEB.DBO.DTcBarCodeSku are returned. Optional TcBarCode
            // and ProductId filters are then added with AND, and rows are sorted by part number,
            // card and barcode.
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine(" SELECT t.[Tcbarcode]");
            sbSql.AppendLine(" ,p.[allPartNum]");
            sbSql.AppendLine(" ,p.[engName]");
            sbSql.AppendLine("  ,t.[Tc_Card]");
            sbSql.AppendLine(" FROM zfss.dbo.[tb_productInformation] p");
            sbSql.AppendLine(" LEFT JOIN  zfss.dbo.[tblTcExtend] t ");
            sbSql.AppendLine(" ON t.Tc_part = p.allPartNum ");
            sbSql.AppendLine(" WHERE t.[TcBarCode] IN");
            sbSql.AppendLine(" (SELECT TcBarCode FROM ZFWEB.DBO.DTcBarCodeSku)");

            if (Param.Contains("TcBarCode"))
            {
                sbSql.AppendLine(" AND TcBarCode =" + Param.GetSqlParam("TcBarCode"));
            }
            if (Param.Contains("ProductId"))
            {
                sbSql.AppendLine(" AND ProductId =" + Param.GetSqlParam("ProductId"));
            }
            sbSql.AppendLine(" ORDER BY p.[allPartNum],t.[Tc_Card],t.[Tcbarcode] ");
            return this.DBManager.ExecuteDataSet(sbSql.ToString());
        }
    }
}

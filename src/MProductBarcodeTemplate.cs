/*
 * Stores and retrieves barcode print templates per product and template type in
 * MProductBarcodeTemplate, with the template file held as binary data. Queries are built as SQL
 * text and run through DBManager. Add and Update run at once and bind the file as an @File image
 * parameter, while _Update and _Delete only return text. GetNewVersion numbers versions per
 * product and template type. GetGridList picks, for each pair, the highest version that is valid,
 * enabled and inside its date window right now. Removal is a soft delete that sets ValidFlag to
 * '0'.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using CommonData;

namespace BusinessDao
{
    /// <summary>
    /// MProductBarcodeTemplate
    /// </summary>
    public class MProductBarcodeTemplate : BaseDao
    {
        /// <summary>
        /// ctor
        /// </summary>
        public MProductBarcodeTemplate()
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="SqlConnectStr"></param>
        public MProductBarcodeTemplate(string SqlConnectStr) 
        {
            // Executing methods use this DBManager; the parameterless constructor assigns none.
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        /// <summary>
        /// sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetList(string sql)
        {
            // Selects every column with the caller's text appended unchanged after FROM, so that
            // text must be a full SQL tail. Unlike GetGridList, it adds no ValidFlag filter of its
            // own.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ProductID] ");
            sb.AppendLine(" ,[Template] ");
            sb.AppendLine(" ,[TemplateFileType] ");
            sb.AppendLine(" ,[StartDate] ");
            sb.AppendLine(" ,[EndDate] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[FacilityID] ");
            sb.AppendLine(" ,[Line] ");
            sb.AppendLine(" ,[MachineID] ");
            sb.AppendLine(" ,[FactoryID] ");
            sb.AppendLine(" ,[DepartmentID] ");
            sb.AppendLine(" ,[IslandsID] ");
            sb.AppendLine(" ,[CostCenter] ");
            sb.AppendLine(" ,[WorkCenter] ");
            sb.AppendLine(" ,[WorkArea] ");
            sb.AppendLine(" ,[ValidFlag] ");
            sb.AppendLine(" ,[EnableFlag] ");
            sb.AppendLine(" ,[TemplateType] ");
            sb.AppendLine(" FROM [dbo].[MProductBarcodeTemplate] ");
            sb.AppendLine(sql);

            return DBManager.ExecuteDataSet(sb.ToString());
        }

        /// <summary>
        /// sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetGridList(string sql)
        {
            // Returns two result sets from one batch. The first has one row per distinct ProductID
            // and TemplateType among valid rows and shows the currently active version. The second
            // lists every valid row. Both carry the same ID expression, so rows of the second set
            // can be matched to the first by ID.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" SELECT ");
            sb.AppendLine(" d.[GUID]  ");
            // ID joins ProductID and TemplateType, with a null TemplateType counted as empty:
            // ProductID P1 with TemplateType A gives P1A, and with a null TemplateType it gives
            // just P1.
            sb.AppendLine(" ,(c.[ProductID] + isnull(c.[TemplateType],'')) as [ID]");
            sb.AppendLine(" ,c.[ProductID]  ");
            sb.AppendLine(" ,d.[StartDate]  ");
            sb.AppendLine(" ,d.[EndDate]  ");
            // When no version is active for a pair, the inner query's VersionName is null and this
            // fixed placeholder text is shown instead. In that case the join to d finds no row, so
            // GUID, the dates and TemplateType from d come back null.
            sb.AppendLine(" ,isnull(c.[VersionName],'当前无可用版本') as [VersionName]  ");
            sb.AppendLine(" ,d.[TemplateType]  ");
            sb.AppendLine(" from ( ");
            sb.AppendLine(" 	SELECT   ");
            sb.AppendLine(" 	a.[ProductID] ");
            sb.AppendLine("     ,a.[TemplateType]  ");
            // A row counts toward max only if it is valid and enabled, its StartDate is at or
            // before now and its EndDate at or after now, compared to the minute. The left join
            // keeps pairs with no such row, giving a null maximum.
            sb.AppendLine(" 	,max(b.[VersionName]) as [VersionName] ");
            sb.AppendLine(" 	FROM (  ");
            sb.AppendLine(" 	    select  ");
            sb.AppendLine(" 	    distinct  ");
            sb.AppendLine(" 	    [ProductID],[TemplateType]  ");
            sb.AppendLine(" 	    from [MProductBarcodeTemplate]  ");
            sb.AppendLine(" 	    where  ");
            sb.AppendLine(" 	    [ValidFlag] = '1'  ");
            // The caller's text is inserted here, right after ValidFlag = '1' inside the subquery,
            // and again in the second query. It must therefore be a clause continuation, such as
            // AND conditions, that is valid in both places. An empty string applies no extra
            // filter.
            sb.AppendLine(sql);
            sb.AppendLine(" 	) as a  ");
            sb.AppendLine(" 	left join [MProductBarcodeTemplate] as b  ");
            sb.AppendLine(" 	on a.[ProductID] = b.[ProductID]   ");
            sb.AppendLine("     and a.[TemplateType] = b.[TemplateType] ");
            sb.AppendLine(" 	and b.[ValidFlag] = '1'   ");
            sb.AppendLine(" 	and b.[EnableFlag] = '1'   ");
            sb.AppendLine(" 	and datediff(Minute,b.[StartDate],getdate()) >= 0   ");
            sb.AppendLine(" 	and datediff(Minute,b.[EndDate],getdate()) <= 0   ");
            sb.AppendLine(" 	group by a.[ProductID],a.[TemplateType] ");
            sb.AppendLine(" ) as c ");
            // Joining back on ProductID, TemplateType and VersionName fetches the GUID and dates
            // of the chosen version's row.
            sb.AppendLine(" left join [MProductBarcodeTemplate] as d  ");
            sb.AppendLine(" on c.[ProductID] = d.[ProductID]   ");
            sb.AppendLine(" and c.[TemplateType] = d.[TemplateType]  ");
            sb.AppendLine(" and c.[VersionName] = d.[VersionName] ");
            sb.AppendLine(" order by [ProductID] ");
            sb.AppendLine("  ");
            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,([ProductID] + isnull([TemplateType],'')) as [ID]");
            sb.AppendLine(" ,[ProductID] ");
            sb.AppendLine(" ,[Template] ");
            sb.AppendLine(" ,[StartDate] ");
            sb.AppendLine(" ,[EndDate] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[Line] ");
            // EnableFlag is shown as fixed text for '0' and '1'; any other value, including null,
            // yields a null EnableFlagText.
            sb.AppendLine(" ,case [EnableFlag] ");
            sb.AppendLine(" when '0' then '否' ");
            sb.AppendLine(" when '1' then '是' ");
            sb.AppendLine(" end as [EnableFlagText] ");
            sb.AppendLine(" ,[TemplateType] ");
            sb.AppendLine(" FROM [dbo].[MProductBarcodeTemplate] ");
            sb.AppendLine(" where ");
            sb.AppendLine(" [ValidFlag] = '1' ");
            sb.AppendLine(sql);
            // Rows of one product are grouped by line, with the newest version first within each
            // line.
            sb.AppendLine(" order by [ProductID],[Line] asc,[VersionName] desc ");

            return DBManager.ExecuteDataSet(sb.ToString());
        }

        /// <summary>
        /// param
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public DataSet GetList(WorkParameters Param)
        {
            // where 1=1 lets every optional filter start with AND. No ValidFlag filter applies
            // unless the ValidFlag key is given, so without it soft-deleted rows are returned too.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" SELECT  ");
            sb.AppendLine(" [GUID] ");
            sb.AppendLine(" ,[ProductID] ");
            sb.AppendLine(" ,[Template] ");
            sb.AppendLine(" ,[TemplateFileType] ");
            sb.AppendLine(" ,[StartDate] ");
            sb.AppendLine(" ,[EndDate] ");
            sb.AppendLine(" ,[VersionName] ");
            sb.AppendLine(" ,[FacilityID] ");
            sb.AppendLine(" ,[Line] ");
            sb.AppendLine(" ,[MachineID] ");
            sb.AppendLine(" ,[FactoryID] ");
            sb.AppendLine(" ,[DepartmentID] ");
            sb.AppendLine(" ,[IslandsID] ");
            sb.AppendLine(" ,[CostCenter] ");
            sb.AppendLine(" ,[WorkCenter] ");
            sb.AppendLine(" ,[WorkArea] ");
            sb.AppendLine(" ,[ValidFlag] ");
            sb.AppendLine(" ,[EnableFlag] ");
            sb.AppendLine(" ,[TemplateType] ");
            sb.AppendLine(" FROM [dbo].[MProductBarcodeTemplate] ");
            sb.AppendLine(" where 1=1 ");
            if (Param.Contains("GUID")) sb.AppendLine(" and [GUID] = " + Param.GetSqlParam("GUID"));
            if (Param.Contains("ValidFlag")) sb.AppendLine(" and [ValidFlag] = " + Param.GetSqlParam("ValidFlag"));
            // LProductID and LLine are prefix matches: the value passes through Function.Quote and
            // is wrapped in N'...%', so P1 matches P10 and P1-X.
            if (Param.Contains("LProductID")) sb.AppendLine(" and [ProductID] like N'" + Function.Quote(Param.GetParam("LProductID")) + "%'");
            if (Param.Contains("LLine")) sb.AppendLine(" and [Line] like N'" + Function.Quote(Param.GetParam("LLine")) + "%'");
            if (Param.Contains("SortColumn"))
            {
                // Sorting is appended last; the column goes through SortColumnName and the
                // direction is reduced to asc or desc.
                sb.Append(" order by [" + SortColumnName(Param.GetParam("SortColumn")) + "] " + SortDirection(Param.GetParam("SortType")));
            }

            return DBManager.ExecuteDataSet(sb.ToString());
        }

        /// <summary>
        /// get new version
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public string GetNewVersion(WorkParameters Param)
        {
            // Reads the highest VersionName for the product and template type across all rows,
            // whatever their ValidFlag or EnableFlag. Numbers used by soft-deleted versions are
            // therefore not handed out again.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" SELECT  ");
            // A null VersionName becomes 99. SQL Server sorts nulls last in descending order, so
            // this only matters when every matching row has a null version, and then the result is
            // 100.
            sb.AppendLine(" top 1 isnull([VersionName],99) as [VersionName] ");
            sb.AppendLine(" FROM [dbo].[MProductBarcodeTemplate] ");
            sb.AppendLine(" where ");
            sb.AppendLine(" [ProductID] = " + Param.GetSqlParam("ProductID"));
            sb.AppendLine(" and [TemplateType] = " + Param.GetSqlParam("TemplateType"));
            sb.AppendLine(" order by [VersionName] desc ");

            DataTable versionTable = DBManager.ExecuteDataSet(sb.ToString()).Tables[0];

            // The top value is parsed with Function.toInt32 and incremented, so 105 gives 106.
            if (versionTable.Rows.Count > 0) return Convert.ToString(Function.toInt32(versionTable.Rows[0]["VersionName"].ToString()) + 1);

            // With no matching rows, numbering starts at 100, the same result a lone null version
            // gives.
            return "100";
        }

        /// <summary>
        /// AddByBytes
        /// </summary>
        /// <param name="Param"></param>
        /// <param name="buff"></param>
        public void Add(WorkParameters Param, byte[] buff)
        {
            // The column list and the VALUES list are built with matching Contains checks in the
            // same order. A change to one list must be mirrored in the other, or the counts differ
            // or values land in the wrong columns.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" INSERT INTO [MProductBarcodeTemplate] ");
            sb.AppendLine(" ( ");
            // GUID, Template and TemplateFileType are always written. GUID comes from newid(), the
            // file from @File, and TemplateFileType from Param whether or not the key is present.
            sb.AppendLine("  [GUID] ");
            if (Param.Contains("ProductID")) sb.AppendLine(" , [ProductID] ");
            sb.AppendLine(" , [Template] ");
            sb.AppendLine(" , [TemplateFileType] ");
            if (Param.Contains("StartDate")) sb.AppendLine(" , [StartDate] ");
            if (Param.Contains("EndDate")) sb.AppendLine(" , [EndDate] ");
            if (Param.Contains("VersionName")) sb.AppendLine(" , [VersionName] ");
            if (Param.Contains("FacilityID")) sb.AppendLine(" , [FacilityID] ");
            if (Param.Contains("Line")) sb.AppendLine(" , [Line] ");
            if (Param.Contains("MachineID")) sb.AppendLine(" , [MachineID] ");
            if (Param.Contains("FactoryID")) sb.AppendLine(" , [FactoryID] ");
            if (Param.Contains("DepartmentID")) sb.AppendLine(" , [DepartmentID] ");
            if (Param.Contains("IslandsID")) sb.AppendLine(" , [IslandsID] ");
            if (Param.Contains("CostCenter")) sb.AppendLine(" , [CostCenter] ");
            if (Param.Contains("WorkCenter")) sb.AppendLine(" , [WorkCenter] ");
            if (Param.Contains("WorkArea")) sb.AppendLine(" , [WorkArea] ");
            if (Param.Contains("CreateUser")) sb.AppendLine(" , [CreateUser] ");
            if (Param.Contains("UpdateUser")) sb.AppendLine(" , [UpdateUser] ");
            if (Param.Contains("EnableFlag")) sb.AppendLine(" , [EnableFlag] ");
            if (Param.Contains("TemplateType")) sb.AppendLine(" , [TemplateType] ");
            sb.AppendLine(" ) ");
            sb.AppendLine(" VALUES ");
            sb.AppendLine(" ( ");
            // newid() creates the GUID on the server; Add returns nothing, so callers do not learn
            // the new row's GUID from this method.
            sb.AppendLine("  newid()");
            if (Param.Contains("ProductID")) sb.AppendLine(" , " + Param.GetSqlParam("ProductID"));
            sb.AppendLine(" ,@File");
            sb.AppendLine(" , " + Param.GetSqlParam("TemplateFileType"));
            if (Param.Contains("StartDate")) sb.AppendLine(" , " + Param.GetSqlParam("StartDate"));
            if (Param.Contains("EndDate")) sb.AppendLine(" , " + Param.GetSqlParam("EndDate"));
            if (Param.Contains("VersionName")) sb.AppendLine(" , " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("FacilityID")) sb.AppendLine(" , " + Param.GetSqlParam("FacilityID"));
            if (Param.Contains("Line")) sb.AppendLine(" , " + Param.GetSqlParam("Line"));
            if (Param.Contains("MachineID")) sb.AppendLine(" , " + Param.GetSqlParam("MachineID"));
            if (Param.Contains("FactoryID")) sb.AppendLine(" , " + Param.GetSqlParam("FactoryID"));
            if (Param.Contains("DepartmentID")) sb.AppendLine(" , " + Param.GetSqlParam("DepartmentID"));
            if (Param.Contains("IslandsID")) sb.AppendLine(" , " + Param.GetSqlParam("IslandsID"));
            if (Param.Contains("CostCenter")) sb.AppendLine(" , " + Param.GetSqlParam("CostCenter"));
            if (Param.Contains("WorkCenter")) sb.AppendLine(" , " + Param.GetSqlParam("WorkCenter"));
            if (Param.Contains("WorkArea")) sb.AppendLine(" , " + Param.GetSqlParam("WorkArea"));
            if (Param.Contains("CreateUser")) sb.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("UpdateUser")) sb.AppendLine(" , " + Param.GetSqlParam("User"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" , " + Param.GetSqlParam("EnableFlag"));
            if (Param.Contains("TemplateType")) sb.AppendLine(" , " + Param.GetSqlParam("TemplateType"));
            sb.AppendLine(" ) ");

            // The file bytes are sent as a typed Image parameter instead of being spliced into the
            // text, and this parameter name must match the @File used in the VALUES list.
            SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@File", SqlDbType.Image)};
            parameters[0].Value = buff;

            DBManager.ExecuteNonQuery(sb.ToString(), parameters);
        }
        
        /// <summary>
        /// UpdateByBytes
        /// </summary>
        /// <param name="Param"></param>
        /// <param name="buff"></param>
        public void Update(WorkParameters Param, byte[] buff)
        {
            StringBuilder sb = new StringBuilder();

            // Updates one template row by GUID and runs at once. UpdateTime is always set first,
            // so every optional assignment can start with a comma. UpdateUser is taken from the
            // User key.
            sb.AppendLine(" update [MProductBarcodeTemplate] ");
            sb.AppendLine(" set ");
            sb.AppendLine(" [UpdateTime] =  getdate()");
            if (Param.Contains("User")) sb.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if (Param.Contains("ProductID")) sb.AppendLine(" ,[ProductID] =  " + Param.GetSqlParam("ProductID"));
            if (Param.Contains("StartDate")) sb.AppendLine(" ,[StartDate] =  " + Param.GetSqlParam("StartDate"));
            if (Param.Contains("EndDate")) sb.AppendLine(" ,[EndDate] =  " + Param.GetSqlParam("EndDate"));
            if (Param.Contains("VersionName")) sb.AppendLine(" ,[VersionName] =  " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("FacilityID")) sb.AppendLine(" ,[FacilityID] =  " + Param.GetSqlParam("FacilityID"));
            if (Param.Contains("Line")) sb.AppendLine(" ,[Line] =  " + Param.GetSqlParam("Line"));
            if (Param.Contains("MachineID")) sb.AppendLine(" ,[MachineID] =  " + Param.GetSqlParam("MachineID"));
            if (Param.Contains("FactoryID")) sb.AppendLine(" ,[FactoryID] =  " + Param.GetSqlParam("FactoryID"));
            if (Param.Contains("DepartmentID")) sb.AppendLine(" ,[DepartmentID] =  " + Param.GetSqlParam("DepartmentID"));
            if (Param.Contains("IslandsID")) sb.AppendLine(" ,[IslandsID] =  " + Param.GetSqlParam("IslandsID"));
            if (Param.Contains("CostCenter")) sb.AppendLine(" ,[CostCenter] =  " + Param.GetSqlParam("CostCenter"));
            if (Param.Contains("WorkCenter")) sb.AppendLine(" ,[WorkCenter] =  " + Param.GetSqlParam("WorkCenter"));
            if (Param.Contains("WorkArea")) sb.AppendLine(" ,[WorkArea] =  " + Param.GetSqlParam("WorkArea"));
            if (Param.Contains("ValidFlag")) sb.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" ,[EnableFlag] =  " + Param.GetSqlParam("EnableFlag"));
            if (Param.Contains("TemplateType")) sb.AppendLine(" ,[TemplateType] =  " + Param.GetSqlParam("TemplateType"));
            // Template and TemplateFileType change only when Function.isEmpty reports buff as
            // non-empty; otherwise the stored file and its type are kept.
            if (!Function.isEmpty(buff))
            {
                sb.AppendLine(" ,[Template] = @File");
                sb.AppendLine(" ,[TemplateFileType] = " + Param.GetSqlParam("TemplateFileType"));
            }
            sb.AppendLine(" WHERE  ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            // This check must match the one above: @File appears in the SQL only when buff is
            // non-empty, and the parameter is supplied only then.
            if (!Function.isEmpty(buff))
            {
                SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@File", SqlDbType.Image) };

                parameters[0].Value = buff;
                DBManager.ExecuteNonQuery(sb.ToString(), parameters);
            }
            else
            {
                DBManager.ExecuteNonQuery(sb.ToString());
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Update(WorkParameters Param)
        {
            // Returns text for the same field updates as Update, without executing it and without
            // touching the file. UpdateUser is set unconditionally from the User key.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" UPDATE [MProductBarcodeTemplate] ");
            sb.AppendLine(" SET  ");
            sb.AppendLine(" [UpdateTime] =  getdate()");
            sb.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            if (Param.Contains("ProductID")) sb.AppendLine(" ,[ProductID] =  " + Param.GetSqlParam("ProductID"));
            if (Param.Contains("StartDate")) sb.AppendLine(" ,[StartDate] =  " + Param.GetSqlParam("StartDate"));
            if (Param.Contains("EndDate")) sb.AppendLine(" ,[EndDate] =  " + Param.GetSqlParam("EndDate"));
            if (Param.Contains("VersionName")) sb.AppendLine(" ,[VersionName] =  " + Param.GetSqlParam("VersionName"));
            if (Param.Contains("FacilityID")) sb.AppendLine(" ,[FacilityID] =  " + Param.GetSqlParam("FacilityID"));
            if (Param.Contains("Line")) sb.AppendLine(" ,[Line] =  " + Param.GetSqlParam("Line"));
            if (Param.Contains("MachineID")) sb.AppendLine(" ,[MachineID] =  " + Param.GetSqlParam("MachineID"));
            if (Param.Contains("FactoryID")) sb.AppendLine(" ,[FactoryID] =  " + Param.GetSqlParam("FactoryID"));
            if (Param.Contains("DepartmentID")) sb.AppendLine(" ,[DepartmentID] =  " + Param.GetSqlParam("DepartmentID"));
            if (Param.Contains("IslandsID")) sb.AppendLine(" ,[IslandsID] =  " + Param.GetSqlParam("IslandsID"));
            if (Param.Contains("CostCenter")) sb.AppendLine(" ,[CostCenter] =  " + Param.GetSqlParam("CostCenter"));
            if (Param.Contains("WorkCenter")) sb.AppendLine(" ,[WorkCenter] =  " + Param.GetSqlParam("WorkCenter"));
            if (Param.Contains("WorkArea")) sb.AppendLine(" ,[WorkArea] =  " + Param.GetSqlParam("WorkArea"));
            if (Param.Contains("ValidFlag")) sb.AppendLine(" ,[ValidFlag] =  " + Param.GetSqlParam("ValidFlag"));
            if (Param.Contains("EnableFlag")) sb.AppendLine(" ,[EnableFlag] =  " + Param.GetSqlParam("EnableFlag"));
            if (Param.Contains("TemplateType")) sb.AppendLine(" ,[TemplateType] =  " + Param.GetSqlParam("TemplateType"));
            sb.AppendLine(" WHERE  ");
            // GUID is compared as nvarchar(40) against the string literal from GetSqlParam.
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return sb.ToString();
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public override string _Delete(WorkParameters Param)
        {
            // Returns soft-delete text for one GUID. ValidFlag becomes '0', so GetGridList and a
            // ValidFlag-filtered GetList no longer show the row, while GetNewVersion still counts
            // its version. UpdateUser is recorded only when User is given.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(" UPDATE [MProductBarcodeTemplate] ");
            sb.AppendLine(" SET  ");
            sb.AppendLine(" [UpdateTime] =  getdate()");
            if (Param.Contains("User")) sb.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));
            sb.AppendLine(" ,[ValidFlag] = '0' ");
            sb.AppendLine(" WHERE  ");
            sb.AppendLine(" convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return sb.ToString();
        }

        private static string SortColumnName(string column)
        {
            // Closing brackets are doubled so the name stays inside the brackets the caller adds:
            // Col]x becomes Col]]x, and null gives an empty name.
            return column == null ? "" : column.Replace("]", "]]");
        }

        private static string SortDirection(string sortType)
        {
            // Only desc sorts descending, matched in any case and after trimming surrounding
            // spaces. Null and any other text, such as down, give asc.
            string direction = sortType == null ? "" : sortType.Trim();
            return direction.Equals("desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
        }
    }
}

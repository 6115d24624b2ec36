/*
 * Builds SQL for the DCertificateValid table, which holds certificate fields per worker and
 * facility. _Add, _Update and _Delete only return SQL text and do not run it. The GetList
 * overloads build SELECT statements and run them through DBManager to return a DataSet. Rows are
 * never physically removed: IsValid = 1 marks a live row, the update, delete and list statements
 * all filter on it, and _Delete sets it to 0. Rows are addressed by their GUID, converted to
 * nvarchar(40) and compared as text with the supplied value.
 */
using System;
using System.Text;
using System.Data;
using CommonData;

namespace BusinessDao
{
    /// <summary>
    /// 排查组合证等级符合表的数据库接口实现类
    /// </summary>
    public class DCertificate : BaseDao
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public DCertificate()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="SqlConnectStr">数据库连接字符串</param>
        public DCertificate(string SqlConnectStr)
        {
            // Only this constructor assigns DBManager, and the GetList methods depend on it to run
            // their queries. The parameterless constructor leaves DBManager as the base class
            // leaves it.
            DBManager = new DataBaseManager(SqlConnectStr);
        }

        #region 必须重载的函数

        /// <summary>
        /// 创建添加Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public override string _Add(WorkParameters Param)
        {
            // The column list and the VALUES list are built in two passes over the same keys. Each
            // optional field is tested with Param.Contains in both passes and in the same order,
            // so the n-th column always lines up with the n-th value. Adding a field to one list
            // but not the other breaks the statement.
            StringBuilder Strsql = new StringBuilder();


            Strsql.AppendLine(" INSERT INTO [DCertificateValid] ");
            Strsql.AppendLine(" ( ");

            // WorkerName through FacilityDifficulty, and the fields after the certificates, are
            // always listed. Their values are read from Param whether or not the caller set them.
            Strsql.AppendLine(" [WorkerName] ");                        //  检测员姓名
            Strsql.AppendLine(" ,[WorkerNumber] ");                     //  检测员编号
            Strsql.AppendLine(" ,[ClassNum] ");                         //  班级
            Strsql.AppendLine(" ,[WorkerType] ");                       //  人员类别
            Strsql.AppendLine(" ,[FacilityName] ");                     //   特种设备类别
            Strsql.AppendLine(" ,[FacilityId] ");                       //   厂内编号
            Strsql.AppendLine(" ,[FacilityDifficulty] ");               //   作业项目难度系数
            // When one of the three certificate keys is absent, its column is left out of both
            // lists, so the database supplies that column's value instead of the statement.
            if (Param.Contains("CertificateOne"))
                Strsql.AppendLine(" , [CertificateOne] ");              //  证书编号1
            if (Param.Contains("CertificateTwo"))
                Strsql.AppendLine(" , [CertificateTwo] ");              //  证书编号2
            if (Param.Contains("CertificateThree"))
                Strsql.AppendLine(" , [CertificateThree] ");            //  证书编号3
            Strsql.AppendLine(" ,[FacilityIsLand] ");                   //   是否能完成特种设备类别内所有厂内编号
            Strsql.AppendLine(" ,[ValidDate] ");                        //   证书的有效期
            Strsql.AppendLine(" ,[PostNum] ");                          //   注册取证次数
            Strsql.AppendLine(" ,[SkillGrade] ");                       //   同类别及同技术等级人员检测工作时间进行技能水平检查
            Strsql.AppendLine(" ,[IsQualification] ");                  //   是否具有资格资质
            // Remark, CreateUser and UpdateUser follow the same rule: no key means no column and
            // no value.
            if (Param.Contains("Remark"))
                Strsql.AppendLine(" , [Remark] ");                      //  备注
            if (Param.Contains("CreateUser"))
                Strsql.AppendLine(" , [CreateUser] ");                  //  创建用户
            if (Param.Contains("UpdateUser"))
                Strsql.AppendLine(" , [UpdateUser] ");                  //  更新用户

            // CreateTime and UpdateTime are always written from Param. The insert does not stamp
            // the time itself, unlike _Update and _Delete, which use getdate().
            Strsql.AppendLine(" ,[CreateTime] ");                       //  创建时间

            Strsql.AppendLine(" ,[UpdateTime] ");                       //  更新时间

            Strsql.AppendLine(" ) ");
            Strsql.AppendLine(" VALUES ");
            Strsql.AppendLine(" ( ");
            // The first value has no leading comma, matching WorkerName as the first column. Every
            // later value begins with a comma.
            Strsql.AppendLine("  " + Param.GetSqlParam("WorkerName"));                         //   检测员姓名
            Strsql.AppendLine(" , " + Param.GetSqlParam("WorkerNumber"));                      //   检测员编号
            Strsql.AppendLine(" , " + Param.GetSqlParam("ClassNum"));                          //   班级
            Strsql.AppendLine(" , " + Param.GetSqlParam("WorkerType"));                        //   人员类别
            Strsql.AppendLine(" , " + Param.GetSqlParam("FacilityName"));                      //    特种设备类别
            Strsql.AppendLine(" , " + Param.GetSqlParam("FacilityId"));                        //    厂内编号
            Strsql.AppendLine(" , " + Param.GetSqlParam("FacilityDifficulty"));                //    作业项目难度系数
            if (Param.Contains("CertificateOne"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("CertificateOne"));                //  证书编号1
            if (Param.Contains("CertificateTwo"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("CertificateTwo"));                //  证书编号2
            if (Param.Contains("CertificateThree"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("CertificateThree"));              //  证书编号3
            Strsql.AppendLine(" , " + Param.GetSqlParam("FacilityIsLand"));                    //    是否能完成特种设备类别内所有厂内编号
            Strsql.AppendLine(" , " + Param.GetSqlParam("ValidDate"));                         //    证书的有效期
            Strsql.AppendLine(" , " + Param.GetSqlParam("PostNum"));                           //    注册取证次数
            Strsql.AppendLine(" , " + Param.GetSqlParam("SkillGrade"));                        //    同类别及同技术等级人员检测工作时间进行技能水平检查
            Strsql.AppendLine(" , " + Param.GetSqlParam("IsQualification"));                   //    是否具有资格资质
            if (Param.Contains("Remark"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("Remark"));                        //  备注
            if (Param.Contains("CreateUser"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("CreateUser"));                    //  创建用户
            if (Param.Contains("UpdateUser"))
                Strsql.AppendLine(" , " + Param.GetSqlParam("UpdateUser"));                    //  更新用户

            Strsql.AppendLine(" , " + Param.GetSqlParam("CreateTime"));                        //  创建时间

            Strsql.AppendLine(" , " + Param.GetSqlParam("UpdateTime"));                        //  更新时间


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

            // UpdateTime and UpdateUser are always set first, so the SET list is never empty and
            // every optional assignment can start with a comma. Example: a Param holding GUID,
            // User and Remark yields SET UpdateTime, UpdateUser and Remark only, and every other
            // column keeps its stored value.
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" UPDATE [DCertificateValid] ");
            Strsql.AppendLine(" SET  ");

            Strsql.AppendLine(" [UpdateTime] =  getdate()");
            // The user comes from the key 'User', not 'UpdateUser', which is the key _Add reads.
            Strsql.AppendLine(" ,[UpdateUser] =  " + Param.GetSqlParam("User"));

            // Each column is assigned only when its key is present. A caller can therefore change
            // one field without re-sending the others, and any key that is present emits an
            // assignment whatever its value.
            if (Param.Contains("WorkerName"))
            Strsql.AppendLine(" ,[WorkerName] =  " + Param.GetSqlParam("WorkerName"));                        //  检测员姓名
            if (Param.Contains("WorkerNumber"))
            Strsql.AppendLine(" ,[WorkerNumber] =  " + Param.GetSqlParam("WorkerNumber"));                     //  检测员编号
            if (Param.Contains("ClassNum"))
            Strsql.AppendLine(" ,[ClassNum] =  " + Param.GetSqlParam("ClassNum"));                             //  班级
            if (Param.Contains("WorkerType"))
            Strsql.AppendLine(" ,[WorkerType] =  " + Param.GetSqlParam("WorkerType"));                         //  人员类别
            if (Param.Contains("FacilityName"))
            Strsql.AppendLine(" ,[FacilityName] =  " + Param.GetSqlParam("FacilityName"));                     //  特种设备类别
            if (Param.Contains("FacilityId"))
            Strsql.AppendLine(" ,[FacilityId] =  " + Param.GetSqlParam("FacilityId"));                         //  厂内编号
            if (Param.Contains("FacilityDifficulty"))
            Strsql.AppendLine(" ,[FacilityDifficulty] =  " + Param.GetSqlParam("FacilityDifficulty"));         //  作业项目难度系数

            if (Param.Contains("CertificateOne"))
            Strsql.AppendLine(" ,[CertificateOne] =  " + Param.GetSqlParam("CertificateOne"));                 //  证书编号1
            if (Param.Contains("CertificateTwo"))
            Strsql.AppendLine(" ,[CertificateTwo] =  " + Param.GetSqlParam("CertificateTwo"));                 //  证书编号2
            if (Param.Contains("CertificateThree"))
            Strsql.AppendLine(" ,[CertificateThree] =  " + Param.GetSqlParam("CertificateThree"));             //  证书编号3
            if (Param.Contains("FacilityIsLand"))
            Strsql.AppendLine(" ,[FacilityIsLand] =  " + Param.GetSqlParam("FacilityIsLand"));                 //  是否能完成特种设备类别内所有厂内编号
            if (Param.Contains("ValidDate"))
            Strsql.AppendLine(" ,[ValidDate] =  " + Param.GetSqlParam("ValidDate"));                           //  证书的有效期
            if (Param.Contains("PostNum"))
            Strsql.AppendLine(" ,[PostNum] =  " + Param.GetSqlParam("PostNum"));                               //  注册取证次数
            if (Param.Contains("SkillGrade"))
            Strsql.AppendLine(" ,[SkillGrade] =  " + Param.GetSqlParam("SkillGrade"));                         //  同类别及同技术等级人员检测工作时间进行技能水平检查
            if (Param.Contains("IsQualification"))
            Strsql.AppendLine(" ,[IsQualification] =  " + Param.GetSqlParam("IsQualification"));               //  是否具有资格资质
            if (Param.Contains("Remark"))
            Strsql.AppendLine(" ,[Remark] =  " + Param.GetSqlParam("Remark"));                                 //  备注
            // Only live rows match. A row already soft-deleted by _Delete is not changed, and the
            // statement then affects zero rows.
            Strsql.AppendLine(" WHERE [IsValid] = 1 ");
            Strsql.AppendLine(" and convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));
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
            Strsql.AppendLine(" UPDATE [DCertificateValid] ");
            // This is a soft delete. The row stays and IsValid drops to 0, so the list queries,
            // which require IsValid = 1, stop returning it. Like _Update, it records the user from
            // the 'User' key and stamps the server time.
            Strsql.AppendLine(" SET [IsValid] = 0");
            Strsql.AppendLine(" ,[UpdateUser] = " + Param.GetSqlParam("User"));
            Strsql.AppendLine(" ,[UpdateTime] = GETDATE()");
            // Because of the IsValid = 1 condition, deleting the same GUID a second time changes
            // nothing. The first delete's UpdateUser and UpdateTime stay in place.
            Strsql.AppendLine(" WHERE [IsValid] = 1 ");
            Strsql.AppendLine(" and convert(nvarchar(40),[GUID]) =  " + Param.GetSqlParam("GUID"));

            return Strsql.ToString();
        }

        #endregion
        

        #region 自定义的函数

        /// <summary>
        /// 创建查询Sql语句的接口<br/>
        /// 参数中的名字默认是小写
        /// </summary>
        /// <param name="sql">sql语句</param>
        ///  <returns>数据集</returns>
        public DataSet GetList(string sql)
        {
            // Each column except GUID is wrapped in RTRIM to drop trailing spaces, then aliased
            // back to its own name so the DataSet keeps the plain column names. RTRIM yields
            // character data, so date and time columns also arrive as text rather than as date
            // values.
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" SELECT  ");
            Strsql.AppendLine(" [GUID]  ");
            Strsql.AppendLine(" ,RTRIM([WorkerName]) WorkerName ");
            Strsql.AppendLine(" ,RTRIM([WorkerNumber]) WorkerNumber  ");
            Strsql.AppendLine(" ,RTRIM([ClassNum]) ClassNum ");
            Strsql.AppendLine(" ,RTRIM([WorkerType]) WorkerType ");
            Strsql.AppendLine(" ,RTRIM([FacilityName]) FacilityName ");
            Strsql.AppendLine(" ,RTRIM([FacilityId]) FacilityId ");
            Strsql.AppendLine(" ,RTRIM([FacilityDifficulty]) FacilityDifficulty ");

            Strsql.AppendLine(" ,RTRIM([CertificateOne]) CertificateOne ");
            Strsql.AppendLine(" ,RTRIM([CertificateTwo]) CertificateTwo ");
            Strsql.AppendLine(" ,RTRIM([CertificateThree])  CertificateThree");
            Strsql.AppendLine(" ,RTRIM([FacilityIsLand])  FacilityIsLand");
            Strsql.AppendLine(" ,RTRIM([ValidDate])  ValidDate");
            Strsql.AppendLine(" ,RTRIM([PostNum])  PostNum");

            Strsql.AppendLine(" ,RTRIM([SkillGrade]) SkillGrade ");
            Strsql.AppendLine(" ,RTRIM([IsQualification]) IsQualification ");
            Strsql.AppendLine(" ,RTRIM([Remark]) Remark ");

            Strsql.AppendLine(" ,RTRIM([CreateUser]) CreateUser ");
            Strsql.AppendLine(" ,RTRIM([CreateTime]) CreateTime ");
            Strsql.AppendLine(" ,RTRIM([UpdateUser]) UpdateUser ");
            Strsql.AppendLine(" ,RTRIM([UpdateTime]) UpdateTime ");

            Strsql.AppendLine(" FROM [DCertificateValid] WHERE IsValid = 1");
            // The caller's text is placed right after WHERE IsValid = 1 and before the ORDER BY.
            // It must therefore be empty or an extra condition starting with AND, and must not
            // carry its own ORDER BY. Example: " and ClassNum = '3'" produces WHERE IsValid = 1
            // and ClassNum = '3' order by [FacilityId].
            Strsql.AppendLine(sql);
            Strsql.AppendLine(" order by [FacilityId]");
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
            // This overload uses the same column list as the string overload, but its only filter
            // is an optional GUID and it adds no ORDER BY, so the database chooses the row order.
            // Without a GUID key it returns every live row.
            StringBuilder Strsql = new StringBuilder();
            Strsql.AppendLine(" SELECT  ");
            Strsql.AppendLine(" [GUID]  ");
            Strsql.AppendLine(" ,RTRIM([WorkerName]) WorkerName ");
            Strsql.AppendLine(" ,RTRIM([WorkerNumber]) WorkerNumber  ");
            Strsql.AppendLine(" ,RTRIM([ClassNum]) ClassNum ");
            Strsql.AppendLine(" ,RTRIM([WorkerType]) WorkerType ");
            Strsql.AppendLine(" ,RTRIM([FacilityName]) FacilityName ");
            Strsql.AppendLine(" ,RTRIM([FacilityId]) FacilityId ");
            Strsql.AppendLine(" ,RTRIM([FacilityDifficulty]) FacilityDifficulty ");

            Strsql.AppendLine(" ,RTRIM([CertificateOne]) CertificateOne ");
            Strsql.AppendLine(" ,RTRIM([CertificateTwo]) CertificateTwo ");
            Strsql.AppendLine(" ,RTRIM([CertificateThree])  CertificateThree");
            Strsql.AppendLine(" ,RTRIM([FacilityIsLand])  FacilityIsLand");
            Strsql.AppendLine(" ,RTRIM([ValidDate])  ValidDate");
            Strsql.AppendLine(" ,RTRIM([PostNum])  PostNum");

            Strsql.AppendLine(" ,RTRIM([SkillGrade]) SkillGrade ");
            Strsql.AppendLine(" ,RTRIM([IsQualification]) IsQualification ");
            Strsql.AppendLine(" ,RTRIM([Remark]) Remark ");

            Strsql.AppendLine(" ,RTRIM([CreateUser]) CreateUser ");
            Strsql.AppendLine(" ,RTRIM([CreateTime]) CreateTime ");
            Strsql.AppendLine(" ,RTRIM([UpdateUser]) UpdateUser ");
            Strsql.AppendLine(" ,RTRIM([UpdateTime]) UpdateTime ");

            Strsql.AppendLine(" FROM [dbo].[DCertificateValid] WHERE IsValid = 1");
            if (Param.Contains("GUID"))
                Strsql.AppendLine(" and convert(nvarchar(40),[GUID]) = " + Param.GetSqlParam("GUID"));
            return DBManager.ExecuteDataSet(Strsql.ToString());
        }

        /// <summary>
        /// Delegates to GetList(string), so the same rules for the appended condition and the
        /// FacilityId ordering apply.
        /// </summary>
        public DataSet GetGridList(string sql)
        {

            return GetList(sql);
        }

        #endregion
    }
}

using System;

namespace CommonData
{
    /// <summary>
    /// 数据库接口的基类<br/>
    /// 子类重载 _Add/_Update/_Delete 生成sql语句，Add/Update/Delete 执行它们
    /// </summary>
    public abstract class BaseDao
    {
        /// <summary>
        /// 数据库操作对象
        /// </summary>
        public DataBaseManager DBManager { get; set; }

        /// <summary>
        /// 构造方法<br/>
        /// 使用配置文件中 appSettings 的 ConnectionString
        /// </summary>
        protected BaseDao()
        {
            DBManager = new DataBaseManager();
        }

        /// <summary>
        /// 创建添加Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public virtual string _Add(WorkParameters Param)
        {
            return string.Empty;
        }

        /// <summary>
        /// 创建修改Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public virtual string _Update(WorkParameters Param)
        {
            return string.Empty;
        }

        /// <summary>
        /// 创建删除Sql语句的接口
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        ///  <returns>sql语句</returns>
        public virtual string _Delete(WorkParameters Param)
        {
            return string.Empty;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        public void Add(WorkParameters Param)
        {
            DBManager.ExecuteNonQuery(_Add(Param));
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        public void Update(WorkParameters Param)
        {
            DBManager.ExecuteNonQuery(_Update(Param));
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Param">工作参数对象</param>
        public void Delete(WorkParameters Param)
        {
            DBManager.ExecuteNonQuery(_Delete(Param));
        }
    }
}

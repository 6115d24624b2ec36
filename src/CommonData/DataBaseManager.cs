/*
 * Runs SQL text through System.Data.SqlClient, with a new connection for each call that is
 * disposed before the call returns, so calls share no connection or transaction. ExecuteDataSet
 * collects every result set, ExecuteNonQuery returns one command's row count, and ExecuteSqlTran
 * runs a list of statements in one transaction on one connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace CommonData
{
    /// <summary>
    /// 数据库操作类<br/>
    /// 每次调用使用新的连接，可以在多个线程中同时调用
    /// </summary>
    public class DataBaseManager
    {
        private readonly string ConnectionString;

        /// <summary>
        /// 构造方法<br/>
        /// 使用配置文件中 appSettings 的 ConnectionString
        /// </summary>
        public DataBaseManager()
            : this(ConfigurationManager.AppSettings["ConnectionString"])
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="SqlConnectStr">数据库连接字符串</param>
        public DataBaseManager(string SqlConnectStr)
        {
            ConnectionString = SqlConnectStr;
        }

        /// <summary>
        /// 执行查询，每个结果集是数据集中的一个表
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">sql参数</param>
        ///  <returns>数据集</returns>
        public DataSet ExecuteDataSet(string sql, params SqlParameter[] parameters)
        {
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                command.Parameters.AddRange(parameters);
                // Fill opens the closed connection and closes it again afterwards. It names the
                // tables Table, Table1, … in result-set order, and a statement that returns no
                // result set adds no table.
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <param name="parameters">sql参数</param>
        ///  <returns>影响的行数</returns>
        public int ExecuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                // Gives -1 for statements other than INSERT, UPDATE and DELETE, such as CREATE
                // TABLE.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行多条sql语句，出错时回滚
        /// </summary>
        /// <param name="sqls">sql语句</param>
        ///  <returns>影响的行数</returns>
        public int ExecuteSqlTran(List<string> sqls)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        int count = 0;
                        foreach (string sql in sqls)
                        {
                            // Each command must carry the transaction, because SqlClient refuses a
                            // command without it on a connection that has a pending local
                            // transaction.
                            using (SqlCommand command = new SqlCommand(sql, connection, transaction))
                            {
                                // Counts add up over the list: two one-row inserts and a three-row
                                // update return 5. An empty list commits nothing and returns 0.
                                count += command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                        return count;
                    }
                    catch
                    {
                        // Any failure rolls back the statements already run, and throw then passes
                        // the original exception on.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }
    }
}

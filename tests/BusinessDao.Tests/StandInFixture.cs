using System;
using System.Data;
using System.IO;
using System.Linq;
using CommonData;
using SqlServerStandIn;

namespace BusinessDao.Tests
{
    /// <summary>The stand-in for SQL Server on a free port, with db/schema.sql: a new database for each test.</summary>
    public abstract class StandInFixture : IDisposable
    {
        private readonly StandInServer Server;

        protected StandInFixture()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "db", "schema.sql")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            Server = new StandInServer(0, Path.Combine(root, "db", "schema.sql"));
        }

        /// <summary>The connection string of the stand-in.</summary>
        protected string Db
        {
            get { return Server.ConnectionString; }
        }

        /// <summary>A new GUID, written as SQL Server writes it.</summary>
        public static string NewId()
        {
            return Guid.NewGuid().ToString().ToUpperInvariant();
        }

        /// <summary>Links a node to its parent in MNodeRelate.</summary>
        protected void Link(string node, string parent, string type)
        {
            new BusinessDao.MNodeRelate(Db).Add(P("NodeID", node, "ParentNodeID", parent, "NodeType", type, "User", "u"));
        }

        /// <summary>Adds a row with a new GUID and a name (MWorkCenter and MManagementBody have no DAO that writes them).</summary>
        protected string AddNamed(string table, string column, string name)
        {
            string id = NewId();
            new DataBaseManager(Db).ExecuteNonQuery("INSERT INTO " + table + " ([GUID], [" + column + "]) VALUES (N'" + id + "', N'" + name + "')");
            return id;
        }

        /// <summary>A DataTable as a caller fills it: column names split at spaces, a row each.</summary>
        public static DataTable Table(string columns, params string[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                table.Columns.Add(column);
            foreach (string[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>Parameters as a caller makes them: a one-row DataTable of names and values.</summary>
        public static WorkParameters P(params string[] namesAndValues)
        {
            string[] names = namesAndValues.Where((v, i) => i % 2 == 0).ToArray();
            return new WorkParameters(Table(string.Join(" ", names), namesAndValues.Where((v, i) => i % 2 == 1).ToArray()), true);
        }

        /// <summary>The values of one column of a table (the first by default).</summary>
        public static string[] Column(DataSet ds, string name, int table = 0)
        {
            return ds.Tables[table].Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).ToArray();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}

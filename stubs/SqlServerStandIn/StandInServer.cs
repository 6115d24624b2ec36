// A stand-in for SQL Server (not SQL Server itself): listens on 127.0.0.1, speaks as much TDS as
// System.Data.SqlClient needs (TdsSession) and hands every statement to SQLite after turning it into
// SQLite's dialect (TSqlDialect). One SQLite database file lives as long as the server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>What one statement gave: a result set (Columns and Rows) or a count of changed rows.</summary>
    public sealed class StatementResult
    {
        public string[] Columns;
        public List<object[]> Rows;
        public int Affected = -1;
    }

    public sealed class StandInServer : IDisposable
    {
        private readonly TcpListener Listener;
        private readonly string DatabasePath;
        private readonly ConcurrentDictionary<TcpClient, bool> Clients = new ConcurrentDictionary<TcpClient, bool>();
        private readonly ConcurrentDictionary<string, InlineFunction> Functions = new ConcurrentDictionary<string, InlineFunction>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The port it listens on (a free one when 0 was asked for).</summary>
        public int Port { get; private set; }

        /// <summary>A SqlClient connection string for this server.</summary>
        public string ConnectionString
        {
            get { return "Server=127.0.0.1," + Port + ";Database=ZFWEB;User Id=sa;Password=any;Encrypt=False"; }
        }

        /// <summary>Runs each script (GO lines end a batch), then listens on 127.0.0.1:port.</summary>
        public StandInServer(int port, params string[] scripts)
        {
            DatabasePath = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N") + ".db");
            using (SqliteConnection connection = OpenDatabase())
            {
                using (SqliteCommand wal = new SqliteCommand("PRAGMA journal_mode=WAL", connection))
                    wal.ExecuteNonQuery();
                foreach (string script in scripts)
                    foreach (string batch in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    {
                        string error;
                        Execute(connection, batch, null, out error);
                        if (error != null) throw new InvalidOperationException(script + ": " + error);
                    }
            }
            Listener = new TcpListener(IPAddress.Loopback, port);
            Listener.Start();
            Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "stand-in listener" }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = Listener.AcceptTcpClient();
                    Clients[client] = true;
                    new Thread(() =>
                    {
                        new TdsSession(this, client).Run();
                        bool gone;
                        Clients.TryRemove(client, out gone);
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>A connection of its own for each client, with the functions that T-SQL has and SQLite lacks.</summary>
        internal SqliteConnection OpenDatabase()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + DatabasePath + ";Default Timeout=30;Pooling=False");
            connection.Open();
            // getdate returns local time as text in the form yyyy-MM-dd HH:mm:ss.fff, whereas SQL
            // Server's GETDATE returns a datetime value.
            connection.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            // newid returns an upper-case GUID as text, not a uniqueidentifier value as in SQL
            // Server.
            connection.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
            connection.CreateFunction<string, object, object, long?>("datediff", DateDiff);
            return connection;
        }

        /// <summary>datediff(unit, a, b): the unit boundaries crossed from a to b.</summary>
        private static long? DateDiff(string unit, object start, object end)
        {
            if (start == null || end == null || start is DBNull || end is DBNull) return null;
            DateTime a = DateTime.Parse(Convert.ToString(start, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            DateTime b = DateTime.Parse(Convert.ToString(end, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            // Only the units month and minute are known here, with no abbreviations such as mm or
            // mi. SQL Server's DATEDIFF also takes year, day, hour, second and others, and these
            // throw here.
            switch (unit)
            {
                case "month":
                    return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "minute":
                    return b.Ticks / TimeSpan.TicksPerMinute - a.Ticks / TimeSpan.TicksPerMinute;
                default:
                    throw new InvalidOperationException("datediff: the unit " + unit + " is not known to the stand-in");
            }
        }

        /// <summary>Runs a batch statement by statement; stops at the first error, whose message it gives.</summary>
        internal List<StatementResult> Execute(SqliteConnection connection, string sql, IDictionary<string, object> parameters, out string error)
        {
            List<StatementResult> results = new List<StatementResult>();
            error = null;
            try
            {
                foreach (List<Token> statement in TSqlDialect.SplitStatements(TSqlDialect.Tokenize(sql)))
                {
                    StatementResult result = new StatementResult();
                    results.Add(result);
                    if (statement.Count > 1 && statement[0].Is("create") && statement[1].Is("function"))
                    {
                        KeyValuePair<string, InlineFunction> function = TSqlDialect.ParseFunction(statement);
                        // The function is kept only in this server's memory and never reaches
                        // SQLite. A second CREATE FUNCTION with the same name replaces the first,
                        // whereas SQL Server reports that the object already exists.
                        Functions[function.Key] = function.Value;
                        continue;
                    }
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = TSqlDialect.Translate(statement, Functions);
                        if (parameters != null)
                            foreach (KeyValuePair<string, object> parameter in parameters)
                                if (command.CommandText.IndexOf(parameter.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.FieldCount > 0)
                            {
                                result.Columns = new string[reader.FieldCount];
                                for (int i = 0; i < reader.FieldCount; i++) result.Columns[i] = reader.GetName(i);
                                result.Rows = new List<object[]>();
                                while (reader.Read())
                                {
                                    object[] row = new object[reader.FieldCount];
                                    for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                                    result.Rows.Add(row);
                                }
                            }
                            else
                            {
                                while (reader.Read()) { }
                                result.Affected = reader.RecordsAffected;
                            }
                        }
                    }
                }
            }
            catch (Exception e) when (e is SqliteException || e is InvalidOperationException || e is FormatException || e is ArgumentException)
            {
                error = e.Message;
            }
            return results;
        }

        public void Dispose()
        {
            Listener.Stop();
            foreach (TcpClient client in Clients.Keys)
                client.Dispose();
            SqliteConnection.ClearAllPools();
            foreach (string suffix in new[] { "", "-wal", "-shm" })
            {
                try { File.Delete(DatabasePath + suffix); }
                catch (IOException) { }
            }
        }
    }
}

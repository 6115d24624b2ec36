// A stand-in for SQL Server (not SQL Server itself), for tries and tests of this library:
//   dotnet run --project stubs/SqlServerStandIn -- PORT SCRIPT...
// listens on 127.0.0.1:PORT (0: a free port), runs each script, and runs the statements of its clients
// on SQLite until it is stopped.
using System;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: SqlServerStandIn PORT SCRIPT...");
                return 2;
            }
            StandInServer server = new StandInServer(port, args.Skip(1).ToArray());
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Dispose();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + server.Port);
            Console.WriteLine("Connection string: " + server.ConnectionString);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

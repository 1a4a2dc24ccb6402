// Entry point of the SQL Server stand-in: SqlServer.exe PORT [seed.sql ...]
using System;
using System.Linq;
using System.Threading;

namespace SqlServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var database = new Database(Database.SchemaFiles().Concat(args.Skip(1)));
            new Server(database, int.Parse(args[0])).Start();
            Console.WriteLine("SqlServer listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

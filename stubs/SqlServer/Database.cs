// Stand-in for SQL Server: the store behind the TDS server, on SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;

namespace SqlServer
{
    /// <summary>One store for every database name a client logs in to; schemas are attached SQLite databases.</summary>
    public sealed class Database : IDisposable
    {
        /// <summary>Runs the T-SQL scripts in order (batches split on GO lines): the schema, then seeds.</summary>
        public Database(IEnumerable<string> scriptPaths) { throw new NotImplementedException(); }

        /// <summary>The schema scripts shipped beside the program (Database/*.sql, by name).</summary>
        public static IEnumerable<string> SchemaFiles() { throw new NotImplementedException(); }

        /// <summary>One session per client connection.</summary>
        public Session Open() { throw new NotImplementedException(); }

        public void Dispose() { }
    }

    public sealed class Session : IDisposable
    {
        /// <summary>Runs a batch, or the statement of sp_executesql, with its parameters (names with '@');
        /// one Result per statement that returns rows or changes rows, in order.</summary>
        public IList<Result> Execute(string sql, IList<Parameter> parameters) { throw new NotImplementedException(); }

        /// <summary>Runs a stored procedure by the name the client sends ([cs].[name], cs.name ...).</summary>
        public IList<Result> ExecuteProcedure(string name, IList<Parameter> parameters, out int returnStatus) { throw new NotImplementedException(); }

        public void BeginTransaction() { throw new NotImplementedException(); }
        public void Commit() { throw new NotImplementedException(); }
        public void Rollback() { throw new NotImplementedException(); }
        public bool InTransaction => false;
        public void Dispose() { }
    }

    public sealed class Parameter
    {
        public string Name;          // with '@'
        public object Value;         // a CLR value of Type, or DBNull.Value
        public Type Type;            // int, long, short, byte, bool, decimal, double, float, string, DateTime, Guid, byte[]
        public bool IsOutput;
    }

    public sealed class Column
    {
        public string Name;
        public Type Type;            // int, long, short, byte, bool, decimal, double, string, DateTime, Guid, byte[]
    }

    public sealed class Result
    {
        public IList<Column> Columns;      // null when the statement returns no rows
        public IList<object[]> Rows;       // values of the column's Type, or DBNull.Value
        public int RecordsAffected = -1;   // rows changed by insert, update, delete; -1 for a select
    }

    /// <summary>An error that reaches the client as an ERROR token (and so as SqlException).</summary>
    public sealed class SqlError : Exception
    {
        public SqlError(string message, int number = 50000) : base(message) { Number = number; }
        public int Number { get; }
    }
}

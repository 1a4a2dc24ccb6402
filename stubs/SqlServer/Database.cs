// Stand-in for SQL Server: the store behind the TDS server, on SQLite (Mono.Data.Sqlite).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServer
{
    /// <summary>One store for every database name a client logs in to; schemas are attached SQLite databases.</summary>
    public sealed class Database : IDisposable
    {
        internal readonly object Sync = new object();
        internal readonly SqliteConnection Connection;
        internal readonly HashSet<string> Schemas = new HashSet<string>();
        internal readonly Dictionary<string, Routine> Procedures = new Dictionary<string, Routine>();
        internal readonly Dictionary<string, Routine> Functions = new Dictionary<string, Routine>();
        int sessions;

        static Database()
        {
            foreach (var f in new[] { typeof(LenFunction), typeof(IsNumericFunction), typeof(GetDateFunction), typeof(NewIdFunction) })
                SqliteFunction.RegisterFunction(f);
        }

        /// <summary>Runs the T-SQL scripts in order (batches split on GO lines): the schema, then seeds.</summary>
        public Database(IEnumerable<string> scriptPaths)
        {
            Connection = new SqliteConnection("Data Source=:memory:");
            Connection.Open();
            using (var session = Open())
                foreach (var path in scriptPaths)
                    foreach (var batch in TSql.Batches(File.ReadAllText(path)))
                    {
                        try { session.Execute(batch, new Parameter[0]); }
                        catch (SqlError e) { throw new SqlError(Path.GetFileName(path) + ": " + e.Message + " in: " + batch.Trim(), e.Number); }
                    }
        }

        /// <summary>The schema scripts shipped beside the program (Database/*.sql, by name).</summary>
        public static IEnumerable<string> SchemaFiles()
        {
            var dir = Path.Combine(Path.GetDirectoryName(typeof(Database).Assembly.Location), "Database");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.sql").OrderBy(Path.GetFileName, StringComparer.Ordinal).ToList() : new List<string>();
        }

        /// <summary>One session per client connection.</summary>
        public Session Open() => new Session(this, Interlocked.Increment(ref sessions));

        public void Dispose() => Connection.Dispose();
    }

    public sealed class Session : IDisposable
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly Database db;
        readonly int id;
        int trancount;

        internal Session(Database db, int id) { this.db = db; this.id = id; }

        /// <summary>Runs a batch, or the statement of sp_executesql, with its parameters (names with '@');
        /// one Result per statement that returns rows or changes rows, in order.</summary>
        public IList<Result> Execute(string sql, IList<Parameter> parameters)
        {
            return Guarded(results => Run(TSql.Lex(sql), Values(parameters), results));
        }

        /// <summary>Runs a stored procedure by the name the client sends ([cs].[name], cs.name ...).</summary>
        public IList<Result> ExecuteProcedure(string name, IList<Parameter> parameters, out int returnStatus)
        {
            // The status is always 0, and a value given to RETURN in the procedure is dropped,
            // where SQL Server would send it back.
            returnStatus = 0;
            return Guarded(results => Call(name, TSql.Key(TSql.Lex(name), 0, out _), Values(parameters), new List<object>(), results));
        }

        /// <summary>
        /// Every session shares one SQLite connection, so changes made inside a transaction are
        /// seen by other sessions before the commit, unlike SQL Server, and rolling back undoes
        /// every change made on the connection since this session's savepoint.
        /// </summary>
        public void BeginTransaction() => Guarded(r => { if (trancount++ == 0) NonQuery("SAVEPOINT s" + id); });

        public void Commit() => Guarded(r =>
        {
            if (trancount == 0) throw new SqlError("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
            if (--trancount == 0) End("RELEASE s" + id);
        });

        public void Rollback() => Guarded(r =>
        {
            if (trancount == 0) throw new SqlError("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
            trancount = 0;
            End("ROLLBACK TO s" + id + "; RELEASE s" + id);
        });

        public bool InTransaction => trancount > 0;

        public void Dispose()
        {
            if (trancount > 0) Rollback();
        }

        void End(string sql)
        {
            // a savepoint of this session is gone when another session released an enclosing one
            try { NonQuery(sql); } catch (SqliteException) { }
        }

        IList<Result> Guarded(Action<List<Result>> action)
        {
            lock (db.Sync)
            {
                var results = new List<Result>();
                try { action(results); }
                catch (SqliteException e) { throw new SqlError(e.Message.Split('\n').Last().Trim()); }
                catch (Exception e) when (!(e is SqlError)) { throw new SqlError(e.Message); }
                return results;
            }
        }

        void Run(List<Tok> tokens, Dictionary<string, object> vars, List<Result> results)
        {
            if (tokens.Count == 0) return;
            if ((tokens[0].Is("create") || tokens[0].Is("alter")) && tokens.Skip(1).Take(3).Any(x => x.Is("procedure") || x.Is("proc") || x.Is("function")))
            {
                var routine = TSql.ParseRoutine(tokens, out var key, out var function);
                (function ? db.Functions : db.Procedures)[key] = routine;
                return;
            }
            bool skip = false;
            foreach (var st in TSql.Split(tokens))
            {
                if (skip) { skip = false; continue; }
                string w0 = st[0].Lower, w1 = st.Count > 1 ? st[1].Lower : "";
                // SET @variable, IF and BEGIN blocks are valid T-SQL but are rejected here; only
                // an IF on @@trancount and BEGIN TRAN get through.
                if (w0 == "set" && st.Count > 1 && st[1].Kind == K.Param) throw new SqlError("SET @variable is not supported here.");
                if (w0 == "set" || w0 == "use" || w0 == "print") continue;   // nocount, identity_insert, isolation level ...
                if (w0 == "if" && w1 != "@@trancount") throw new SqlError("IF is not supported here.");
                if (w0 == "begin" && w1 != "tran" && w1 != "transaction") throw new SqlError("BEGIN blocks are not supported here.");
                if (w0 == "return") return;
                // The condition after @@trancount is not evaluated: the next statement runs
                // exactly when a transaction is open, whatever SQL Server would make of the test.
                if (w0 == "if") skip = trancount == 0;
                else if (w0 == "begin") BeginTransaction();
                else if (w0 == "commit") Commit();
                else if (w0 == "rollback") Rollback();
                else if (w0 == "exec" || w0 == "execute") Exec(st, vars, results);
                else if (w0 == "truncate") Statement(TSql.Lex("delete from " + TSql.Join(st.Skip(2))), vars, results);
                else if (w0 == "create" && w1 == "schema")
                {
                    if (st[2].Lower != "dbo" && db.Schemas.Add(st[2].Lower)) NonQuery("ATTACH DATABASE ':memory:' AS [" + st[2].Lower + "]");
                }
                else if (w0 == "create" && w1 == "table") NonQuery(TSql.CreateTable(st, e => TSql.Join(Rewrite(e))));
                else if (w0 == "create" && st.Take(4).Any(x => x.Is("index"))) { }   // indexes change nothing the code sees
                else Statement(st, vars, results);
            }
        }

        List<Tok> Rewrite(List<Tok> st) =>
            TSql.Rewrite(st, key => db.Functions.TryGetValue(key, out var f) ? f : null, db.Schemas, trancount > 0);

        void Statement(List<Tok> st, Dictionary<string, object> vars, List<Result> results)
        {
            var t = Rewrite(st);
            bool changes = t[0].Is("insert") || t[0].Is("update") || t[0].Is("delete");
            // An existing temp table of that name is dropped, where SQL Server would fail the
            // CREATE.
            if (t[0].Is("create") && t[1].Is("temp")) NonQuery("DROP TABLE IF EXISTS temp." + t[3].Sql);   // left by a failed batch
            using (var cmd = Command(t, vars))
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0) results.Add(Read(r));
                else if (changes) results.Add(new Result { RecordsAffected = r.RecordsAffected });
            }
            if (t[0].Is("create") && st[0].Is("select"))
            {
                // SELECT ... INTO counts the rows it copied
                int name = t.FindIndex(x => x.Is("table")) + 1;
                var count = Scalar(TSql.Lex("count(*) from " + TSql.Join(t.GetRange(name, t.FindIndex(x => x.Is("as")) - name))), vars);
                results.Add(new Result { RecordsAffected = System.Convert.ToInt32(count) });
            }
        }

        void Exec(List<Tok> st, Dictionary<string, object> vars, List<Result> results)
        {
            var key = TSql.Key(st, 1, out int end);
            var named = new Dictionary<string, object>();
            var positional = new List<object>();
            if (end < st.Count)
                foreach (var part in TSql.Commas(st, end, st.Count))
                {
                    var a = part.Where(x => !x.Is("output") && !x.Is("out")).ToList();
                    if (a.Count > 2 && a[0].Kind == K.Param && a[1].IsSym("=")) named[a[0].Lower] = Eval(a.Skip(2).ToList(), vars);
                    else if (a.Count > 0) positional.Add(Eval(a, vars));
                }
            Call(TSql.Join(st.GetRange(1, end - 1)), key, named, positional, results);
        }

        void Call(string name, string key, Dictionary<string, object> named, List<object> positional, List<Result> results)
        {
            if (key == null || !db.Procedures.TryGetValue(key, out var proc))
                throw new SqlError("Could not find stored procedure '" + name + "'.", 2812);
            if (positional.Count > proc.Params.Count)
                throw new SqlError("Procedure or function " + name + " has too many arguments specified.", 8144);
            foreach (var n in named.Keys)
                if (!proc.Params.Any(p => p.Key == n))
                    throw new SqlError(n + " is not a parameter for procedure " + name + ".", 8145);
            var vars = new Dictionary<string, object>();
            for (int i = 0; i < proc.Params.Count; i++)
            {
                var p = proc.Params[i];
                // A parameter with no default that the caller leaves out reads as NULL, where SQL
                // Server fails the call with error 201.
                vars[p.Key] = i < positional.Count ? positional[i]
                    : named.TryGetValue(p.Key, out var v) ? v
                    : p.Value == null ? DBNull.Value : Eval(p.Value, vars);
            }
            Run(proc.Body, vars, results);
        }

        object Eval(List<Tok> e, Dictionary<string, object> vars) =>
            e.Count == 1 && e[0].Kind == K.Param ? (vars.TryGetValue(e[0].Lower, out var v) ? v : DBNull.Value) : Scalar(e, vars);

        object Scalar(List<Tok> e, Dictionary<string, object> vars)
        {
            using (var cmd = Command(Rewrite(new[] { new Tok(K.Word, "select") }.Concat(e).ToList()), vars))
                return cmd.ExecuteScalar() ?? DBNull.Value;
        }

        void NonQuery(string sql)
        {
            using (var cmd = new SqliteCommand(sql, db.Connection)) cmd.ExecuteNonQuery();
        }

        static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "!=", "<", ">", "<=", ">=" };

        SqliteCommand Command(List<Tok> t, Dictionary<string, object> vars)
        {
            // SQL Server compares a character column with a number as numbers; a CAST gives the number
            // the numeric affinity that makes SQLite do the same
            bool Compares(int j) => j >= 0 && j < t.Count && t[j].Kind == K.Sym && Comparisons.Contains(t[j].Text);
            string Sql(Tok x, int i)
            {
                var value = x.Kind == K.Param && vars.TryGetValue(x.Lower, out var v) ? v : null;
                var comparedLiteral = x.Kind == K.Num && (Compares(i - 1) || Compares(i + 1));
                if (value is long || comparedLiteral && x.Text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    return "CAST(" + x.Sql + " AS INTEGER)";
                return value is double || comparedLiteral ? "CAST(" + x.Sql + " AS REAL)" : x.Sql;
            }
            var cmd = new SqliteCommand(string.Join(" ", t.Select(Sql)), db.Connection);
            // a parameter the client did not send reads as NULL
            foreach (var name in t.Where(x => x.Kind == K.Param).Select(x => x.Lower).Distinct())
                cmd.Parameters.AddWithValue(name, vars.TryGetValue(name, out var v) ? v : DBNull.Value);
            return cmd;
        }

        // ---- values ----

        static Dictionary<string, object> Values(IList<Parameter> parameters)
        {
            var vars = new Dictionary<string, object>();
            foreach (var p in parameters ?? new Parameter[0])
                vars[(p.Name.StartsWith("@") ? p.Name : "@" + p.Name).ToLowerInvariant()] = ToDb(p.Value);
            return vars;
        }

        static object ToDb(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return DBNull.Value;
                case Guid g: return g.ToString("D");
                // Dates are stored as text to the millisecond, not rounded to the 1/300 second
                // steps of SQL Server's datetime.
                case DateTime d: return d.ToString(DateFormat, Inv);
                case bool b: return b ? 1L : 0L;
                // Decimals are stored as doubles, so digits beyond about fifteen significant ones
                // are lost, unlike SQL Server's exact decimal type.
                case decimal m: return (double)m;
                case float f: return (double)f;
                case string _: case byte[] _: case double _: case long _: return v;
                case int _: case short _: case byte _: case sbyte _: case ushort _: case uint _: return System.Convert.ToInt64(v);
                default: return System.Convert.ToString(v, Inv);
            }
        }

        static Result Read(SqliteDataReader r)
        {
            int n = r.FieldCount;
            var decl = Enumerable.Range(0, n).Select(i => r.GetDataTypeName(i) ?? "").ToArray();
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    try { row[i] = r.GetValue(i); }
                    catch (Exception e) when (!(e is SqliteException)) { throw new SqlError("Conversion failed for column " + r.GetName(i) + " (" + decl[i] + "): " + e.Message, 245); }
                }
                rows.Add(row);
            }
            var columns = new List<Column>();
            for (int i = 0; i < n; i++)
            {
                var type = TypeOf(decl[i], out int scale) ?? Infer(rows, i);
                foreach (var row in rows) row[i] = ToClr(row[i], type, scale);
                columns.Add(new Column { Name = r.GetName(i), Type = type });
            }
            return new Result { Columns = columns, Rows = rows };
        }

        /// <summary>The CLR type of a declared T-SQL column type; null when there is none to go by.</summary>
        static Type TypeOf(string decl, out int scale)
        {
            var d = decl.ToLowerInvariant();
            int p = d.IndexOf('(');
            scale = -1;
            switch ((p < 0 ? d : d.Substring(0, p)).Trim())
            {
                case "": case "num": return null;
                case "int": case "integer": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "money": case "smallmoney": scale = 4; return typeof(decimal);
                case "decimal": case "numeric":
                    var a = p < 0 ? new string[0] : d.Substring(p + 1).TrimEnd(')').Split(',');
                    scale = a.Length > 1 ? int.Parse(a[1].Trim()) : 0;
                    return typeof(decimal);
                case "float": case "real": case "double": return typeof(double);
                case "datetime": case "datetime2": case "date": case "smalldatetime": return typeof(DateTime);
                case "uniqueidentifier": return typeof(Guid);
                case "varbinary": case "binary": case "image": case "blob": return typeof(byte[]);
                // Any other declared type, such as time or datetimeoffset, reaches the client as a
                // string rather than as the TimeSpan or DateTimeOffset that SQL Server sends.
                default: return typeof(string);
            }
        }

        /// <summary>Expressions have no declared type: integers give int (long when one does not fit), reals double, else text.</summary>
        static Type Infer(List<object[]> rows, int i)
        {
            var values = rows.Select(x => x[i]).Where(x => !(x is DBNull)).ToList();
            // An expression column with no rows, or only NULLs, is typed as string, whatever type
            // SQL Server would give it.
            if (values.Count == 0 || values.Any(x => x is string)) return typeof(string);
            if (values.Any(x => x is byte[])) return typeof(byte[]);
            if (values.Any(x => x is double)) return typeof(double);
            if (values.All(x => x is long || x is int)) return values.All(x => System.Convert.ToInt64(x) >= int.MinValue && System.Convert.ToInt64(x) <= int.MaxValue) ? typeof(int) : typeof(long);
            return typeof(string);
        }

        static object ToClr(object v, Type type, int scale)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v.GetType() == type && type != typeof(decimal)) return v;
            if (type == typeof(string))
                return v is byte[] b ? Encoding.UTF8.GetString(b) : v is DateTime d ? d.ToString(DateFormat, Inv) : System.Convert.ToString(v, Inv);
            if (type == typeof(Guid)) return v is byte[] g ? new Guid(g) : Guid.Parse(v.ToString());
            if (type == typeof(DateTime)) return DateTime.Parse(System.Convert.ToString(v, Inv), Inv);
            if (type == typeof(byte[])) return Encoding.UTF8.GetBytes(System.Convert.ToString(v, Inv));
            if (type == typeof(bool)) return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToBoolean(v, Inv);
            if (type == typeof(decimal))
            {
                var m = System.Convert.ToDecimal(v, Inv);
                return scale >= 0 ? Math.Round(m, scale, MidpointRounding.AwayFromZero) : m;
            }
            return System.Convert.ChangeType(v, type, Inv);
        }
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

    // T-SQL functions SQLite lacks
    [SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class LenFunction : SqliteFunction
    {
        public override object Invoke(object[] a) => a[0] is DBNull ? a[0] : (long)Convert.ToString(a[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
    }

    [SqliteFunction(Name = "isnumeric", Arguments = 1, FuncType = FunctionType.Scalar)]
    sealed class IsNumericFunction : SqliteFunction
    {
        /// <summary>
        /// Strings are read as invariant decimals, so some that SQL Server's ISNUMERIC accepts,
        /// such as '1e5' or '$', give 0 here.
        /// </summary>
        public override object Invoke(object[] a) => a[0] is long || a[0] is double || (a[0] is string s && decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out _)) ? 1L : 0L;
    }

    [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    sealed class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] a) => DateTime.Now.ToString(Session.DateFormat, CultureInfo.InvariantCulture);
    }

    [SqliteFunction(Name = "newid", Arguments = 0, FuncType = FunctionType.Scalar)]
    sealed class NewIdFunction : SqliteFunction
    {
        public override object Invoke(object[] a) => Guid.NewGuid().ToString("D");
    }
}

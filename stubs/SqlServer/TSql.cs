// Stand-in for SQL Server: reading T-SQL and rewriting it into the SQLite dialect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServer
{
    enum K { Word, Quoted, Param, Str, Num, Sym }

    sealed class Tok
    {
        public K Kind;
        public string Text;   // Quoted: the name without brackets; Str: with its quotes
        public Tok(K kind, string text) { Kind = kind; Text = text; }

        public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool Named(string name) => IsName && string.Equals(Text, name, StringComparison.OrdinalIgnoreCase);
        public bool IsSym(string s) => Kind == K.Sym && Text == s;
        public bool IsName => Kind == K.Word || Kind == K.Quoted;
        public string Lower => Text.ToLowerInvariant();

        public string Sql =>
            Kind == K.Quoted ? "[" + Text + "]" :
            Kind == K.Param ? Text.ToLowerInvariant() : Text;
    }

    /// <summary>A stored procedure or inline table function: its parameters (with default) and body.</summary>
    sealed class Routine
    {
        public List<KeyValuePair<string, List<Tok>>> Params = new List<KeyValuePair<string, List<Tok>>>();
        public List<Tok> Body;
    }

    static class TSql
    {
        public static List<Tok> Lex(string s)
        {
            var t = new List<Tok>();
            int i = 0, n = s.Length;
            Func<int, char> at = k => k < n ? s[k] : '\0';
            while (i < n)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c)) i++;
                else if (c == '-' && at(i + 1) == '-') while (i < n && s[i] != '\n') i++;
                else if (c == '/' && at(i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    var sb = new StringBuilder();
                    for (i++; i < n && (s[i] != close || at(i + 1) == close); i++) { sb.Append(s[i]); if (s[i] == close) i++; }
                    i++;
                    t.Add(new Tok(K.Quoted, sb.ToString()));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && at(i + 1) == '\''))
                {
                    if (c != '\'') st = ++i;
                    for (i++; i < n && (s[i] != '\'' || at(i + 1) == '\''); i++) if (s[i] == '\'') i++;
                    i = Math.Min(i + 1, n);
                    t.Add(new Tok(K.Str, s.Substring(st, i - st)));
                }
                else if (c == '0' && (at(i + 1) == 'x' || at(i + 1) == 'X'))
                {
                    for (i += 2; i < n && Uri.IsHexDigit(s[i]); i++) { }
                    t.Add(new Tok(K.Str, "x'" + s.Substring(st + 2, i - st - 2) + "'"));
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(at(i + 1))))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (at(i) == 'e' || at(i) == 'E') { i++; if (at(i) == '+' || at(i) == '-') i++; while (char.IsDigit(at(i))) i++; }
                    t.Add(new Tok(K.Num, s.Substring(st, i - st)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    for (i++; i < n && (char.IsLetterOrDigit(s[i]) || "_$#@".IndexOf(s[i]) >= 0); i++) { }
                    var w = s.Substring(st, i - st);
                    t.Add(new Tok(c == '#' ? K.Quoted : c == '@' && !w.StartsWith("@@") ? K.Param : K.Word, w));
                }
                else
                {
                    var two = s.Substring(i, Math.Min(2, n - i));
                    t.Add(new Tok(K.Sym, new[] { "<=", ">=", "<>", "!=", "||" }.Contains(two) ? two : c.ToString()));
                    i += t[t.Count - 1].Text.Length;
                }
            }
            return t;
        }

        public static string Join(IEnumerable<Tok> t) => string.Join(" ", t.Select(x => x.Sql));

        /// <summary>Batches of a script: the text between lines that hold only GO.</summary>
        public static IEnumerable<string> Batches(string script)
        {
            var sb = new StringBuilder();
            foreach (var line in script.Split('\n'))
            {
                // Only a line that holds exactly GO ends a batch here, so a line such as GO 5
                // stays inside the batch text; sqlcmd and Management Studio would run the batch
                // that many times.
                if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase)) { yield return sb.ToString(); sb.Clear(); }
                else sb.Append(line).Append('\n');
            }
            yield return sb.ToString();
        }

        static readonly HashSet<string> StatementWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "insert", "update", "delete", "drop", "create", "alter", "exec", "execute", "with", "set",
            "declare", "begin", "commit", "rollback", "truncate", "use", "print", "if", "return", "merge"
        };

        /// <summary>Splits a batch into statements, on ';' and where a statement keyword starts a new one.</summary>
        public static List<List<Tok>> Split(List<Tok> t)
        {
            for (int i = 0; i + 3 < t.Count; i++)
                if (t[i].Is("with") && t[i + 1].IsSym("(") && t[i + 2].Is("nolock")) t.RemoveRange(i--, 4);
            var all = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            bool main = false;    // WITH: its statement has begun; INSERT: values or select seen; UPDATE: set seen
            foreach (var tok in t)
            {
                if (tok.IsSym("(")) depth++;
                else if (tok.IsSym(")")) depth--;
                if (depth == 0 && tok.IsSym(";")) { if (cur.Count > 0) all.Add(cur); cur = new List<Tok>(); continue; }
                if (depth == 0 && cur.Count > 0 && tok.Kind == K.Word && StatementWords.Contains(tok.Text) && !Continues(cur, tok, ref main))
                {
                    all.Add(cur);
                    cur = new List<Tok>();
                }
                if (cur.Count == 0) main = false;
                else if (depth == 0 && cur[0].Is("insert") && (tok.Is("values") || tok.Is("select"))) main = true;
                cur.Add(tok);
            }
            if (cur.Count > 0) all.Add(cur);
            return all;
        }

        static bool Continues(List<Tok> cur, Tok tok, ref bool main)
        {
            var first = cur[0];
            var prev = cur[cur.Count - 1];
            if (tok.Is("select") && (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect"))) return true;
            if (first.Is("insert")) return tok.Is("select") && !main;
            if (first.Is("with") && !main && (tok.Is("select") || tok.Is("insert") || tok.Is("update") || tok.Is("delete"))) return main = true;
            if (first.Is("update") && tok.Is("set") && !main) return main = true;
            if (first.Is("create")) return tok.Is("select") || (tok.Is("with") && prev.IsSym(")"));
            return false;
        }

        /// <summary>Schema.name key of a (one- or more-part) name; schema dbo when none is given.</summary>
        public static string Key(List<Tok> t, int start, out int end)
        {
            var parts = new List<string>();
            end = start;
            while (end < t.Count && t[end].IsName)
            {
                parts.Add(t[end].Text.ToLowerInvariant());
                end++;
                if (end < t.Count && t[end].IsSym(".")) end++; else break;
            }
            if (parts.Count == 0) return null;
            var schema = parts.Count > 1 ? parts[parts.Count - 2] : "dbo";
            return (schema == "main" ? "dbo" : schema) + "." + parts[parts.Count - 1];
        }

        public static int Close(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsSym("(")) d++;
                else if (t[i].IsSym(")") && --d == 0) return i;
            }
            return t.Count - 1;
        }

        /// <summary>Comma-separated parts between from and to (exclusive) at their own depth.</summary>
        public static List<List<Tok>> Commas(List<Tok> t, int from, int to)
        {
            var parts = new List<List<Tok>> { new List<Tok>() };
            int d = 0;
            for (int i = from; i < to; i++)
            {
                if (t[i].IsSym("(")) d++;
                else if (t[i].IsSym(")")) d--;
                if (d == 0 && t[i].IsSym(",")) parts.Add(new List<Tok>());
                else parts[parts.Count - 1].Add(t[i]);
            }
            return parts;
        }

        // ---- CREATE PROCEDURE / FUNCTION ----

        /// <summary>CREATE PROC name @a type = default, ... AS [BEGIN] body [END]; CREATE FUNCTION name (@a type) RETURNS TABLE AS RETURN (select).</summary>
        public static Routine ParseRoutine(List<Tok> t, out string key, out bool function)
        {
            int i = 1;
            if (t[i].Is("or")) i += 2;
            function = t[i].Is("function");
            key = Key(t, i + 1, out i);
            var r = new Routine();
            bool paren = t[i].IsSym("(");
            int end = paren ? Close(t, i) : t.FindIndex(i, x => x.Is("as"));
            foreach (var p in Commas(t, paren ? i + 1 : i, end))
            {
                if (p.Count == 0 || p[0].Kind != K.Param) continue;
                int eq = p.FindIndex(x => x.IsSym("="));
                var def = eq < 0 ? null : p.Skip(eq + 1).TakeWhile(x => !x.Is("output") && !x.Is("out") && !x.Is("readonly")).ToList();
                r.Params.Add(new KeyValuePair<string, List<Tok>>(p[0].Text.ToLowerInvariant(), def));
            }
            i = t.FindIndex(end, x => x.Is("as")) + 1;
            if (function) i = t.FindIndex(i - 1, x => x.Is("return")) + 1;
            int last = t.Count - 1;
            while (last > i && t[last].IsSym(";")) last--;
            bool wrapped = function ? t[i].IsSym("(") && Close(t, i) == last : t[i].Is("begin") && t[last].Is("end");
            r.Body = wrapped ? t.GetRange(i + 1, last - i - 1) : t.GetRange(i, last - i + 1);
            return r;
        }

        // ---- CREATE TABLE ----

        static readonly string[] TextTypes = { "char", "nchar", "varchar", "nvarchar", "text", "ntext", "uniqueidentifier", "sysname" };

        /// <summary>CREATE TABLE in SQLite: the T-SQL type names stay as declared types; IDENTITY becomes INTEGER PRIMARY KEY AUTOINCREMENT.</summary>
        public static string CreateTable(List<Tok> t, Func<List<Tok>, string> expr)
        {
            int open = t.FindIndex(x => x.IsSym("("));
            var name = t.GetRange(2, open - 2).Select(x => x.Named("dbo") ? new Tok(K.Word, "main") : x);
            var cols = new List<string>();
            string identity = null;
            List<Tok> key = null;
            foreach (var d in Commas(t, open + 1, Close(t, open)))
            {
                if (d.Count == 0) continue;
                var c = d[0].Is("constraint") ? d.Skip(2).ToList() : d;
                if (c[0].Is("primary")) { key = c; continue; }
                if (c[0].Is("unique")) { cols.Add("UNIQUE " + Join(c.SkipWhile(x => !x.IsSym("(")).TakeWhile(x => !x.IsSym(")")).Concat(new[] { new Tok(K.Sym, ")") }))); continue; }
                // FOREIGN KEY, CHECK and INDEX entries are dropped, and a column's own REFERENCES
                // or CHECK ends its parsing further down, so none of these rules is enforced in
                // this stub, whereas SQL Server enforces foreign keys and check constraints.
                if (c[0].Is("foreign") || c[0].Is("check") || c[0].Is("index")) continue;
                var type = d[1].Lower;
                var col = new StringBuilder(d[0].Sql + " " + type);
                int i = 2;
                if (i < d.Count && d[i].IsSym("("))
                {
                    int e = Close(d, i);
                    // A length survives only as part of the declared type name, which SQLite does
                    // not enforce, so an over-long value is stored whole where SQL Server raises a
                    // truncation error.
                    if (!d[i + 1].Is("max")) col.Append(Join(d.GetRange(i, e - i + 1)).Replace(" ", ""));
                    i = e + 1;
                }
                bool ident = false;
                for (; i < d.Count; i++)
                {
                    var w = d[i];
                    if (w.Is("not")) { col.Append(" NOT NULL"); i++; }
                    else if (w.Is("identity")) { ident = true; if (i + 1 < d.Count && d[i + 1].IsSym("(")) i = Close(d, i + 1); }
                    else if (w.Is("primary")) { col.Append(" PRIMARY KEY"); i++; if (i + 1 < d.Count && (d[i + 1].Is("clustered") || d[i + 1].Is("nonclustered"))) i++; }
                    else if (w.Is("unique")) col.Append(" UNIQUE");
                    else if (w.Is("constraint") || w.Is("collate")) i++;
                    else if (w.Is("default"))
                    {
                        int s = ++i;
                        if (d[i].IsSym("-")) i++;
                        if (d[i].IsSym("(")) i = Close(d, i);
                        else if (i + 1 < d.Count && d[i + 1].IsSym("(")) i = Close(d, i + 1);
                        col.Append(" DEFAULT (" + expr(d.GetRange(s, i - s + 1)) + ")");
                    }
                    else if (w.Is("references") || w.Is("check")) break;
                }
                // IDENTITY seed and increment are skipped, so keys start at 1 and step by 1
                // whatever the declaration says, and the declared type and NOT NULL are replaced;
                // SQL Server honours IDENTITY(seed, increment).
                if (ident) { identity = d[0].Text; cols.Add(d[0].Sql + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
                // Every text-typed column gets NOCASE, and a COLLATE clause in the definition is
                // skipped, so a column declared case-sensitive in SQL Server still compares
                // without case here; NOCASE also folds only ASCII letters, unlike SQL Server's
                // case-insensitive collations.
                if (TextTypes.Contains(type)) col.Append(" COLLATE NOCASE");
                cols.Add(col.ToString());
            }
            if (key != null)
            {
                int o = key.FindIndex(x => x.IsSym("("));
                var keyCols = key.GetRange(o, Close(key, o) - o).Where(x => x.IsName && !x.Is("asc") && !x.Is("desc")).Select(x => x.Sql).ToList();
                if (identity == null) cols.Add("PRIMARY KEY (" + string.Join(", ", keyCols) + ")");
                else if (keyCols.Count != 1 || !string.Equals(keyCols[0], "[" + identity + "]", StringComparison.OrdinalIgnoreCase)) cols.Add("UNIQUE (" + string.Join(", ", keyCols) + ")");
            }
            return "CREATE TABLE " + Join(name) + " (" + string.Join(", ", cols) + ")";
        }

        // ---- statement rewriting ----

        static readonly HashSet<string> StringFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "ifnull", "isnull", "coalesce", "ltrim", "rtrim", "upper", "lower", "substring", "substr", "left", "right", "replace", "trim" };

        static readonly HashSet<string> ClauseWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "from", "into", "where", "group", "order", "having", "union", "except", "intersect", "option" };

        /// <summary>Rewrites one T-SQL statement into SQLite: names, functions, TOP, alias = expr, SELECT INTO, string +.</summary>
        public static List<Tok> Rewrite(List<Tok> src, Func<string, Routine> function, ICollection<string> schemas, bool inTransaction)
        {
            var t = new List<Tok>(src);
            // inline table functions: name (args) -> (body with the arguments in place of the parameters)
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsName || (i > 0 && t[i - 1].IsSym("."))) continue;
                var key = Key(t, i, out int end);
                if (end >= t.Count || !t[end].IsSym("(") || t[end - 1].IsSym(".")) continue;
                int close = Close(t, end);
                var args = Commas(t, end + 1, close);
                List<Tok> body;
                if ((key.EndsWith(".splitstring") || key == "dbo.string_split") && args.Count >= 2)
                    body = Lex(string.Format(
                        "(with recursive _split(value, rest) as (select null, ({0}) || ({1}) union all " +
                        "select substr(rest, 1, instr(rest, ({1})) - 1), substr(rest, instr(rest, ({1})) + length(({1}))) from _split where rest <> '') " +
                        "select value from _split where value is not null)", Join(args[0]), Join(args[1])));
                else
                {
                    var f = function(key);
                    if (f == null) continue;
                    body = new List<Tok> { new Tok(K.Sym, "(") };
                    foreach (var b in f.Body)
                    {
                        int p = b.Kind == K.Param ? f.Params.FindIndex(x => x.Key == b.Lower) : -1;
                        if (p < 0) body.Add(b);
                        else { body.Add(new Tok(K.Sym, "(")); body.AddRange(p < args.Count ? args[p] : f.Params[p].Value ?? new List<Tok> { new Tok(K.Word, "NULL") }); body.Add(new Tok(K.Sym, ")")); }
                    }
                    body.Add(new Tok(K.Sym, ")"));
                }
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, body);
                i--;
            }
            // SCOPE_IDENTITY() and @@IDENTITY both become last_insert_rowid(), which SQL Server
            // keeps apart by scope; @@ROWCOUNT becomes changes(), which counts only rows written
            // by the last INSERT, UPDATE or DELETE, not rows a SELECT returned as in SQL Server;
            // @@TRANCOUNT is only ever 0 or 1, not the nesting depth.
            for (int i = 0; i < t.Count; i++)
            {
                var w = t[i];
                bool call = i + 1 < t.Count && t[i + 1].IsSym("(");
                if (w.IsSym("(") && i + 2 < t.Count && t[i + 1].Is("max") && t[i + 2].IsSym(")") && i > 0 && t[i - 1].Kind == K.Word) { t.RemoveRange(i, 3); i--; }
                else if (w.Named("dbo") && i + 1 < t.Count && t[i + 1].IsSym(".")) t[i] = new Tok(K.Word, "main");
                else if (w.Is("isnull") && call) t[i] = new Tok(K.Word, "ifnull");
                else if (w.Is("scope_identity") && call) t[i] = new Tok(K.Word, "last_insert_rowid");
                else if (w.Is("@@identity")) { t[i] = new Tok(K.Word, "last_insert_rowid"); t.Insert(i + 1, new Tok(K.Sym, "(")); t.Insert(i + 2, new Tok(K.Sym, ")")); }
                else if (w.Is("@@rowcount")) { t[i] = new Tok(K.Word, "changes"); t.Insert(i + 1, new Tok(K.Sym, "(")); t.Insert(i + 2, new Tok(K.Sym, ")")); }
                else if (w.Is("@@trancount")) t[i] = new Tok(K.Num, inTransaction ? "1" : "0");
            }
            // three-part names db.schema.object: the database part goes (every database is this one store)
            for (int i = 0; i + 4 < t.Count; i++)
                if (t[i].IsName && t[i + 1].IsSym(".") && t[i + 2].IsName && t[i + 3].IsSym(".") && t[i + 4].IsName
                    && (t[i + 2].Is("main") || schemas.Contains(t[i + 2].Lower)) && (i == 0 || !t[i - 1].IsSym(".")))
                    t.RemoveRange(i, 2);
            for (int i = 0; i < t.Count; i++)
                if (t[i].Is("select")) Select(t, i);
            SelectInto(t);
            Concatenation(t);
            return t;
        }

        /// <summary>SELECT [DISTINCT] TOP n list -> SELECT list ... LIMIT n; list items alias = expr -> expr AS alias.</summary>
        static void Select(List<Tok> t, int at)
        {
            int i = at + 1;
            if (i < t.Count && (t[i].Is("distinct") || t[i].Is("all"))) i++;
            if (i < t.Count && t[i].Is("top"))
            {
                int e = t[i + 1].IsSym("(") ? Close(t, i + 1) : i + 1;
                var n = t.GetRange(i + 1, e - i);
                t.RemoveRange(i, e - i + 1);
                int d = 0, end = i;
                for (; end < t.Count; end++)
                {
                    if (t[end].IsSym("(")) d++;
                    else if (t[end].IsSym(")") && --d < 0) break;
                }
                t.Insert(end, new Tok(K.Word, "LIMIT"));
                t.InsertRange(end + 1, n);
            }
            int listEnd = i, depth = 0;
            for (; listEnd < t.Count; listEnd++)
            {
                if (t[listEnd].IsSym("(")) depth++;
                else if (t[listEnd].IsSym(")") && --depth < 0) break;
                if (depth == 0 && t[listEnd].Kind == K.Word && (ClauseWords.Contains(t[listEnd].Text) || t[listEnd].Is("LIMIT"))) break;
            }
            var items = Commas(t, i, listEnd);
            if (!items.Any(x => x.Count > 2 && x[0].IsName && x[1].IsSym("="))) return;
            var list = new List<Tok>();
            foreach (var x in items)
            {
                if (list.Count > 0) list.Add(new Tok(K.Sym, ","));
                if (x.Count > 2 && x[0].IsName && x[1].IsSym("=")) { list.AddRange(x.Skip(2)); list.Add(new Tok(K.Word, "AS")); list.Add(x[0]); }
                else list.AddRange(x);
            }
            t.RemoveRange(i, listEnd - i);
            t.InsertRange(i, list);
        }

        /// <summary>SELECT list INTO #t FROM ... -> CREATE TEMP TABLE [#t] AS SELECT list FROM ...</summary>
        static void SelectInto(List<Tok> t)
        {
            if (t.Count == 0 || !t[0].Is("select")) return;
            int d = 0;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].IsSym("(")) d++;
                else if (t[i].IsSym(")")) d--;
                else if (d == 0 && t[i].Is("from")) return;
                else if (d == 0 && t[i].Is("into"))
                {
                    Key(t, i + 1, out int end);
                    var name = t.GetRange(i + 1, end - i - 1);
                    t.RemoveRange(i, end - i);
                    t.InsertRange(0, Lex("CREATE " + (name[0].Text.StartsWith("#") ? "TEMP " : "") + "TABLE " + Join(name) + " AS"));
                    return;
                }
            }
        }

        /// <summary>a + b + 'x' -> a || b || 'x' when an operand of the chain is a string.</summary>
        static void Concatenation(List<Tok> t)
        {
            for (int p = 0; p < t.Count; p++)
            {
                if (!t[p].IsSym("+")) continue;
                var pluses = new List<int> { p };
                bool text = false;
                // leftwards
                int q = p;
                while (true)
                {
                    int s = OperandStart(t, q - 1);
                    if (s < 0) break;
                    text |= IsText(t, s, q - 1);
                    if (s > 0 && t[s - 1].IsSym("+")) { q = s - 1; pluses.Add(q); } else break;
                }
                q = p;
                while (true)
                {
                    int e = OperandEnd(t, q + 1);
                    if (e < 0) break;
                    text |= IsText(t, q + 1, e);
                    if (e + 1 < t.Count && t[e + 1].IsSym("+")) { q = e + 1; pluses.Add(q); } else break;
                }
                // Only a chain holding a string literal, a cast to a text type or a string
                // function over a literal turns into ||; a + between two text columns stays +,
                // which SQLite evaluates as numeric addition, whereas SQL Server concatenates
                // them.
                if (text) foreach (var x in pluses) t[x] = new Tok(K.Sym, "||");
                p = q;
            }
        }

        static int OperandStart(List<Tok> t, int e)
        {
            if (e < 0) return -1;
            int s = e;
            if (t[e].IsSym(")"))
            {
                int d = 0;
                for (s = e; s >= 0; s--)
                {
                    if (t[s].IsSym(")")) d++;
                    else if (t[s].IsSym("(") && --d == 0) break;
                }
                if (s > 0 && t[s - 1].Kind == K.Word) s--;
            }
            else if (t[e].Kind == K.Sym) return -1;
            while (s > 1 && t[s - 1].IsSym(".") && t[s - 2].IsName) s -= 2;
            return s;
        }

        static int OperandEnd(List<Tok> t, int s)
        {
            if (s >= t.Count) return -1;
            if (t[s].IsSym("(")) return Close(t, s);
            if (t[s].Kind == K.Sym) return -1;
            int e = s;
            while (e + 2 < t.Count && t[e + 1].IsSym(".") && t[e + 2].IsName) e += 2;
            if (e + 1 < t.Count && t[e + 1].IsSym("(") && t[e].Kind == K.Word) e = Close(t, e + 1);
            return e;
        }

        static bool IsText(List<Tok> t, int s, int e)
        {
            if (s == e) return t[s].Kind == K.Str && !t[s].Text.StartsWith("x'");
            if (t[s].Is("cast") || t[s].Is("convert"))
            {
                var type = t[s].Is("cast") ? t[e - 1] : t[s + 2];
                if (type.IsSym(")")) type = t[t.FindLastIndex(e - 1, x => x.IsSym("(")) - 1];
                return type.Kind == K.Word && TextTypes.Contains(type.Lower);
            }
            return t[s].Kind == K.Word && StringFunctions.Contains(t[s].Text) && t.Skip(s).Take(e - s + 1).Any(x => x.Kind == K.Str);
        }
    }
}

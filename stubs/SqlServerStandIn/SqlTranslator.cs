// Part of the SQL Server stand-in: adapts each batch of T-SQL that the classes send to SQLite,
// and no more than they need. String literals and quoted names are masked first, so that the
// rewrites below only ever see code; the batch is then split into statements at paren depth 0.
// Stored procedures and scalar functions are kept in the stand-in's own table StandIn_Procedure:
// a procedure runs by substituting the call's arguments into the stored body, a function call is
// replaced by its RETURN expression with the arguments substituted.
// Oracle forms the outbound bills use: nvl, sysdate, trunc, decode, rownum<=n, the jiekou. and
// carinfo. schemas, start with .. connect by prior (a recursive CTE), and outer joins written with
// (+) (LEFT JOIN .. ON for the table marked (+)).
// CREATE TABLE: decimal/numeric columns get REAL storage, an IDENTITY primary key SQLite's own
// auto-numbered INTEGER PRIMARY KEY. As on the server, '' is 0 in ifnull(x,'')='' and in an UPDATE
// of a number column, and a whole number joined to text reads 1, not 1.0.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class SqlTranslator
    {
        private const RegexOptions CI = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex Masked = new Regex("\u0001(\\d+)\u0001");
        private static readonly Regex Word = new Regex(@"[A-Za-z_@#][\w@#$]*");
        private static readonly string[] StatementWords = { "select", "insert", "update", "delete", "if", "declare", "exec", "execute", "create", "drop" };

        public static string Translate(string arg_sql, SqliteConnection arg_conn)
        {
            List<string> v_literals = new List<string>();
            string v_sql = Mask(arg_sql, v_literals);
            if (Regex.IsMatch(v_sql, @"^\s*create\s+(proc|procedure|function)\b", CI))
            {
                return Unmask(CreateProcedure(v_sql, v_literals), v_literals);
            }
            v_sql = Functions(v_sql, arg_conn, v_literals);
            v_sql = Rewrite(v_sql);
            // ifnull(x,'')='': SQL Server turns '' into 0 where x is a number
            v_sql = Regex.Replace(v_sql, "(ifnull\\s*\\([^()]*,\\s*\u0001(\\d+)\u0001\\s*\\))\\s*=\\s*\u0001(\\d+)\u0001", m => v_literals[int.Parse(m.Groups[2].Value)] == "''" && v_literals[int.Parse(m.Groups[3].Value)] == "''"
                ? m.Groups[1].Value + " in (\u0001" + m.Groups[3].Value + "\u0001,0)" : m.Value);
            v_sql = IfExists(v_sql);
            StringBuilder v_out = new StringBuilder();
            Dictionary<string, string> v_variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string v_statement in Split(v_sql))
            {
                // DECLARE @v type / SET @v = expr: later statements take (expr) for @v
                Match v_set = Regex.Match(v_statement, @"^\s*set\s+(@\w+)\s*=(.*)$", CI);
                if (v_set.Success)
                {
                    // SET keeps the expression as text and pastes it into each later statement, so
                    // it is evaluated again at every use, unlike SQL Server, which evaluates it
                    // once and stores the value.
                    v_variables[v_set.Groups[1].Value] = "(" + v_set.Groups[2].Value + ")";
                    continue;
                }
                // A DECLARE is dropped whole, including any = value initializer that SQL Server
                // would assign; a variable that is never SET keeps its @name in the statement.
                if (Regex.IsMatch(v_statement, @"^\s*declare\b", CI)) continue;
                string v_text = v_statement;
                foreach (KeyValuePair<string, string> v_variable in v_variables)
                {
                    v_text = Regex.Replace(v_text, Regex.Escape(v_variable.Key) + @"\b", v_variable.Value.Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
                v_out.Append(Statement(v_text, arg_conn, v_literals)).Append(";\n");
            }
            return Unmask(v_out.ToString(), v_literals);
        }

        #region 掩码
        private static string Mask(string arg_sql, List<string> arg_literals)
        {
            StringBuilder v_out = new StringBuilder();
            int i = 0;
            while (i < arg_sql.Length)
            {
                char c = arg_sql[i];
                if (c == '\'' || c == '"' || c == '[')
                {
                    char v_close = c == '[' ? ']' : c;
                    int j = i + 1;
                    while (j < arg_sql.Length)
                    {
                        if (arg_sql[j] == v_close)
                        {
                            if (v_close != ']' && j + 1 < arg_sql.Length && arg_sql[j + 1] == v_close) { j += 2; continue; }
                            break;
                        }
                        j++;
                    }
                    string v_text = arg_sql.Substring(i, Math.Min(j + 1, arg_sql.Length) - i);
                    if (c == '[') v_text = "\"" + v_text.Substring(1, v_text.Length - 2) + "\"";
                    if (c == '\'' && v_out.Length > 0 && (v_out[v_out.Length - 1] == 'N' || v_out[v_out.Length - 1] == 'n')
                        && (v_out.Length == 1 || !char.IsLetterOrDigit(v_out[v_out.Length - 2])))
                    {
                        v_out.Length--;
                    }
                    v_out.Append("\u0001" + arg_literals.Count + "\u0001");
                    arg_literals.Add(v_text);
                    i = j + 1;
                    continue;
                }
                if (c == '-' && i + 1 < arg_sql.Length && arg_sql[i + 1] == '-')
                {
                    while (i < arg_sql.Length && arg_sql[i] != '\n') i++;
                    continue;
                }
                v_out.Append(c);
                i++;
            }
            return v_out.ToString();
        }

        private static string Unmask(string arg_sql, List<string> arg_literals)
        {
            while (Masked.IsMatch(arg_sql))
            {
                arg_sql = Masked.Replace(arg_sql, m => arg_literals[int.Parse(m.Groups[1].Value)]);
            }
            return arg_sql;
        }

        private static string Literal(string arg_text, List<string> arg_literals)
        {
            arg_literals.Add(arg_text);
            return "\u0001" + (arg_literals.Count - 1) + "\u0001";
        }
        #endregion

        #region 改写
        private static string Rewrite(string arg_sql)
        {
            // Locking hints are removed and have no effect here, unlike SQL Server, where nolock
            // and readpast change which rows a read sees or waits for.
            string v_sql = Regex.Replace(arg_sql, @"\bwith\s*\(\s*(nolock|readpast|rowlock)\s*\)|\(\s*(nolock|readpast)\s*\)", " ", CI);
            v_sql = Regex.Replace(v_sql, @"\b(dbo|jiekou|carinfo|whbpro)\.", "", CI);
            v_sql = OuterJoins(v_sql);
            // Every trunc( becomes date(, which gives the day as 'YYYY-MM-DD' text. Oracle's trunc
            // returns a date value and also truncates numbers, so trunc of a number does not match
            // Oracle.
            v_sql = Regex.Replace(v_sql, @"\btrunc\s*\(", "date(", CI);
            v_sql = Regex.Replace(v_sql, @"\(\s*select\s+\*\s+from\s+(\w+)\s+start\s+with\s+(.+?)\s+connect\s+by\s+prior\s+(\w+)\s*=\s*(\w+)\s*\)",
                "(with recursive standin_tree as (select * from $1 where $2 union all select $1.* from $1 join standin_tree on $1.$4 = standin_tree.$3) select * from standin_tree)", CI);
            v_sql = Regex.Replace(v_sql, @"(?<![\w.])(\d+)(?=[A-Za-z_])", "$1 ");
            v_sql = Regex.Replace(v_sql, @"\b(isnull|nvl)\s*\(", "ifnull(", CI);
            // The result is text with whole seconds, unlike SQL Server's getdate(), which returns
            // a datetime with fractions of a second.
            v_sql = Regex.Replace(v_sql, @"\bgetdate\s*\(\s*\)|\bsysdate\b", "datetime('now','localtime')", CI);
            // Only a + next to a string literal becomes ||; a + between two text columns or
            // variables stays SQLite arithmetic, unlike SQL Server, which concatenates varchar
            // operands.
            v_sql = Regex.Replace(v_sql, "\\s*\\+\\s*(?=\u0001)|(?<=\u0001)\\s*\\+\\s*", "||");
            // a whole number joined to text reads 1 as on the server, not SQLite's 1.0
            v_sql = Regex.Replace(v_sql, @"(?<=\|\|\s*)(\w+\.)?\w+\b(?!\s*[(.])|(?<![\w.])(\w+\.)?\w+(?=\s*\|\|)", m => Regex.IsMatch(m.Value, @"^(\d+|case|end|then|else)$", CI) ? m.Value
                : "(case when typeof(" + m.Value + ")='real' and " + m.Value + "=cast(" + m.Value + " as integer) then cast(" + m.Value + " as integer) else " + m.Value + " end)");
            v_sql = Calls(v_sql, "convert", Convert);
            v_sql = Calls(v_sql, "decode", Decode);
            v_sql = Calls(v_sql, "left", delegate(List<string> a) { return "substr(" + a[0] + ",1," + a[1] + ")"; });
            v_sql = SelectAliases(v_sql);
            return v_sql;
        }

        /// <summary>
        /// 对每个 name( ... ) 调用按参数改写
        /// </summary>
        private static string Calls(string arg_sql, string arg_name, Func<List<string>, string> arg_rewrite)
        {
            Regex v_call = new Regex(@"\b" + arg_name + @"\s*\(", CI);
            Match m = v_call.Match(arg_sql);
            while (m.Success)
            {
                int v_open = m.Index + m.Length - 1;
                int v_close = Close(arg_sql, v_open);
                List<string> v_args = SplitTop(arg_sql.Substring(v_open + 1, v_close - v_open - 1), ',');
                string v_new = arg_rewrite(v_args);
                if (v_new == null)
                {
                    m = v_call.Match(arg_sql, v_open);
                    continue;
                }
                arg_sql = arg_sql.Substring(0, m.Index) + v_new + arg_sql.Substring(v_close + 1);
                m = v_call.Match(arg_sql, m.Index);
            }
            return arg_sql;
        }

        private static string Convert(List<string> arg_args)
        {
            // A third argument, SQL Server's style code for formatting dates and numbers, is
            // ignored, and date or time types become plain text rather than date values.
            Match v_type = Regex.Match(arg_args[0], @"^\s*n?(var)?char\s*\(\s*(\d+)\s*\)\s*$", CI);
            if (v_type.Success)
            {
                return "substr(" + arg_args[1] + ",1," + v_type.Groups[2].Value + ")";
            }
            string v_affinity = Regex.IsMatch(arg_args[0], "int", CI) ? "integer" : Regex.IsMatch(arg_args[0], "char|text", CI) ? "text" : Regex.IsMatch(arg_args[0], "date|time", CI) ? "text" : "numeric";
            return "cast(" + arg_args[1] + " as " + v_affinity + ")";
        }

        private static string Decode(List<string> arg_args)
        {
            // As a simple CASE, a null search value never matches, unlike Oracle's decode, which
            // treats two nulls as equal.
            StringBuilder v_case = new StringBuilder("case " + arg_args[0]);
            for (int i = 1; i + 1 < arg_args.Count; i += 2)
            {
                v_case.Append(" when " + arg_args[i] + " then " + arg_args[i + 1]);
            }
            if (arg_args.Count % 2 == 0) v_case.Append(" else " + arg_args[arg_args.Count - 1]);
            return v_case.Append(" end").ToString();
        }

        /// <summary>
        /// Oracle 外连接：FROM a, t WHERE a.x = t.y(+) → FROM a LEFT JOIN t ON a.x = t.y，标 (+) 的表放到 FROM 的最后
        /// </summary>
        private static string OuterJoins(string arg_sql)
        {
            Regex v_plus = new Regex(@"\(\s*\+\s*\)");
            Match p;
            while ((p = v_plus.Match(arg_sql)).Success)
            {
                Match v_where = null;
                for (Match w = Regex.Match(arg_sql, @"\bwhere\b", CI); w.Success && w.Index < p.Index; w = w.NextMatch())
                {
                    if (Depth(arg_sql, w.Index, p.Index) == 0) v_where = w;
                }
                int v_start = v_where.Index;
                for (int v_depth = 0; v_start > 0; v_start--)
                {
                    if (arg_sql[v_start - 1] == ')') v_depth++;
                    else if (arg_sql[v_start - 1] == '(' && --v_depth < 0) break;
                }
                Match v_from = null;
                for (Match f = FindTop(arg_sql, @"\bfrom\b", v_start, v_where.Index); f != null; f = FindTop(arg_sql, @"\bfrom\b", f.Index + 4, v_where.Index))
                {
                    v_from = f;
                }
                int v_end = ScopeEnd(arg_sql, v_where.Index);
                Match v_tail = FindTop(arg_sql, @"\b(group\s+by|order\s+by|having|union)\b", v_where.Index, v_end);
                if (v_tail != null) v_end = v_tail.Index;
                List<string> v_conds = new List<string>();
                int v_cond = v_where.Index + v_where.Length;
                for (Match a = FindTop(arg_sql, @"\band\b", v_cond, v_end); a != null; a = FindTop(arg_sql, @"\band\b", v_cond, v_end))
                {
                    v_conds.Add(arg_sql.Substring(v_cond, a.Index - v_cond));
                    v_cond = a.Index + a.Length;
                }
                v_conds.Add(arg_sql.Substring(v_cond, v_end - v_cond));
                List<string> v_tables = SplitTop(arg_sql.Substring(v_from.Index + v_from.Length, v_where.Index - v_from.Index - v_from.Length), ',');
                List<string> v_joins = new List<string>();
                for (int i = v_tables.Count - 1; i >= 0; i--)
                {
                    // Only a bare table name with an optional alias can become the LEFT JOIN. For
                    // any other FROM item the (+) is just deleted below, which makes the join an
                    // inner join, unlike Oracle.
                    Match t = Regex.Match(v_tables[i], @"^\s*(\w+)(?:\s+(?:as\s+)?(\w+))?\s*$", CI);
                    if (!t.Success) continue;
                    string v_alias = t.Groups[2].Success ? t.Groups[2].Value : t.Groups[1].Value;
                    List<string> v_on = v_conds.FindAll(c => Regex.IsMatch(c, @"\b" + v_alias + @"\.\w+\s*\(\s*\+\s*\)", CI));
                    if (v_on.Count == 0) continue;
                    v_conds.RemoveAll(c => v_on.Contains(c));
                    v_joins.Insert(0, " left join " + v_tables[i].Trim() + " on " + v_plus.Replace(string.Join(" and ", v_on.ToArray()), ""));
                    v_tables.RemoveAt(i);
                }
                if (v_joins.Count == 0)
                {
                    arg_sql = arg_sql.Remove(p.Index, p.Length);
                    continue;
                }
                arg_sql = arg_sql.Substring(0, v_from.Index + v_from.Length) + string.Join(",", v_tables.ToArray()) + string.Join("", v_joins.ToArray())
                    + " where " + (v_conds.Count > 0 ? string.Join(" and ", v_conds.ToArray()) : "1=1 ") + arg_sql.Substring(v_end);
            }
            return arg_sql;
        }

        /// <summary>
        /// select top n, and Oracle's rownum&lt;=n → limit n at the end of that select
        /// </summary>
        private static string TopToLimit(string arg_sql)
        {
            // Oracle applies rownum<=n before ORDER BY, but the added limit applies after it, so
            // ordered rownum queries can return other rows. TOP with a variable, PERCENT or WITH
            // TIES is not handled as on SQL Server.
            Regex v_top = new Regex(@"\bselect\s+(distinct\s+)?top\s*\(?\s*(\d+)\s*\)?\s|\brownum\s*<=\s*(\d+)", CI);
            Match m = v_top.Match(arg_sql);
            while (m.Success)
            {
                int v_end = ScopeEnd(arg_sql, m.Index);
                arg_sql = arg_sql.Substring(0, v_end) + " limit " + m.Groups[2].Value + m.Groups[3].Value + " " + arg_sql.Substring(v_end);
                arg_sql = arg_sql.Substring(0, m.Index) + (m.Groups[3].Success ? "1=1" : "select " + m.Groups[1].Value) + arg_sql.Substring(m.Index + m.Length);
                m = v_top.Match(arg_sql);
            }
            return arg_sql;
        }

        /// <summary>
        /// 标量函数调用换成其 RETURN 表达式
        /// </summary>
        private static string Functions(string arg_sql, SqliteConnection arg_conn, List<string> arg_literals)
        {
            List<string[]> v_functions = new List<string[]>();
            using (SqliteCommand v_cmd = arg_conn.CreateCommand())
            {
                v_cmd.CommandText = "select name, params, body from StandIn_Procedure where kind='F'";
                using (SqliteDataReader v_reader = v_cmd.ExecuteReader())
                {
                    while (v_reader.Read()) v_functions.Add(new[] { v_reader.GetString(0), v_reader.GetString(1), v_reader.GetString(2) });
                }
            }
            foreach (string[] v_function in v_functions)
            {
                arg_sql = Calls(arg_sql, v_function[0], delegate(List<string> a)
                {
                    return "(" + Mask(Substitute(v_function[2], v_function[1], a, arg_literals), arg_literals) + ")";
                });
            }
            return arg_sql;
        }

        /// <summary>
        /// select 列表中的 name=expr → expr as name
        /// </summary>
        private static string SelectAliases(string arg_sql)
        {
            Regex v_select = new Regex(@"\bselect\b", CI);
            Regex v_alias = new Regex("^(\\s*)([A-Za-z_]\\w*|\u0001\\d+\u0001)\\s*=(?!=)(.*)$", CI);
            int v_start = 0;
            Match m;
            while ((m = v_select.Match(arg_sql, v_start)).Success)
            {
                int v_from = m.Index + m.Length;
                int v_end = ScopeEnd(arg_sql, m.Index);
                Match v_fromword = FindTop(arg_sql, @"\bfrom\b", v_from, v_end);
                if (v_fromword != null) v_end = v_fromword.Index;
                List<string> v_items = SplitTop(arg_sql.Substring(v_from, v_end - v_from), ',');
                for (int i = 0; i < v_items.Count; i++)
                {
                    Match a = v_alias.Match(v_items[i]);
                    if (a.Success && !Regex.IsMatch(a.Groups[2].Value, "^(case|when|and|or|not)$", CI))
                    {
                        v_items[i] = a.Groups[1].Value + a.Groups[3].Value + " as " + a.Groups[2].Value + " ";
                    }
                }
                arg_sql = arg_sql.Substring(0, v_from) + string.Join(",", v_items.ToArray()) + arg_sql.Substring(v_end);
                v_start = v_from;
            }
            return arg_sql;
        }

        /// <summary>
        /// IF [NOT] EXISTS (q) select a else select b → select case when [not] exists (q) then a else b end
        /// </summary>
        private static string IfExists(string arg_sql)
        {
            Regex v_if = new Regex(@"\bif\s+(not\s+)?exists\s*\(", CI);
            Match m = v_if.Match(arg_sql);
            while (m.Success)
            {
                int v_close = Close(arg_sql, m.Index + m.Length - 1);
                Match v_then = Regex.Match(arg_sql.Substring(v_close + 1), @"^\s*select\s+(\S+)\s+else\s+select\s+([^\s;]+)", CI);
                // Only IF [NOT] EXISTS (..) SELECT x ELSE SELECT y with one-word x and y is
                // rewritten. On any other form the loop stops and the IF stays, and SQLite has no
                // IF statement to run it.
                if (!v_then.Success) break;
                string v_new = "select case when " + m.Groups[1].Value + "exists (" + arg_sql.Substring(m.Index + m.Length, v_close - m.Index - m.Length)
                    + ") then " + v_then.Groups[1].Value + " else " + v_then.Groups[2].Value + " end ";
                arg_sql = arg_sql.Substring(0, m.Index) + v_new + arg_sql.Substring(v_close + 1 + v_then.Length);
                m = v_if.Match(arg_sql, m.Index + v_new.Length);
            }
            return arg_sql;
        }
        #endregion

        #region 语句
        private static string Statement(string arg_sql, SqliteConnection arg_conn, List<string> arg_literals)
        {
            string v_sql = arg_sql;
            v_sql = Regex.Replace(v_sql, @"^\s*delete\s+(?!from\b)", "delete from ", CI);
            if (Regex.IsMatch(v_sql, @"^\s*create\s+table\b", CI))
            {
                // decimal/numeric 列用 REAL 存储，如服务器按小数相除；IDENTITY 主键用 SQLite 的自动编号
                v_sql = Regex.Replace(v_sql, @"\b(decimal|numeric)\s*(\(\s*\d+\s*(,\s*\d+\s*)?\))?", "float", CI);
                // The identity seed and increment are ignored. SQLite numbers rows from 1 and then
                // one past the largest key, so identity(100,5) neither starts at 100 nor steps by
                // 5 as it would on SQL Server.
                v_sql = Regex.Replace(v_sql, @"\b\w+\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+not\s+null)?\s+primary\s+key\b", "integer primary key", CI);
            }
            v_sql = TopToLimit(v_sql);
            v_sql = UpdateFrom(v_sql);
            v_sql = EmptyNumbers(v_sql, arg_conn, arg_literals);
            v_sql = OrderByNames(v_sql);
            Match v_exec = Regex.Match(v_sql, "^\\s*(?:exec(?:ute)?\\s+)?([A-Za-z_#][\\w.#]*|\u0001\\d+\u0001)\\s*(.*)$", CI);
            if (v_exec.Success)
            {
                string v_name = Unmask(v_exec.Groups[1].Value, arg_literals).Trim('"');
                string v_body = Procedure(v_name, arg_conn);
                if (v_body != null)
                {
                    return Literal(Call(v_body, v_exec.Groups[2].Value, arg_conn, arg_literals).TrimEnd(';', '\n'), arg_literals);
                }
            }
            return v_sql;
        }

        /// <summary>
        /// T-SQL UPDATE t SET .. FROM t JOIN u ON c WHERE w → UPDATE t SET .. FROM u WHERE c AND w
        /// </summary>
        private static string UpdateFrom(string arg_sql)
        {
            Match m = Regex.Match(arg_sql, @"^\s*update\s+(\S+)\s+set\s", CI);
            if (!m.Success) return arg_sql;
            Match v_from = FindTop(arg_sql, @"\bfrom\b", m.Index + m.Length, arg_sql.Length);
            if (v_from == null) return arg_sql;
            Match v_where = FindTop(arg_sql, @"\bwhere\b", v_from.Index, arg_sql.Length);
            int v_fromend = v_where == null ? arg_sql.Length : v_where.Index;
            string v_set = arg_sql.Substring(m.Index + m.Length, v_from.Index - m.Index - m.Length);
            List<string> v_conds = new List<string>();
            List<string> v_tables = new List<string>();
            string v_target = m.Groups[1].Value;
            string v_targettable = v_target;
            string v_targetalias = "";
            Regex v_item = new Regex(@"^\s*(\S+)(?:\s+(?:as\s+)?(?!on\b)([A-Za-z_]\w*))?(?:\s+on\s+(.*))?\s*$", CI);
            string v_fromtext = Regex.Replace(arg_sql.Substring(v_from.Index + v_from.Length, v_fromend - v_from.Index - v_from.Length), @"\b(inner\s+|left\s+(outer\s+)?)?join\b", ",", CI);
            List<string> v_parts = SplitTop(v_fromtext, ',');
            int v_targetpart = -1;
            for (int i = v_parts.Count - 1; i >= 0; i--)
            {
                Match a = v_item.Match(v_parts[i]);
                if (string.Equals(a.Groups[2].Value, v_target, StringComparison.OrdinalIgnoreCase)
                    || (v_targetpart < 0 && string.Equals(a.Groups[1].Value, v_target, StringComparison.OrdinalIgnoreCase)))
                {
                    v_targetpart = i;
                }
            }
            for (int i = 0; i < v_parts.Count; i++)
            {
                Match a = v_item.Match(v_parts[i]);
                if (a.Groups[3].Success) v_conds.Add("(" + a.Groups[3].Value + ")");
                if (i == v_targetpart)
                {
                    v_targettable = a.Groups[1].Value;
                    v_targetalias = a.Groups[2].Success ? " as " + a.Groups[2].Value : "";
                    continue;
                }
                v_tables.Add(a.Groups[1].Value + (a.Groups[2].Success ? " " + a.Groups[2].Value : ""));
            }
            if (v_where != null) v_conds.Add("(" + arg_sql.Substring(v_where.Index + v_where.Length) + ")");
            List<string> v_sets = SplitTop(v_set, ',');
            for (int i = 0; i < v_sets.Count; i++)
            {
                v_sets[i] = Regex.Replace(v_sets[i], @"^\s*\w+\.", " ");
            }
            return "update " + v_targettable + v_targetalias + " set " + string.Join(",", v_sets.ToArray())
                + (v_tables.Count > 0 ? " from " + string.Join(", ", v_tables.ToArray()) : "")
                + (v_conds.Count > 0 ? " where " + string.Join(" and ", v_conds.ToArray()) : "");
        }

        /// <summary>
        /// UPDATE t .. 数字列='' → 0：SQL Server 把 '' 转成数字 0 写入或比较
        /// </summary>
        private static string EmptyNumbers(string arg_sql, SqliteConnection arg_conn, List<string> arg_literals)
        {
            // Only UPDATE is handled here: an INSERT of '' into an int column keeps '' as text in
            // SQLite, where SQL Server stores 0.
            Match m = Regex.Match(arg_sql, @"^\s*update\s+(\w+)\s", CI);
            if (!m.Success) return arg_sql;
            List<string> v_numbers = new List<string>();
            using (SqliteCommand v_cmd = arg_conn.CreateCommand())
            {
                v_cmd.CommandText = "pragma table_info(" + m.Groups[1].Value + ")";
                using (SqliteDataReader v_reader = v_cmd.ExecuteReader())
                {
                    while (v_reader.Read())
                    {
                        if (Regex.IsMatch(v_reader.GetString(2), "int|dec|num|float|real|bit|money", CI)) v_numbers.Add(v_reader.GetString(1).ToLowerInvariant());
                    }
                }
            }
            // Columns are matched by name alone, so col='' against a joined table's text column of
            // the same name also becomes col=0, where SQL Server would compare with ''.
            return Regex.Replace(arg_sql, "\\b(\\w+)\\s*=\\s*\u0001(\\d+)\u0001", a => v_numbers.Contains(a.Groups[1].Value.ToLowerInvariant()) && arg_literals[int.Parse(a.Groups[2].Value)] == "''" ? a.Groups[1].Value + "=0" : a.Value);
        }

        /// <summary>
        /// ORDER BY name, where the select list has x.name: SQL Server takes the selected column
        /// </summary>
        private static string OrderByNames(string arg_sql)
        {
            Match v_select = Regex.Match(arg_sql, @"^\s*select\b", CI);
            Match v_order = FindTop(arg_sql, @"\border\s+by\b", 0, arg_sql.Length);
            if (!v_select.Success || v_order == null) return arg_sql;
            Match v_from = FindTop(arg_sql, @"\bfrom\b", 0, arg_sql.Length);
            string v_list = arg_sql.Substring(v_select.Length, (v_from == null ? v_order.Index : v_from.Index) - v_select.Length);
            List<string> v_terms = SplitTop(arg_sql.Substring(v_order.Index + v_order.Length), ',');
            for (int i = 0; i < v_terms.Count; i++)
            {
                Match v_name = Regex.Match(v_terms[i], @"^(\s*)([A-Za-z_]\w*)(\s+(asc|desc))?\s*$", CI);
                if (!v_name.Success) continue;
                foreach (string v_item in SplitTop(v_list, ','))
                {
                    Match v_column = Regex.Match(v_item, @"^\s*(\w+\." + v_name.Groups[2].Value + @")\s*$", CI);
                    if (v_column.Success)
                    {
                        v_terms[i] = v_name.Groups[1].Value + v_column.Groups[1].Value + v_name.Groups[3].Value + " ";
                        break;
                    }
                }
            }
            return arg_sql.Substring(0, v_order.Index + v_order.Length) + string.Join(",", v_terms.ToArray());
        }

        private static string CreateProcedure(string arg_sql, List<string> arg_literals)
        {
            Match m = Regex.Match(arg_sql, "^\\s*create\\s+(proc|procedure|function)\\s+(?:dbo\\.)?([\\w#]+|\u0001\\d+\u0001)(.*?)\\bas\\b(.*)$", CI);
            string v_name = Unmask(m.Groups[2].Value, arg_literals).Trim('"');
            bool v_function = m.Groups[1].Value.ToLowerInvariant() == "function";
            List<string> v_params = new List<string>();
            foreach (Match p in Regex.Matches(Regex.Replace(m.Groups[3].Value, @"\breturns\b.*$", "", CI), @"@\w+"))
            {
                v_params.Add(p.Value);
            }
            string v_body = m.Groups[4].Value;
            if (v_function)
            {
                // Only a body of exactly BEGIN RETURN expr END is kept. Any other body, such as
                // one with DECLARE or several statements, is stored empty, where SQL Server would
                // run it.
                v_body = Regex.Match(v_body, @"^\s*begin\s+return\s+(.*?)\s*end\s*$", CI).Groups[1].Value;
            }
            // insert or replace makes a second CREATE of the same name replace the first, where
            // SQL Server fails because the object exists. Parameter types, defaults and OUTPUT
            // marks are not kept; only the @names are stored, in order.
            return "insert or replace into StandIn_Procedure (name, kind, params, body) values ("
                + Literal("'" + v_name + "'", arg_literals) + ",'" + (v_function ? "F" : "P") + "'," + Literal("'" + string.Join(",", v_params.ToArray()) + "'", arg_literals) + ","
                + Literal("'" + Unmask(v_body, arg_literals).Replace("'", "''") + "'", arg_literals) + ")";
        }

        private static string Procedure(string arg_name, SqliteConnection arg_conn)
        {
            using (SqliteCommand v_cmd = arg_conn.CreateCommand())
            {
                v_cmd.CommandText = "select params || '|' || body from StandIn_Procedure where name = @name collate nocase and kind='P'";
                v_cmd.Parameters.AddWithValue("@name", arg_name);
                object v_body = v_cmd.ExecuteScalar();
                return v_body == null || v_body == DBNull.Value ? null : (string)v_body;
            }
        }

        /// <summary>
        /// 把调用的参数代入存储过程体后转换
        /// </summary>
        private static string Call(string arg_procedure, string arg_args, SqliteConnection arg_conn, List<string> arg_literals)
        {
            int v_bar = arg_procedure.IndexOf('|');
            string v_body = Substitute(arg_procedure.Substring(v_bar + 1), arg_procedure.Substring(0, v_bar), SplitTop(arg_args, ','), arg_literals);
            return Translate(v_body, arg_conn);
        }

        /// <summary>
        /// 把参数（按名或按位置）代入过程体或函数体
        /// </summary>
        private static string Substitute(string arg_body, string arg_params, List<string> arg_args, List<string> arg_literals)
        {
            string[] v_params = arg_params.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arg_args.Count; i++)
            {
                string v_arg = Unmask(arg_args[i], arg_literals).Trim();
                if (v_arg.Length == 0) continue;
                Match v_named = Regex.Match(v_arg, @"^(@\w+)\s*=\s*(.*)$", CI);
                string v_param = v_named.Success ? v_named.Groups[1].Value : (i < v_params.Length ? v_params[i] : null);
                string v_value = v_named.Success ? v_named.Groups[2].Value : v_arg;
                if (v_param == null) continue;
                // Arguments are pasted into the body as text, so an argument expression is
                // evaluated wherever its parameter appears. A parameter that is left out keeps its
                // @name instead of taking its declared default as it would on SQL Server.
                arg_body = Regex.Replace(arg_body, Regex.Escape(v_param) + @"\b", v_value.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return arg_body;
        }
        #endregion

        #region 扫描
        /// <summary>
        /// 与 arg_open 处左括号配对的右括号位置
        /// </summary>
        private static int Close(string arg_sql, int arg_open)
        {
            int v_depth = 0;
            for (int i = arg_open; i < arg_sql.Length; i++)
            {
                if (arg_sql[i] == '(') v_depth++;
                else if (arg_sql[i] == ')' && --v_depth == 0) return i;
            }
            return arg_sql.Length - 1;
        }

        /// <summary>
        /// 从 arg_start 起，所在括号层结束的位置
        /// </summary>
        private static int ScopeEnd(string arg_sql, int arg_start)
        {
            int v_depth = 0;
            for (int i = arg_start; i < arg_sql.Length; i++)
            {
                if (arg_sql[i] == '(') v_depth++;
                else if (arg_sql[i] == ')' && --v_depth < 0) return i;
            }
            return arg_sql.Length;
        }

        private static Match FindTop(string arg_sql, string arg_pattern, int arg_start, int arg_end)
        {
            Regex v_regex = new Regex(arg_pattern, CI);
            for (Match m = v_regex.Match(arg_sql, arg_start); m.Success && m.Index < arg_end; m = m.NextMatch())
            {
                if (Depth(arg_sql, arg_start, m.Index) == 0) return m;
            }
            return null;
        }

        private static int Depth(string arg_sql, int arg_start, int arg_end)
        {
            int v_depth = 0;
            for (int i = arg_start; i < arg_end; i++)
            {
                if (arg_sql[i] == '(') v_depth++;
                else if (arg_sql[i] == ')') v_depth--;
            }
            return v_depth;
        }

        private static List<string> SplitTop(string arg_sql, char arg_separator)
        {
            List<string> v_parts = new List<string>();
            int v_depth = 0, v_start = 0;
            for (int i = 0; i < arg_sql.Length; i++)
            {
                char c = arg_sql[i];
                if (c == '(') v_depth++;
                else if (c == ')') v_depth--;
                else if (c == arg_separator && v_depth == 0)
                {
                    v_parts.Add(arg_sql.Substring(v_start, i - v_start));
                    v_start = i + 1;
                }
            }
            v_parts.Add(arg_sql.Substring(v_start));
            return v_parts;
        }

        /// <summary>
        /// 按语句关键字把批处理分成语句
        /// </summary>
        private static List<string> Split(string arg_sql)
        {
            List<string> v_statements = new List<string>();
            int v_start = 0, v_depth = 0;
            string v_first = null, v_previous = "";
            bool v_insertselect = false;
            for (int i = 0; i < arg_sql.Length; i++)
            {
                char c = arg_sql[i];
                if (c == '(') { v_depth++; continue; }
                if (c == ')') { v_depth--; v_previous = ")"; continue; }
                if (c == ';' && v_depth == 0)
                {
                    v_statements.Add(arg_sql.Substring(v_start, i - v_start));
                    v_start = i + 1; v_first = null; v_previous = "";
                    continue;
                }
                if (v_depth != 0 || !(char.IsLetter(c) || c == '_' || c == '@' || c == '#') || (i > 0 && (char.IsLetterOrDigit(arg_sql[i - 1]) || arg_sql[i - 1] == '_' || arg_sql[i - 1] == '.' || arg_sql[i - 1] == '@')))
                {
                    continue;
                }
                Match w = Word.Match(arg_sql, i);
                string v_word = w.Value.ToLowerInvariant();
                if (v_first == null)
                {
                    v_first = v_word;
                    v_insertselect = v_word == "insert";
                }
                else if (Array.IndexOf(StatementWords, v_word) >= 0
                    || (v_word == "set" && Regex.IsMatch(arg_sql.Substring(i + 3), @"^\s*@")))
                {
                    bool v_join = (v_word == "select" && (v_previous == "union" || v_previous == "all" || v_previous == "except" || v_previous == "intersect" || v_insertselect))
                        || v_first == "create" && Regex.IsMatch(arg_sql.Substring(v_start), @"^\s*create\s+(view|function)\b", CI);
                    if (v_word == "select") v_insertselect = false;
                    if (!v_join)
                    {
                        v_statements.Add(arg_sql.Substring(v_start, i - v_start));
                        v_start = i; v_first = v_word;
                        v_insertselect = v_word == "insert";
                    }
                }
                else if (v_word == "values")
                {
                    v_insertselect = false;
                }
                v_previous = v_word;
                i += w.Length - 1;
            }
            v_statements.Add(arg_sql.Substring(v_start));
            v_statements.RemoveAll(s => s.Trim().Length == 0);
            return v_statements;
        }
        #endregion
    }
}

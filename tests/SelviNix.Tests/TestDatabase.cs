/*
 * Answers Entity Framework's commands from in-memory rows instead of a server, for the thread of a
 * test. Use groups the given objects into per-thread lists keyed by runtime type name. While those
 * lists exist, the Interceptor suppresses connection opening and transaction work and routes each
 * command: INSERT text to Insert, other SELECT text to Query, UPDATE and DELETE text to Change.
 * Query and Change split the SQL with TokenPattern and hand the tokens to an Evaluator, a
 * recursive-descent reader whose methods share a position and the current row. Use must run before
 * the program's commands, and disposing its result clears the lists; with no lists on a thread,
 * the hooks leave the real provider's work alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure.Interception;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using BriraDor;

namespace SelviNix.Tests
{
    /// <summary>
    /// The tests' stand-in for the SelviNix tables under Entity Framework (registered by TestDbConfiguration). On the thread of
    /// a test inside Use(rows), the program's SelviNixEntities queries read these rows, with their INNER and LEFT OUTER JOINs, WHERE filters,
    /// TOP, ORDER BY, COUNT/SUM/MAX/MIN and EXISTS applied; SaveChanges' inserts, updates and deletes change them. A query it can't
    /// answer (a subquery of another table) throws NotSupportedException with its SQL. The connection is never opened.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Per thread, so tests on separate threads each see their own rows. It is null on any
        /// thread outside Use, and that null is the signal every Interceptor hook checks before
        /// acting.
        /// </summary>
        [ThreadStatic] private static Dictionary<string, List<object>> tables;

        /// <summary>
        /// Rows of the same runtime class share one table named after that class, so the SQL's
        /// [dbo].[Name] must match the class name. Two objects of one class and one of another give
        /// two tables, of two rows and one row. Use() with no rows still turns interception on,
        /// with every table empty.
        /// </summary>
        public static IDisposable Use(params object[] rows)
        {
            // Replaces any tables left from an earlier Use on this thread rather than merging. The
            // row objects themselves go into the lists, so updates made through SaveChanges show
            // on the test's own instances.
            tables = rows.GroupBy(r => r.GetType().Name).ToDictionary(g => g.Key, g => g.ToList());
            return new Session();
        }

        /// <summary>
        /// Copies the table into a new list holding the same row objects, for assertions after
        /// SaveChanges. An unknown type gives an empty list and creates that table as a side
        /// effect. It needs an active Use, since tables is null otherwise.
        /// </summary>
        public static List<T> Rows<T>() => Table(typeof(T).Name).Cast<T>().ToList();

        private static List<object> Table(string name)
        {
            // A table no row was given for starts empty, so a query on it returns nothing and a
            // later insert has a list to join.
            if (!tables.TryGetValue(name, out var rows)) tables[name] = rows = new List<object>();
            return rows;
        }

        /// <summary>
        /// The handle returned by Use; its only job is clearing the thread's tables.
        /// </summary>
        private class Session : IDisposable
        {
            /// <summary>
            /// Runs on the disposing thread and clears only that thread's tables, so a using block
            /// around a test keeps its rows from reaching the next test on the same thread.
            /// </summary>
            public void Dispose() { tables = null; }
        }

        #region SQL

        private static readonly Regex TokenPattern = new Regex(@"\s*(N?'(?:[^']|'')*'|\[[^\]]*\]|@@?\w+|\d+(?:\.\d+)?|<>|!=|<=|>=|\w+|\S)");
        /// <summary>
        /// Group 1 is the table name and group 2 its alias, e.g. "FROM [dbo].[Item] AS [Extent1]"
        /// yields Item and Extent1.
        /// </summary>
        private static readonly Regex FromTable = new Regex(@"FROM\s+\[dbo\]\.\[(\w+)\] AS \[(\w+)\]");
        /// <summary>
        /// Group 1 is the join kind, group 2 the table and group 3 the alias. The required ON right
        /// after the alias means a join onto a parenthesised subquery does not match.
        /// </summary>
        private static readonly Regex JoinTable = new Regex(@"(INNER|LEFT OUTER) JOIN\s+\[dbo\]\.\[(\w+)\] AS \[(\w+)\] ON");

        /// <summary>A row of a query: the row of each table of its FROM and JOINs by alias (null where a LEFT OUTER JOIN found none).</summary>
        private class JoinedRow : Dictionary<string, object> { }

        /// <summary>
        /// Reads a public property by column name; a column the row's class lacks gives null rather
        /// than an error.
        /// </summary>
        private static object Property(object row, string column) => row.GetType().GetProperty(column)?.GetValue(row);

        /// <summary>
        /// Builds one SELECT's result in stages. It starts from the FROM table's rows, widens them
        /// by each JOIN, filters them by every WHERE found anywhere in the text, sorts by the last
        /// ORDER BY and cuts by the first TOP. It then projects them through the outermost select
        /// list. Because every WHERE acts on the same row set, a nested SELECT over the same table
        /// is flattened into the outer query, which is how EXISTS and aggregate subqueries get
        /// their rows.
        /// </summary>
        private static DbDataReader Query(string sql, Dictionary<string, object> parameters)
        {
            var from = FromTable.Matches(sql).Cast<Match>().ToList();
            // Refuses text whose FROM clauses name more than one table, or that has a JOIN
            // JoinTable does not recognize, since the flattening above rests on a single base
            // table.
            if (from.Select(m => m.Groups[1].Value).Distinct().Count() > 1 || Regex.Matches(sql, " JOIN ").Count != JoinTable.Matches(sql).Count) throw new NotSupportedException(sql);
            var tokens = TokenPattern.Matches(sql).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // Maps each alias to the tokens that define it, so an outer reference such as
            // [Project1].[C1] can be evaluated from the inner expression named C1.
            var aliases = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < tokens.Count; i++)
            {
                // Only an AS followed by a bracketed name counts; the "as" inside cast(1 as bit)
                // is followed by a type word and is passed over.
                if (tokens[i].Equals("AS", StringComparison.OrdinalIgnoreCase) && i + 1 < tokens.Count && tokens[i + 1].StartsWith("["))
                {
                    int start = ExpressionStart(tokens, i);
                    // A later alias of the same name overwrites an earlier one. "[Extent1].[Name]
                    // AS [Name]" stores Name as "[Extent1]", ".", "[Name]".
                    aliases[Name(tokens[i + 1])] = tokens.GetRange(start, i - start);
                }
            }
            var evaluator = new Evaluator(tokens, parameters, aliases);
            // Each working row is a JoinedRow keyed by alias, so a column qualified with any FROM
            // or JOIN alias can find its table's row. With no FROM match, the result is empty.
            IEnumerable<object> rows = from.Count == 0 ? new List<object>()
                : Table(from[0].Groups[1].Value).Select(r => (object)new JoinedRow { [from[0].Groups[2].Value] = r }).ToList();
            foreach (Match join in JoinTable.Matches(sql))
            {
                // Finds the token after ON by locating this join's alias followed by ON. The
                // condition is read from there until the expression grammar stops, at the next
                // keyword such as WHERE or another JOIN.
                int on = Enumerable.Range(0, tokens.Count - 1).First(i => tokens[i] == "[" + join.Groups[3].Value + "]" && tokens[i + 1] == "ON") + 2;
                rows = rows.SelectMany(r =>
                {
                    // Each candidate from the joined table gets the left row's aliases copied in
                    // before the ON condition runs, so the condition can compare columns from both
                    // sides.
                    var matches = Table(join.Groups[2].Value).Select(j => new JoinedRow { [join.Groups[3].Value] = j }).Where(j =>
                    {
                        foreach (var pair in (JoinedRow)r) j[pair.Key] = pair.Value;
                        return evaluator.Filter(new object[] { j }, on).Any();
                    }).ToList();
                    // A LEFT OUTER JOIN with no match still keeps the left row, with this alias
                    // mapped to null; Operand turns any column of a null alias into null.
                    if (matches.Count == 0 && join.Groups[1].Value == "LEFT OUTER")
                    {
                        var none = new JoinedRow { [join.Groups[3].Value] = null };
                        foreach (var pair in (JoinedRow)r) none[pair.Key] = pair.Value;
                        matches.Add(none);
                    }
                    return matches;
                }).ToList();
            }
            // Every WHERE is applied in turn, including those of nested SELECTs; one that begins
            // with an @@ variable is passed over.
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i] == "WHERE" && !tokens[i + 1].StartsWith("@@")) rows = evaluator.Filter(rows, i + 1);
            }
            // The last ORDER BY in the text is used; +2 steps over ORDER and BY.
            int orderBy = tokens.LastIndexOf("ORDER");
            if (orderBy >= 0) rows = evaluator.Order(rows, orderBy + 2);
            // TOP appears as TOP (n) or TOP (@param), so the count sits two tokens on. It is
            // applied after filtering and sorting: TOP (1) after ORDER BY keeps the first sorted
            // row.
            int top = tokens.IndexOf("TOP");
            if (top >= 0) rows = rows.Take(Convert.ToInt32(tokens[top + 2].StartsWith("@") ? parameters[tokens[top + 2].TrimStart('@')] : tokens[top + 2]));

            var items = SelectList(tokens);
            var table = new DataTable();
            foreach (var item in items) table.Columns.Add(item.Key, typeof(object));
            // If any column is an aggregate or holds EXISTS, the result is one row evaluated over
            // all rows, so COUNT over three filtered rows gives one row holding 3. Otherwise each
            // row yields one result row, with the whole set still passed as the group.
            bool aggregate = items.Any(item => evaluator.IsAggregate(item.Value));
            foreach (var row in aggregate ? new object[] { null } : rows.ToArray())
            {
                // A null becomes DBNull.Value, which is how a data reader reports a missing value
                // to Entity Framework.
                table.Rows.Add(items.Select(item => evaluator.Value(item.Value, row, rows) ?? DBNull.Value).ToArray());
            }
            return table.CreateDataReader();
        }

        /// <summary>
        /// Walks back from an AS to the start of its expression. That start follows the nearest
        /// comma, SELECT or DISTINCT at the same depth, or an unmatched opening parenthesis.
        /// Counting parentheses keeps a comma inside a function call from ending the walk.
        /// </summary>
        private static int ExpressionStart(List<string> tokens, int asIndex)
        {
            int depth = 0, i = asIndex - 1;
            for (; i >= 0; i--)
            {
                if (tokens[i] == ")") depth++;
                else if (tokens[i] == "(") { if (depth == 0) break; depth--; }
                else if (depth == 0 && (tokens[i] == "," || tokens[i] == "SELECT" || tokens[i] == "DISTINCT")) break;
            }
            // Skips a four-token "TOP ( n )" prefix, so the first item after SELECT TOP (1) starts
            // at its own first token.
            return i + 1 < asIndex && tokens[i + 1] == "TOP" ? i + 5 : i + 1;
        }

        /// <summary>
        /// Splits the outermost select list, which runs from the first SELECT to the first FROM at
        /// depth zero, into named expressions; each name becomes a result column.
        /// </summary>
        private static List<KeyValuePair<string, List<string>>> SelectList(List<string> tokens)
        {
            var items = new List<KeyValuePair<string, List<string>>>();
            int i = tokens.IndexOf("SELECT") + 1, depth = 0, start;
            // Steps over "TOP ( n )" and then over DISTINCT.
            if (tokens[i] == "TOP") i += 4;
            if (tokens[i] == "DISTINCT") i++;
            start = i;
            for (; i < tokens.Count; i++)
            {
                if (tokens[i] == "(") depth++;
                else if (tokens[i] == ")") depth--;
                else if (depth == 0 && (tokens[i] == "," || tokens[i] == "FROM"))
                {
                    var item = tokens.GetRange(start, i - start);
                    // An item without "AS name" is named after its last token, so "[Extent1].[Id]"
                    // becomes column Id, with the whole item as its expression.
                    bool named = item.Count > 2 && item[item.Count - 2].Equals("AS", StringComparison.OrdinalIgnoreCase);
                    items.Add(new KeyValuePair<string, List<string>>(Name(item.Last()), named ? item.GetRange(0, item.Count - 2) : item));
                    start = i + 1;
                    if (tokens[i] == "FROM") break;
                }
            }
            return items;
        }

        /// <summary>
        /// Strips the square brackets, turning "[Id]" into "Id".
        /// </summary>
        private static string Name(string token) => token.Trim('[', ']');

        /// <summary>
        /// Reads expressions by position over a token list. The recursive methods share t, p, row
        /// and group, so each entry point sets them through Begin, and Sub restores them after a
        /// nested read.
        /// </summary>
        private class Evaluator
        {
            private readonly List<string> tokens;
            private readonly Dictionary<string, object> parameters;
            private readonly Dictionary<string, List<string>> aliases;
            /// <summary>
            /// The list being read; it differs from tokens when an alias definition or a function
            /// argument is evaluated.
            /// </summary>
            private List<string> t;
            /// <summary>
            /// Index of the next token; each parsing method advances it past what it consumed.
            /// </summary>
            private int p;
            /// <summary>
            /// The row that column references read: a JoinedRow in queries, a plain entity in
            /// updates and deletes, null for aggregate columns.
            /// </summary>
            private object row;
            /// <summary>
            /// The rows that COUNT, SUM, MAX, MIN and EXISTS run over.
            /// </summary>
            private IEnumerable<object> group;

            public Evaluator(List<string> tokens, Dictionary<string, object> parameters, Dictionary<string, List<string>> aliases)
            {
                this.tokens = tokens;
                this.parameters = parameters;
                this.aliases = aliases;
            }

            /// <summary>
            /// Keeps the rows for which the expression starting at start is true; group is null
            /// here.
            /// </summary>
            public IEnumerable<object> Filter(IEnumerable<object> rows, int start)
            {
                return rows.Where(r => { Begin(tokens, start, r, null); return Truth(Or()); }).ToList();
            }

            /// <summary>
            /// Parses the ORDER BY keys, recording where each begins and whether it is DESC, then
            /// sorts by them in turn. The first key with a non-zero comparison decides, and rows
            /// equal on every key compare as 0.
            /// </summary>
            public IEnumerable<object> Order(IEnumerable<object> rows, int start)
            {
                var keys = new List<Tuple<int, bool>>();
                for (p = start; ; p++)
                {
                    int at = p;
                    Begin(tokens, at, null, null);
                    // Moves past the key expression to its comma, ASC, DESC or the closing
                    // parenthesis of an enclosing subquery; the loop's p++ then steps over the
                    // comma.
                    Skip();
                    keys.Add(Tuple.Create(at, Peek == "DESC"));
                    if (Peek == "ASC" || Peek == "DESC") p++;
                    if (Peek != ",") break;
                }
                var list = rows.ToList();
                // Each key is re-read per row through Sub as a single operand, and DESC flips the
                // sign. With keys Name ASC, Id DESC on rows (b,1) and (b,2), Name compares 0 and
                // Id gives -1, flipped to 1, so (b,2) sorts first.
                list.Sort((a, b) => keys.Select(k => Compare(Sub(tokens, k.Item1, a), Sub(tokens, k.Item1, b)) * (k.Item2 ? -1 : 1)).FirstOrDefault(c => c != 0));
                return list;
            }

            /// <summary>
            /// Reads one operand from any list and position for row r, keeping the current group.
            /// It then restores the reader's place, so the caller's parse continues where it was.
            /// </summary>
            private object Sub(List<string> list, int start, object r)
            {
                var saved = (t, p, row);
                Begin(list, start, r, group);
                object value = Operand();
                (t, p, row) = saved;
                return value;
            }

            public bool IsAggregate(List<string> expression)
            {
                var resolved = Resolve(expression);
                // An item is an aggregate if its resolved expression starts with COUNT, SUM, MAX
                // or MIN, or holds EXISTS anywhere, as in CASE WHEN (EXISTS (...)) THEN ... END.
                return new[] { "COUNT", "SUM", "MAX", "MIN" }.Contains(resolved[0].ToUpperInvariant()) || resolved.Contains("EXISTS");
            }

            /// <summary>
            /// Evaluates a select item for row r, with rows as the group for aggregates.
            /// </summary>
            public object Value(List<string> expression, object r, IEnumerable<object> rows)
            {
                Begin(Resolve(expression), 0, r, rows);
                return Operand();
            }

            /// <summary>
            /// Follows outer references of the form [X].[Name] to the expression aliased Name, for
            /// as long as one exists. "[GroupBy1].[A1]" with "COUNT(1) AS [A1]" inside resolves to
            /// the COUNT tokens.
            /// </summary>
            private List<string> Resolve(List<string> expression)
            {
                // Halts at an alias that is itself a plain [ExtentN] column of the same name.
                // "[Extent1].[Name] AS [Name]" maps Name to itself, so following it would never
                // end.
                while (expression.Count == 3 && expression[1] == "." && aliases.TryGetValue(Name(expression[2]), out var inner) && !(inner.Count == 3 && inner[2] == expression[2] && inner[0].StartsWith("[Extent")))
                {
                    expression = inner;
                }
                return expression;
            }

            private void Begin(List<string> list, int start, object r, IEnumerable<object> rows) { t = list; p = start; row = r; group = rows; }

            /// <summary>
            /// Past the end, Peek gives an empty string, which matches no keyword or operator, so
            /// the parsing loops stop there.
            /// </summary>
            private string Peek => p < t.Count ? t[p] : "";

            /// <summary>
            /// Advances to the end of the current expression without evaluating it. It stops at a
            /// comma, ASC or DESC at depth zero, or at an unmatched closing parenthesis, which is
            /// left unconsumed.
            /// </summary>
            private void Skip()
            {
                for (int depth = 0; p < t.Count; p++)
                {
                    if (t[p] == "(") depth++;
                    else if (t[p] == ")") { if (depth == 0) return; depth--; }
                    else if (depth == 0 && (t[p] == "," || t[p] == "ASC" || t[p] == "DESC")) return;
                }
            }

            /// <summary>
            /// The lowest precedence level: NOT binds tighter than AND, and AND tighter than OR, as
            /// in SQL.
            /// </summary>
            private object Or()
            {
                object left = And();
                // Both sides are read before they are combined, because the right side's tokens
                // must be consumed even when the left already decides the result.
                while (Peek == "OR") { p++; object right = And(); left = Truth(left) || Truth(right); }
                return left;
            }

            private object And()
            {
                object left = Not();
                while (Peek == "AND") { p++; object right = Not(); left = Truth(left) && Truth(right); }
                return left;
            }

            private object Not()
            {
                if (Peek == "NOT") { p++; return !Truth(Not()); }
                return Comparison();
            }

            /// <summary>
            /// Handles IS [NOT] NULL, [NOT] IN, LIKE and the binary comparisons. Anything else
            /// returns the operand unchanged, so a bare value can stand as a condition.
            /// </summary>
            private object Comparison()
            {
                object left = Additive();
                string op = Peek;
                if (op == "IS")
                {
                    p++;
                    bool not = Peek == "NOT";
                    if (not) p++;
                    // Steps over the NULL. For 5 IS NOT NULL, the result is (false) != true, which
                    // is true.
                    p++;
                    return (left == null) != not;
                }
                // NOT is consumed here; In itself steps over IN and the opening parenthesis.
                if (op == "NOT" && t[p + 1] == "IN") { p++; return !In(left); }
                if (op == "IN") return In(left);
                if (op == "LIKE")
                {
                    p++;
                    string pattern = Convert.ToString(Operand());
                    // The ESCAPE character is read and dropped; "~" is the escape recognized
                    // below.
                    if (Peek == "ESCAPE") { p++; Operand(); }
                    if (left == null || pattern == null) return false;
                    // Escapes the pattern for Regex and swaps "~%" and "~_" for marker characters.
                    // It then turns % into .* and _ into ., and restores the markers as literal %
                    // and _. "50~%%" becomes ^50%.*$, which matches "50% off". Matching ignores
                    // case, and . crosses line breaks.
                    string regex = "^" + Regex.Replace(Regex.Escape(pattern).Replace("~%", "\u0001").Replace("~_", "\u0002"), "%|_", m => m.Value == "%" ? ".*" : ".") + "$";
                    return Regex.IsMatch(Convert.ToString(left), regex.Replace("\u0001", "%").Replace("\u0002", "_"), RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
                if (!new[] { "=", "<>", "!=", "<", ">", "<=", ">=" }.Contains(op)) return left;
                p++;
                object right = Additive();
                // A null on either side makes every comparison false, <> included, as with SQL
                // NULL.
                if (left == null || right == null) return false;
                int c = Compare(left, right);
                switch (op)
                {
                    case "=": return c == 0;
                    case "<": return c < 0;
                    case ">": return c > 0;
                    case "<=": return c <= 0;
                    case ">=": return c >= 0;
                    default: return c != 0;
                }
            }

            /// <summary>
            /// A null on either side gives null, and a string on either side concatenates.
            /// Otherwise the result is a decimal, so 2 + 3 gives 5m.
            /// </summary>
            private object Additive()
            {
                object left = Operand();
                while (Peek == "+" || Peek == "-")
                {
                    bool plus = t[p++] == "+";
                    object right = Operand();
                    left = left == null || right == null ? null : left is string || right is string ? string.Concat(left, right)
                        : (object)(Convert.ToDecimal(left) + (plus ? 1 : -1) * Convert.ToDecimal(right));
                }
                return left;
            }

            /// <summary>
            /// Expects p at IN and reads operands up to ")". A null left side or a null list entry
            /// never matches.
            /// </summary>
            private bool In(object left)
            {
                p += 2;
                var values = new List<object>();
                while (Peek != ")") { values.Add(Operand()); if (Peek == ",") p++; }
                p++;
                return left != null && values.Any(v => v != null && Compare(left, v) == 0);
            }

            /// <summary>
            /// Reads one primary value and advances past it. Each branch consumes exactly its own
            /// tokens, so the caller's position stays in step.
            /// </summary>
            private object Operand()
            {
                string token = Peek;
                p++;
                string upper = token.ToUpperInvariant();
                if (token == "(")
                {
                    // A parenthesised full expression; the p++ after it steps over ")".
                    object inner = Or();
                    p++;
                    return inner;
                }
                // Every WHEN and THEN is read even after a match, to keep the position right. The
                // first true WHEN wins, ELSE applies only when none did, and with neither the
                // result is null. The p++ after each condition steps over THEN.
                if (upper == "CASE")
                {
                    object result = null;
                    bool done = false;
                    while (Peek.ToUpperInvariant() != "END")
                    {
                        string part = Peek.ToUpperInvariant();
                        p++;
                        if (part == "WHEN") { bool when = Truth(Or()); p++; object then = Operand(); if (when && !done) { result = then; done = true; } }
                        else if (part == "ELSE") { object otherwise = Operand(); if (!done) result = otherwise; }
                    }
                    p++;
                    return result;
                }
                // The subquery text is skipped, not run: Query has already filtered the shared
                // rows by its WHERE, so EXISTS reports whether the group has any rows.
                if (upper == "EXISTS")
                {
                    SkipGroup();
                    return group.Any();
                }
                // Reads "( value AS type )": the first p++ passes "(" and the second passes AS.
                // Only BIT changes the value, to a bool through Truth, so cast(1 as bit) gives
                // true.
                if (upper == "CAST")
                {
                    p++;
                    object value = Or();
                    p++;
                    string type = Peek.ToUpperInvariant();
                    // Depth starts at 1 because the opening parenthesis was already consumed; this
                    // moves p past the matching closing one.
                    SkipGroup(true);
                    return type == "BIT" && value != null ? (object)Truth(value) : value;
                }
                if (new[] { "COUNT", "SUM", "MAX", "MIN", "LOWER", "UPPER", "LTRIM", "RTRIM" }.Contains(upper) && Peek == "(")
                {
                    // start is the first token inside the parentheses. After SkipGroup, p sits
                    // past ")", so p - start - 1 is the argument's length.
                    int start = p + 1;
                    SkipGroup();
                    var argument = t.GetRange(start, p - start - 1);
                    // COUNT counts the group, whatever its argument.
                    if (upper == "COUNT") return group.Count();
                    if (upper == "LOWER" || upper == "UPPER" || upper == "LTRIM" || upper == "RTRIM")
                    {
                        string text = Convert.ToString(Sub(argument, 0, row));
                        return text == null ? null : upper == "LOWER" ? text.ToLowerInvariant() : upper == "UPPER" ? text.ToUpperInvariant() : upper == "LTRIM" ? text.TrimStart() : text.TrimEnd();
                    }
                    // The argument is read once per group row and nulls are dropped; with none
                    // left, the result is null.
                    var values = group.Select(r => Sub(argument, 0, r)).Where(v => v != null).ToList();
                    if (values.Count == 0) return null;
                    // Sums as decimal and converts back to the first value's type, so the ints 2
                    // and 3 give the int 5.
                    if (upper == "SUM") return Convert.ChangeType(values.Select(Convert.ToDecimal).Sum(), values[0].GetType());
                    return upper == "MAX" ? values.Max(v => (IComparable)v) : values.Min(v => (IComparable)v);
                }
                // Reads "( text , start , length )", with a p++ over each punctuation token. The
                // SQL start is 1-based: SUBSTRING('abcdef', 2, 3) uses from 1 and gives "bcd". A
                // start past the end gives an empty string.
                if (upper == "SUBSTRING")
                {
                    p++;
                    object text = Additive();
                    p++;
                    int from = Convert.ToInt32(Additive()) - 1;
                    p++;
                    int length = Convert.ToInt32(Additive());
                    p++;
                    string value = Convert.ToString(text);
                    return text == null ? null : from >= value.Length ? string.Empty : value.Substring(from, Math.Min(length, value.Length - from));
                }
                if (upper == "NULL") return null;
                if (token.StartsWith("@")) return parameters[token.TrimStart('@')];
                // Drops the optional N and both quotes, and undoes doubled quotes, so N'it''s'
                // gives it's.
                if (token.StartsWith("N'") || token.StartsWith("'")) return token.Substring(token.IndexOf('\'') + 1, token.Length - token.IndexOf('\'') - 2).Replace("''", "'");
                // A number with a point is decimal; otherwise it is int.
                if (char.IsDigit(token[0])) return token.Contains(".") ? (object)decimal.Parse(token, CultureInfo.InvariantCulture) : int.Parse(token);
                if (token == "-") return -Convert.ToDecimal(Operand());
                if (token.StartsWith("["))
                {
                    string column = Name(token), table = null;
                    if (Peek == ".") { p++; table = column; column = Name(Peek); p++; }
                    if (row is JoinedRow joined)
                    {
                        // A qualified name whose alias is in the row reads that table's row; the
                        // null entry left by an unmatched LEFT OUTER JOIN yields null.
                        if (table != null && joined.TryGetValue(table, out object tableRow)) return tableRow == null ? null : Property(tableRow, column);
                        // Otherwise the first joined row whose class has the column supplies it,
                        // which covers derived-table aliases such as [Project1] that no JoinedRow
                        // holds.
                        object owner = joined.Values.FirstOrDefault(r => r?.GetType().GetProperty(column) != null);
                        if (owner != null) return Property(owner, column);
                    }
                    else if (row != null && row.GetType().GetProperty(column) != null) return Property(row, column);
                    // A name the row lacks may be an alias defined elsewhere in the query, so it
                    // is evaluated from its definition for the same row.
                    if (aliases.TryGetValue(column, out var inner)) return Sub(inner, 0, row);
                    throw new NotSupportedException("column " + column + " in " + string.Join(" ", tokens));
                }
                throw new NotSupportedException(token + " in " + string.Join(" ", tokens));
            }

            /// <summary>
            /// Starting at an opening parenthesis, or already inside one when insideGroup is set,
            /// moves p just past the matching closing parenthesis.
            /// </summary>
            private void SkipGroup(bool insideGroup = false)
            {
                int depth = insideGroup ? 1 : 0;
                do
                {
                    if (t[p] == "(") depth++;
                    else if (t[p] == ")") depth--;
                    p++;
                }
                while (depth > 0);
            }

            /// <summary>
            /// A bool stands as is and null is false; anything else is true when its numeric value
            /// is non-zero.
            /// </summary>
            private static bool Truth(object value) => value is bool b ? b : value != null && Convert.ToDecimal(value) != 0;
        }

        /// <summary>
        /// Orders two values. Null comes before any value and equals null, and bools count as 1 and
        /// 0. Strings and Guids compare by text, ignoring case, and DateTimes by date. Anything
        /// else compares as decimal, so the int 3 equals the decimal 3.0.
        /// </summary>
        private static int Compare(object left, object right)
        {
            if (left == null || right == null) return left == null ? (right == null ? 0 : -1) : 1;
            if (left is bool) left = (bool)left ? 1 : 0;
            if (right is bool) right = (bool)right ? 1 : 0;
            if (left is string || right is string || left is Guid || right is Guid)
                return string.Compare(Convert.ToString(left), Convert.ToString(right), StringComparison.OrdinalIgnoreCase);
            if (left is DateTime || right is DateTime) return Convert.ToDateTime(left).CompareTo(Convert.ToDateTime(right));
            return Convert.ToDecimal(left).CompareTo(Convert.ToDecimal(right));
        }

        #endregion

        #region Changes

        /// <summary>
        /// Group 1 is the table and groups 2 and 3 are the column and value lists. The optional
        /// group 4 holds the columns the command selects back after inserting.
        /// </summary>
        private static readonly Regex InsertPattern = new Regex(@"^INSERT \[dbo\]\.\[(\w+)\]\((.*?)\)\s*VALUES \((.*?)\)(?:\s*SELECT (.*?)\s*FROM)?", RegexOptions.Singleline);
        private static readonly Regex UpdatePattern = new Regex(@"^UPDATE \[dbo\]\.\[(\w+)\]\s*SET (.*?)\s*WHERE", RegexOptions.Singleline);
        private static readonly Regex DeletePattern = new Regex(@"^DELETE \[dbo\]\.\[(\w+)\]\s*WHERE", RegexOptions.Singleline);

        /// <summary>
        /// A value token is either NULL or a parameter name. A value not already of the property's
        /// type is converted to it, or to its underlying type for a Nullable property.
        /// </summary>
        private static object Parameter(Dictionary<string, object> parameters, string token, Type type)
        {
            object value = token.Trim() == "NULL" ? null : parameters[token.Trim().TrimStart('@')];
            return value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds an object of the named class from the BriraDor namespace in SelviNixEntities'
        /// assembly, fills each listed column from the value at the same position, and adds it to
        /// the table.
        /// </summary>
        private static DbDataReader Insert(Match insert, Dictionary<string, object> parameters)
        {
            Type type = typeof(SelviNixEntities).Assembly.GetType("BriraDor." + insert.Groups[1].Value);
            object row = Activator.CreateInstance(type);
            var columns = insert.Groups[2].Value.Split(',').Select(c => Name(c.Trim())).ToList();
            var values = insert.Groups[3].Value.Split(',');
            for (int i = 0; i < columns.Count; i++)
            {
                PropertyInfo property = type.GetProperty(columns[i]);
                property.SetValue(row, Parameter(parameters, values[i], property.PropertyType));
            }
            var table = Table(insert.Groups[1].Value);
            var result = new DataTable();
            // When the command selects columns back, each int column among them gets one more than
            // the table's highest value: 1 for an empty table, and 8 when the existing Ids are 3
            // and 7. The reader's single row lets Entity Framework copy these values onto its
            // entity.
            if (insert.Groups[4].Success)
            {
                // Keeps only the name after any "[alias]." prefix.
                foreach (string column in insert.Groups[4].Value.Split(',').Select(c => Name(c.Trim().Split('.').Last())))
                {
                    PropertyInfo property = type.GetProperty(column);
                    if (property.PropertyType == typeof(int))
                        property.SetValue(row, table.Select(r => (int)property.GetValue(r)).DefaultIfEmpty(0).Max() + 1);
                    result.Columns.Add(column, typeof(object));
                }
                result.Rows.Add(result.Columns.Cast<DataColumn>().Select(c => Property(row, c.ColumnName)).ToArray());
            }
            table.Add(row);
            return result.CreateDataReader();
        }

        /// <summary>
        /// Applies an UPDATE or DELETE to the rows its WHERE selects, and returns how many were
        /// touched; SaveChanges reads that as the affected-row count.
        /// </summary>
        private static int Change(string sql, Dictionary<string, object> parameters)
        {
            var tokens = TokenPattern.Matches(sql).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // No aliases are needed: column names in these commands refer directly to properties
            // of the plain entity rows.
            var evaluator = new Evaluator(tokens, parameters, new Dictionary<string, List<string>>());
            var update = UpdatePattern.Match(sql);
            var delete = DeletePattern.Match(sql);
            var table = Table((update.Success ? update : delete).Groups[1].Value);
            // Filter returns its own list, so removing rows from the table below does not disturb
            // this loop.
            var rows = evaluator.Filter(table, tokens.IndexOf("WHERE") + 1).ToList();
            foreach (object row in rows)
            {
                if (delete.Success) { table.Remove(row); continue; }
                foreach (string assignment in update.Groups[2].Value.Split(','))
                {
                    // Each assignment is "[column] = @param"; Parameter converts the value to the
                    // property's type.
                    string[] sides = assignment.Split('=');
                    PropertyInfo property = row.GetType().GetProperty(Name(sides[0].Trim()));
                    property.SetValue(row, Parameter(parameters, sides[1], property.PropertyType));
                }
            }
            return rows.Count;
        }

        #endregion

        /// <summary>The interceptor that answers the program's commands while a test uses the tables.</summary>
        public class Interceptor : IDbConnectionInterceptor, IDbCommandInterceptor, IDbTransactionInterceptor
        {
            /// <summary>
            /// Marks the transactions made by BeginningTransaction. Keys are weak, so an entry goes
            /// away when its transaction is collected, and a real transaction, absent here, is left
            /// to the provider.
            /// </summary>
            private static readonly ConditionalWeakTable<DbTransaction, DbConnection> Transactions = new ConditionalWeakTable<DbTransaction, DbConnection>();

            /// <summary>
            /// Hands Entity Framework a transaction without contacting a server, but only while the
            /// thread has tables.
            /// </summary>
            public void BeginningTransaction(DbConnection connection, BeginTransactionInterceptionContext context)
            {
                if (tables == null) return;
                // Created without running a constructor, so its fields are set by hand below.
                var transaction = (SqlTransaction)FormatterServices.GetUninitializedObject(typeof(SqlTransaction));
                // a transaction of the connection, open (its internal transaction pending), that never reaches a server
                foreach (FieldInfo field in typeof(SqlTransaction).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    if (field.FieldType == typeof(SqlConnection)) field.SetValue(transaction, connection);
                    else if (field.FieldType.Name == "SqlInternalTransaction") field.SetValue(transaction, FormatterServices.GetUninitializedObject(field.FieldType));
                }
                // Registered so that Committing, RollingBack and Disposing recognize it.
                Transactions.Add(transaction, connection);
                context.Result = transaction;
            }

            /// <summary>
            /// Commit, rollback and dispose are suppressed for a registered transaction, since
            /// nothing on a server exists for them to act on.
            /// </summary>
            public void Committing(DbTransaction transaction, DbTransactionInterceptionContext context) { if (Transactions.TryGetValue(transaction, out _)) context.SuppressExecution(); }
            public void Disposing(DbTransaction transaction, DbTransactionInterceptionContext context) { if (Transactions.TryGetValue(transaction, out _)) context.SuppressExecution(); }
            public void RollingBack(DbTransaction transaction, DbTransactionInterceptionContext context) { if (Transactions.TryGetValue(transaction, out _)) context.SuppressExecution(); }
            public void ConnectionGetting(DbTransaction t, DbTransactionInterceptionContext<DbConnection> i) { }
            public void ConnectionGot(DbTransaction t, DbTransactionInterceptionContext<DbConnection> i) { }
            public void IsolationLevelGetting(DbTransaction t, DbTransactionInterceptionContext<IsolationLevel> i) { }
            public void IsolationLevelGot(DbTransaction t, DbTransactionInterceptionContext<IsolationLevel> i) { }
            public void Committed(DbTransaction t, DbTransactionInterceptionContext i) { }
            public void Disposed(DbTransaction t, DbTransactionInterceptionContext i) { }
            public void RolledBack(DbTransaction t, DbTransactionInterceptionContext i) { }

            /// <summary>
            /// Parameter names lose their @ to match tokens trimmed the same way, and DBNull.Value
            /// becomes null.
            /// </summary>
            private static Dictionary<string, object> Parameters(DbCommand command) =>
                command.Parameters.Cast<DbParameter>().ToDictionary(x => x.ParameterName.TrimStart('@'), x => x.Value == DBNull.Value ? null : x.Value);

            /// <summary>
            /// With tables set, the connection is never opened; StateGetting then reports it as
            /// Open so Entity Framework goes on to run commands.
            /// </summary>
            public void Opening(DbConnection connection, DbConnectionInterceptionContext context) { if (tables != null) context.SuppressExecution(); }
            public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> context) { if (tables != null) context.Result = ConnectionState.Open; }

            /// <summary>
            /// INSERT is checked first because its text can also carry a SELECT after VALUES. Other
            /// text starting with SELECT is a query, and anything else is refused.
            /// </summary>
            public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> context)
            {
                if (tables == null) return;
                var insert = InsertPattern.Match(command.CommandText);
                if (insert.Success) context.Result = Insert(insert, Parameters(command));
                else if (command.CommandText.TrimStart().StartsWith("SELECT")) context.Result = Query(command.CommandText, Parameters(command));
                else throw new NotSupportedException(command.CommandText);
            }

            /// <summary>
            /// An INSERT without a reader counts as one affected row; anything else is treated as
            /// an UPDATE or DELETE.
            /// </summary>
            public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> context)
            {
                if (tables == null) return;
                var insert = InsertPattern.Match(command.CommandText);
                if (insert.Success) { Insert(insert, Parameters(command)); context.Result = 1; }
                else context.Result = Change(command.CommandText, Parameters(command));
            }

            /// <summary>
            /// Scalar commands are refused outright while the thread has tables.
            /// </summary>
            public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> context)
            {
                if (tables != null) throw new NotSupportedException(command.CommandText);
            }

            public void Opened(DbConnection c, DbConnectionInterceptionContext i) { }
            public void StateGot(DbConnection c, DbConnectionInterceptionContext<ConnectionState> i) { }
            public void ReaderExecuted(DbCommand c, DbCommandInterceptionContext<DbDataReader> i) { }
            public void NonQueryExecuted(DbCommand c, DbCommandInterceptionContext<int> i) { }
            public void ScalarExecuted(DbCommand c, DbCommandInterceptionContext<object> i) { }
            public void EnlistingTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
            public void BeganTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
            public void Closing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Closed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void ConnectionStringGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ConnectionStringSetting(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionStringSet(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
            public void ConnectionTimeoutGetting(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void ConnectionTimeoutGot(DbConnection c, DbConnectionInterceptionContext<int> i) { }
            public void DatabaseGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DatabaseGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DataSourceGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void DataSourceGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void Disposing(DbConnection c, DbConnectionInterceptionContext i) { }
            public void Disposed(DbConnection c, DbConnectionInterceptionContext i) { }
            public void EnlistedTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
            public void ServerVersionGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
            public void ServerVersionGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        }
    }
}

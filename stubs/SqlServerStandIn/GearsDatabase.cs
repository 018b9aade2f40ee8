// A stand-in for Microsoft SQL Server holding the Gears database, not the real one: its tables and
// what each stored procedure answers come from a data file (warehouse.json), and it records every
// statement and call it receives, in order.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Eval = System.Func<System.Collections.Generic.IDictionary<string, object>, object>;

namespace SqlServerStandIn
{
    /// <summary>A statement or call received: arguments are strings, numbers or null, a table's rows a list of object[].</summary>
    public class Received
    {
        public string Text;
        public string Procedure;
        public List<object> Arguments = new List<object>();
    }

    /// <summary>What SQL Server answers as an error message (class 16).</summary>
    public class StandInError : Exception
    {
        public int Number;

        public StandInError(int number, string message) : base(message) { Number = number; }
    }

    public class GearsDatabase
    {
        static readonly StringComparer NoCase = StringComparer.OrdinalIgnoreCase;
        readonly Dictionary<string, List<IDictionary<string, object>>> tables = new(NoCase);
        readonly Dictionary<string, Dictionary<string, string[]>> procedures = new(NoCase);
        readonly List<Received> received = new();

        /// <summary>Told of each statement or call once it is answered.</summary>
        public Action<Received> OnReceived;

        public GearsDatabase(string dataFile)
        {
            using JsonDocument data = JsonDocument.Parse(File.ReadAllText(dataFile));
            foreach (JsonProperty table in data.RootElement.GetProperty("tables").EnumerateObject())
            {
                tables[table.Name] = table.Value.EnumerateArray()
                    .Select(row => (IDictionary<string, object>)row.EnumerateObject().ToDictionary(c => c.Name, c => Value(c.Value), NoCase))
                    .ToList();
            }
            foreach (JsonProperty procedure in data.RootElement.GetProperty("procedures").EnumerateObject())
            {
                procedures[procedure.Name] = procedure.Value.EnumerateObject()
                    .ToDictionary(a => a.Name, a => a.Value.EnumerateArray().Select(m => m.GetString()).ToArray(), NoCase);
            }
        }

        public List<Received> Received
        {
            get { lock (received) return new List<Received>(received); }
        }

        /// <summary>A batch: EXECUTE of a procedure, or a SELECT over the tables.</summary>
        public void Batch(string sql, IDictionary<string, object> parameters, Answer answer)
        {
            var call = new Received { Text = sql };
            if (parameters != null) call.Arguments.AddRange(parameters.Values);
            Run(call, answer, () =>
            {
                var query = new Query(sql, parameters);
                if (query.Is("EXECUTE") || query.Is("EXEC"))
                {
                    call.Procedure = query.Next().Text;
                    while (!query.End)
                    {
                        if (call.Arguments.Count > 0) query.Expect(",");
                        // Arguments are read by position only; in a text batch a named argument
                        // such as @x = 1 gives error 137 for an undeclared variable, where SQL
                        // Server would pass it to the parameter of that name.
                        call.Arguments.Add(query.Sum()(null));
                    }
                    Execute(call, answer);
                }
                else
                {
                    query.Expect("SELECT");
                    Select(query, answer);
                }
            });
        }

        /// <summary>A procedure called by RPC.</summary>
        public void Call(Received call, Answer answer) => Run(call, answer, () => Execute(call, answer));

        void Run(Received call, Answer answer, Action work)
        {
            try
            {
                work();
            }
            catch (StandInError e)
            {
                answer.Error(e.Number, e.Message);
            }
            finally
            {
                lock (received) received.Add(call);
                OnReceived?.Invoke(call);
            }
        }

        /// <summary>A procedure's Msg rows for its first argument.</summary>
        void Execute(Received call, Answer answer)
        {
            if (!procedures.TryGetValue(call.Procedure, out var messages))
            {
                throw new StandInError(2812, "Could not find stored procedure '" + call.Procedure + "'.");
            }
            string first = call.Arguments.Count > 0 ? Text(call.Arguments[0]) : null;
            // Unlike SQL Server, which runs the procedure's body, the answer is looked up. The
            // first argument's text picks a list of messages from the data file, and each message
            // becomes one row of a single Msg column. Other arguments are ignored, and a first
            // argument that is null or unlisted gives an empty result set.
            string[] rows = first != null && messages.TryGetValue(first, out var listed) ? listed : new string[0];
            answer.Table(new[] { "Msg" }, rows.Select(m => new object[] { m }).ToList());
        }

        void Select(Query query, Answer answer)
        {
            var names = new List<string>();
            var items = new List<Eval>();
            do
            {
                int start = query.Position;
                items.Add(query.Sum());
                names.Add(query.Is("AS") ? query.Next().Text : query.NameAt(start, query.Position));
            } while (query.Is(","));
            query.Expect("FROM");
            string name = query.Next().Text;
            if (!tables.TryGetValue(name, out var rows))
            {
                throw new StandInError(208, "Invalid object name '" + name + "'.");
            }
            Eval where = query.Is("WHERE") ? query.Condition() : _ => true;
            // Any clause after the condition, such as ORDER BY, GROUP BY, OR, a JOIN or a table
            // alias, gives error 102 here, though SQL Server accepts them.
            if (!query.End) throw Query.Syntax(query.Next().Text);
            // Columns are checked against the rows loaded from the data file, not against a
            // schema, so any column of a table with no rows gives error 207 where SQL Server would
            // know the column.
            foreach (string column in query.Columns.Where(c => !rows.Any(r => r.ContainsKey(c))))
            {
                throw new StandInError(207, "Invalid column name '" + column + "'.");
            }
            answer.Table(names, rows.Where(r => where(r) is true).Select(r => items.Select(i => i(r)).ToArray()).ToList());
        }

        static object Value(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Number => e.GetInt64(),
            JsonValueKind.String => e.GetString(),
            _ => null,
        };

        public static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>The T-SQL that the library sends, read the way SQL Server reads it.</summary>
    class Query
    {
        public record Token(char Kind, string Text);

        static readonly Regex Tokens = new Regex(@"\s*(?:'(?<s>(?:[^']|'')*)'|\[(?<n>[^\]]*)\]|(?<n>[A-Za-z_@#][\w@#$]*(?:\.[A-Za-z_][\w$]*)*)|(?<d>\d+)|(?<o>!=|<>|\S))");
        readonly List<Token> tokens = new();
        readonly IDictionary<string, object> parameters;
        public readonly List<string> Columns = new();
        public int Position;

        public Query(string sql, IDictionary<string, object> parameters)
        {
            this.parameters = parameters;
            foreach (Match m in Tokens.Matches(sql.TrimEnd().TrimEnd(';')))
            {
                Group g = new[] { "s", "n", "d", "o" }.Select(k => m.Groups[k]).First(k => k.Success);
                tokens.Add(new Token(g.Name[0], g.Name == "s" ? g.Value.Replace("''", "'") : g.Value));
            }
        }

        public bool End => Position == tokens.Count;

        public Token Next()
        {
            if (End) throw new StandInError(102, "Incorrect syntax near the end of the statement.");
            return tokens[Position++];
        }

        public bool Is(string word)
        {
            if (End || tokens[Position].Kind == 's' || !string.Equals(tokens[Position].Text, word, StringComparison.OrdinalIgnoreCase)) return false;
            Position++;
            return true;
        }

        public void Expect(string word)
        {
            if (!Is(word)) throw Syntax(End ? "" : tokens[Position].Text);
        }

        public static StandInError Syntax(string near) => new StandInError(102, "Incorrect syntax near '" + near + "'.");

        /// <summary>A select item's name: the column's own where it is a bare column.</summary>
        public string NameAt(int start, int end) => end == start + 1 && tokens[start].Kind == 'n' ? tokens[start].Text : "";

        public Eval Condition()
        {
            Eval left = Comparison();
            while (Is("AND"))
            {
                Eval l = left, r = Comparison();
                left = row => l(row) is true && r(row) is true;
            }
            return left;
        }

        Eval Comparison()
        {
            Eval l = Sum();
            if (Is("IS"))
            {
                bool not = Is("NOT");
                Expect("NULL");
                return row => (l(row) == null) != not;
            }
            bool equal = Is("=");
            if (!equal && !Is("!=") && !Is("<>")) return l;
            Eval r = Sum();
            return row =>
            {
                object a = l(row), b = r(row);
                return a != null && b != null && (Compare(a, b) == 0) == equal;
            };
        }

        public Eval Sum()
        {
            Eval left = Primary();
            while (true)
            {
                Eval l = left;
                if (Is("+"))
                {
                    Eval r = Primary();
                    left = row => Add(l(row), r(row));
                }
                else if (Is("-"))
                {
                    Eval r = Primary();
                    left = row => l(row) is object a && r(row) is object b ? Number(a) - Number(b) : null;
                }
                else
                {
                    return left;
                }
            }
        }

        Eval Primary()
        {
            Token t = Next();
            if (t.Kind == 's') return _ => t.Text;
            if (t.Kind == 'd') return _ => long.Parse(t.Text);
            if (t.Text == "-")
            {
                Eval e = Primary();
                return row => e(row) is object v ? -Number(v) : null;
            }
            if (t.Text == "(")
            {
                Eval e = Condition();
                Expect(")");
                return e;
            }
            if (t.Kind != 'n') throw Syntax(t.Text);
            if (t.Text.StartsWith('@'))
            {
                if (parameters == null || !parameters.TryGetValue(t.Text, out object v))
                {
                    throw new StandInError(137, "Must declare the scalar variable \"" + t.Text + "\".");
                }
                return _ => v;
            }
            if (Is("(")) return Function(t.Text.ToUpperInvariant());
            Columns.Add(t.Text);
            return row => row.TryGetValue(t.Text, out object v) ? v : null;
        }

        Eval Function(string name)
        {
            if (name == "CAST")
            {
                Eval e = Condition();
                Expect("AS");
                // Only whether the target type's name contains CHAR matters: a character type
                // yields text and any other type an integer. A length such as VARCHAR(3) is
                // skipped, so nothing is cut short as SQL Server would do.
                bool text = Next().Text.ToUpperInvariant().Contains("CHAR");
                if (Is("(")) { Next(); Expect(")"); }
                Expect(")");
                return row => e(row) is object v ? (text ? GearsDatabase.Text(v) : Number(v)) : null;
            }
            var args = new List<Eval>();
            do args.Add(Condition()); while (Is(","));
            Expect(")");
            if (name == "ISNULL" && args.Count == 2) return row => args[0](row) ?? args[1](row);
            if (name == "LEN" && args.Count == 1) return row => args[0](row) is object v ? (long)GearsDatabase.Text(v).TrimEnd(' ').Length : null;
            if (name == "REPLICATE" && args.Count == 2)
            {
                return row => args[0](row) is object s && args[1](row) is object n && Number(n) >= 0
                    ? string.Concat(Enumerable.Repeat(GearsDatabase.Text(s), (int)Number(n))) : null;
            }
            throw new StandInError(195, "'" + name + "' is not a recognized built-in function name.");
        }

        static object Add(object a, object b)
        {
            if (a == null || b == null) return null;
            if (a is string x && b is string y) return x + y;
            return Number(a) + Number(b);
        }

        static long Number(object v)
        {
            if (v is long n) return n;
            if (long.TryParse(GearsDatabase.Text(v).Trim(), out n)) return n;
            throw new StandInError(245, "Conversion failed when converting the varchar value '" + v + "' to data type int.");
        }

        static int Compare(object a, object b)
        {
            if (a is long || b is long) return Number(a).CompareTo(Number(b));
            return string.Compare(GearsDatabase.Text(a).TrimEnd(' '), GearsDatabase.Text(b).TrimEnd(' '), StringComparison.OrdinalIgnoreCase);
        }
    }
}

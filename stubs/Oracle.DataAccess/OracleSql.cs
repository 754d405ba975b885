// Part of the ODP.NET stand-in: turns the Oracle statement forms that the code sends into PostgreSQL 15,
// leaving string literals as they are, and its :name placeholders into $n, one for each occurrence.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    internal static class OracleSql
    {
        internal struct Placeholder { public string Name; public bool InIsNull; }

        private const RegexOptions I = RegexOptions.IgnoreCase;
        private static readonly string[] NotAlias = { "where", "group", "order", "union", "having", "join", "left", "right", "inner", "full", "on", "minus", "intersect", "except" };

        /// <summary>
        /// ODP.NET hands command text to Oracle as written, while in this stub every text command
        /// first passes through this rewrite. A statement form that it does not cover reaches
        /// PostgreSQL unchanged.
        /// </summary>
        internal static string Translate(string sql, out List<Placeholder> placeholders)
        {
            List<string> literals = new List<string>();
            string s = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0001"; });

            Match block = Regex.Match(s, @"^\s*begin\s+(.*?);\s*end\s*;?\s*$", I | RegexOptions.Singleline);
            if (block.Success) s = "CALL " + block.Groups[1].Value;
            s = Regex.Replace(s, @"\bsys\.dbms_scheduler\.", "dbms_scheduler.", I);
            s = Regex.Replace(s, @"\bsysdate\b", "localtimestamp(0)", I);
            s = Regex.Replace(s, @"\b(\w+)\.nextval\b", "nextval('$1')", I);
            s = Regex.Replace(s, @"(?<![\w.\u0001])(\d+)(?=[A-Za-z_])", "$1 ");
            s = Regex.Replace(s, @"^(\s*delete)\s+(?!from\b)", "$1 FROM ", I);
            s = UnqualifySetTargets(s);
            s = ListAgg(s);
            s = AliasSubqueries(s);

            List<Placeholder> found = new List<Placeholder>();
            s = Regex.Replace(s, @"(?<![:\w]):(\w+)", m =>
            {
                bool isNull = Regex.IsMatch(s.Substring(m.Index + m.Length), @"^\s+is\s+(not\s+)?null\b", I);
                found.Add(new Placeholder { Name = m.Groups[1].Value, InIsNull = isNull });
                return "$" + found.Count;
            });
            placeholders = found;
            return Regex.Replace(s, "\u0001(\\d+)\u0001", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        private static int Close(string s, int open)
        {
            for (int depth = 0, i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return s.Length - 1;
        }

        /// <summary>UPDATE t a SET a.col = ...: PostgreSQL takes no alias on the left of SET.</summary>
        private static string UnqualifySetTargets(string s)
        {
            Match m = Regex.Match(s, @"^\s*update\s+\w+\s+(?!set\b)(\w+)\s+set\b", I);
            if (!m.Success) return s;
            string alias = m.Groups[1].Value;
            StringBuilder sb = new StringBuilder(s.Substring(0, m.Index + m.Length));
            for (int i = m.Index + m.Length, depth = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                if (depth == 0 && Regex.IsMatch(s.Substring(i), @"^where\b", I) && !char.IsLetterOrDigit(s[i - 1])) { sb.Append(s.Substring(i)); break; }
                Match target = depth == 0 ? Regex.Match(s.Substring(i), @"^" + alias + @"\.(?=\w+\s*=)", I) : Match.Empty;
                if (target.Success && !char.IsLetterOrDigit(s[i - 1]) && s[i - 1] != '_') { i += target.Length - 1; continue; }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>listagg(x, d) WITHIN GROUP (ORDER BY y) becomes string_agg(x, d ORDER BY y).</summary>
        private static string ListAgg(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\blistagg\s*\(", I)).Success)
            {
                int open = m.Index + m.Length - 1, close = Close(s, open);
                string args = s.Substring(open + 1, close - open - 1);
                int comma = args.LastIndexOf(',');
                Match within = Regex.Match(s.Substring(close + 1), @"^\s*within\s+group\s*\(\s*order\s+by\s+", I);
                int wOpen = close + 1 + within.Value.IndexOf('('), wClose = Close(s, wOpen);
                string orderBy = s.Substring(close + 1 + within.Length, wClose - close - 1 - within.Length);
                s = s.Substring(0, m.Index) + "string_agg((" + args.Substring(0, comma) + ")::text," + args.Substring(comma + 1) + " ORDER BY " + orderBy + ")" + s.Substring(wClose + 1);
            }
            return s;
        }

        /// <summary>A subquery in FROM needs an alias on PostgreSQL 15; Oracle takes it without one.</summary>
        private static string AliasSubqueries(string s)
        {
            int n = 0;
            Regex subquery = new Regex(@"\bfrom\s*\(\s*select\b", I);
            for (Match m = subquery.Match(s); m.Success; m = subquery.Match(s, m.Index + 1))
            {
                int close = Close(s, s.IndexOf('(', m.Index));
                Match next = Regex.Match(s.Substring(close + 1), @"^\s*(\w*)");
                string word = next.Groups[1].Value.ToLowerInvariant();
                if (word.Length == 0 || System.Array.IndexOf(NotAlias, word) >= 0)
                    s = s.Substring(0, close + 1) + " subquery" + (++n) + s.Substring(close + 1);
            }
            return s;
        }
    }
}

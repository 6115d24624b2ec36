// A stand-in for SQL Server (not SQL Server itself): turns the T-SQL that this library writes into
// SQLite's dialect. Only the constructs that src/ and db/schema.sql use, each a small rewrite outside
// string literals.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public enum TokenKind { Word, Quoted, Bracket, Number, Symbol }

    /// <summary>One token of a batch, with the white space that stands before it.</summary>
    public sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public string Lead = " ";

        public Token(TokenKind kind, string text, string lead = " ")
        {
            Kind = kind;
            Text = text;
            Lead = lead;
        }

        public bool Is(string text)
        {
            return (Kind == TokenKind.Word || Kind == TokenKind.Symbol || Kind == TokenKind.Bracket)
                && string.Equals(Text, text, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>An inline table-valued function: CREATE FUNCTION f(@p ...) RETURNS TABLE AS RETURN (...).</summary>
    public sealed class InlineFunction
    {
        public List<string> Parameters = new List<string>();
        public List<Token> Body = new List<Token>();
    }

    public static class TSqlDialect
    {
        private static readonly string[] StatementWords = { "select", "insert", "update", "delete", "with", "create" };

        public static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            StringBuilder lead = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                int start = i;
                TokenKind kind;
                if (char.IsWhiteSpace(c))
                {
                    lead.Append(c);
                    i++;
                    continue;
                }
                if (c == '-' && next == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    lead.Append(' ');
                    continue;
                }
                if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    lead.Append(' ');
                    continue;
                }
                if ((c == 'N' || c == 'n') && next == '\'')
                {
                    start = ++i;
                    c = '\'';
                }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < sql.Length && !(sql[i] == close && (i + 1 >= sql.Length || sql[i + 1] != close))) i += sql[i] == close ? 2 : 1;
                    if (i >= sql.Length) throw new InvalidOperationException("Unclosed " + c + " in the batch");
                    i++;
                    kind = c == '\'' ? TokenKind.Quoted : TokenKind.Bracket;
                }
                else if (char.IsDigit(c) || (c == '.' && char.IsDigit(next)))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    kind = TokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    kind = TokenKind.Word;
                }
                else
                {
                    string pair = sql.Substring(i, Math.Min(2, sql.Length - i));
                    i += pair == "<>" || pair == "<=" || pair == ">=" || pair == "!=" || pair == "||" ? 2 : 1;
                    kind = TokenKind.Symbol;
                }
                tokens.Add(new Token(kind, sql.Substring(start, i - start), lead.ToString()));
                lead.Clear();
            }
            return tokens;
        }

        /// <summary>Splits a batch into its statements: T-SQL needs no ';' between them.</summary>
        public static List<List<Token>> SplitStatements(List<Token> tokens)
        {
            List<List<Token>> statements = new List<List<Token>>();
            List<Token> current = new List<Token>();
            int depth = 0;
            bool withOpen = false;
            foreach (Token token in tokens)
            {
                if (token.Is("(")) depth++;
                if (token.Is(")")) depth--;
                if (depth == 0 && token.Is(";"))
                {
                    Flush(statements, ref current);
                    withOpen = false;
                    continue;
                }
                if (depth == 0 && token.Kind == TokenKind.Word && StatementWords.Contains(token.Text.ToLowerInvariant()))
                {
                    string word = token.Text.ToLowerInvariant();
                    Token last = current.Count > 0 ? current[current.Count - 1] : null;
                    bool continues = word == "with" || word == "create" ? false
                        : withOpen || (word == "select" && last != null && (last.Is("union") || last.Is("all") || last.Is("except") || last.Is("intersect")));
                    if (!continues) Flush(statements, ref current);
                    withOpen = word == "with";
                }
                current.Add(token);
            }
            Flush(statements, ref current);
            return statements;
        }

        private static void Flush(List<List<Token>> statements, ref List<Token> current)
        {
            if (current.Count > 0) statements.Add(current);
            current = new List<Token>();
        }

        public static string Render(IEnumerable<Token> tokens)
        {
            return string.Concat(tokens.Select(t => t.Lead + t.Text));
        }

        /// <summary>Reads CREATE FUNCTION name(@p type, ...) RETURNS TABLE AS RETURN (select).</summary>
        public static KeyValuePair<string, InlineFunction> ParseFunction(List<Token> statement)
        {
            List<Token> tokens = RemovePrefixes(statement);
            InlineFunction function = new InlineFunction();
            string name = Unbracket(tokens[2].Text);
            int open = 3, close = Matching(tokens, 3);
            for (int i = open + 1; i < close; i++)
                if (tokens[i].Text.StartsWith("@") && (tokens[i - 1].Is("(") || tokens[i - 1].Is(",")))
                    function.Parameters.Add(tokens[i].Text);
            int body = tokens.FindIndex(close, t => t.Is("return")) + 1;
            if (tokens[body].Is("("))
                function.Body = tokens.GetRange(body + 1, Matching(tokens, body) - body - 1);
            else
                function.Body = tokens.GetRange(body, tokens.Count - body);
            return new KeyValuePair<string, InlineFunction>(name, function);
        }

        /// <summary>Rewrites one statement into SQLite's dialect.</summary>
        public static string Translate(List<Token> statement, IDictionary<string, InlineFunction> functions)
        {
            List<Token> t = ExpandFunctions(RemovePrefixes(statement), functions);
            for (int i = 0; i < t.Count; i++)
            {
                Token token = t[i];
                Token next = i + 1 < t.Count ? t[i + 1] : null;
                if (token.Kind == TokenKind.Bracket && token.Text.StartsWith("[") && token.Text.Contains("]]"))
                    token.Text = "`" + token.Text.Substring(1, token.Text.Length - 2).Replace("]]", "]").Replace("`", "``") + "`"; // SQLite's [] has no escape
                if (token.Is("isnull") && next != null && next.Is("("))
                    token.Text = "ifnull";
                else if (token.Is("convert") && Matches(t, i + 1, "(", "nvarchar", "(", null, ")", ","))
                {
                    // convert(nvarchar(n), x) -> (''|| x)
                    t.RemoveRange(i + 1, 6);
                    token.Kind = TokenKind.Symbol;
                    token.Text = "(";
                    t.Insert(i + 1, new Token(TokenKind.Quoted, "''", ""));
                    t.Insert(i + 2, new Token(TokenKind.Symbol, "||", ""));
                }
                else if (token.Is("datediff") && Matches(t, i + 1, "(", null, ","))
                    t[i + 2] = new Token(TokenKind.Quoted, "'" + t[i + 2].Text.ToLowerInvariant() + "'", t[i + 2].Lead);
                else if (token.Is("when") && next != null && next.Kind == TokenKind.Quoted && next.Text.Trim('\'').Length > 0 && next.Text.Trim('\'').All(char.IsDigit))
                {
                    next.Kind = TokenKind.Number; // case x when '0': compared as numbers
                    next.Text = next.Text.Trim('\'');
                }
                else if (token.Is("+") && i > 0 && next != null && t[i - 1].Kind != TokenKind.Number && next.Kind != TokenKind.Number)
                    token.Text = "||"; // + between strings
                else if (token.Is("(") && Matches(t, i + 1, "max", ")"))
                    t.RemoveRange(i--, 3); // nvarchar(max), varbinary(max): SQLite takes no max
            }
            for (int i = 0; i < t.Count; i++)
                if (t[i].Is("select"))
                {
                    MoveTop(t, i);
                    MoveAliases(t, i);
                }
            return Render(t).Trim();
        }

        /// <summary>select [distinct] top N ... -> select [distinct] ... LIMIT N, at the end of that select.</summary>
        private static void MoveTop(List<Token> t, int select)
        {
            int top = select + (select + 1 < t.Count && t[select + 1].Is("distinct") ? 2 : 1);
            // Only TOP followed by a plain number moves to LIMIT; TOP (n), which SQL Server
            // accepts, is not rewritten.
            if (!(top + 1 < t.Count && t[top].Is("top") && t[top + 1].Kind == TokenKind.Number)) return;
            string count = t[top + 1].Text;
            t.RemoveRange(top, 2);
            int end = EndOfLevel(t, top);
            t.Insert(end, new Token(TokenKind.Word, "LIMIT"));
            t.Insert(end + 1, new Token(TokenKind.Number, count));
        }

        /// <summary>select name = expr, ... -> select expr AS name, ...; select a.[Col] -> select a.[Col] AS [Col]</summary>
        private static void MoveAliases(List<Token> t, int select)
        {
            int item = select + 1;
            if (item < t.Count && t[item].Is("distinct")) item++;
            while (item + 2 < t.Count && !t[item].Is("from"))
            {
                int end = item, depth = 0;
                for (; end < t.Count; end++)
                {
                    if (t[end].Is("(")) depth++;
                    else if (t[end].Is(")") && depth-- == 0) break;
                    if (depth == 0 && (t[end].Is(",") || t[end].Is("from") || (end > item && t[end].Is("LIMIT")))) break;
                }
                if ((t[item].Kind == TokenKind.Word || t[item].Kind == TokenKind.Bracket) && t[item + 1].Is("=") && end > item + 2)
                {
                    Token name = t[item];
                    t.RemoveRange(item, 2);
                    t[item].Lead = name.Lead;
                    t.Insert(end - 2, new Token(TokenKind.Word, "AS"));
                    t.Insert(end - 1, new Token(name.Kind, name.Text));
                }
                else if (end == item + 3 && t[item + 1].Is(".") && (t[item + 2].Kind == TokenKind.Word || t[item + 2].Kind == TokenKind.Bracket))
                {
                    // a.[Col] is named Col, so that ORDER BY Col means this output column, as in T-SQL
                    t.Insert(end, new Token(TokenKind.Word, "AS"));
                    t.Insert(end + 1, new Token(t[item + 2].Kind, t[item + 2].Text));
                    end += 2;
                }
                if (end >= t.Count || !t[end].Is(",")) return;
                item = end + 1;
            }
        }

        /// <summary>Drops database and schema prefixes: zfss.dbo.X, ZFWEB.DBO.X, [dbo].[X], dbo.X.</summary>
        private static List<Token> RemovePrefixes(List<Token> statement)
        {
            List<Token> t = statement.Select(x => new Token(x.Kind, x.Text, x.Lead)).ToList();
            for (int i = 0; i + 1 < t.Count; i++)
            {
                // Any database name before dbo is dropped too, so zfss.dbo.X and ZFWEB.dbo.X both
                // reach the one table X in the single SQLite file, whereas SQL Server would read
                // two databases.
                if (!(Unbracket(t[i].Text).Equals("dbo", StringComparison.OrdinalIgnoreCase) && t[i].Kind != TokenKind.Quoted && t[i + 1].Is("."))) continue;
                int first = i >= 2 && t[i - 1].Is(".") && (t[i - 2].Kind == TokenKind.Word || t[i - 2].Kind == TokenKind.Bracket) ? i - 2 : i;
                string lead = t[first].Lead;
                t.RemoveRange(first, i + 2 - first);
                t[first].Lead = lead;
                i = first - 1;
            }
            return t;
        }

        /// <summary>f(args) of an inline table-valued function -> (its select, with the arguments in place).</summary>
        private static List<Token> ExpandFunctions(List<Token> t, IDictionary<string, InlineFunction> functions)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                InlineFunction function;
                if (t[i].Kind == TokenKind.Quoted || !t[i + 1].Is("(") || !functions.TryGetValue(Unbracket(t[i].Text), out function)) continue;
                int close = Matching(t, i + 1);
                List<List<Token>> args = new List<List<Token>> { new List<Token>() };
                for (int j = i + 2, depth = 0; j < close; j++)
                {
                    if (t[j].Is("(")) depth++;
                    if (t[j].Is(")")) depth--;
                    if (depth == 0 && t[j].Is(",")) args.Add(new List<Token>());
                    else args[args.Count - 1].Add(t[j]);
                }
                List<Token> body = new List<Token> { new Token(TokenKind.Symbol, "(", t[i].Lead) };
                foreach (Token token in function.Body)
                {
                    int index = function.Parameters.FindIndex(p => p.Equals(token.Text, StringComparison.OrdinalIgnoreCase));
                    if (token.Kind == TokenKind.Word && index >= 0)
                        body.AddRange(args[index].Select(a => new Token(a.Kind, a.Text, a == args[index][0] ? token.Lead : a.Lead)));
                    else
                        body.Add(new Token(token.Kind, token.Text, token.Lead));
                }
                body.Add(new Token(TokenKind.Symbol, ")"));
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, body);
            }
            return t;
        }

        private static bool Matches(List<Token> t, int at, params string[] texts)
        {
            if (at + texts.Length > t.Count) return false;
            for (int k = 0; k < texts.Length; k++)
                if (texts[k] != null && !t[at + k].Is(texts[k])) return false;
            return true;
        }

        /// <summary>Index of the ')' that closes the '(' at open.</summary>
        private static int Matching(List<Token> t, int open)
        {
            return EndOfLevel(t, open + 1);
        }

        /// <summary>Index of the ')' that closes the level of from, or the end of the statement.</summary>
        private static int EndOfLevel(List<Token> t, int from)
        {
            int depth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++;
                else if (t[i].Is(")") && depth-- == 0) return i;
            }
            return t.Count;
        }

        private static string Unbracket(string name)
        {
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2) : name;
        }
    }
}

// Stand-in for the Team Foundation Server work item query language (WIQL): parses and evaluates the queries that the stand-in server stores,
// flat ones (FROM WorkItems) and link ones (FROM WorkItemLinks, with [Source]./[Target]. fields and MODE(...)). Not Microsoft code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
	internal interface IWiqlRow
	{
		// Value of a field given by reference name (System.Title) or display name (Title), case-insensitive,
		// with its CLR type (typeof(string), typeof(int), typeof(double), typeof(DateTime)). The value may be null.
		// Throws ArgumentException for an unknown field.
		object GetValue(string field, out Type type);
	}

	internal sealed class Wiql
	{
		private enum Tk { Ident, Field, Str, Num, Macro, Sym, End }

		private sealed class Token
		{
			public Tk Kind;
			public string Text;
			public int Pos;
		}

		private sealed class Literal
		{
			public string Text;	// string or number text, or the macro name without '@'
			public bool IsMacro;
			public int Offset;	// days added to a macro value
		}

		private sealed class Node
		{
			public string Op;	// "OR", "AND", "NOT" or a comparison: = <> < <= > >= CONTAINS UNDER IN
			public Node Left, Right;
			public string Field;
			public string Side;	// link queries: "Source" (also a field with no prefix), "Target" or "Link" (System.Links.* fields)
			public bool Negate;
			public List<Literal> Values;
		}

		private static readonly Regex TokenPattern = new Regex(@"\G\s*(?:\[\s*(?<Field>[^\]]*[^\]\s])\s*\]|'(?<Str>(?:[^']|'')*)'|""(?<Str>(?:[^""]|"""")*)""|"
			+ @"(?<Num>\d*\.?\d+)|@(?<Macro>\w+)|(?<Ident>[^\W\d][\w.]*)|(?<Sym><>|<=|>=|!=|[=<>(),+.-])|(?<End>$))");
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		private static readonly string[] Keywords = { "SELECT", "FROM", "WHERE", "ORDER", "BY", "ASC", "DESC", "AND", "OR", "NOT", "CONTAINS", "UNDER", "IN", "MODE" };
		private static readonly string[] Modes = { "MustContain", "MayContain", "DoesNotContain", "Recursive" };

		private readonly List<string> _selectFields = new List<string>();
		private readonly List<KeyValuePair<string, bool>> _orderBy = new List<KeyValuePair<string, bool>>();
		private Node _where;
		private bool _isLinkQuery;
		private string _mode;
		private readonly List<Node> _sourceConditions = new List<Node>();
		private readonly List<Node> _linkConditions = new List<Node>();
		private List<Token> _tokens;
		private int _index;

		public IList<string> SelectFields { get { return _selectFields.AsReadOnly(); } }

		public IList<KeyValuePair<string, bool>> OrderBy { get { return _orderBy.AsReadOnly(); } }

		// FROM WorkItemLinks.
		public bool IsLinkQuery { get { return _isLinkQuery; } }

		// The MODE of a link query (MustContain when none is given): MustContain, MayContain, DoesNotContain or Recursive; null for a flat query.
		public string Mode { get { return _mode; } }

		/// <summary>
		/// The grammar has no EVER operator and no ASOF clause, both of which TFS's WIQL accepts. A
		/// query using either fails here with a FormatException.
		/// </summary>
		public static Wiql Parse(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			Wiql w = new Wiql();
			w._tokens = Tokenize(text);
			w.Expect("SELECT");
			do
				w._selectFields.Add(w.ParseField());
			while (w.Accept(","));
			w.Expect("FROM");
			if (w.Accept("WorkItemLinks"))
				w._isLinkQuery = true;
			else if (!w.Accept("WorkItems"))
				throw w.Unexpected("expected WorkItems or WorkItemLinks after FROM");
			if (w.Accept("WHERE"))
				w._where = w.ParseOr();
			if (w.Accept("ORDER"))
			{
				w.Expect("BY");
				do
				{
					string side;
					w._orderBy.Add(new KeyValuePair<string, bool>(w.ParseField(out side), w.Accept("ASC") || !w.Accept("DESC")));
				}
				while (w.Accept(","));
			}
			if (w._isLinkQuery)
			{
				w._mode = "MustContain";
				if (w.Accept("MODE"))
				{
					w.Expect("(");
					Token mode = w.Peek();
					w._mode = mode.Kind == Tk.Ident ? Array.Find(Modes, m => string.Equals(m, mode.Text, StringComparison.OrdinalIgnoreCase)) : null;
					if (w._mode == null)
						throw w.Unexpected("expected MustContain, MayContain, DoesNotContain or Recursive");
					w._index++;
					w.Expect(")");
				}
				w.SplitConditions(w._where);
			}
			if (w.Peek().Kind != Tk.End)
				throw w.Unexpected("expected end of query");
			w._tokens = null;
			return w;
		}

		public bool Matches(IWiqlRow row, IDictionary macros)
		{
			if (row == null)
				throw new ArgumentNullException("row");
			return _where == null || Eval(_where, row, null, null, macros);
		}

		// Link queries: the conditions (top-level AND terms) that name only fields of the source item.
		public bool MatchesSource(IWiqlRow source, IDictionary macros)
		{
			foreach (Node n in _sourceConditions)
			{
				if (!Eval(n, source, null, null, macros))
					return false;
			}
			return true;
		}

		// Link queries: the other conditions, on a link (its System.Links.* fields), its source and its target.
		public bool MatchesLink(IWiqlRow source, IWiqlRow link, IWiqlRow target, IDictionary macros)
		{
			foreach (Node n in _linkConditions)
			{
				if (!Eval(n, source, link, target, macros))
					return false;
			}
			return true;
		}

		private void SplitConditions(Node n)
		{
			if (n == null)
				return;
			if (n.Op == "AND")
			{
				SplitConditions(n.Left);
				SplitConditions(n.Right);
			}
			else
				(OnlySource(n) ? _sourceConditions : _linkConditions).Add(n);
		}

		private static bool OnlySource(Node n)
		{
			if (n.Op == "OR" || n.Op == "AND" || n.Op == "NOT")
				return OnlySource(n.Left) && (n.Right == null || OnlySource(n.Right));
			return n.Side == "Source";
		}

		public int Compare(IWiqlRow x, IWiqlRow y)
		{
			foreach (KeyValuePair<string, bool> key in _orderBy)
			{
				Type type;
				int c = CompareValues(x.GetValue(key.Key, out type), y.GetValue(key.Key, out type));
				if (c != 0)
					return key.Value ? c : -c;
			}
			return 0;
		}

		private static List<Token> Tokenize(string text)
		{
			List<Token> list = new List<Token>();
			Match m;
			for (int pos = 0; list.Count == 0 || list[list.Count - 1].Kind != Tk.End; pos = m.Index + m.Length)
			{
				m = TokenPattern.Match(text, pos);
				if (!m.Success)
				{
					while (char.IsWhiteSpace(text[pos]))
						pos++;
					char c = text[pos];
					throw Error(c == '[' ? "unterminated or empty [field]" : c == '\'' || c == '"' ? "unterminated string"
						: c == '@' ? "missing macro name after '@'" : "unexpected character '" + c + "'", pos);
				}
				foreach (Tk kind in Enum.GetValues(typeof(Tk)))
				{
					Group g = m.Groups[kind.ToString()];
					if (g.Success)
					{
						string quote = kind == Tk.Str ? text.Substring(g.Index - 1, 1) : null;	// a doubled quote stands for one quote
						string value = quote != null ? g.Value.Replace(quote + quote, quote) : g.Value == "!=" ? "<>" : g.Value;
						list.Add(new Token { Kind = kind, Text = value, Pos = m.Index + m.Length - m.Value.TrimStart().Length });
						break;
					}
				}
			}
			return list;
		}

		private Token Peek()
		{
			return _tokens[_index];
		}

		private Token Next()
		{
			Token t = _tokens[_index];
			if (t.Kind != Tk.End)
				_index++;
			return t;
		}

		// Consumes the next token when it is the given keyword (case-insensitive) or symbol.
		private bool Accept(string text)
		{
			Token t = Peek();
			bool ok = t.Kind == (char.IsLetter(text[0]) ? Tk.Ident : Tk.Sym) && string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase);
			if (ok)
				_index++;
			return ok;
		}

		private void Expect(string text)
		{
			if (!Accept(text))
				throw Unexpected("expected " + (char.IsLetter(text[0]) ? text : "'" + text + "'"));
		}

		private FormatException Unexpected(string expected)
		{
			Token t = Peek();
			return Error(expected + " but found " + (t.Kind == Tk.End ? "end of query" : "'" + t.Text + "'"), t.Pos);
		}

		private static FormatException Error(string message, int position)
		{
			return new FormatException("Invalid WIQL at position " + position + ": " + message + ".");
		}

		// A field, with a [Source]. or [Target]. prefix in a link query; side is "Source", "Target" or "Link".
		private string ParseField(out string side)
		{
			string name = ParseField();
			side = null;
			if (_isLinkQuery && Accept("."))
			{
				side = Array.Find(new[] { "Source", "Target" }, s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase));
				if (side == null)
					throw Unexpected("expected [Source] or [Target] before '.'");
				name = ParseField();
			}
			if (side == null)
				side = _isLinkQuery && name.StartsWith("System.Links.", StringComparison.OrdinalIgnoreCase) ? "Link" : "Source";
			return name;
		}

		private string ParseField()
		{
			Token t = Peek();
			if (t.Kind != Tk.Field && (t.Kind != Tk.Ident || Array.IndexOf(Keywords, t.Text.ToUpperInvariant()) >= 0))
				throw Unexpected("expected a field name");
			_index++;
			return t.Text;
		}

		private Node ParseOr()
		{
			Node left = ParseAnd();
			while (Accept("OR"))
				left = new Node { Op = "OR", Left = left, Right = ParseAnd() };
			return left;
		}

		private Node ParseAnd()
		{
			Node left = ParseUnary();
			while (Accept("AND"))
				left = new Node { Op = "AND", Left = left, Right = ParseUnary() };
			return left;
		}

		private Node ParseUnary()
		{
			if (Accept("NOT"))
				return new Node { Op = "NOT", Left = ParseUnary() };
			if (Accept("("))
			{
				Node inner = ParseOr();
				Expect(")");
				return inner;
			}
			Node n = new Node { Values = new List<Literal>() };
			n.Field = ParseField(out n.Side);
			Token t = Peek();
			if (t.Kind == Tk.Sym && Array.IndexOf(new[] { "=", "<>", "<", "<=", ">", ">=" }, t.Text) >= 0)
				n.Op = Next().Text;
			else
			{
				n.Negate = Accept("NOT");
				n.Op = Accept("CONTAINS") ? "CONTAINS" : Accept("UNDER") ? "UNDER" : Accept("IN") ? "IN" : null;
				if (n.Op == null)
					throw Unexpected(n.Negate ? "expected CONTAINS, UNDER or IN after NOT" : "expected an operator after field " + n.Field);
			}
			bool list = n.Op == "IN";
			if (list)
				Expect("(");
			do
				n.Values.Add(ParseLiteral());
			while (list && Accept(","));
			if (list)
				Expect(")");
			return n;
		}

		private Literal ParseLiteral()
		{
			Token t = Peek();
			if (t.Kind == Tk.Str || t.Kind == Tk.Num)
				return new Literal { Text = Next().Text };
			if (t.Kind == Tk.Sym && t.Text == "-" && _tokens[_index + 1].Kind == Tk.Num)
			{
				_index++;
				return new Literal { Text = "-" + Next().Text };
			}
			if (t.Kind != Tk.Macro)
				throw Unexpected("expected a value");
			Literal lit = new Literal { Text = Next().Text, IsMacro = true };
			if (Peek().Kind == Tk.Sym && (Peek().Text == "+" || Peek().Text == "-"))
			{
				int sign = Next().Text == "-" ? -1 : 1;
				if (Peek().Kind != Tk.Num || !int.TryParse(Peek().Text, NumberStyles.None, Inv, out lit.Offset))
					throw Unexpected("expected a whole number of days after @" + lit.Text);
				_index++;
				lit.Offset *= sign;
			}
			return lit;
		}

		private static bool Eval(Node n, IWiqlRow source, IWiqlRow link, IWiqlRow target, IDictionary macros)
		{
			if (n.Op == "OR")
				return Eval(n.Left, source, link, target, macros) || Eval(n.Right, source, link, target, macros);
			if (n.Op == "AND")
				return Eval(n.Left, source, link, target, macros) && Eval(n.Right, source, link, target, macros);
			if (n.Op == "NOT")
				return !Eval(n.Left, source, link, target, macros);
			IWiqlRow row = n.Side == "Target" ? target : n.Side == "Link" ? link : source;
			if (row == null)
				throw new FormatException("WIQL field " + n.Field + " has no value here.");
			Type type;
			object value = row.GetValue(n.Field, out type);
			type = type == null ? (value == null ? typeof(string) : value.GetType()) : (Nullable.GetUnderlyingType(type) ?? type);
			bool result = false;	// IN is an OR of '='
			foreach (Literal lit in n.Values)
				result = result || Test(n.Op == "IN" ? "=" : n.Op, n.Field, value, type, Resolve(lit, macros));
			return n.Negate ? !result : result;
		}

		private static bool Test(string op, string field, object value, Type type, object literal)
		{
			bool empty = literal == null || (literal is string && ((string)literal).Length == 0);
			if (value == null)
				return op == "=" ? empty : op == "<>" && !empty;
			if (op == "CONTAINS")
				return ToText(value).IndexOf(ToText(literal), StringComparison.OrdinalIgnoreCase) >= 0;
			if (op == "UNDER")
			{
				string path = ToText(value);
				string root = ToText(literal).TrimEnd('\\');
				return path.Equals(root, StringComparison.OrdinalIgnoreCase) || path.StartsWith(root + "\\", StringComparison.OrdinalIgnoreCase);
			}
			if (empty && type != typeof(string))
				return op == "<>";	// a present value never equals the empty literal
			int c = CompareValues(ConvertTo(value, type, field), ConvertTo(literal, type, field));
			switch (op)
			{
				case "=": return c == 0;
				case "<>": return c != 0;
				case "<": return c < 0;
				case "<=": return c <= 0;
				case ">": return c > 0;
				default: return c >= 0;
			}
		}

		private static object Resolve(Literal lit, IDictionary macros)
		{
			if (!lit.IsMacro)
				return lit.Text;
			foreach (DictionaryEntry entry in macros ?? new Hashtable())
			{
				if (string.Equals(Convert.ToString(entry.Key, Inv), lit.Text, StringComparison.OrdinalIgnoreCase))
					return AddOffset(entry.Value, lit);
			}
			// Only @today is known without the macros dictionary. @Me and any other macro throw
			// unless the dictionary supplies them, whereas TFS fills in @Me for the signed-in user
			// itself.
			if (!string.Equals(lit.Text, "today", StringComparison.OrdinalIgnoreCase))
				throw new FormatException("Unknown WIQL macro @" + lit.Text + ".");
			return AddOffset(DateTime.Today, lit);
		}

		private static object AddOffset(object value, Literal lit)
		{
			if (lit.Offset == 0)
				return value;
			if (value is int || value is double)
				return Convert.ToDouble(value, Inv) + lit.Offset;
			return ((DateTime)ConvertTo(value, typeof(DateTime), "@" + lit.Text)).AddDays(lit.Offset);
		}

		private static object ConvertTo(object value, Type type, string field)
		{
			if (value == null || value.GetType() == type)
				return value;
			if (type == typeof(string))
				return ToText(value);
			try
			{
				return Convert.ChangeType(value is string ? ((string)value).Trim() : value, type, Inv);	// int/double/DateTime parse, invariant culture
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				throw new FormatException("WIQL value '" + ToText(value) + "' cannot be converted to " + type.Name + " for " + field + ".", e);
			}
		}

		private static string ToText(object value)
		{
			return value == null ? "" : Convert.ToString(value, Inv);
		}

		private static int CompareValues(object a, object b)
		{
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			if (a is string || b is string)
				return string.Compare(ToText(a), ToText(b), StringComparison.OrdinalIgnoreCase);
			if (a.GetType() != b.GetType())
				b = Convert.ChangeType(b, a.GetType(), Inv);
			return ((IComparable)a).CompareTo(b);
		}
	}
}

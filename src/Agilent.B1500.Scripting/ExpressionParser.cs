/*
 * Turns expression text into an Expression tree with a recursive-descent parser over a token list.
 * Parse first tokenizes the whole text into parallel arrays of kinds and values. It then climbs
 * the precedence table from the lowest level down to unary and primary, binding each name at parse
 * time to a Variable or Constant found in the given scope chain. Its state lives in fields, so one
 * instance parses one expression at a time. Unknown characters, leftover tokens and unbalanced
 * parentheses throw ExpressionSyntaxException; unknown names throw UndefinedSymbolException.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Agilent.B1500.Scripting.ServiceInterface;

namespace Agilent.B1500.Scripting
{
	/// <summary>
	/// Parses the expressions of the statements: numbers, "strings", names in scope,
	/// parentheses, unary - and !, * /, + -, &lt; &lt;= &gt; &gt;=, == !=, &amp;&amp; ||.
	/// Comparisons and logic give 1 or 0.
	/// </summary>
	public class ExpressionParser
	{
		/// <summary>
		/// \G anchors each match at the start position, so no characters are skipped. A number is
		/// digits with an optional point, or a leading point, plus an optional exponent; a string
		/// has no escapes and ends at the next quote; names may start with @. Two-character
		/// operators come first, so &lt;= is not split into &lt; and =.
		/// </summary>
		private static readonly Regex token = new Regex(
			@"\G\s*(?:(?<num>(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)|""(?<str>[^""]*)""|(?<name>@?[A-Za-z_][A-Za-z0-9_]*)|(?<op>==|!=|<=|>=|&&|\|\||[-+*/<>!()]))");

		private string text;
		private string[] tokens;
		private object[] values;
		private int pos;
		private IIdentifiableScriptObjectPool scope;

		/// <summary>
		/// Parses <paramref name="expression"/>, binding its names to the objects of <paramref name="scope"/>.
		/// </summary>
		/// <exception cref="UndefinedSymbolException">a name is not in scope.</exception>
		/// <exception cref="ExpressionSyntaxException">the text does not parse.</exception>
		public Expression Parse(string expression, IIdentifiableScriptObjectPool scope)
		{
			// Null text is parsed as empty, which yields no tokens and throws in parsePrimary.
			this.text = expression == null ? string.Empty : expression;
			this.scope = scope;
			tokenize();
			pos = 0;
			Expression ret = parseBinary(0);
			if (pos != tokens.Length)
			{
				throw new ExpressionSyntaxException(text);
			}
			return ret;
		}

		private void tokenize()
		{
			System.Collections.Generic.List<string> kinds = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<object> vals = new System.Collections.Generic.List<object>();
			int at = 0;
			// Loops while non-blank text remains, so trailing whitespace ends tokenizing instead
			// of failing the match.
			while (text.Substring(at).Trim().Length > 0)
			{
				Match m = token.Match(text, at);
				if (!m.Success)
				{
					throw new ExpressionSyntaxException(text);
				}
				if (m.Groups["num"].Success)
				{
					kinds.Add("num");
					// Numbers use the invariant culture, so 1.5 reads as one and a half under any
					// locale.
					vals.Add(double.Parse(m.Groups["num"].Value, CultureInfo.InvariantCulture));
				}
				else if (m.Groups["str"].Success)
				{
					kinds.Add("str");
					vals.Add(m.Groups["str"].Value);
				}
				else if (m.Groups["name"].Success)
				{
					kinds.Add("name");
					vals.Add(m.Groups["name"].Value);
				}
				else
				{
					// An operator stores its own text as the kind and a null value, so the parser
					// compares kinds directly with operator strings.
					kinds.Add(m.Groups["op"].Value);
					vals.Add(null);
				}
				at = m.Index + m.Length;
			}
			tokens = kinds.ToArray();
			values = vals.ToArray();
		}

		// binary operators by precedence, lowest first
		private static readonly string[][] levels = new string[][]
		{
			new string[] { "||" },
			new string[] { "&&" },
			new string[] { "==", "!=" },
			new string[] { "<", "<=", ">", ">=" },
			new string[] { "+", "-" },
			new string[] { "*", "/" },
		};

		private Expression parseBinary(int level)
		{
			if (level == levels.Length)
			{
				return parseUnary();
			}
			Expression left = parseBinary(level + 1);
			// Operators of one level are consumed in a loop, making them left-associative: 8 - 3 -
			// 2 builds (8 - 3) - 2 and gives 3.
			while (pos < tokens.Length && Array.IndexOf(levels[level], tokens[pos]) >= 0)
			{
				string op = tokens[pos++];
				left = new Expression.Binary(op, left, parseBinary(level + 1));
			}
			return left;
		}

		private Expression parseUnary()
		{
			// Unary operators recurse, so --x nests, and they bind tighter than any binary
			// operator, so -2*3 is (-2)*3.
			if (pos < tokens.Length && (tokens[pos] == "-" || tokens[pos] == "!"))
			{
				string op = tokens[pos++];
				return new Expression.Unary(op, parseUnary());
			}
			return parsePrimary();
		}

		private Expression parsePrimary()
		{
			if (pos >= tokens.Length)
			{
				throw new ExpressionSyntaxException(text);
			}
			string kind = tokens[pos];
			object val = values[pos++];
			switch (kind)
			{
				case "num":
					return new Expression.Literal(new NumericType((double)val));
				case "str":
					return new Expression.Literal(new StringType((string)val));
				case "name":
					return new Expression.Name(lookup((string)val));
				case "(":
					Expression inner = parseBinary(0);
					// End of text or any token other than ")" after the inner expression throws.
					if (pos >= tokens.Length || tokens[pos] != ")")
					{
						throw new ExpressionSyntaxException(text);
					}
					pos++;
					return inner;
			}
			// An operator token in operand position, such as ")" or "*", ends up here.
			throw new ExpressionSyntaxException(text);
		}

		private IdentifiableScriptObject lookup(string label)
		{
			for (IIdentifiableScriptObjectPool s = scope; s != null; s = s.Parent)
			{
				for (int i = 0; i < s.Count; i++)
				{
					// The innermost scope wins; objects with the label that are neither Variable
					// nor Constant are skipped.
					if (s[i].Label == label && (s[i] is Variable || s[i] is Constant))
					{
						return s[i];
					}
				}
			}
			throw new UndefinedSymbolException(label);
		}
	}
}

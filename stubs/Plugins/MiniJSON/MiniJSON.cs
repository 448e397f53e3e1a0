// Stand-in for MiniJSON (Calvin Rien's JSON for Unity): Json.Serialize and Json.Deserialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	/// <summary>Objects are Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long, other numbers double.</summary>
	public static class Json
	{
		/// <summary>Returns null for null or malformed text.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				var p = new Parser(json);
				object value = p.Value();
				p.SkipSpace();
				// Text left over after the first value makes this return null, while MiniJSON
				// returns the first value and ignores whatever follows it.
				return p.pos == json.Length ? value : null;
			}
			catch (FormatException) {
				return null;
			}
		}

		// The one-letter escapes, read and written: '\\' + EscapeLetters[k] stands for EscapedChars[k].
		const string EscapeLetters = "\"\\bfnrt", EscapedChars = "\"\\\b\f\n\r\t";

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		class Parser
		{
			readonly string s;
			public int pos;

			public Parser(string s)
			{
				this.s = s;
			}

			public void SkipSpace()
			{
				while (pos < s.Length && char.IsWhiteSpace(s[pos]))
					pos++;
			}

			char Peek()
			{
				SkipSpace();
				if (pos >= s.Length)
					throw new FormatException();
				return s[pos];
			}

			void Expect(char c)
			{
				if (Peek() != c)
					throw new FormatException();
				pos++;
			}

			bool Word(string w)
			{
				if (string.CompareOrdinal(s, pos, w, 0, w.Length) != 0)
					return false;
				pos += w.Length;
				return true;
			}

			public object Value()
			{
				char c = Peek();
				if (c == '{') {
					var d = new Dictionary<string, object>();
					pos++;
					if (Peek() == '}') {
						pos++;
						return d;
					}
					while (true) {
						if (Peek() != '"')
							throw new FormatException();
						string key = String();
						Expect(':');
						d[key] = Value();
						if (Peek() == ',') {
							pos++;
							continue;
						}
						Expect('}');
						return d;
					}
				}
				if (c == '[') {
					var list = new List<object>();
					pos++;
					if (Peek() == ']') {
						pos++;
						return list;
					}
					while (true) {
						list.Add(Value());
						if (Peek() == ',') {
							pos++;
							continue;
						}
						Expect(']');
						return list;
					}
				}
				if (c == '"')
					return String();
				if (Word("true"))
					return true;
				if (Word("false"))
					return false;
				if (Word("null"))
					return null;
				return Number();
			}

			string String()
			{
				var sb = new StringBuilder();
				pos++;
				while (true) {
					if (pos >= s.Length)
						throw new FormatException();
					char c = s[pos++];
					if (c == '"')
						return sb.ToString();
					if (c != '\\') {
						sb.Append(c);
						continue;
					}
					if (pos >= s.Length)
						throw new FormatException();
					c = s[pos++];
					if (c == 'u') {
						if (pos + 4 > s.Length)
							throw new FormatException();
						sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						pos += 4;
						continue;
					}
					int k = EscapeLetters.IndexOf(c);
					sb.Append(k >= 0 ? EscapedChars[k] : c);
				}
			}

			object Number()
			{
				int start = pos;
				while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
					pos++;
				string n = s.Substring(start, pos - start);
				long l;
				if (n.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(n, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
					return l;
				double d;
				if (n.Length == 0 || !double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					throw new FormatException();
				return d;
			}
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null) {
				sb.Append("null");
			}
			else if (value is string) {
				WriteString(sb, value.ToString());
			}
			else if (value is bool) {
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary) {
				bool first = true;
				sb.Append('{');
				foreach (DictionaryEntry e in (IDictionary)value) {
					if (!first)
						sb.Append(',');
					WriteString(sb, e.Key.ToString());
					sb.Append(':');
					Write(sb, e.Value);
					first = false;
				}
				sb.Append('}');
			}
			else if (value is IList) {
				bool first = true;
				sb.Append('[');
				foreach (object o in (IList)value) {
					if (!first)
						sb.Append(',');
					Write(sb, o);
					first = false;
				}
				sb.Append(']');
			}
			else if (value is IFormattable) {
				sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else {
				WriteString(sb, value.ToString());
			}
		}

		static void WriteString(StringBuilder sb, string str)
		{
			sb.Append('"');
			foreach (char c in str) {
				int k = EscapedChars.IndexOf(c);
				if (k >= 0)
					sb.Append('\\').Append(EscapeLetters[k]);
				else if (c < ' ' || c > '~')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			sb.Append('"');
		}
	}
}

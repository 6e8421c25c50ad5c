/*
 * Base of the JSON value types, plus a small recursive-descent reader and the writer helpers.
 * Parse walks the text with one shared index, and ReadValue picks objects, arrays, strings,
 * literals or numbers by the first non-space character. A FormatException thrown by any helper
 * turns into a null result from Parse. Quote and Write are the shared writers that the subclasses'
 * ToString methods use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PeldeLix.Libs.JSON
{
	/// <summary>
	/// A JSON value. Indexing a missing key gives null; the implicit conversions read a null node as
	/// 0 or null, so a missing number reads as 0.
	/// </summary>
	public abstract class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } set { } }

		public virtual bool AsBool { get { return false; } }
		public virtual int AsInt { get { return 0; } }
		/// <summary>
		/// Types without a numeric override read their AsInt as a double, so a JSONBool gives 1 or
		/// 0.
		/// </summary>
		public virtual double AsDouble { get { return AsInt; } }
		/// <summary>
		/// By default this is the node's JSON text, e.g. a JSONNumber of 3 gives "3"; JSONString
		/// overrides it with its raw value.
		/// </summary>
		public virtual string AsString { get { return ToString(); } }
		public JSONObject AsObject { get { return this as JSONObject; } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator int(JSONNode node) { return node == null ? 0 : node.AsInt; }
		public static implicit operator string(JSONNode node) { return node == null ? null : node.AsString; }
		public static implicit operator JSONNode(int value) { return new JSONNumber(value); }
		public static implicit operator JSONNode(double value) { return new JSONNumber(value); }
		public static implicit operator JSONNode(string value) { return value == null ? null : new JSONString(value); }

		/// <summary>
		/// Reads JSON text: objects, arrays, strings with escapes, numbers, true, false and null.
		/// Returns null when the text is not JSON.
		/// </summary>
		public static JSONNode Parse(string json)
		{
			if (json == null) return null;
			try
			{
				int i = 0;
				JSONNode node = ReadValue(json, ref i);
				SkipSpaces(json, ref i);
				// Text after the value makes the whole input invalid: "1 2" reads 1, stops at the
				// 2 and returns null.
				return i == json.Length ? node : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		static void SkipSpaces(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static void Expect(string s, ref int i, char c)
		{
			SkipSpaces(s, ref i);
			if (i >= s.Length || s[i] != c) throw new FormatException("'" + c + "' expected at " + i);
			i++;
		}

		static JSONNode ReadValue(string s, ref int i)
		{
			SkipSpaces(s, ref i);
			if (i >= s.Length) throw new FormatException("Value expected");
			char c = s[i];
			if (c == '{')
			{
				var obj = new JSONObject();
				i++;
				SkipSpaces(s, ref i);
				// An empty object closes at once. Otherwise each pass needs a quoted key, a colon
				// and a value, then either a comma to go on or the closing brace.
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipSpaces(s, ref i);
					if (i >= s.Length || s[i] != '"') throw new FormatException("Key expected at " + i);
					string key = ReadString(s, ref i);
					Expect(s, ref i, ':');
					// A repeated key keeps its first position and takes the last value.
					obj[key] = ReadValue(s, ref i);
					SkipSpaces(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				i++;
				SkipSpaces(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ReadValue(s, ref i));
					SkipSpaces(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONString(ReadString(s, ref i));
			if (Word(s, ref i, "true")) return new JSONBool(true);
			if (Word(s, ref i, "false")) return new JSONBool(false);
			// JSON null gives a null node, so Parse("null") returns null just as invalid text
			// does.
			if (Word(s, ref i, "null")) return null;
			int start = i;
			while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
			double d;
			if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw new FormatException("Number expected at " + start);
			return new JSONNumber(d);
		}

		static bool Word(string s, ref int i, string word)
		{
			// Ordinal match of the whole word at i; when fewer characters remain in s than the
			// word has, the match simply fails.
			if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
			i += word.Length;
			return true;
		}

		static string ReadString(string s, ref int i)
		{
			var sb = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= s.Length) throw new FormatException("Unterminated string");
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) throw new FormatException("Unterminated string");
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 't': sb.Append('\t'); break;
					case 'r': sb.Append('\r'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length) throw new FormatException("Bad escape");
						// Four hex digits give one UTF-16 char; bad hex makes int.Parse throw
						// FormatException, which Parse turns into null.
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					// Any other escaped char is kept as it is, so \" \\ and \/ give the char
					// itself.
					default: sb.Append(e); break;
				}
			}
		}

		internal static string Quote(string value)
		{
			var sb = new StringBuilder("\"");
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}

		internal static string Write(JSONNode node)
		{
			return node == null ? "null" : node.ToString();
		}
	}
}

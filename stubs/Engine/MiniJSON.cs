// Stand-in for the MiniJSON library (Hashtable/ArrayList flavour): JSON text to and from Hashtable,
// ArrayList, string, double, bool and null. Parsing is handed on to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>
	/// Objects give Hashtable, arrays ArrayList, numbers double, then string, bool or null; text that is
	/// not JSON gives null.
	/// </summary>
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				return Convert(doc.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					table[p.Name] = Convert(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray())
				{
					list.Add(Convert(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	/// <summary>
	/// Writes dictionaries as objects, lists and arrays as arrays, numbers, bools, strings and null;
	/// any other value as the string of its ToString().
	/// </summary>
	public static string JsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		Write(json, builder);
		return builder.ToString();
	}

	private static void Write(object value, StringBuilder builder)
	{
		if (value == null)
		{
			builder.Append("null");
		}
		else if (value is bool b)
		{
			builder.Append(b ? "true" : "false");
		}
		else if (value is string || value is char || value is Enum)
		{
			WriteString(value.ToString(), builder);
		}
		else if (value is IDictionary dict)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dict)
			{
				if (!first) builder.Append(',');
				first = false;
				WriteString(entry.Key.ToString(), builder);
				builder.Append(':');
				Write(entry.Value, builder);
			}
			builder.Append('}');
		}
		else if (value is IList list)
		{
			builder.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) builder.Append(',');
				Write(list[i], builder);
			}
			builder.Append(']');
		}
		else if (value is double || value is float || value is decimal)
		{
			double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			builder.Append(double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "null");
		}
		else if (value is IConvertible && value.GetType().IsPrimitive)
		{
			builder.Append(System.Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		else
		{
			WriteString(value.ToString(), builder);
		}
	}

	/// <summary>A quoted string; quotes, backslashes and characters outside printable ASCII are escaped.</summary>
	private static void WriteString(string s, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c >= 32 && c <= 126) builder.Append(c);
					else builder.Append("\\u").Append(((int)c).ToString("x4"));
					break;
			}
		}
		builder.Append('"');
	}
}

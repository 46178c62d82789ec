// Stand-in for the GameAnalytics Unity SDK's MiniJSON helper: real JSON encode/decode, done by System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public static class GA_MiniJSON
{
	/// <summary>
	/// Writes IDictionary (Hashtable) as an object with string keys, IList (ArrayList, arrays) as an
	/// array, string, bool, null, and any number (as a double; float as float). Other types throw
	/// NotSupportedException.
	/// </summary>
	public static string JsonEncode(object json)
	{
		MemoryStream stream = new MemoryStream();
		using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) {
			Write(writer, json);
		}
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	/// <summary>
	/// Returns Hashtable for an object, ArrayList for an array, double for a number, string, bool or
	/// null; null when the text is not valid JSON.
	/// </summary>
	public static object JsonDecode(string json)
	{
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				return Read(doc.RootElement);
			}
		} catch (JsonException) {
			return null;
		}
	}

	static void Write(Utf8JsonWriter writer, object value)
	{
		switch (value) {
		case null:
			writer.WriteNullValue();
			break;
		case string s:
			writer.WriteStringValue(s);
			break;
		case bool b:
			writer.WriteBooleanValue(b);
			break;
		case float f:
			writer.WriteNumberValue(f);
			break;
		case IDictionary dict:
			writer.WriteStartObject();
			foreach (DictionaryEntry entry in dict) {
				writer.WritePropertyName(entry.Key.ToString());
				Write(writer, entry.Value);
			}
			writer.WriteEndObject();
			break;
		case IList list:
			writer.WriteStartArray();
			foreach (object item in list) {
				Write(writer, item);
			}
			writer.WriteEndArray();
			break;
		case IConvertible number when number.GetTypeCode() >= TypeCode.SByte && number.GetTypeCode() <= TypeCode.Decimal:
			writer.WriteNumberValue(number.ToDouble(null));
			break;
		default:
			throw new NotSupportedException("GA_MiniJSON cannot encode " + value.GetType());
		}
	}

	static object Read(JsonElement element)
	{
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject()) {
				table[property.Name] = Read(property.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray()) {
				list.Add(Read(item));
			}
			return list;
		case JsonValueKind.String:
			return element.GetString();
		case JsonValueKind.Number:
			return element.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}

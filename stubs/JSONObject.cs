// Stand-in for the JSONObject library (the scripts' JSON reader and writer); the parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// A JSON value. Objects keep their names in keys and their values in list (same order); arrays keep their items in list.
/// Numbers are floats (n, f).
/// </summary>
public class JSONObject {
	enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public float n;
	public bool b;

	public float f {
		get { return n; }
	}

	/// <summary>
	/// A new empty object, to fill with AddField.
	/// </summary>
	public static JSONObject obj {
		get { return new JSONObject(Type.OBJECT); }
	}

	/// <summary>
	/// A new empty array, to fill with Add.
	/// </summary>
	public static JSONObject arr {
		get { return new JSONObject(Type.ARRAY); }
	}

	JSONObject(Type t) {
		type = t;
		list = new List<JSONObject>();
		if (t == Type.OBJECT)
			keys = new List<string>();
	}

	/// <summary>
	/// Parses text; invalid JSON throws (a JsonException). strict is accepted as in the library: the reader is strict anyway.
	/// </summary>
	public JSONObject(string text, bool strict = false) {
		using (JsonDocument doc = JsonDocument.Parse(text))
			Read(doc.RootElement);
	}

	JSONObject(JsonElement e) {
		Read(e);
	}

	void Read(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
			foreach (JsonProperty p in e.EnumerateObject()) {
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			list = new List<JSONObject>();
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(new JSONObject(item));
			break;
		case JsonValueKind.String:
			type = Type.STRING;
			str = e.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			n = (float)e.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = e.GetBoolean();
			break;
		}
	}

	/// <summary>
	/// The value of the field, or null when the object has none.
	/// </summary>
	public JSONObject GetField(string name) {
		if (type == Type.OBJECT) {
			int i = keys.IndexOf(name);
			if (i >= 0)
				return list[i];
		}
		return null;
	}

	public void AddField(string name, JSONObject value) {
		keys.Add(name);
		list.Add(value);
	}

	public void AddField(string name, string value) {
		AddField(name, new JSONObject(Type.STRING) { str = value });
	}

	public void AddField(string name, float value) {
		AddField(name, new JSONObject(Type.NUMBER) { n = value });
	}

	public void AddField(string name, int value) {
		AddField(name, (float)value);
	}

	public void AddField(string name, bool value) {
		AddField(name, new JSONObject(Type.BOOL) { b = value });
	}

	public void Add(string value) {
		list.Add(new JSONObject(Type.STRING) { str = value });
	}

	/// <summary>
	/// False for a missing field (null), as the scripts test fields with if(json.GetField("x")).
	/// </summary>
	public static implicit operator bool(JSONObject o) {
		return (object)o != null;
	}

	/// <summary>
	/// The value as JSON text (indented with tabs when pretty), which new JSONObject(text) reads back.
	/// </summary>
	public string print(bool pretty = false) {
		JsonWriterOptions options = new JsonWriterOptions { Indented = pretty, IndentCharacter = '\t', IndentSize = 1, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	void Write(Utf8JsonWriter writer) {
		switch (type) {
		case Type.OBJECT:
			writer.WriteStartObject();
			for (int i = 0; i < list.Count; i++) {
				writer.WritePropertyName(keys[i]);
				list[i].Write(writer);
			}
			writer.WriteEndObject();
			break;
		case Type.ARRAY:
			writer.WriteStartArray();
			foreach (JSONObject item in list)
				item.Write(writer);
			writer.WriteEndArray();
			break;
		case Type.STRING:
			writer.WriteStringValue(str);
			break;
		case Type.NUMBER:
			writer.WriteNumberValue(n);
			break;
		case Type.BOOL:
			writer.WriteBooleanValue(b);
			break;
		default:
			writer.WriteNullValue();
			break;
		}
	}

	public override string ToString() {
		return print();
	}
}

// Stand-in for the MiniJSON_Old helper: JSON text to Hashtable, ArrayList, string, double and bool and
// back. The parsing and writing are handed on to System.Text.Json.
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON_Old
{
    /// <summary>Objects become Hashtable, arrays ArrayList, numbers double; malformed text gives null.</summary>
    public static object JsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var h = new Hashtable();
                foreach (var p in e.EnumerateObject()) h[p.Name] = Convert(p.Value);
                return h;
            case JsonValueKind.Array:
                var a = new ArrayList();
                foreach (var i in e.EnumerateArray()) a.Add(Convert(i));
                return a;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    /// <summary>Writes Hashtable, ArrayList (any dictionary or list), strings, numbers and bools; null for anything else.</summary>
    public static string JsonEncode(object json)
    {
        using (var ms = new MemoryStream())
        {
            using (var w = new Utf8JsonWriter(ms))
                if (!Write(w, json)) return null;
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    static bool Write(Utf8JsonWriter w, object v)
    {
        switch (v)
        {
            case null: w.WriteNullValue(); return true;
            case string s: w.WriteStringValue(s); return true;
            case bool b: w.WriteBooleanValue(b); return true;
            case IDictionary d:
                w.WriteStartObject();
                foreach (DictionaryEntry kv in d)
                {
                    w.WritePropertyName(kv.Key.ToString());
                    if (!Write(w, kv.Value)) return false;
                }
                w.WriteEndObject();
                return true;
            case IEnumerable list:
                w.WriteStartArray();
                foreach (var i in list) if (!Write(w, i)) return false;
                w.WriteEndArray();
                return true;
            case char c: w.WriteStringValue(c.ToString()); return true;
            default:
                if (v is int || v is long || v is short || v is byte || v is uint || v is ulong || v is float || v is double || v is decimal)
                {
                    w.WriteNumberValue(System.Convert.ToDouble(v));
                    return true;
                }
                return false;
        }
    }
}

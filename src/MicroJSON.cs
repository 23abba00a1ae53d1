using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Reads JSON into plain objects, as MiniJSON does: an object becomes a Dictionary&lt;string,object&gt;,
/// an array a List&lt;object&gt;, a whole number a long, another number a double, and strings,
/// booleans and null stay as they are. Parsing is handed to System.Text.Json.
/// </summary>
public class MicroJSON
{
    /// <summary>
    /// Returns null when the text is not JSON.
    /// </summary>
    public static object Deserialize(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return ToObject(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dic = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    dic[p.Name] = ToObject(p.Value);
                }
                return dic;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                long l;
                if (e.TryGetInt64(out l))
                {
                    return l;
                }
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}

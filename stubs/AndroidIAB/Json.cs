// Stand-in for the MiniJSON parser that the Android billing plugin carries (MiniJSON_IAB.Json; the plugin is not available here), read with System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON_IAB
{
    /// <summary>
    /// Reads JSON into plain objects: an object becomes Dictionary&lt;string, object&gt;, an array
    /// List&lt;object&gt;, a whole number long, any other number double, then string, bool and null.
    /// Text that is not JSON gives null.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                {
                    return Read(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var table = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject()) table[property.Name] = Read(property.Value);
                    return table;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray()) list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole)) return whole;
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
}

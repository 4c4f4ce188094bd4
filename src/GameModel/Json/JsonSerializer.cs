/*
 * Converts JSON text to System.Json values by parsing it with System.Text.Json and copying the
 * element tree, recursively, into JsonObject, JsonArray and JsonPrimitive nodes. The parsed
 * document is disposed once the copy is built, so the result holds no reference to it.
 */
using System.Json;
using System.Text.Json;

namespace GameModel.Json
{
    public static class JsonSerializer
    {
        /// <summary>
        /// Parses JSON text into System.Json values: whole numbers become int (long when too big),
        /// other numbers double, null null.
        /// </summary>
        public static JsonValue Deserialize(string text)
        {
            var options = new JsonDocumentOptions();
            options.CommentHandling = JsonCommentHandling.Skip;
            // Comments are skipped and trailing commas accepted; other malformed input still makes
            // Parse throw JsonException.
            options.AllowTrailingCommas = true;
            using (JsonDocument document = JsonDocument.Parse(text, options))
            {
                return Convert(document.RootElement);
            }
        }

        static JsonValue Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = Convert(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JsonArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JsonPrimitive(element.GetString());
                case JsonValueKind.Number:
                    int i;
                    long l;
                    // int is tried before long, so 5 becomes int, 3000000000 becomes long, and 1.5
                    // or 1e30 falls through to double.
                    if (element.TryGetInt32(out i))
                    {
                        return new JsonPrimitive(i);
                    }
                    if (element.TryGetInt64(out l))
                    {
                        return new JsonPrimitive(l);
                    }
                    return new JsonPrimitive(element.GetDouble());
                case JsonValueKind.True:
                    return new JsonPrimitive(true);
                case JsonValueKind.False:
                    return new JsonPrimitive(false);
                // JSON null lands here, so a null property or array element is stored as a C#
                // null.
                default:
                    return null;
            }
        }
    }
}

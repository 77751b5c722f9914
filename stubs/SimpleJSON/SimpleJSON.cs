// Stand-in for the SimpleJSON library (not on NuGet): the members called, parsed by System.Text.Json.
using System.Text.Json;

namespace SimpleJSON;

public class JSONNode(JsonElement element)
{
    protected readonly JsonElement element = element;

    public static JSONNode Parse(string json) => new(JsonDocument.Parse(json).RootElement);
    public JSONArray AsArray => new(element);
    public JSONNode this[int index] => new(element[index]);
    /// <summary>
    /// A missing key gives null here, whereas SimpleJSON returns a lazy placeholder node.
    /// </summary>
    public JSONNode this[string key] => element.TryGetProperty(key, out JsonElement value) ? new(value) : null;

    public static implicit operator string(JSONNode node) =>
        node?.element.ValueKind == JsonValueKind.String ? node.element.GetString() : node?.element.GetRawText();
}

public class JSONArray(JsonElement element) : JSONNode(element)
{
    public int Count => element.GetArrayLength();
}

// Stand-in for the JSONObject class (the JSON reader the scripts use for the levels descriptor and ads.json):
// a read-only tree built at once with System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    public bool IsObject { get; private set; }
    public bool IsArray { get; private set; }
    public bool IsString { get; private set; }
    public bool IsNumber { get; private set; }

    public List<string> keys = new List<string>();        // object keys in file order
    public List<JSONObject> list = new List<JSONObject>(); // array items, or object values in key order
    public string str;                                    // the string value, null when not a string
    public float n;                                       // the number value

    public JSONObject(string json, bool strict)
    {
        var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json ?? "", options))
            {
                Read(doc.RootElement);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.Log("JSONObject: invalid JSON: " + e.Message);
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                IsObject = true;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                IsArray = true;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                IsString = true;
                str = element.GetString();
                break;
            // True, false and null set no flag and no value here, while the library's JSONObject
            // has a bool type and value for them.
            case JsonValueKind.Number:
                IsNumber = true;
                n = (float)element.GetDouble();
                break;
        }
    }

    public bool HasField(string name)
    {
        return IsObject && keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        if (!IsObject) return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }
}

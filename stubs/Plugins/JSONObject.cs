// Stand-in for the third-party JSONObject class (only what XmlUtil.LoadTextFromJsonObject and uGUI.PrefabParts.Effect call), over System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	/// <summary>The keys of an object, in file order (empty for any other value).</summary>
	public List<string> keys = new List<string>();
	/// <summary>The text of a string value (null for any other value).</summary>
	public string str;

	readonly List<JSONObject> list = new List<JSONObject>();
	string text;

	public JSONObject(string json)
	{
		using(var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip })) {
			Read(doc.RootElement);
		}
	}

	JSONObject(JsonElement element) { Read(element); }

	void Read(JsonElement element)
	{
		text = element.GetRawText();
		switch(element.ValueKind) {
		case JsonValueKind.Object:
			foreach(var p in element.EnumerateObject()) {
				keys.Add(p.Name);
				list.Add(new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.String:
			str = element.GetString();
			break;
		}
	}

	/// <summary>The value as JSON text.</summary>
	public override string ToString() { return text; }

	/// <summary>The value under the first such key, or null when there is none.</summary>
	public JSONObject GetField(string name)
	{
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}
}

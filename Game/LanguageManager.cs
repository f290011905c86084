using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The game's texts, one strings file a language under Resources/Strings.
/// </summary>
public static class LanguageManager
{
	public static string currentLanguage = "EN";

	static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	// The key itself when the language has no text for it.
	public static string String_GetValue(string key, string language)
	{
		Dictionary<string, string> table;
		if (!tables.TryGetValue(language, out table))
		{
			TextAsset file = Resources.Load("Strings/" + language) as TextAsset;
			table = file == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
			tables[language] = table;
		}
		string value;
		return table.TryGetValue(key, out value) ? value : key;
	}

	public static string String_TryGetValue(string key)
	{
		return String_GetValue(key, currentLanguage);
	}
}

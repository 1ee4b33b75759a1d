/*
 * Text table that maps a key to a string, parsed on the first Tem call after SetSerializeCsv.
 * Several other template classes resolve their text fields through Tem while they parse.
 */
using System;
using System.Collections.Generic;

/// <summary>Localised texts keyed by the first field.</summary>
public class StringTemplate
{
	protected static Dictionary<string, StringTemplate> msData = new Dictionary<string, StringTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public string text;

	public static void SetSerializeCsv(string csv)
	{
		sCSV = csv;
		sInitialized = false;
	}

	protected static void Serialize()
	{
		if (sInitialized)
			return;
		sInitialized = true;
		ConfigManager.Initialize();
		msData.Clear();
		string[] rows = sCSV.Split(new string[1]
		{
			"%-%"
		}, StringSplitOptions.None);
		int row = 0;
		for (int rowCount = rows.Length; row < rowCount; ++row)
		{
			string[] fields = rows[row].Split(new string[1]
			{
				"%^%"
			}, StringSplitOptions.None);
			StringTemplate stringTemplate = new StringTemplate();
			stringTemplate.key = fields[0];
			// Only the second field is kept. Text after a further "%^%" is dropped, so that
			// separator cannot appear inside a text.
			stringTemplate.text = fields[1];
			msData.Add(stringTemplate.key, stringTemplate);
		}
	}

	public static StringTemplate Tem(params object[] keys)
	{
		Serialize();
		// Tem("a", 2) looks up "a:2". An unknown key returns null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		StringTemplate stringTemplate;
		if (msData.TryGetValue(key, out stringTemplate))
			return stringTemplate;
		else
			return null;
	}
}

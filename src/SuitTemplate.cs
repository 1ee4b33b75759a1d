/*
 * Suit rows that map a key to a texture path, parsed from the "%-%"/"%^%" table on the first Tem
 * call after SetSerializeCsv and held in a static dictionary.
 */
using System;
using System.Collections.Generic;

/// <summary>Rider suits keyed by the first field.</summary>
public class SuitTemplate
{
	protected static Dictionary<string, SuitTemplate> msData = new Dictionary<string, SuitTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public string texPath;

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
			SuitTemplate suitTemplate = new SuitTemplate();
			suitTemplate.key = fields[0];
			// The path is stored as written. Each row needs two fields and a unique key, because a
			// repeated key makes Dictionary.Add throw.
			suitTemplate.texPath = fields[1];
			msData.Add(suitTemplate.key, suitTemplate);
		}
	}

	public static SuitTemplate Tem(params object[] keys)
	{
		Serialize();
		// Tem("a", "b") looks up "a:b". An unknown key returns null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		SuitTemplate suitTemplate;
		if (msData.TryGetValue(key, out suitTemplate))
			return suitTemplate;
		else
			return null;
	}
}

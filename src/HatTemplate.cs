/*
 * Maps each hat key to a prefab path, parsed from table text the same way as the other templates.
 * Parsing waits until the first Tem call and runs again after SetSerializeCsv clears the flag. The
 * first field of a row is the key and the second is the prefab path.
 */
using System;
using System.Collections.Generic;

/// <summary>Rider hats keyed by the first field.</summary>
public class HatTemplate
{
	protected static Dictionary<string, HatTemplate> msData = new Dictionary<string, HatTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public string prefabPath;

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
		// Initialize runs before sCSV is read, so the table text is loaded on first use.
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
			HatTemplate hatTemplate = new HatTemplate();
			hatTemplate.key = fields[0];
			hatTemplate.prefabPath = fields[1];
			// Dictionary.Add throws on a duplicate key, which stops the parse.
			msData.Add(hatTemplate.key, hatTemplate);
		}
	}

	/// <summary>
	/// Keys are joined with ":". An unknown key returns null.
	/// </summary>
	public static HatTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		HatTemplate hatTemplate;
		if (msData.TryGetValue(key, out hatTemplate))
			return hatTemplate;
		else
			return null;
	}
}

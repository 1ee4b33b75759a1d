/*
 * Quality rows that map a key to an integer level, parsed from the "%-%"/"%^%" table on the first
 * Tem call after SetSerializeCsv. MotorcycleTemplate looks them up while it parses.
 */
using System;
using System.Collections.Generic;

/// <summary>Item qualities keyed by the first field.</summary>
public class QualityTemplate
{
	protected static Dictionary<string, QualityTemplate> msData = new Dictionary<string, QualityTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public int level;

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
			QualityTemplate qualityTemplate = new QualityTemplate();
			qualityTemplate.key = fields[0];
			// A level that is not an integer, such as "2.5", leaves 0.
			int.TryParse(fields[1], out qualityTemplate.level);
			msData.Add(qualityTemplate.key, qualityTemplate);
		}
	}

	public static QualityTemplate Tem(params object[] keys)
	{
		Serialize();
		// Arguments are joined with ":", and an unknown key returns null. A later SetSerializeCsv
		// makes the next Tem rebuild the dictionary with new objects, and objects returned earlier
		// are not updated.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		QualityTemplate qualityTemplate;
		if (msData.TryGetValue(key, out qualityTemplate))
			return qualityTemplate;
		else
			return null;
	}
}

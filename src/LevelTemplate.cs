/*
 * Maps each level key to its map resource path, its curvedMap value and its list of AI riders. The
 * AI field holds keys separated by commas, each looked up with AITemplate.Tem. GameScene spawns
 * one AI per entry in this order. Parsing waits until the first Tem call.
 */
using System;
using System.Collections.Generic;

/// <summary>Levels keyed by the first field.</summary>
public class LevelTemplate
{
	protected static Dictionary<string, LevelTemplate> msData = new Dictionary<string, LevelTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public string map;

	public string curvedMap;

	public List<AITemplate> aiList = new List<AITemplate>();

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
			LevelTemplate levelTemplate = new LevelTemplate();
			levelTemplate.key = fields[0];
			levelTemplate.map = fields[1];
			levelTemplate.curvedMap = fields[2];
			// Empty entries are skipped, so a blank field gives a level with no AIs.
			string[] ais = fields[3].Split(',');
			int aiIndex = 0;
			for (int count = ais.Length; aiIndex < count; ++aiIndex)
			{
				if (ais[aiIndex] != string.Empty)
					levelTemplate.aiList.Add(AITemplate.Tem(ais[aiIndex]));
			}
			// Dictionary.Add throws on a duplicate key, which stops the parse.
			msData.Add(levelTemplate.key, levelTemplate);
		}
	}

	/// <summary>
	/// Keys are joined with ":". An unknown key returns null.
	/// </summary>
	public static LevelTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		LevelTemplate levelTemplate;
		if (msData.TryGetValue(key, out levelTemplate))
			return levelTemplate;
		else
			return null;
	}
}

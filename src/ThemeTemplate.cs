/*
 * Themes (fog colour components, skybox, default tire effect, level list), parsed from the
 * "%-%"/"%^%" table on the first Lis call after SetSerializeCsv. While parsing, each row resolves
 * its comma-separated level keys through LevelTemplate.Tem. Lis returns the themes whose key
 * matches the given ":"-separated parts.
 */
using System;
using System.Collections.Generic;

/// <summary>Themes and their levels keyed by the first field.</summary>
public class ThemeTemplate
{
	protected static Dictionary<string, ThemeTemplate> msData = new Dictionary<string, ThemeTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public int fogR;

	public int fogG;

	public int fogB;

	public string skybox;

	public string defaultTireEffect;

	public List<LevelTemplate> levelList = new List<LevelTemplate>();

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
			ThemeTemplate themeTemplate = new ThemeTemplate();
			themeTemplate.key = fields[0];
			// The fog components are parsed as whole numbers. A value such as "0.5" or an empty
			// field leaves 0.
			int.TryParse(fields[1], out themeTemplate.fogR);
			int.TryParse(fields[2], out themeTemplate.fogG);
			int.TryParse(fields[3], out themeTemplate.fogB);
			themeTemplate.skybox = fields[4];
			themeTemplate.defaultTireEffect = fields[5];
			// Empty entries, such as one after a trailing comma, are skipped, and the order of the
			// remaining levels is kept.
			string[] levels = fields[6].Split(',');
			int levelIndex = 0;
			for (int count = levels.Length; levelIndex < count; ++levelIndex)
			{
				if (levels[levelIndex] != string.Empty)
					themeTemplate.levelList.Add(LevelTemplate.Tem(levels[levelIndex]));
			}
			msData.Add(themeTemplate.key, themeTemplate);
		}
	}

	public static List<ThemeTemplate> Lis(params object[] keys)
	{
		Serialize();
		string prefix = string.Empty;
		foreach (object part in keys)
			prefix = prefix + part.ToString() + ":";
		List<ThemeTemplate> themeTemplateList = new List<ThemeTemplate>();
		foreach (KeyValuePair<string, ThemeTemplate> entry in msData)
		{
			// The trailing ":" makes Lis("a") match "a" and "a:1" but not "ab". Lis() with no
			// arguments returns every theme.
			if ((entry.Key + ":").StartsWith(prefix))
				themeTemplateList.Add(entry.Value);
		}
		return themeTemplateList;
	}
}

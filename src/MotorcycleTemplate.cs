/*
 * Motorcycle definitions, parsed on the first Tem call after SetSerializeCsv. While parsing, each
 * row resolves its name, quality and attribute rows through the other template classes, which
 * parse their own tables on the spot, so those tables should be set first. Motorcycle.Create reads
 * prefabPath and attributeList.
 */
using System;
using System.Collections.Generic;

/// <summary>Motorcycle rows keyed by the first field.</summary>
public class MotorcycleTemplate
{
	protected static Dictionary<string, MotorcycleTemplate> msData = new Dictionary<string, MotorcycleTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public StringTemplate name;

	public QualityTemplate quality;

	public int unlockLevel;

	public string getIAP;

	public int getGemPrice;

	public int getAdsTimes;

	public string prefabPath;

	public string icon;

	public bool enableTireTrace;

	/// <summary>
	/// Keeps the order of the comma list in the eleventh field. Motorcycle.Create treats each
	/// position as level minus one.
	/// </summary>
	public List<MotorcycleAttributeTemplate> attributeList = new List<MotorcycleAttributeTemplate>();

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
			MotorcycleTemplate motorcycleTemplate = new MotorcycleTemplate();
			motorcycleTemplate.key = fields[0];
			motorcycleTemplate.name = StringTemplate.Tem(fields[1]);
			motorcycleTemplate.quality = QualityTemplate.Tem(fields[2]);
			// Each row needs eleven fields. An integer that fails to parse leaves 0.
			int.TryParse(fields[3], out motorcycleTemplate.unlockLevel);
			motorcycleTemplate.getIAP = fields[4];
			int.TryParse(fields[5], out motorcycleTemplate.getGemPrice);
			int.TryParse(fields[6], out motorcycleTemplate.getAdsTimes);
			motorcycleTemplate.prefabPath = fields[7];
			motorcycleTemplate.icon = fields[8];
			// "true" or "false" in any letter case parse. Anything else, such as "1", leaves
			// false.
			bool.TryParse(fields[9], out motorcycleTemplate.enableTireTrace);
			// Empty entries are skipped, so "a,,b," yields two rows. An unknown key adds null to
			// the list.
			string[] attributes = fields[10].Split(',');
			int attributeIndex = 0;
			for (int count = attributes.Length; attributeIndex < count; ++attributeIndex)
			{
				if (attributes[attributeIndex] != string.Empty)
					motorcycleTemplate.attributeList.Add(MotorcycleAttributeTemplate.Tem(attributes[attributeIndex]));
			}
			msData.Add(motorcycleTemplate.key, motorcycleTemplate);
		}
	}

	public static MotorcycleTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		MotorcycleTemplate motorcycleTemplate;
		if (msData.TryGetValue(key, out motorcycleTemplate))
			return motorcycleTemplate;
		else
			return null;
	}
}

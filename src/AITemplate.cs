/*
 * Holds the settings for each computer rider, parsed from table text given to SetSerializeCsv.
 * Parsing waits until Tem calls Serialize. Rows are split on "%-%" and fields on "%^%". The motor,
 * weapon, hat and suit fields are lists of keys separated by commas, and each key is looked up
 * through that item's own template Tem. Number fields that fail to parse stay at 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Computer riders keyed by the first field.</summary>
public class AITemplate
{
	/// <summary>
	/// Maps each row's key to its parsed template. Serialize fills it and Tem reads from it.
	/// </summary>
	protected static Dictionary<string, AITemplate> msData = new Dictionary<string, AITemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public List<MotorcycleTemplate> motorList = new List<MotorcycleTemplate>();

	public int motorLevel;

	public List<WeaponTemplate> weaponList = new List<WeaponTemplate>();

	public int weaponLevel;

	public List<HatTemplate> hatList = new List<HatTemplate>();

	public List<SuitTemplate> suitList = new List<SuitTemplate>();

	public int attackPossibility;

	public int hurtToBeatBack;

	public float radarCastDistance;

	public float pursuitDistance;

	public float pursuitWidth;

	public float speedScale;

	public float idlingScale;

	public float sprintScale;

	public float waitingDistance;

	public static void SetSerializeCsv(string csv)
	{
		sCSV = csv;
		// Clearing the flag makes the next Tem call parse the new text.
		sInitialized = false;
	}

	protected static void Serialize()
	{
		if (sInitialized)
			return;
		sInitialized = true;
		// ConfigManager.Initialize runs before sCSV is read, so on first use the table text is
		// loaded at this point.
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
			AITemplate aiTemplate = new AITemplate();
			aiTemplate.key = fields[0];
			// Empty entries are skipped, so "a,,b" adds two motors.
			string[] motors = fields[1].Split(',');
			int motorIndex = 0;
			for (int count = motors.Length; motorIndex < count; ++motorIndex)
			{
				if (motors[motorIndex] != string.Empty)
					aiTemplate.motorList.Add(MotorcycleTemplate.Tem(motors[motorIndex]));
			}
			// The int fields are parsed with the current culture. The float fields below use the
			// invariant culture, so "1.5" parses the same way in every locale.
			int.TryParse(fields[2], out aiTemplate.motorLevel);
			string[] weapons = fields[3].Split(',');
			int weaponIndex = 0;
			for (int count = weapons.Length; weaponIndex < count; ++weaponIndex)
			{
				if (weapons[weaponIndex] != string.Empty)
					aiTemplate.weaponList.Add(WeaponTemplate.Tem(weapons[weaponIndex]));
			}
			int.TryParse(fields[4], out aiTemplate.weaponLevel);
			string[] hats = fields[5].Split(',');
			int hatIndex = 0;
			for (int count = hats.Length; hatIndex < count; ++hatIndex)
			{
				if (hats[hatIndex] != string.Empty)
					aiTemplate.hatList.Add(HatTemplate.Tem(hats[hatIndex]));
			}
			string[] suits = fields[6].Split(',');
			int suitIndex = 0;
			for (int count = suits.Length; suitIndex < count; ++suitIndex)
			{
				if (suits[suitIndex] != string.Empty)
					aiTemplate.suitList.Add(SuitTemplate.Tem(suits[suitIndex]));
			}
			int.TryParse(fields[7], out aiTemplate.attackPossibility);
			int.TryParse(fields[8], out aiTemplate.hurtToBeatBack);
			float.TryParse(fields[9], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.radarCastDistance);
			float.TryParse(fields[10], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.pursuitDistance);
			float.TryParse(fields[11], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.pursuitWidth);
			float.TryParse(fields[12], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.speedScale);
			float.TryParse(fields[13], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.idlingScale);
			float.TryParse(fields[14], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.sprintScale);
			float.TryParse(fields[15], NumberStyles.Float, CultureInfo.InvariantCulture, out aiTemplate.waitingDistance);
			// Dictionary.Add throws on a duplicate key, which stops the parse and leaves the later
			// rows out.
			msData.Add(aiTemplate.key, aiTemplate);
		}
	}

	/// <summary>
	/// Several keys are joined with ":", so Tem("a", 2) looks up "a:2". An unknown key returns
	/// null.
	/// </summary>
	public static AITemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		AITemplate aiTemplate;
		if (msData.TryGetValue(key, out aiTemplate))
			return aiTemplate;
		else
			return null;
	}
}

/*
 * Attack motion rows (mirror flag, trigger delay), parsed from the "%-%"/"%^%" table into a static
 * dictionary on the first Tem call after SetSerializeCsv.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Rider attack motions keyed by the first field.</summary>
public class WeaponMotionTemplate
{
	protected static Dictionary<string, WeaponMotionTemplate> msData = new Dictionary<string, WeaponMotionTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public bool mirror;

	public float attackTriggerDelay;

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
			WeaponMotionTemplate weaponMotionTemplate = new WeaponMotionTemplate();
			weaponMotionTemplate.key = fields[0];
			// "true" or "false" in any letter case parse. Anything else leaves mirror false.
			bool.TryParse(fields[1], out weaponMotionTemplate.mirror);
			// The delay uses the invariant culture, so "0.3" parses the same on every locale. A
			// malformed value leaves 0.
			float.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponMotionTemplate.attackTriggerDelay);
			msData.Add(weaponMotionTemplate.key, weaponMotionTemplate);
		}
	}

	public static WeaponMotionTemplate Tem(params object[] keys)
	{
		Serialize();
		// Arguments are joined with ":". An unknown key returns null, and a repeated key in the
		// table makes parsing throw.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		WeaponMotionTemplate weaponMotionTemplate;
		if (msData.TryGetValue(key, out weaponMotionTemplate))
			return weaponMotionTemplate;
		else
			return null;
	}
}

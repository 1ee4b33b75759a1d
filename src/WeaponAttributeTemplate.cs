/*
 * Per-level weapon stats (attack distance, model scale, attack interval, attack count, upgrade
 * cost, ref value), parsed on the first Tem call after SetSerializeCsv from a table with rows
 * split on "%-%" and fields on "%^%". Results are held in a static dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Weapon attributes per level keyed by the first field.</summary>
public class WeaponAttributeTemplate
{
	protected static Dictionary<string, WeaponAttributeTemplate> msData = new Dictionary<string, WeaponAttributeTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public float attackDistance;

	public float modelScale;

	public float attackInterval;

	public int attackTimes;

	public int upgradeCoinCost;

	public float refValue;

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
			WeaponAttributeTemplate weaponAttributeTemplate = new WeaponAttributeTemplate();
			weaponAttributeTemplate.key = fields[0];
			// Floats use the invariant culture, so "0.25" reads the same on every locale. Each row
			// needs seven fields, and a malformed number leaves 0.
			float.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponAttributeTemplate.attackDistance);
			float.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponAttributeTemplate.modelScale);
			float.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponAttributeTemplate.attackInterval);
			// Attack count and upgrade cost must be whole numbers. A value such as "2.0" fails to
			// parse and leaves 0.
			int.TryParse(fields[4], out weaponAttributeTemplate.attackTimes);
			int.TryParse(fields[5], out weaponAttributeTemplate.upgradeCoinCost);
			float.TryParse(fields[6], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponAttributeTemplate.refValue);
			msData.Add(weaponAttributeTemplate.key, weaponAttributeTemplate);
		}
	}

	public static WeaponAttributeTemplate Tem(params object[] keys)
	{
		Serialize();
		// Arguments are joined with ":", so Tem("sword", 2) looks up "sword:2". An unknown key
		// returns null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		WeaponAttributeTemplate weaponAttributeTemplate;
		if (msData.TryGetValue(key, out weaponAttributeTemplate))
			return weaponAttributeTemplate;
		else
			return null;
	}
}

/*
 * Holds the global game settings, parsed the same way as the other templates. These are the
 * pursuit range, the shop motorcycle and weapon lists, the trial weapon list, the attribute
 * maximums and the gem reward for hitting the treasure. GameManager.config always reads the row
 * whose key is "1". List fields hold keys separated by commas, looked up through
 * MotorcycleTemplate.Tem or WeaponTemplate.Tem. A number that fails to parse stays at 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Global settings (one row) keyed by the first field.</summary>
public class ConfigTemplate
{
	protected static Dictionary<string, ConfigTemplate> msData = new Dictionary<string, ConfigTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public float Pursuit_Range;

	public List<MotorcycleTemplate> Shop_MotorcycleList = new List<MotorcycleTemplate>();

	public List<WeaponTemplate> Shop_WeaponList = new List<WeaponTemplate>();

	public List<WeaponTemplate> TrialWeaponList = new List<WeaponTemplate>();

	public float Motor_attribute_max;

	public float Weapon_attribute_max;

	public int Treasure_Gem;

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
			ConfigTemplate configTemplate = new ConfigTemplate();
			configTemplate.key = fields[0];
			float.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out configTemplate.Pursuit_Range);
			// Empty entries in the comma-separated list are skipped.
			string[] shopMotorcycles = fields[2].Split(',');
			int shopMotorcycleIndex = 0;
			for (int count = shopMotorcycles.Length; shopMotorcycleIndex < count; ++shopMotorcycleIndex)
			{
				if (shopMotorcycles[shopMotorcycleIndex] != string.Empty)
					configTemplate.Shop_MotorcycleList.Add(MotorcycleTemplate.Tem(shopMotorcycles[shopMotorcycleIndex]));
			}
			string[] shopWeapons = fields[3].Split(',');
			int shopWeaponIndex = 0;
			for (int count = shopWeapons.Length; shopWeaponIndex < count; ++shopWeaponIndex)
			{
				if (shopWeapons[shopWeaponIndex] != string.Empty)
					configTemplate.Shop_WeaponList.Add(WeaponTemplate.Tem(shopWeapons[shopWeaponIndex]));
			}
			// The trial weapons are kept in a separate list from the shop weapons.
			string[] trialWeapons = fields[4].Split(',');
			int trialWeaponIndex = 0;
			for (int count = trialWeapons.Length; trialWeaponIndex < count; ++trialWeaponIndex)
			{
				if (trialWeapons[trialWeaponIndex] != string.Empty)
					configTemplate.TrialWeaponList.Add(WeaponTemplate.Tem(trialWeapons[trialWeaponIndex]));
			}
			// The two maximums are parsed with the invariant culture, so a decimal point always
			// means "." here.
			float.TryParse(fields[5], NumberStyles.Float, CultureInfo.InvariantCulture, out configTemplate.Motor_attribute_max);
			float.TryParse(fields[6], NumberStyles.Float, CultureInfo.InvariantCulture, out configTemplate.Weapon_attribute_max);
			// The gem reward is parsed with the current culture and stays at 0 if parsing fails.
			int.TryParse(fields[7], out configTemplate.Treasure_Gem);
			// Dictionary.Add throws on a duplicate key, which stops the parse and leaves the later
			// rows out.
			msData.Add(configTemplate.key, configTemplate);
		}
	}

	/// <summary>
	/// Keys are joined with ":" before the lookup. An unknown key returns null.
	/// </summary>
	public static ConfigTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		ConfigTemplate configTemplate;
		if (msData.TryGetValue(key, out configTemplate))
			return configTemplate;
		else
			return null;
	}
}

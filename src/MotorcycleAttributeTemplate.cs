/*
 * Per-level motorcycle stats, parsed on the first Tem call after SetSerializeCsv from a table with
 * rows split on "%-%" and fields on "%^%", and held in a static dictionary. MotorcycleTemplate
 * resolves its attribute keys through Tem. Motorcycle copies hp and the three mcf values into
 * itself at Init.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Motorcycle attributes per level keyed by the first field.</summary>
public class MotorcycleAttributeTemplate
{
	protected static Dictionary<string, MotorcycleAttributeTemplate> msData = new Dictionary<string, MotorcycleAttributeTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public int upgradeCoinCost;

	public float refValue;

	public float hp;

	/// <summary>
	/// Motorcycle uses this as its target forward speed, not as a rotation rate.
	/// </summary>
	public float mcf_max_rpm;

	public float mcf_max_brakeTorque;

	public float mcf_horizontal_sensitivity;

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
			MotorcycleAttributeTemplate motorcycleAttributeTemplate = new MotorcycleAttributeTemplate();
			motorcycleAttributeTemplate.key = fields[0];
			// Each row needs seven fields and a unique key. A malformed or empty number leaves its
			// field at 0 rather than failing.
			int.TryParse(fields[1], out motorcycleAttributeTemplate.upgradeCoinCost);
			// Floats use the invariant culture, so "1.5" reads the same under any device locale.
			float.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out motorcycleAttributeTemplate.refValue);
			float.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out motorcycleAttributeTemplate.hp);
			float.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out motorcycleAttributeTemplate.mcf_max_rpm);
			float.TryParse(fields[5], NumberStyles.Float, CultureInfo.InvariantCulture, out motorcycleAttributeTemplate.mcf_max_brakeTorque);
			float.TryParse(fields[6], NumberStyles.Float, CultureInfo.InvariantCulture, out motorcycleAttributeTemplate.mcf_horizontal_sensitivity);
			msData.Add(motorcycleAttributeTemplate.key, motorcycleAttributeTemplate);
		}
	}

	public static MotorcycleAttributeTemplate Tem(params object[] keys)
	{
		Serialize();
		// Arguments are joined with ":", so Tem("bike", 3) looks up "bike:3". An unknown key
		// returns null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		MotorcycleAttributeTemplate motorcycleAttributeTemplate;
		if (msData.TryGetValue(key, out motorcycleAttributeTemplate))
			return motorcycleAttributeTemplate;
		else
			return null;
	}
}

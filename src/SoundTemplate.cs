/*
 * Sound entries (clip path, loop flag, delay, volume), parsed from the "%-%"/"%^%" table into a
 * static dictionary on the first Tem call after SetSerializeCsv. Tem joins its arguments with ":"
 * and returns null for an unknown key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>Sound keys and their clips keyed by the first field.</summary>
public class SoundTemplate
{
	protected static Dictionary<string, SoundTemplate> msData = new Dictionary<string, SoundTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public string ClipPath;

	public bool IsLoop;

	public float Delay;

	public float volume;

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
			SoundTemplate soundTemplate = new SoundTemplate();
			soundTemplate.key = fields[0];
			soundTemplate.ClipPath = fields[1];
			// "true" or "false" in any letter case set IsLoop. Any other text leaves it false.
			bool.TryParse(fields[2], out soundTemplate.IsLoop);
			// Delay and volume use the invariant culture, so "0.5" parses the same on every
			// locale. A malformed value leaves 0, and each row needs five fields and a unique key.
			float.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out soundTemplate.Delay);
			float.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out soundTemplate.volume);
			msData.Add(soundTemplate.key, soundTemplate);
		}
	}

	public static SoundTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		SoundTemplate soundTemplate;
		if (msData.TryGetValue(key, out soundTemplate))
			return soundTemplate;
		else
			return null;
	}
}

/*
 * Holds weapon definitions parsed lazily from a delimited text table into a static dictionary
 * keyed by each row's first field. SetSerializeCsv stores the text and marks the cache stale. The
 * first later call to Lis, Dic or Tem parses it once through Serialize, which resolves the list
 * fields through the other template types' Tem lookups. After that, lookups read the shared
 * dictionary: Tem by an exact colon-joined key, Lis by a colon-joined prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class WeaponTemplate
{
	protected static Dictionary<string, WeaponTemplate> msData = new Dictionary<string, WeaponTemplate>();

	protected static string sCSV = string.Empty;

	/// <summary>
	/// False means msData does not yet reflect sCSV; only SetSerializeCsv resets it.
	/// </summary>
	protected static bool sInitialized = false;

	public string key;

	/// <summary>
	/// Holds the first entry of nameList, or null when the cell names nothing. The same pairing
	/// holds for quality, sound, motion and attribute.
	/// </summary>
	public StringTemplate name;

	public List<StringTemplate> nameList = new List<StringTemplate>();

	public QualityTemplate quality;

	public List<QualityTemplate> qualityList = new List<QualityTemplate>();

	public int unlockLevel;

	public string getIAP;

	public int getGemPrice;

	public int getAdsTimes;

	public string prefabPath;

	public string icon;

	public SoundTemplate sound;

	public List<SoundTemplate> soundList = new List<SoundTemplate>();

	public WeaponMotionTemplate motion;

	public List<WeaponMotionTemplate> motionList = new List<WeaponMotionTemplate>();

	public WeaponType type;

	public bool attackMultipleTargets;

	public float attackBufferTime;

	public string attackEffect;

	public string hitEffect;

	public bool hitEffectToHead;

	public bool singleHand;

	public WeaponAttributeTemplate attribute;

	public List<WeaponAttributeTemplate> attributeList = new List<WeaponAttributeTemplate>();

	public static void SetSerializeCsv(string csv)
	{
		sCSV = csv;
		sInitialized = false;
	}

	protected static void Serialize()
	{
		if (sInitialized)
			return;
		// The flag is set before parsing, so re-entrant calls made during parsing return at once
		// instead of starting a second parse.
		sInitialized = true;
		ConfigManager.Initialize();
		msData.Clear();
		// Rows are split on %-% and fields on %^%. Each row is read at indices 0 to 18, so it
		// needs at least 19 fields.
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
			WeaponTemplate weaponTemplate = new WeaponTemplate();
			weaponTemplate.key = fields[0];
			// List cells are comma separated and empty entries are skipped, so "a,,b" yields two
			// lookups, for a and b.
			string[] names = fields[1].Split(',');
			int nameIndex = 0;
			for (int count = names.Length; nameIndex < count; ++nameIndex)
			{
				if (names[nameIndex] != string.Empty)
					weaponTemplate.nameList.Add(StringTemplate.Tem(names[nameIndex]));
			}
			if (weaponTemplate.nameList.Count > 0)
				weaponTemplate.name = weaponTemplate.nameList[0];
			string[] qualities = fields[2].Split(',');
			int qualityIndex = 0;
			for (int count = qualities.Length; qualityIndex < count; ++qualityIndex)
			{
				if (qualities[qualityIndex] != string.Empty)
					weaponTemplate.qualityList.Add(QualityTemplate.Tem(qualities[qualityIndex]));
			}
			if (weaponTemplate.qualityList.Count > 0)
				weaponTemplate.quality = weaponTemplate.qualityList[0];
			// TryParse leaves 0 when the text is not a whole number, for example an empty cell.
			int.TryParse(fields[3], out weaponTemplate.unlockLevel);
			weaponTemplate.getIAP = fields[4];
			int.TryParse(fields[5], out weaponTemplate.getGemPrice);
			int.TryParse(fields[6], out weaponTemplate.getAdsTimes);
			weaponTemplate.prefabPath = fields[7];
			weaponTemplate.icon = fields[8];
			string[] sounds = fields[9].Split(',');
			int soundIndex = 0;
			for (int count = sounds.Length; soundIndex < count; ++soundIndex)
			{
				if (sounds[soundIndex] != string.Empty)
					weaponTemplate.soundList.Add(SoundTemplate.Tem(sounds[soundIndex]));
			}
			if (weaponTemplate.soundList.Count > 0)
				weaponTemplate.sound = weaponTemplate.soundList[0];
			string[] motions = fields[10].Split(',');
			int motionIndex = 0;
			for (int count = motions.Length; motionIndex < count; ++motionIndex)
			{
				if (motions[motionIndex] != string.Empty)
					weaponTemplate.motionList.Add(WeaponMotionTemplate.Tem(motions[motionIndex]));
			}
			if (weaponTemplate.motionList.Count > 0)
				weaponTemplate.motion = weaponTemplate.motionList[0];
			// Enum.Parse throws on an unknown or empty name, which falls back to WeaponType.None
			// here instead of stopping the load.
			try
			{
				weaponTemplate.type = (WeaponType)Enum.Parse(typeof(WeaponType), fields[11]);
			}
			catch
			{
				weaponTemplate.type = WeaponType.None;
			}
			// Only "true" or "false", in any letter case, parse; anything else leaves false.
			bool.TryParse(fields[12], out weaponTemplate.attackMultipleTargets);
			// Invariant culture makes text such as "0.5" parse the same whatever the device
			// locale.
			float.TryParse(fields[13], NumberStyles.Float, CultureInfo.InvariantCulture, out weaponTemplate.attackBufferTime);
			weaponTemplate.attackEffect = fields[14];
			weaponTemplate.hitEffect = fields[15];
			bool.TryParse(fields[16], out weaponTemplate.hitEffectToHead);
			bool.TryParse(fields[17], out weaponTemplate.singleHand);
			string[] attributes = fields[18].Split(',');
			int attributeIndex = 0;
			for (int count = attributes.Length; attributeIndex < count; ++attributeIndex)
			{
				if (attributes[attributeIndex] != string.Empty)
					weaponTemplate.attributeList.Add(WeaponAttributeTemplate.Tem(attributes[attributeIndex]));
			}
			if (weaponTemplate.attributeList.Count > 0)
				weaponTemplate.attribute = weaponTemplate.attributeList[0];
			// Add throws on a repeated key, so each row's first field has to be unique.
			msData.Add(weaponTemplate.key, weaponTemplate);
		}
	}

	public static List<WeaponTemplate> Lis(params object[] keys)
	{
		Serialize();
		// Each key part is followed by a colon, so Lis("sword") builds "sword:". Because every
		// stored key is tested with a colon appended, this matches "sword" and "sword:fire" but
		// not "swordfish". With no parts the prefix is empty and every entry matches.
		string prefix = string.Empty;
		foreach (object part in keys)
			prefix = prefix + part.ToString() + ":";
		List<WeaponTemplate> weaponTemplateList = new List<WeaponTemplate>();
		foreach (KeyValuePair<string, WeaponTemplate> entry in msData)
		{
			if ((entry.Key + ":").StartsWith(prefix))
				weaponTemplateList.Add(entry.Value);
		}
		return weaponTemplateList;
	}

	public static Dictionary<string, WeaponTemplate> Dic()
	{
		Serialize();
		// Returns the shared dictionary itself, so callers see the same instance that Tem and Lis
		// read.
		return msData;
	}

	public static WeaponTemplate Tem(params object[] keys)
	{
		Serialize();
		// Parts are joined with colons, so Tem("sword", 2) looks up "sword:2". At least one part
		// is required because keys[0] is read, and an unknown key returns null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		WeaponTemplate weaponTemplate;
		if (msData.TryGetValue(key, out weaponTemplate))
			return weaponTemplate;
		else
			return null;
	}
}

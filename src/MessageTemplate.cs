/*
 * Builds a lookup of message rows on demand. SetSerializeCsv stores the raw table and clears the
 * built flag, and the next Tem call parses it into a static dictionary. Rows are split on "%-%"
 * and fields on "%^%", and the second field is resolved to a StringTemplate.
 */
using System;
using System.Collections.Generic;

/// <summary>Notification messages keyed by the first field.</summary>
public class MessageTemplate
{
	protected static Dictionary<string, MessageTemplate> msData = new Dictionary<string, MessageTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public StringTemplate text;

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
		// Each row needs at least two fields, and keys must be unique, because Dictionary.Add
		// throws on a repeated key.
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
			MessageTemplate messageTemplate = new MessageTemplate();
			messageTemplate.key = fields[0];
			messageTemplate.text = StringTemplate.Tem(fields[1]);
			msData.Add(messageTemplate.key, messageTemplate);
		}
	}

	public static MessageTemplate Tem(params object[] keys)
	{
		Serialize();
		// Arguments are joined with ":", so Tem("a", 2) looks up "a:2". An unknown key returns
		// null.
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		MessageTemplate messageTemplate;
		if (msData.TryGetValue(key, out messageTemplate))
			return messageTemplate;
		else
			return null;
	}
}

/*
 * Task rows (type, target value, description), parsed on the first call after SetSerializeCsv. Tem
 * returns one row by its exact joined key. Lis returns every row whose key begins with the given
 * ":"-separated parts.
 */
using System;
using System.Collections.Generic;

/// <summary>Daily tasks keyed by the first field.</summary>
public class TaskTemplate
{
	protected static Dictionary<string, TaskTemplate> msData = new Dictionary<string, TaskTemplate>();

	protected static string sCSV = string.Empty;

	protected static bool sInitialized = false;

	public string key;

	public TaskType type;

	public int value;

	public StringTemplate description;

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
			TaskTemplate taskTemplate = new TaskTemplate();
			taskTemplate.key = fields[0];
			try
			{
				// Enum.Parse is case-sensitive and also accepts numbers, so "1" gives win. Unknown
				// or empty text throws and falls back to beat.
				taskTemplate.type = (TaskType)Enum.Parse(typeof(TaskType), fields[1]);
			}
			catch
			{
				taskTemplate.type = TaskType.beat;
			}
			int.TryParse(fields[2], out taskTemplate.value);
			taskTemplate.description = StringTemplate.Tem(fields[3]);
			msData.Add(taskTemplate.key, taskTemplate);
		}
	}

	public static List<TaskTemplate> Lis(params object[] keys)
	{
		Serialize();
		string prefix = string.Empty;
		foreach (object part in keys)
			prefix = prefix + part.ToString() + ":";
		List<TaskTemplate> taskTemplateList = new List<TaskTemplate>();
		foreach (KeyValuePair<string, TaskTemplate> entry in msData)
		{
			// Appending ":" to each key makes the prefix match whole parts: Lis("daily") matches
			// "daily" and "daily:3" but not "daily2". With no arguments the prefix is empty and
			// every row is returned, in dictionary enumeration order.
			if ((entry.Key + ":").StartsWith(prefix))
				taskTemplateList.Add(entry.Value);
		}
		return taskTemplateList;
	}

	public static TaskTemplate Tem(params object[] keys)
	{
		Serialize();
		string key = keys[0].ToString();
		if (keys.Length > 1)
		{
			for (int index = 1; index < keys.Length; ++index)
				key = key + ":" + keys[index].ToString();
		}
		TaskTemplate taskTemplate;
		if (msData.TryGetValue(key, out taskTemplate))
			return taskTemplate;
		else
			return null;
	}
}

/*
 * Sets up the config tables once. It picks a language, then loads the text of each table from
 * Resources/Config and passes it to that template's SetSerializeCsv. The three Chinese system
 * languages map to "chinese". Any other language uses its lower-cased enum name, such as
 * "english". Template Serialize methods call Initialize, so the first template lookup triggers
 * loading. Load joins rows with "%-%", which is the row separator the templates split on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Loads every config table's text from Resources/Config once, strings in the system's language.</summary>
public static class ConfigManager
{
    private static bool sInitialized = false;

    /// <summary>
    /// Only handlers added before the first Initialize have any effect. If there are several, the
    /// delegate call returns the last handler's result.
    /// </summary>
    public static event Func<string, string> onLanguageConvert;

    public static string language { get; private set; }

    public static void Initialize()
    {
        if (sInitialized) { return; }
        sInitialized = true;
        SystemLanguage system = Application.systemLanguage;
        language = system == SystemLanguage.Chinese || system == SystemLanguage.ChineseSimplified || system == SystemLanguage.ChineseTraditional
            ? "chinese" : system.ToString().ToLower();
        if (onLanguageConvert != null) { language = onLanguageConvert(language); }

        // The localized string table falls back to the English one when no table exists for the
        // language.
        StringTemplate.SetSerializeCsv(Load("StringTemplate_" + language, "StringTemplate_english"));
        QualityTemplate.SetSerializeCsv(Load("QualityTemplate"));
        SoundTemplate.SetSerializeCsv(Load("SoundTemplate"));
        WeaponMotionTemplate.SetSerializeCsv(Load("WeaponMotionTemplate"));
        WeaponAttributeTemplate.SetSerializeCsv(Load("WeaponAttributeTemplate"));
        WeaponTemplate.SetSerializeCsv(Load("WeaponTemplate"));
        MotorcycleAttributeTemplate.SetSerializeCsv(Load("MotorcycleAttributeTemplate"));
        MotorcycleTemplate.SetSerializeCsv(Load("MotorcycleTemplate"));
        HatTemplate.SetSerializeCsv(Load("HatTemplate"));
        SuitTemplate.SetSerializeCsv(Load("SuitTemplate"));
        AITemplate.SetSerializeCsv(Load("AITemplate"));
        LevelTemplate.SetSerializeCsv(Load("LevelTemplate"));
        ThemeTemplate.SetSerializeCsv(Load("ThemeTemplate"));
        TaskTemplate.SetSerializeCsv(Load("TaskTemplate"));
        MessageTemplate.SetSerializeCsv(Load("MessageTemplate"));
        ConfigTemplate.SetSerializeCsv(Load("ConfigTemplate"));
    }

    //------------------------------------------------------------
    // The table's rows joined with "%-%", blank lines dropped; the fallback's when the table is missing.
    private static string Load(string table, string fallback = null)
    {
        TextAsset asset = Resources.Load<TextAsset>("Config/" + table);
        // Resources.Load returns null for a missing asset, so the fallback is tried only in that
        // case.
        if (asset == null && fallback != null) { asset = Resources.Load<TextAsset>("Config/" + fallback); }
        // With no asset and no fallback, the template gets an empty string.
        if (asset == null) { return string.Empty; }
        var rows = new List<string>();
        foreach (string line in asset.text.Split('\n'))
        {
            // Trimming "\r" handles files with CRLF line endings. Other whitespace on a kept row
            // stays. For example, "a\r\n\r\nb" becomes "a%-%b".
            string row = line.TrimEnd('\r');
            if (row.Trim() != string.Empty) { rows.Add(row); }
        }
        return string.Join("%-%", rows);
    }
}

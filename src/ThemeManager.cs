/*
 * Orders all configured themes into a circular chain and maps a running play count onto one level
 * across them, so each completed game advances one level and the count wraps after the final
 * level. The play count and per-play failure counts live in PlayerPrefs, and the next level number
 * is pushed to native code. Theme applies its template's fog color and skybox to the global render
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class Theme {
    public Theme(ThemeTemplate t, int indexInThemeList) {
        template = t;
        index = indexInThemeList;
    }

    public Theme next { get; set; }
    public int index { get; private set; }
    public ThemeTemplate template { get; private set; }

    public void SetupGlobalEnvironment() {
        RenderSettings.fogColor = new Color32((byte)template.fogR, (byte)template.fogG, (byte)template.fogB, 255);
        RenderSettings.skybox = Resources.Load<Material>(template.skybox);
    }
}

public class ThemeManager {
    private static ThemeManager sInstance = null;

    private ThemeManager() {
        sInstance = this;

        themes = new List<Theme>();
        List<ThemeTemplate> templates = ThemeTemplate.Lis();
        for (int i = 0, count = templates.Count; i < count; i++) {
            themes.Add(new Theme(templates[i], i));
        }

        for (int i = 0, count = themes.Count; i < count; i++) {
            // Modulo links the last theme back to the first; for example, with 3 themes, theme 2's
            // next is theme 0.
            themes[i].next = themes[(i + 1) % count];
            // RefreshData takes playTimes modulo this total, so the config must contain at least
            // one level.
            mTotalLevelCount += themes[i].template.levelList.Count;
        }

        playTimes = PlayerPrefs.GetInt("gamePlayTimes", 0);//游戏总游玩次数
        GameApplication.Instance.SetKeyValue2NativeCode("play_lev", (playTimes + 1).ToString());
        RefreshData();
    }

    public static ThemeManager Instance { get { return sInstance ?? new ThemeManager(); } }

    public int currentLevelFailedTimes {
        // The key includes the play count, so each play has its own failure counter, and the
        // counter starts fresh after CompleteGame raises playTimes.
        get { return PlayerPrefs.GetInt(string.Format("failedTimes_{0}", playTimes), 0); }
        set {
            PlayerPrefs.SetInt(string.Format("failedTimes_{0}", playTimes), value);
            PlayerPrefs.Save();
        }
    }

    public int playTimes { get; private set; }
    public Theme currentTheme { get; private set; }
    public LevelTemplate currentLevel { get; private set; }
    public int currentLevelIndexInTheme { get; private set; }

    public void CompleteGame() {
        // Sends playTimes + 2 because playTimes is incremented on the next line. This keeps the
        // native value one ahead of the count, as in the constructor.
        GameApplication.Instance.SetKeyValue2NativeCode("play_lev", (playTimes + 2).ToString());
        PlayerPrefs.SetInt("gamePlayTimes", ++playTimes);
        PlayerPrefs.Save();
        RefreshData();
    }

    #region inner

    private List<Theme> themes { get; set; }
    private int mTotalLevelCount;

    private void RefreshData() {
        // Subtracts each theme's level count until the remainder fits. For example, with themes of
        // 3 and 5 levels and playTimes 12: 12 % 8 = 4, then 4 − 3 = 1, which selects the second
        // level of the second theme.
        var index = playTimes % mTotalLevelCount;
        foreach (var theme in themes) {
            var count = theme.template.levelList.Count;
            if (index < count) {
                currentTheme = theme;
                currentLevel = theme.template.levelList[index];
                currentLevelIndexInTheme = index;
                break;
            }
            else {
                index -= count;
            }
        }
    }

    #endregion
}

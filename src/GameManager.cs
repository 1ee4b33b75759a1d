/*
 * Static helpers used across the game. It handles startup, the global config row, spawning
 * effects, looking up localized text, analytics events through GameApplication, and the gem and
 * sensitivity values stored in PlayerPrefs. Also provides Unix time in seconds for the current
 * moment and for the next local midnight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public static class GameManager
{
    //------------------------------------------------------------
    public enum eAdsTag
    {
        gt_undefined,
        reward_change_motor,
        reward_change_weapon
    }
    //------------------------------------------------------------
    public enum eTrackAdBehavior
    {
        gt_ad_button_show,
        gt_ad_button_click,
        gt_ad_reward_success,
        gt_ad_reward_fail
    }
    //------------------------------------------------------------
    public static bool needRealNameVerified;
    //------------------------------------------------------------
    public static void Init()
    {
        // The config tables load first, then each manager's Instance is read and the value thrown
        // away. The reads happen only for what the getter does.
        ConfigManager.Initialize();
        _ = ThemeManager.Instance;
        _ = ShopManager.Instance;
    }
    //------------------------------------------------------------
    public static ConfigTemplate config
    {
        // Every read looks up the row "1" again and returns null if there is no such row.
        get { return ConfigTemplate.Tem("1"); }
    }
    //------------------------------------------------------------
    public static void ShowBanner()
    {
        GameApplication.Instance.ShowBanner();
    }
    //------------------------------------------------------------
    public static Transform PlayITOEffect(string name, Transform parent, float lifetime)
    {
        var go = YHUtils.Instantiate("Effect/" + name, parent);
        // A lifetime of zero or less leaves the effect alive. PlayEffect relies on this by passing
        // 0.
        if (lifetime > 0) UnityEngine.Object.Destroy(go, lifetime);
        return go.transform;
    }
    //------------------------------------------------------------
    public static Transform PlayEffect(string name, Transform parent)
    {
        return PlayITOEffect(name, parent, 0);
    }
    //------------------------------------------------------------
    public static void PlayFlyEffect(string path, Transform from, Transform to)
    {
        var go = YHUtils.Instantiate(path);
        go.transform.position = from.position;
        // The target position is read once at the start, so the object does not follow a target
        // that moves. The object is destroyed when the 0.6-second tween finishes.
        go.transform.DOMove(to.position, 0.6f).SetEase(Ease.InSine).OnComplete(() => UnityEngine.Object.Destroy(go));
    }
    //------------------------------------------------------------
    public static string GetText(string key, params object[] args)
    {
        var text = key;
        // For example, "@title" looks up "title" in the string table. A key without "@", or one
        // with no template, comes back unchanged.
        if (key.StartsWith("@"))
        {
            var tem = StringTemplate.Tem(key.Substring(1));
            if (tem != null) text = tem.text;
        }
        // Format is called only when arguments are given, so text without arguments can contain
        // braces as they are.
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }
    //------------------------------------------------------------
    public static void Track(string evt, Dictionary<string, object> dictionary)
    {
        GameApplication.Instance.TrackEvent(evt, dictionary);
    }
    //------------------------------------------------------------
    public static void TrackAd(eTrackAdBehavior behavior, eAdsTag tag, string extra)
    {
        // Every ad event goes out as "gt_ad" with the behavior and tag written by their enum
        // names.
        Track("gt_ad", new Dictionary<string, object> { { "behavior", behavior.ToString() }, { "tag", tag.ToString() }, { "extra", extra } });
    }
    //------------------------------------------------------------
    public static void TrackGetEqu(ShopData.ItemType type, string key, QualityTemplate quality, string method)
    {
        var dictionary = new Dictionary<string, object>();
        dictionary["type"] = "get";
        dictionary["equ_id"] = key;
        dictionary["equ_position"] = type.ToString();
        dictionary["equ_qua"] = quality.level;
        dictionary["method"] = method;
        Track("gt_equ_get", dictionary);
    }
    //------------------------------------------------------------
    public static int gem
    {
        // Stored under "gem" with a default of 0. Each write saves right away, so gem += n reads,
        // adds and saves in one go.
        get { return PlayerPrefs.GetInt("gem", 0); }
        set { PlayerPrefs.SetInt("gem", value); PlayerPrefs.Save(); }
    }
    //------------------------------------------------------------
    public static float sensitivityValue
    {
        // Defaults to 1 when no value has been saved.
        get { return PlayerPrefs.GetFloat("sensitivity", 1); }
        set { PlayerPrefs.SetFloat("sensitivity", value); PlayerPrefs.Save(); }
    }
    //------------------------------------------------------------
    public static long nowTime
    {
        get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
    }
    //------------------------------------------------------------
    public static long nextDay00Time
    {
        // DateTime.Today is local time, so this gives tomorrow's local midnight. Subtracting
        // nowTime gives the seconds left until then.
        get { return new DateTimeOffset(DateTime.Today.AddDays(1)).ToUnixTimeSeconds(); }
    }
}

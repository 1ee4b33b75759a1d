// Stand-in for the maker's SDK application classes (ads, billing, sign-in are not rebuilt; calls are logged).
using System;
using System.Collections.Generic;
using UnityEngine;

public class YHApplication : MonoBehaviour
{
    public enum Channel { other, ios_appstore, ios_jrtt, android_jrtt }
    public enum AdsType { YH_APPLOVING_ADS, YH_LIGHTGAME_ADS }
    public enum AntiAddictionPolicy { Adult, NotAdult, Unverified }
    public enum TapticImpactType { Light, Medium }
    public class AntiAddictionModel { public AntiAddictionPolicy antiAddictionPolicy; }
    public class RealNameVerifiedModel { public bool isRealNameVerified; }
    public class IapProduct { public string price; }
}

public class YHApplicationImp : YHApplication
{
    public static bool rewardedAdWatched;
    public YHApplication.Channel channel = Enum.TryParse(Environment.GetEnvironmentVariable("YH_CHANNEL"), true, out Channel c) && Enum.IsDefined(c) ? c : Channel.other;
    public List<string> pendingNotifications = new List<string>();
    public Dictionary<string, string> nativeValues = new Dictionary<string, string>();
    public Dictionary<string, IapProduct> IapProdcutsMap = new Dictionary<string, IapProduct>();
    public event Action<string, string> onIapRestored;
    public event Action<AntiAddictionModel> onAntiAddictionNotified;

    protected virtual void Awake() { DontDestroyOnLoad(gameObject); }

    public void Login() { Debug.Log("[SDK] Login"); }
    public void RegisterLocalNotification() { Debug.Log("[SDK] RegisterLocalNotification"); }
    public void ClearAllLocalNotifications() { Debug.Log("[SDK] ClearAllLocalNotifications"); pendingNotifications.Clear(); }
    public void AddCommonLocalNotifications(string a, string b, string c)
    {
        Debug.Log("[SDK] AddCommonLocalNotifications " + a + " | " + b + " | " + c);
        pendingNotifications.AddRange(new[] { a, b, c });
    }
    public void SetKeyValue2NativeCode(string k, string v) { Debug.Log("[SDK] SetKeyValue2NativeCode " + k + "=" + v); nativeValues[k] = v; }
    public void TapticImpact(TapticImpactType type) { Debug.Log("[SDK] TapticImpact " + type); }
    public void ManuallyInitializeAds(AdsType type) { Debug.Log("[SDK] ManuallyInitializeAds " + type); }
    public void ShowBanner() { Debug.Log("[SDK] ShowBanner"); }
    public void TrackEvent(string name, Dictionary<string, object> fields)
    {
        List<string> parts = new List<string>();
        if (fields != null) foreach (KeyValuePair<string, object> kv in fields) parts.Add(kv.Key + "=" + kv.Value);
        Debug.Log("[SDK] TrackEvent " + name + " " + string.Join(", ", parts));
    }
    public void ShowRewardedAd(string tag, Action<bool> onDone)
    {
        Debug.Log("[SDK] ShowRewardedAd " + tag + " watched=" + rewardedAdWatched);
        onDone?.Invoke(rewardedAdWatched);
    }
    public void RestoreIapForTest(string product, string receipt)
    {
        Debug.Log("[SDK] RestoreIap " + product);
        onIapRestored?.Invoke(product, receipt);
    }
    public void RegisterAntiAddictionService()
    {
        Debug.Log("[SDK] RegisterAntiAddictionService");
        onAntiAddictionNotified?.Invoke(new AntiAddictionModel { antiAddictionPolicy = AntiAddictionPolicy.Unverified });
    }
    public void GetRealNameVerifiedInfo(Action<RealNameVerifiedModel> cb)
    {
        Debug.Log("[SDK] GetRealNameVerifiedInfo");
        cb?.Invoke(new RealNameVerifiedModel { isRealNameVerified = false });
    }
}

// Stand-in for the maker's 2D sound framework SampleSound2D (logs the clip it would play).
using UnityEngine;

public static class SampleSound2D
{
    public delegate void Key2Audio(string key, out string clipResName, out bool isLoop, out float delay, out float volume);
    public delegate void Key2AudioNoParam(string key, out string clipResName);

    public static Key2Audio OnKey2Audio;
    public static Key2AudioNoParam OnKey2AudioNoParam;
    public static string backgroundKey { get; private set; }

    public static void PlayBackground(string key)
    {
        if (key == backgroundKey) return;
        string clip = key; bool loop = true; float delay = 0f, volume = 1f;
        if (OnKey2Audio != null) OnKey2Audio(key, out clip, out loop, out delay, out volume);
        backgroundKey = key;
        Debug.Log("[Sound] music " + clip + " loop=" + loop + " volume=" + volume);
    }

    public static void PlayEffect(string key)
    {
        string clip = key;
        if (OnKey2AudioNoParam != null) OnKey2AudioNoParam(key, out clip);
        Debug.Log("[Sound] effect " + clip);
    }
}

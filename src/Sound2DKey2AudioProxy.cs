/// <summary>
/// Resolves a sound key through SoundTemplate.Tem and copies the template's clip path, loop flag,
/// delay and volume into out parameters.
/// </summary>
public class Sound2DKey2AudioProxy {
    public static void OnKey2Audio(string key, out string clipResName,
                        out bool isLoop,
                        out float delay,
                        out float volume) {
        SoundTemplate tb = SoundTemplate.Tem(key);
        clipResName = tb.ClipPath;
        isLoop = tb.IsLoop;
        delay = tb.Delay;
        volume = tb.volume;
    }

    /// <summary>
    /// Does the same lookup but returns only the clip path.
    /// </summary>
    public static void OnKey2AudioNoParam(string key, out string clipResName) {
        clipResName = SoundTemplate.Tem(key).ClipPath;
    }
}

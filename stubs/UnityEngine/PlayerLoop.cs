// Stand-in for the Unity engine's player loop, Time, Application and PlayerPrefs (written from the callers, not the engine's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
namespace UnityEngine;

public static class PlayerLoop
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> live = new();
    internal static readonly List<Coroutine> coroutines = new();
    static readonly List<(Object o, float t)> doomed = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();
    internal static string pendingScene;
    internal static int physicsSteps;
    public static bool inFrame { get; private set; }
    public static bool rethrowExceptions = true;

    public static void Frame(float seconds)
    {
        inFrame = true;
        try
        {
            Time.Advance(seconds);
            if (Time.deltaTime > 0) { Physics.Step(Time.deltaTime); physicsSteps++; RunCoroutines(true); }
            foreach (var b in Scripts()) if (!b.started) { b.started = true; b.Msg("Start"); }
            foreach (var b in Scripts()) if (b.started) b.Msg("Update");
            RunCoroutines(false);
            foreach (var b in Scripts()) if (b.started) b.Msg("LateUpdate");
            foreach (var a in live.OfType<Animator>().ToArray()) if (a.isActiveAndEnabled) a.Tick();
            for (int i = 0; i < doomed.Count; i++)
                if (doomed[i].t <= Time.time) { var o = doomed[i].o; doomed.RemoveAt(i--); o.Kill(); }
            if (pendingScene != null)
            {
                var n = pendingScene; pendingScene = null;
                SceneManagement.SceneManager.Load(n);
            }
        }
        finally { inFrame = false; }
    }

    public static void Reset()
    {
        foreach (var g in objects) { foreach (var c in g.comps) c.destroyed = true; g.destroyed = true; }
        objects.Clear(); live.Clear(); coroutines.Clear(); doomed.Clear();
        pendingScene = null; inFrame = false;
        Time.Reset(); Physics.pairs.Clear(); Shader.Reset(); Resources.cache.Clear(); PlayerPrefs.Forget();
        RenderSettings.fogColor = Color.gray; RenderSettings.skybox = null;
        SceneManagement.SceneManager.active = "";
    }

    public static void Broadcast(string message, object arg = null) { foreach (var b in Scripts()) b.Msg(message, arg); }

    // Snapshot of the scripts taken once; each is checked again when its turn comes.
    static IEnumerable<MonoBehaviour> Scripts() => live.OfType<MonoBehaviour>().ToArray().Where(b => b.enabled && b.InScene);

    internal static void Send(Component c, string m, object arg)
    {
        var t = c.GetType();
        if (!methods.TryGetValue((t, m), out var mi))
        {
            const BindingFlags B = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var k = t; k != null && mi == null && k != typeof(MonoBehaviour); k = k.BaseType)
                mi = k.GetMethods(B).FirstOrDefault(x => x.Name == m && x.GetParameters().Length <= 1);
            methods[(t, m)] = mi;
        }
        if (mi == null) return;
        try
        {
            var r = mi.Invoke(c, mi.GetParameters().Length == 0 ? null : new[] { arg });
            if (r is IEnumerator co) ((MonoBehaviour)c).StartCoroutine(co);
        }
        catch (TargetInvocationException x) { Fail(x.InnerException); }
    }

    internal static void Fail(Exception e)
    {
        if (rethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        Debug.LogException(e);
    }

    internal static void Schedule(Object o, float t) => doomed.Add((o, Time.time + t));

    internal static void Enter(List<GameObject> roots)
    {
        foreach (var g in roots) Mark(g);
        foreach (var g in roots) if (g.activeInHierarchy) Activate(g);
    }
    static void Mark(GameObject g)
    {
        if (g.inScene) return;
        g.inScene = true; objects.Add(g); live.AddRange(g.comps);
        foreach (var t in g.transform.children) Mark(t.gameObject);
    }
    internal static void Changed(GameObject g, bool was)
    {
        if (!g.inScene || g.destroyed || was == g.activeInHierarchy) return;
        if (was) Deactivate(g); else Activate(g);
    }
    static void Activate(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) { if (g.destroyed || !g.activeInHierarchy) return; if (!c.destroyed) c.Wake(); }
        foreach (var t in g.transform.children.ToArray()) if (t.gameObject.activeSelf && g.activeInHierarchy) Activate(t.gameObject);
    }
    static void Deactivate(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) c.Sleep(true);
        foreach (var t in g.transform.children.ToArray()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
    }

    internal static void Step(Coroutine c)
    {
        while (!c.done)
        {
            var e = c.stack.Peek();
            bool more;
            try { more = e.MoveNext(); }
            catch (Exception x) { c.done = true; Fail(x); return; }
            if (!more) { c.stack.Pop(); c.done = c.stack.Count == 0; continue; }
            int f = Time.frameCount, s = physicsSteps;
            c.fixedStep = e.Current is WaitForFixedUpdate;
            switch (e.Current)
            {
                case IEnumerator n: c.stack.Push(n); continue;
                case WaitForSeconds w: float end = Time.time + w.s; c.ready = () => Time.frameCount > f && Time.time >= end; break;
                case WaitForFixedUpdate: c.ready = () => physicsSteps > s; break;
                case Coroutine o: c.ready = () => o.done; break;
                case CustomYieldInstruction y: c.ready = () => !y.keepWaiting; break;
                case AsyncOperation a: c.ready = () => a.isDone; break;
                default: c.ready = () => Time.frameCount > f; break;
            }
            return;
        }
    }
    static void RunCoroutines(bool fixedStep)
    {
        foreach (var c in coroutines.ToArray())
            if (!c.done && !c.owner.InScene) c.done = true;
            else if (!c.done && c.fixedStep == fixedStep && c.ready()) Step(c);
        coroutines.RemoveAll(c => c.done);
    }
}

public static class Time
{
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; private set; }
    internal static void Advance(float s) { unscaledDeltaTime = s; deltaTime = s * timeScale; time += deltaTime; unscaledTime += s; frameCount++; }
    internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
}

public enum SystemLanguage { Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Thai, Turkish, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

public static class Application
{
    public static int targetFrameRate { get; set; } = -1;
    public static bool isPlaying => true;
    public static string persistentDataPath =>
        Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string p && p != "" ? p : Path.Combine(AppContext.BaseDirectory, "persistent");
    static SystemLanguage? sLang;
    public static SystemLanguage systemLanguage { get => sLang ??= Language(); set => sLang = value; }
    static SystemLanguage Language()
    {
        var v = new[] { "LANGUAGE", "LC_ALL", "LANG" }.Select(Environment.GetEnvironmentVariable).FirstOrDefault(s => !string.IsNullOrEmpty(s));
        if (v == null) return SystemLanguage.English;
        v = v.Split(':')[0].Split('.')[0].Replace('-', '_').ToLowerInvariant();
        if (v.StartsWith("zh"))
            return new[] { "tw", "hk", "mo", "hant" }.Any(v.Contains) ? SystemLanguage.ChineseTraditional : v.Length > 2 ? SystemLanguage.ChineseSimplified : SystemLanguage.Chinese;
        var hit = "c:English posix:English en:English fr:French de:German es:Spanish ru:Russian ja:Japanese ko:Korean it:Italian pt:Portuguese nl:Dutch ar:Arabic th:Thai tr:Turkish vi:Vietnamese pl:Polish"
            .Split(' ').FirstOrDefault(x => x.StartsWith(v.Split('_')[0] + ":"));
        return hit == null ? SystemLanguage.English : Enum.Parse<SystemLanguage>(hit.Split(':')[1]);
    }
}

public static class Screen
{
    public static int width { get; set; } = 720;
    public static int height { get; set; } = 1280;
}

public static class Input { public static bool multiTouchEnabled { get; set; } = true; }

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress => isDone ? 1 : 0;
}

public static class PlayerPrefs
{
    static Dictionary<string, object> sData;
    static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
    static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    static Dictionary<string, object> D
    {
        get
        {
            if (sData != null) return sData;
            sData = new();
            if (File.Exists(FilePath))
                foreach (var kv in System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                    sData[kv.Key] = kv.Value[0] == "i" ? (object)int.Parse(kv.Value[1], Inv) : kv.Value[0] == "f" ? (object)float.Parse(kv.Value[1], Inv) : kv.Value[1];
            return sData;
        }
    }
    internal static void Forget() => sData = null;
    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(D.ToDictionary(kv => kv.Key,
            kv => new[] { kv.Value is int ? "i" : kv.Value is float ? "f" : "s", Convert.ToString(kv.Value, Inv) })));
    }
    static T Get<T>(string k, T def) => D.TryGetValue(k, out var v) && v is T t ? t : def;
    public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    public static void SetInt(string key, int value) => D[key] = value;
    public static void SetFloat(string key, float value) => D[key] = value;
    public static void SetString(string key, string value) => D[key] = value ?? "";
    public static bool HasKey(string key) => D.ContainsKey(key);
    public static void DeleteKey(string key) => D.Remove(key);
    public static void DeleteAll() { D.Clear(); Save(); }
}

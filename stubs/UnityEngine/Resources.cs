// Stand-in for the Unity engine's Resources, placeholder prefabs, assets and WWW (written from the callers, not the engine's code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine;

internal sealed record PrefabDesc(string name, List<(string path, List<string[]> items)> nodes);

public static class Resources
{
    internal static readonly Dictionary<string, Object> cache = new();
    static Dictionary<string, Type> sTypes;
    static int sAsmCount;
    static bool sLoadedAll;
    static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path) => Load(path, typeof(Object));
    public static Object Load(string path, Type type)
    {
        var key = type.FullName + ":" + path;
        if (!cache.TryGetValue(key, out var o) || !o) cache[key] = o = Read(path, type);
        return o;
    }
    public static AsyncOperation UnloadUnusedAssets() => new() { isDone = true };

    static Object Read(string path, Type t)
    {
        if (typeof(Component).IsAssignableFrom(t)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(t);
        var b = Path.Combine(Root, path);
        string F(string ext) => File.Exists(b + ext) ? b + ext : null;
        bool Is(Type x) => t.IsAssignableFrom(x);
        Object o = null;
        if (Is(typeof(GameObject)) && ReadPrefab(path) is PrefabDesc d) return Build(d, false)[0];
        if (Is(typeof(TextAsset)) && (F(".txt") ?? F(".json")) is string f) o = new TextAsset(File.ReadAllText(f));
        else if (Is(typeof(Texture2D)) && F(".ppm") is string p) o = Texture2D.ReadPpm(File.ReadAllText(p));
        else if (Is(typeof(U2D.SpriteAtlas)) && F(".spriteatlas") is string s) o = new U2D.SpriteAtlas(File.ReadAllLines(s));
        else if (Directory.Exists(Path.GetDirectoryName(b)) && Directory.GetFiles(Path.GetDirectoryName(b), Path.GetFileName(b) + ".*").FirstOrDefault() is string any)
        {
            if (t == typeof(Object)) t = Path.GetExtension(any) == ".mat" ? typeof(Material) : typeof(AudioClip);
            o = Is(typeof(Texture2D)) ? new Texture2D(1, 1) : !t.IsAbstract && !Is(typeof(GameObject)) ? (Object)Activator.CreateInstance(t, true) : null;
        }
        if (o != null) o.name = Path.GetFileName(path);
        return t.IsInstanceOfType(o) ? o : null;
    }

    internal static PrefabDesc ReadPrefab(string path)
    {
        var f = Path.Combine(Root, path + ".prefab");
        if (!File.Exists(f)) return null;
        var d = new PrefabDesc(Path.GetFileName(path), new());
        foreach (var l in File.ReadAllLines(f).Select(x => x.Trim()).Where(x => x != "" && x[0] != '#'))
        {
            var fs = l.Split('|').Select(x => x.Trim()).Where(x => x != "").ToArray();
            d.nodes.Add((fs[0], fs.Skip(1).Select(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList()));
        }
        return d;
    }

    internal static List<GameObject> Build(PrefabDesc d, bool scene)
    {
        var map = new Dictionary<string, GameObject>();
        var roots = new List<GameObject>();
        if (!scene && !d.nodes.Any(n => n.path == ".")) roots.Add(map["."] = new GameObject(d.name, false));
        foreach (var (path, items) in d.nodes)
        {
            int i = path.LastIndexOf('/');
            var g = new GameObject(path == "." ? d.name : path.Substring(i + 1), items.Any(c => c[0] == "RectTransform"));
            var pp = path == "." ? null : i >= 0 ? path.Substring(0, i) : scene ? null : ".";
            if (pp != null && map.TryGetValue(pp, out var parent)) g.transform.SetParent(parent.transform, false);
            else
            {
                if (pp != null) Debug.LogWarning($"Prefab {d.name}: no parent line for '{path}'");
                roots.Add(g);
            }
            map[path] = g;
            foreach (var it in items)
            {
                Component c = null;
                if (it[0] == "inactive" || it[0].Contains('=')) Set(g, it[0], d.name);
                else if (FindType(it[0]) is Type type) c = g.AddRaw(type);
                else Debug.LogWarning($"Prefab {d.name}: unknown component '{it[0]}'");
                if (c != null) foreach (var s in it.Skip(1)) Set(c, s, d.name);
            }
        }
        if (!scene) roots[0].prefab = d;
        return roots;
    }

    static readonly Dictionary<string, string> sAlias = new()
    {
        ["disabled"] = "enabled=false", ["trigger"] = "isTrigger=true", ["kinematic"] = "isKinematic=true", ["inactive"] = "activeSelf=false",
        ["pos"] = "localPosition", ["rot"] = "localEulerAngles", ["scale"] = "localScale"
    };
    // A setting is key=value (or a bare flag) written into a field or property of the component, or of the object and its Transform.
    static void Set(object o, string s, string file)
    {
        int e = s.IndexOf('=');
        string k = e < 0 ? s : s.Substring(0, e), v = e < 0 ? "true" : s.Substring(e + 1);
        if (sAlias.TryGetValue(k, out var a)) { if (a.Contains('=')) (k, v) = (a.Split('=')[0], a.Split('=')[1]); else k = a; }
        if (o is GameObject g && k.StartsWith("local")) o = g.transform;
        const BindingFlags B = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            if (t.GetProperty(k, B) is PropertyInfo p && p.CanWrite) { p.SetValue(o, Conv(v, p.PropertyType)); return; }
            if (t.GetField(k, B) is FieldInfo f) { f.SetValue(o, Conv(v, f.FieldType)); return; }
        }
        Debug.LogWarning($"Prefab {file}: {o.GetType().Name} has no setting '{k}'");
    }
    static object Conv(string v, Type t)
    {
        if (t != typeof(Vector3) && t != typeof(Vector2)) return t.IsEnum ? Enum.Parse(t, v, true) : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        var p = v.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).Concat(new float[3]).ToArray();
        return t == typeof(Vector2) ? new Vector2(p[0], p[1]) : new Vector3(p[0], p[1], p[2]);
    }

    static Type FindType(string n)
    {
        for (int pass = 0; pass < 2; pass++)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (sTypes == null || asms.Length != sAsmCount)
            {
                sAsmCount = asms.Length;
                sTypes = new();
                foreach (var a in asms)
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in ts.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
                    { sTypes.TryAdd(t.Name, t); sTypes.TryAdd(t.FullName, t); }
                }
            }
            if (sTypes.TryGetValue(n, out var r) || sLoadedAll) return r;
            sLoadedAll = true;
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                try { Assembly.LoadFrom(f); } catch { }
        }
        return null;
    }
}

public class TextAsset : Object
{
    public TextAsset() : this("") { }
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
    public override string ToString() => text;
}

public class Texture : Object { public int width { get; protected set; } public int height { get; protected set; } }

public class Texture2D : Texture
{
    readonly Color[] px;
    public Texture2D(int width, int height) { this.width = width; this.height = height; px = Enumerable.Repeat(Color.white, width * height).ToArray(); }
    internal static Texture2D ReadPpm(string text)
    {
        var k = Regex.Replace(text, "#[^\n]*", " ").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (k[0] != "P3") { Debug.LogError("Not a plain (P3) PPM texture"); return null; }
        var n = k.Skip(1).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        int w = (int)n[0], h = (int)n[1];
        var t = new Texture2D(w, h);
        for (int i = 0; i < w * h && 5 + i * 3 < n.Length; i++)
            t.px[(h - 1 - i / w) * w + i % w] = new Color(n[3 + i * 3] / n[2], n[4 + i * 3] / n[2], n[5 + i * 3] / n[2]);
        return t;
    }
    public Color GetPixel(int x, int y) => px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
    public Color GetPixelBilinear(float u, float v)
    {
        float x = Mathf.Clamp01(u) * width - 0.5f, y = Mathf.Clamp01(v) * height - 0.5f;
        int i = Mathf.FloorToInt(x), j = Mathf.FloorToInt(y);
        return Color.Lerp(Color.Lerp(GetPixel(i, j), GetPixel(i + 1, j), x - i), Color.Lerp(GetPixel(i, j + 1), GetPixel(i + 1, j + 1), x - i), y - j);
    }
}

public class Sprite : Object { }
public class AudioClip : Object { }

public class WWW : CustomYieldInstruction, IDisposable
{
    static readonly HttpClient sHttp = new() { Timeout = TimeSpan.FromSeconds(20) };
    volatile bool mDone;
    public string text { get; private set; }
    public string error { get; private set; }
    public bool isDone => mDone;
    public override bool keepWaiting => !mDone;
    public WWW(string url) => Task.Run(async () =>
    {
        try
        {
            var r = await sHttp.GetAsync(url);
            text = await r.Content.ReadAsStringAsync();
            if (!r.IsSuccessStatusCode) error = $"{(int)r.StatusCode} {r.ReasonPhrase}";
        }
        catch (Exception e) { error = e.Message; }
        mDone = true;
    });
    public void Dispose() { }
}

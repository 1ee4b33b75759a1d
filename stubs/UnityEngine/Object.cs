// Stand-in for the Unity engine's object model, coroutines, attributes and Debug (written from the callers, not the engine's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    static int sNextId;
    internal bool destroyed;
    int id = ++sNextId;
    string mName = "";
    public virtual string name { get => mName; set => mName = value; }
    internal int GetInstanceID() => id;
    static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
    public override int GetHashCode() => id;
    public override string ToString() => $"{name} ({GetType().FullName})";
    internal virtual Object Clone() { var o = (Object)MemberwiseClone(); o.id = ++sNextId; return o; }
    internal virtual void Kill() { destroyed = true; }

    public static void Destroy(Object o, float t = 0) { if (o) PlayerLoop.Schedule(o, t); }
    public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false) { if (o) o.Kill(); }
    /// <summary>
    /// Given a child, this silently marks its root, whereas Unity logs a warning that
    /// DontDestroyOnLoad works only for root objects.
    /// </summary>
    public static void DontDestroyOnLoad(Object o) { var g = o as GameObject ?? (o as Component)?.gameObject; if (g) g.transform.root.gameObject.keep = true; }
    public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, false, null, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent, false, null, default);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Copy(original, parent, worldPositionStays, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copy(original, null, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Copy(original, parent, true, position, rotation);
    static Object Copy(Object o, Transform parent, bool world, Vector3? pos, Quaternion rot)
    {
        if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = o as GameObject ?? (o as Component)?.gameObject;
        if (src == null) return o.Clone();
        var g = src.CloneTree();
        g.name = src.name + "(Clone)";
        Transform t = g.transform, st = src.transform;
        if (parent == null || world) { t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale; }
        if (pos != null) { t.localPosition = pos.Value; t.localRotation = rot; }
        if (parent != null) t.SetParent(parent, world);
        PlayerLoop.Enter(new() { g });
        return o is Component c ? g.GetComponent(c.GetType()) : g;
    }
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new();
    internal bool inScene, keep;
    internal PrefabDesc prefab;
    public Transform transform { get; internal set; }
    public GameObject gameObject => this;
    /// <summary>
    /// Any int is stored as the layer here, while Unity logs an error for a layer outside 0 to 31.
    /// </summary>
    public int layer { get; set; }
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components) : this(name, false)
    {
        PlayerLoop.Enter(new() { this });
        foreach (var t in components) AddComponent(t);
    }
    internal GameObject(string name, bool rect) { this.name = name; comps.Add(transform = rect ? new RectTransform() : new Transform()); transform.gameObject = this; }
    public void SetActive(bool v) { bool was = activeInHierarchy; activeSelf = v; PlayerLoop.Changed(this, was); }
    internal Component AddRaw(Type t)
    {
        if (typeof(Transform).IsAssignableFrom(t)) return transform;
        var c = (Component)Activator.CreateInstance(t, true);
        c.gameObject = this;
        comps.Add(c);
        return c;
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type t)
    {
        foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var q in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                if (q != null && !q.IsAbstract && GetComponent(q) == null) AddComponent(q);
        var c = AddRaw(t);
        if (inScene && !PlayerLoop.live.Contains(c)) { PlayerLoop.live.Add(c); if (activeInHierarchy) c.Wake(); }
        return c;
    }
    public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
    public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();
    IEnumerable<GameObject> Tree(bool inc) => inc || activeInHierarchy ? transform.children.SelectMany(c => c.gameObject.Tree(inc)).Prepend(this) : new GameObject[0];
    public T GetComponentInParent<T>() { for (var t = transform; t != null; t = t.parent) if (t.GetComponent<T>() is T c) return c; return default; }
    public void SendMessage(string methodName, object value = null) { foreach (var c in comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) c.Msg(methodName, value); }
    public static GameObject Find(string name)
    {
        var p = name.Trim('/').Split('/', 2);
        return PlayerLoop.objects.Where(g => g.name == p[0]).Select(g => p.Length == 1 ? g.transform : g.transform.Find(p[1]))
            .FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
    }
    internal GameObject CloneTree()
    {
        if (prefab != null) return Resources.Build(prefab, false)[0];
        var g = new GameObject(name, transform is RectTransform) { layer = layer, activeSelf = activeSelf };
        Transform t = g.transform, s = transform;
        (t.localPosition, t.localRotation, t.localScale) = (s.localPosition, s.localRotation, s.localScale);
        foreach (var c in comps.Skip(1)) g.AddRaw(c.GetType());
        foreach (var ch in s.children) ch.gameObject.CloneTree().transform.SetParent(t, false);
        return g;
    }
    internal override void Kill()
    {
        if (destroyed) return;
        foreach (var c in comps.ToArray()) if (!(c is Transform)) c.Kill();
        foreach (var ch in transform.children.ToArray()) ch.gameObject.Kill();
        transform.Detach();
        destroyed = transform.destroyed = true;
        PlayerLoop.objects.Remove(this);
        PlayerLoop.live.Remove(transform);
    }
}

public class Component : Object
{
    internal bool awoken;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject?.transform;
    public override string name { get => gameObject?.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type t) => gameObject.GetComponent(t);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    internal virtual void Msg(string m, object arg = null) { }
    internal virtual void Wake() { awoken = true; }
    internal virtual void Sleep(bool deactivate) { }
    internal override void Kill()
    {
        // Destroying a Transform does nothing here and logs nothing, whereas Unity logs an error
        // saying a Transform component can't be destroyed.
        if (destroyed || this is Transform) return;
        Sleep(true);
        if (awoken) Msg("OnDestroy");
        gameObject?.comps.Remove(this); PlayerLoop.live.Remove(this); destroyed = true;
    }
}

public class Behaviour : Component
{
    bool mEnabled = true;
    internal bool onEnabled;
    internal bool InScene => !destroyed && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy;
    public bool isActiveAndEnabled => mEnabled && InScene;
    public bool enabled
    {
        get => mEnabled;
        set { if (mEnabled == value) return; mEnabled = value; if (!value) Sleep(false); else if (InScene) Wake(); }
    }
    internal override void Wake()
    {
        if (!awoken) { awoken = true; Msg("Awake"); }
        if (mEnabled && !onEnabled && InScene) { onEnabled = true; Msg("OnEnable"); }
    }
    internal override void Sleep(bool deactivate) { if (onEnabled) { onEnabled = false; Msg("OnDisable"); } }
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    internal override void Msg(string m, object arg = null) => PlayerLoop.Send(this, m, arg);
    internal override void Sleep(bool deactivate) { base.Sleep(deactivate); if (deactivate) StopAllCoroutines(); }
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!InScene) { Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!"); return null; }
        var c = new Coroutine { owner = this, root = routine };
        c.stack.Push(routine);
        PlayerLoop.coroutines.Add(c);
        PlayerLoop.Step(c);
        return c;
    }
    public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
    public void StopCoroutine(IEnumerator routine) { foreach (var c in PlayerLoop.coroutines) if (c.root == routine) c.done = true; }
    public void StopAllCoroutines() { foreach (var c in PlayerLoop.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true; }
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
public sealed class WaitForFixedUpdate : YieldInstruction { }
public abstract class CustomYieldInstruction { public abstract bool keepWaiting { get; } }
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator root;
    internal readonly Stack<IEnumerator> stack = new();
    internal bool done, fixedStep;
    internal Func<bool> ready;
}

public sealed class HideInInspector : Attribute { }
public sealed class SerializeField : Attribute { }
public sealed class ExecuteInEditMode : Attribute { }
/// <summary>
/// AddComponent here never checks this attribute, so a second copy gets added, whereas Unity
/// refuses, logs an error and returns null.
/// </summary>
public sealed class DisallowMultipleComponent : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent(Type t0, Type t1 = null, Type t2 = null) : Attribute { public Type m_Type0 = t0, m_Type1 = t1, m_Type2 = t2; }
public class PropertyAttribute : Attribute { }
public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }

public static class Debug
{
    /// <summary>
    /// Messages go to standard output with a level prefix here, rather than to Unity's console and
    /// log file.
    /// </summary>
    public static void Log(object message) => Write("", message);
    public static void LogWarning(object message) => Write("[Warning] ", message);
    public static void LogError(object message) => Write("[Error] ", message);
    public static void LogException(Exception e) => Write("[Exception] ", e);
    static void Write(string prefix, object m) => Console.Out.WriteLine(prefix + (m ?? "Null"));
}

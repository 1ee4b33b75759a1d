// Stand-in for the Unity engine's renderers, materials, shader globals, camera, canvas and Animator (written from the callers, not the engine's code).
using System.Collections.Generic;
namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled = true;
    Material mShared, mInstance;
    public Material sharedMaterial { get => mInstance ?? mShared; set { mShared = value; mInstance = null; } }
    public Material material { get => mInstance ??= mShared != null ? new Material(mShared) : new Material((Shader)null); set => mInstance = value; }
}
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }

public class Material : Object
{
    internal Material() { }
    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) { shader = source.shader; name = source.name; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; color = source.color; }
    internal override Object Clone() => new Material(this);
    public Shader shader { get; set; }
    public Texture mainTexture { get; set; }
    public Vector2 mainTextureOffset { get; set; }
    public Color color { get; set; } = Color.white;
}

public class Shader : Object
{
    static readonly Dictionary<string, int> ids = new();
    static readonly Dictionary<int, object> globals = new();
    static readonly HashSet<string> keywords = new();
    internal static void Reset() { globals.Clear(); keywords.Clear(); }
    public static int PropertyToID(string name) => ids.TryGetValue(name, out var i) ? i : ids[name] = ids.Count + 1;
    public static void SetGlobalFloat(string n, float v) => globals[PropertyToID(n)] = v;
    public static void SetGlobalFloat(int id, float v) => globals[id] = v;
    public static float GetGlobalFloat(string n) => GetGlobalFloat(PropertyToID(n));
    public static float GetGlobalFloat(int id) => globals.GetValueOrDefault(id) is float f ? f : 0;
    public static void SetGlobalVector(string n, Vector4 v) => globals[PropertyToID(n)] = v;
    public static Vector4 GetGlobalVector(string n) => globals.GetValueOrDefault(PropertyToID(n)) is Vector4 v ? v : default;
    public static void SetGlobalColor(string n, Color v) => SetGlobalVector(n, v);
    public static void EnableKeyword(string k) => keywords.Add(k);
    public static void DisableKeyword(string k) => keywords.Remove(k);
    public static bool IsKeywordEnabled(string k) => keywords.Contains(k);
}

public static class RenderSettings
{
    public static Color fogColor { get; set; } = Color.gray;
    public static Material skybox { get; set; }
    public static bool fog { get; set; }
}

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5, fieldOfView = 60;
    public float aspect => (float)Screen.width / Screen.height;
    public static Camera main
    {
        get
        {
            foreach (var g in PlayerLoop.objects)
                if (g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
            return null;
        }
    }
    public Vector3 ViewportToWorldPoint(Vector3 v)
    {
        float hh = orthographic ? orthographicSize : v.z * System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), hw = hh * aspect;
        var t = transform;
        return t.position + t.right * ((v.x - 0.5f) * 2 * hw) + t.up * ((v.y - 0.5f) * 2 * hh) + t.forward * v.z;
    }
}

public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
public class Canvas : Behaviour
{
    Camera mCamera;
    public RenderMode renderMode;
    public Camera worldCamera { get => mCamera ? mCamera : Camera.main; set => mCamera = value; }
}
public class CanvasGroup : Behaviour { public float alpha = 1; }

public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
public struct AnimatorStateInfo
{
    internal string state;
    public int fullPathHash;
    public bool IsName(string n) => n == state || n == "Base Layer." + state;
}

public class Animator : Behaviour
{
    internal string entry = "idle";
    internal float rootMotionSpeed;
    string mState;
    float mSince, mFadeEnd = float.NegativeInfinity;
    readonly Dictionary<int, object> values = new();
    readonly Dictionary<AvatarIKGoal, (Vector3 pos, float weight)> ik = new();
    public bool applyRootMotion;
    public Vector3 lookAtPosition { get; private set; }
    public float[] lookAtWeights { get; private set; } = new float[5];
    public static int StringToHash(string s) { uint h = 2166136261; foreach (char c in s) h = (h ^ c) * 16777619; return (int)h; }
    public void SetFloat(string n, float v) => values[StringToHash(n)] = v;
    public void SetFloat(int id, float v) => values[id] = v;
    public void SetFloat(string n, float v, float dampTime, float deltaTime) => SetFloat(StringToHash(n), v, dampTime, deltaTime);
    public void SetFloat(int id, float v, float dampTime, float deltaTime) { float c = GetFloat(id); values[id] = dampTime <= 0 ? v : c + (v - c) * Mathf.Clamp01(deltaTime / dampTime); }
    public float GetFloat(string n) => GetFloat(StringToHash(n));
    public float GetFloat(int id) => values.GetValueOrDefault(id) is float f ? f : 0;
    public void SetBool(string n, bool v) => values[StringToHash(n)] = v;
    public void SetBool(int id, bool v) => values[id] = v;
    public bool GetBool(string n) => GetBool(StringToHash(n));
    public bool GetBool(int id) => values.GetValueOrDefault(id) is true;
    public void SetTrigger(string n) => SetBool(n, true);
    public void Play(string stateName, int layer = -1, float normalizedTime = 0) { mState = stateName; mSince = Time.time; mFadeEnd = float.NegativeInfinity; }
    public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0) { Play(stateName); mFadeEnd = Time.time + duration; }
    public bool IsInTransition(int layer) => Time.time < mFadeEnd;
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
    {
        var s = mState ?? entry;
        return new() { state = s, fullPathHash = StringToHash("Base Layer." + s) };
    }
    public void SetLookAtPosition(Vector3 p) => lookAtPosition = p;
    public void SetLookAtWeight(float weight, float bodyWeight = 0, float headWeight = 1, float eyesWeight = 0, float clampWeight = 0.5f) =>
        lookAtWeights = new[] { weight, bodyWeight, headWeight, eyesWeight, clampWeight };
    public void SetIKPosition(AvatarIKGoal goal, Vector3 p) => ik[goal] = (p, GetIKPositionWeight(goal));
    public Vector3 GetIKPosition(AvatarIKGoal goal) => ik.GetValueOrDefault(goal).pos;
    public void SetIKPositionWeight(AvatarIKGoal goal, float w) => ik[goal] = (GetIKPosition(goal), w);
    public float GetIKPositionWeight(AvatarIKGoal goal) => ik.GetValueOrDefault(goal).weight;
    internal void Tick()
    {
        if (mState != null && Time.time - mSince >= 1) mState = null;
        if (applyRootMotion) transform.position += transform.forward * (rootMotionSpeed * Time.deltaTime);
        foreach (var c in gameObject.comps.ToArray()) if (c is MonoBehaviour b && b.isActiveAndEnabled) b.Msg("OnAnimatorIK", 0);
    }
}

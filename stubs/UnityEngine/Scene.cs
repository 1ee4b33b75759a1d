// Stand-in for the Unity engine's scene management (written from the callers, not the engine's code).
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
}

public static class SceneManager
{
    internal static string active = "";
    public static Scene GetActiveScene() => new() { name = active };
    /// <summary>
    /// Outside a frame this loads at once, while Unity finishes LoadScene in the next frame.
    /// </summary>
    public static void LoadScene(string sceneName) { if (PlayerLoop.inFrame) PlayerLoop.pendingScene = sceneName; else Load(sceneName); }
    internal static void Load(string name)
    {
        var desc = Resources.ReadPrefab("Scenes/" + name);
        if (desc == null) { Debug.LogError($"Scene '{name}' couldn't be loaded: no Resources/Scenes/{name}.prefab"); return; }
        foreach (var g in PlayerLoop.objects.ToArray()) if (!g.destroyed && g.transform.parent == null && !g.keep) g.Kill();
        active = name;
        PlayerLoop.Enter(Resources.Build(desc, true));
    }
}

using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Puts the stand-in engine and the game's singletons back to a fresh start before each test.
public abstract class World : IDisposable
{
    protected World()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "motorace-tests"));
        Environment.SetEnvironmentVariable("YH_CHANNEL", null);
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        Clear(typeof(GameApplication), "_instance");
        Clear(typeof(ThemeManager), "sInstance");
        Clear(typeof(ShopManager), "sInstance");
        Clear(typeof(TaskManager), "_instance");
        YHApplicationImp.rewardedAdWatched = false;
        GameManager.needRealNameVerified = false;
        UnityEngine.Random.InitState(1);
    }

    public void Dispose() { PlayerLoop.Reset(); }

    static void Clear(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    // Runs frames of 1/30 s for the given game time.
    protected static void Run(float seconds)
    {
        for (int i = 0, n = Mathf.Max(1, Mathf.RoundToInt(seconds * 30)); i < n; i++) PlayerLoop.Frame(1f / 30f);
    }

    // Starts the game as the host does: the Start scene, then frames until the race scene is up.
    protected static GameScene StartRace()
    {
        SceneManager.LoadScene("Start");
        for (int i = 0; i < 300 && !UnityEngine.Object.FindObjectOfType<GameScene>(); i++) PlayerLoop.Frame(1f / 30f);
        Run(0.1f);
        return UnityEngine.Object.FindObjectOfType<GameScene>();
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected static PointerEventData Pointer(GameObject go)
    {
        return new PointerEventData { button = PointerEventData.InputButton.Left, pointerEnter = go, pointerPress = go };
    }
}

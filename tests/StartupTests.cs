/*
 * Boots the Start scene under different channels, system languages and cultures and reads what the
 * game prints to Console through Logged. The tests check the splash-to-GameScene path, ad setup
 * and real-name checks per channel (including an HTTP probe answered by a local TCP listener set
 * as the proxy), language mapping, decimal parsing under de-DE, focus notifications, the reset
 * done on GameScene load, the hop through the loading scene and sound table lookups. Private
 * statics such as sInitialized and onLanguageConvert are reached by reflection to rerun
 * configuration.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartupTests : World
{
    /// <summary>
    /// Console output is redirected to a StringWriter only while the action runs and restored in
    /// the finally even if it throws; the captured text is returned.
    /// </summary>
    internal static string Logged(Action a)
    {
        var o = Console.Out; var w = new StringWriter(); Console.SetOut(w);
        try { a(); } finally { Console.SetOut(o); }
        return w.ToString();
    }

    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void StartInitsLogsInThenSplashesIntoGameSceneThroughLoading()
    {
        Assert.Contains("[SDK] Login", Logged(() => SceneManager.LoadScene("Start")));
        // The shop singleton already exists right after the Start scene loads.
        Assert.NotNull(typeof(ShopManager).GetField("sInstance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        Assert.NotNull(GameApplication.Instance.GetComponent<TaskManager>());
        // At 1.1 s the game is still on Start; the next 0.3 s shows the banner and moves into
        // GameScene.
        Run(1.1f);
        Assert.Equal("Start", Scene);
        var log = Logged(() => Run(0.3f));
        Assert.Contains("ShowBanner", log);
        Assert.Contains("Loading scene: GameScene", log);
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void ChannelChoosesAdsRealNameAndLanguage()
    {
        // Calls ConfigManager's private language mapping delegate.
        string Convert(string s) => ((Func<string, string>)typeof(ConfigManager).GetField("onLanguageConvert", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))(s);
        var system = Application.systemLanguage;
        // A blank startup scene keeps the game on Start so the splash and dialogs can be
        // inspected.
        GameApplication.StartupScene = "";
        try
        {
            Environment.SetEnvironmentVariable("YH_CHANNEL", "ios_appstore");
            Assert.Contains("ManuallyInitializeAds YH_APPLOVING_ADS", Logged(() => SceneManager.LoadScene("Start")));
            Run(2);
            // After 2 s on ios_appstore the game is still on Start, the splash is fully visible
            // and no real-name check is needed.
            Assert.Equal(("Start", 1f, false), (Scene, UnityEngine.Object.FindObjectOfType<SplashNode>().GetComponent<CanvasGroup>().alpha, GameManager.needRealNameVerified));
            // On ios_appstore chinese maps to english while french passes through; on ios_jrtt
            // english maps to chinese; on other with a ChineseTraditional system, chinese maps to
            // chinesetraditional.
            Assert.Equal(("english", "french"), (Convert("chinese"), Convert("french")));
            GameApplication.Instance.channel = YHApplication.Channel.ios_jrtt;
            Assert.Equal("chinese", Convert("english"));
            GameApplication.Instance.channel = YHApplication.Channel.other;
            Application.systemLanguage = SystemLanguage.ChineseTraditional;
            Assert.Equal("chinesetraditional", Convert("chinese"));
            // The reset lets Start load afresh; android_jrtt skips manual ad setup, requires
            // real-name verification and shows its dialog.
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("YH_CHANNEL", "android_jrtt");
            Assert.DoesNotContain("ManuallyInitializeAds", Logged(() => SceneManager.LoadScene("Start")));
            Assert.True(GameManager.needRealNameVerified);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RealNameDialog>());
        }
        finally { GameApplication.StartupScene = "GameScene"; Application.systemLanguage = system; }
    }

    [Fact]
    public void StringsFollowTheSystemLanguageAndTheChannel()
    {
        var system = Application.systemLanguage;
        SceneManager.LoadScene("Start");
        // Sets language and channel, clears sInitialized so Initialize reloads the tables, and
        // returns the @2013 text.
        string Max(SystemLanguage language, YHApplication.Channel channel)
        {
            (Application.systemLanguage, GameApplication.Instance.channel) = (language, channel);
            typeof(ConfigManager).GetField("sInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            ConfigManager.Initialize();
            return GameManager.GetText("@2013");
        }
        // The ios_appstore channel gives the English string even with a Simplified Chinese system;
        // the finally reinitialises with the original language so later tests read normal strings.
        try { Assert.Equal(new[] { "满级", "滿級", "Max", "Max" }, new[] { Max(SystemLanguage.ChineseSimplified, 0), Max(SystemLanguage.ChineseTraditional, 0), Max(SystemLanguage.ChineseSimplified, YHApplication.Channel.ios_appstore), Max(SystemLanguage.English, 0) }); }
        finally { Application.systemLanguage = system; Max(system, 0); }
    }

    [Fact]
    public void TablesReadDecimalsAlikeUnderAGermanSystem()
    {
        var culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator; the expected values show the
        // tables still yield 0.8, 0.6 and so on.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            typeof(ConfigManager).GetField("sInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            ConfigManager.Initialize();
            Assert.Equal((0.8f, 0.6f, 0.5f, 1.8f, 3.2f, 0.2f, 0.9f), (GameManager.config.Pursuit_Range, SoundTemplate.Tem("2001").volume, WeaponTemplate.Tem("W2").attackBufferTime,
                WeaponAttributeTemplate.Tem("WA2_2").attackInterval, MotorcycleAttributeTemplate.Tem("MA1_3").mcf_horizontal_sensitivity, WeaponMotionTemplate.Tem("shoot01").attackTriggerDelay, AITemplate.Tem("A1").speedScale));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // The address test reaches this machine through HttpClient's proxy setting: answered, then refused.
    [Fact]
    public void JrttAddressTestChoosesAdsByTheRequestOutcome()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var server = new TcpListener(IPAddress.Loopback, 0); server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        // Serves a single connection: reads the request, replies 200 with body "{}" and closes.
        Task.Run(() =>
        {
            using var c = server.AcceptTcpClient(); var s = c.GetStream(); s.Read(new byte[4096]);
            s.Write("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\n{}"u8);
        });
        GameApplication.StartupScene = "";
        Environment.SetEnvironmentVariable("YH_CHANNEL", "ios_jrtt");
        var log = new StringWriter();
        // Clears the log, loads Start and polls up to 500 times, sleeping 10 ms and running a
        // frame, until ad setup is logged (about 5 s at most).
        string Start()
        {
            var o = Console.Out; log.GetStringBuilder().Clear(); Console.SetOut(log);
            try { SceneManager.LoadScene("Start"); for (int i = 0; i < 500 && !log.ToString().Contains("ManuallyInitializeAds"); i++) { Thread.Sleep(10); Run(0); } }
            finally { Console.SetOut(o); }
            return log.ToString();
        }
        try
        {
            // An answered request leads to YH_LIGHTGAME_ADS and a required real-name check.
            Assert.Contains("YH_LIGHTGAME_ADS", Start());
            Assert.True(GameManager.needRealNameVerified);
            // With the listener stopped the next request is refused, and the game falls back to
            // YH_APPLOVING_ADS.
            PlayerLoop.Reset(); server.Stop();
            Assert.Contains("YH_APPLOVING_ADS", Start());
        }
        finally { GameApplication.StartupScene = "GameScene"; }
    }

    [Fact]
    public void LosingFocusQueuesTheThreeNotificationsAndRegainingClearsThem()
    {
        SceneManager.LoadScene("Start");
        var pending = GameApplication.Instance.pendingNotifications;
        // Losing focus twice still leaves exactly three notifications, and regaining focus clears
        // them.
        PlayerLoop.Broadcast("OnApplicationFocus", false);
        PlayerLoop.Broadcast("OnApplicationFocus", false);
        Assert.Equal(new[] { GameManager.GetText("@5001"), GameManager.GetText("@5002"), GameManager.GetText("@5003") }, pending);
        PlayerLoop.Broadcast("OnApplicationFocus", true);
        Assert.Empty(pending);
    }

    [Fact]
    public void GameSceneAwakeResetsTimeCurvatureMusicAndShadows()
    {
        // Time scale and music are changed first to show that loading GameScene restores scale 1,
        // curvature -14, music 2001 and shadow strength 0.5.
        Time.timeScale = 0.2f;
        SampleSound2D.PlayBackground("1012");
        SceneManager.LoadScene("GameScene");
        Assert.Equal((1f, -14f, "2001", 0.5f), (Time.timeScale, Shader.GetGlobalFloat("_Global_WorldCurved_Y"), SampleSound2D.backgroundKey, Shader.GetGlobalFloat("_ShadowStrength")));
    }

    [Fact]
    public void GotoScenePassesThroughTheBlankLoadingScene()
    {
        SceneManager.LoadScene("Start");
        // The second argument is the scene passed through on the way to the first; it logs
        // "release resources" within 0.1 s and then arrives.
        LoadingScene.GotoScene("GameScene", "LoadingScene");
        Assert.Equal("LoadingScene", Scene);
        Assert.Contains("release resources", Logged(() => Run(0.1f)));
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void SoundHooksReadTheSoundTemplateRow()
    {
        SceneManager.LoadScene("Start");
        // The full hook gives path, loop, delay and volume for key 2001; the short one gives only
        // the path for 1012.
        SampleSound2D.OnKey2Audio("2001", out var clip, out var loop, out var delay, out var volume);
        SampleSound2D.OnKey2AudioNoParam("1012", out var effect);
        Assert.Equal(("Sounds/bgm_game", true, 0f, 0.6f, "Sounds/button"), (clip, loop, delay, volume, effect));
    }
}

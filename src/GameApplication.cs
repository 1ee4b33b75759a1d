/*
 * Starts the game from a Unity component. Awake stores the singleton and runs the base setup. It
 * then installs a language override and the sound-key lookups, starts the game managers and login,
 * and picks the ad and real-name flows by distribution channel. The splash then leads into the
 * startup scene. For one channel the real-name flow registers its notification handler before
 * asking for verification status, and the choice of ad type waits on a network request. Local
 * notifications are cleared on every focus change and scheduled again when focus is lost.
 */
using UnityEngine;

public class GameApplication : YHApplicationImp
{
    public static string StartupScene = "GameScene";
    private static GameApplication _instance;

    public static GameApplication Instance
    {
        get
        {
            // When no instance exists yet, adding the component to a fresh GameObject runs Awake,
            // which stores it in _instance.
            return GameApplication._instance ?? new GameObject().AddComponent<GameApplication>();
        }
    }

    protected override void Awake()
    {
        GameApplication._instance = this;

        base.Awake();

        // The handler maps the requested language to the one to load. The ios_jrtt channel always
        // gets chinese, and the App Store channel swaps chinese for english. Elsewhere, chinese
        // becomes "chinesetraditional" when the device is set to Traditional Chinese. Any other
        // language passes through unchanged.
        ConfigManager.onLanguageConvert += (language) =>
        {
            if (channel == YHApplication.Channel.ios_jrtt)
            {
                return "chinese";
            }
            else if (channel == YHApplication.Channel.ios_appstore)
            {
                if (language == "chinese")
                {
                    return "english";
                }
            }
            else if (language == "chinese" && Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                return Application.systemLanguage.ToString().ToLower();
            }

            return language;
        };

        Application.targetFrameRate = 60;

        SampleSound2D.OnKey2Audio = Sound2DKey2AudioProxy.OnKey2Audio;

        SampleSound2D.OnKey2AudioNoParam = Sound2DKey2AudioProxy.OnKey2AudioNoParam;

        GameManager.Init();

        gameObject.AddComponent<TaskManager>();

        Input.multiTouchEnabled = false;

        RegisterLocalNotification();

        Shader.DisableKeyword("_CURVED_SHADOW");

        Login();

        // Only the App Store channel starts ads directly here. The ios_jrtt channel leaves the ad
        // choice to IPAddressTest, and the Android channel starts the real-name checks instead.
        if (channel == YHApplication.Channel.ios_appstore)
        {
            ManuallyInitializeAds(YHApplication.AdsType.YH_APPLOVING_ADS);
        }
        else if(channel == YHApplication.Channel.ios_jrtt)
        {
            StartCoroutine(IPAddressTest());
        }
        else if(channel == YHApplication.Channel.android_jrtt)
        {
            LaunchRealNameSystem();
        }

        // An empty StartupScene skips both the splash and the scene load. Otherwise a SplashNode
        // object must exist in the scene, and the banner and scene load wait until the splash
        // finishes.
        if (StartupScene != string.Empty)
        {
            GameObject.Find("SplashNode").GetComponent<SplashNode>().Show(() =>
            {
                GameManager.ShowBanner();
                LoadingScene.GotoScene(StartupScene, "LoadingScene");
            });
        }
    }

    private void LaunchRealNameSystem()
    {
        // The handler is attached before the service is registered. A definite Adult or NotAdult
        // policy clears the verification flag, and the dialog is notified in every case.
        onAntiAddictionNotified += (model) =>
        {
            YHApplication.AntiAddictionPolicy policy = model.antiAddictionPolicy;

            if (policy == YHApplication.AntiAddictionPolicy.Adult
                || policy == YHApplication.AntiAddictionPolicy.NotAdult)
            {
                GameManager.needRealNameVerified = false;
            }

            RealNameDialog.AntiAddictionNotified(model);
        };

        RegisterAntiAddictionService();

        // real name verified
        GetRealNameVerifiedInfo((model) =>
        {
            // Only an unverified result sets the flag; a verified result leaves it as it was.
            if (!model.isRealNameVerified)
            {
                GameManager.needRealNameVerified = true;
            }
        });
    }

    private System.Collections.IEnumerator IPAddressTest()
    {
        WWW www = new WWW("http://ip-api.com/json/");
        // Yielding the WWW suspends the coroutine until the request completes.
        yield return www;
        // A failed request falls back to the App Store ad type. A successful one selects the other
        // ad type and also starts the real-name flow.
        if (www.error != null)
        {
            ManuallyInitializeAds(YHApplication.AdsType.YH_APPLOVING_ADS);
        }
        else
        {
            ManuallyInitializeAds(YHApplication.AdsType.YH_LIGHTGAME_ADS);
            LaunchRealNameSystem();
        }
    }

    void OnApplicationFocus(bool isFocus)
    {
        // Clearing first means regaining focus leaves no pending notifications, and losing focus
        // replaces the earlier set instead of adding to it.
        ClearAllLocalNotifications();
        if (!isFocus)
        {
            AddCommonLocalNotifications(
                MessageTemplate.Tem("notify:nextday").text.text,
                MessageTemplate.Tem("notify:thirdday").text.text,
                MessageTemplate.Tem("notify:fourthday").text.text);
        }
    }
}

/*
 * Tests UI pieces: the atlas sprite cache, UGUIEvent click and drag filtering, CustomButton fade,
 * sound and ad tracking, canvas sizing, curved map shader values, the follow camera, popup intro
 * and close, and the bike and weapon change panels. Tap finds a named CustomButton under a root
 * and sends a press then a release with one pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UiTests : World
{
    static void Tap(GameObject root, string name)
    {
        var b = YHUtils.FindComponent<CustomButton>(root, name); var e = Pointer(b.gameObject);
        b.OnPointerDown(e); b.OnPointerUp(e);
    }

    [Fact]
    public void AtlasSpritesAreCachedAndUnknownNamesNull()
    {
        var s = UGUIAtlas.GetSprite("icon_gun01");
        Assert.Equal("icon_gun01", s.name);
        // A second lookup returns the same sprite instance, and an unknown name gives null.
        Assert.Same(s, UGUIAtlas.GetSprite("icon_gun01"));
        Assert.Null(UGUIAtlas.GetSprite("nope"));
    }

    [Fact]
    public void UGUIEventClicksOnlyWithoutDragAndOnlyForTheLeftButton()
    {
        var e = new GameObject().AddComponent<UGUIEvent>(); var log = "";
        e.onClick += _ => log += "c"; e.onBeginDrag += _ => log += "b"; e.onDrag += _ => log += "d"; e.onEndDrag += _ => log += "e";
        var l = Pointer(e.gameObject); var r = Pointer(e.gameObject); r.button = PointerEventData.InputButton.Right;
        // Traced against "cbdec": a plain press gives "c"; a drag gives "bde" and no click; a
        // right-button press released with the left gives nothing; a left press whose drag and
        // release events carry the right button logs nothing for them, and the final left release
        // still clicks.
        e.OnPointerDown(l); e.OnPointerUp(l);
        e.OnPointerDown(l); e.OnBeginDrag(l); e.OnDrag(l); e.OnEndDrag(l); e.OnPointerUp(l);
        e.OnPointerDown(r); e.OnPointerUp(l);
        e.OnPointerDown(l); e.OnBeginDrag(r); e.OnDrag(r); e.OnEndDrag(r); e.OnPointerUp(r); e.OnPointerUp(l);
        Assert.Equal("cbdec", log);
    }

    [Fact]
    public void ButtonFadesOnTouchClicksWithSoundOnlyWhileTouchedAndTracksAdShowOnce()
    {
        SceneManager.LoadScene("Start");
        var b = new GameObject().AddComponent<CustomButton>(); int clicks = 0; b.onClick = () => clicks++;
        // outside reports a different object under the pointer, modelling a drag off the button.
        var p = Pointer(b.gameObject); var outside = Pointer(b.gameObject); outside.pointerEnter = new GameObject();
        b.SetAdsTag(GameManager.eAdsTag.reward_change_motor);
        // Held for 0.5 s the button fades to alpha 0.3, and the ad-show event is not logged yet.
        var log = StartupTests.Logged(() => { b.OnPointerDown(p); Run(0.5f); });
        Assert.Equal(0.3f, b.GetComponent<CanvasGroup>().alpha, 3);
        Assert.DoesNotContain("gt_ad_button_show", log);
        // Releasing clicks once, plays the button sound and logs the ad-show event exactly once
        // (splitting on it gives two parts).
        log = StartupTests.Logged(() => { b.OnPointerUp(p); Run(0.5f); });
        Assert.Equal(1, clicks);
        Assert.Contains("effect Sounds/button", log);
        Assert.Equal(2, log.Split("gt_ad_button_show").Length);
        // Dragging off before release cancels the click.
        b.OnPointerDown(p); b.OnDrag(outside); b.OnPointerUp(p);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void CanvasRectCoversTheMinimumSize()
    {
        SceneManager.LoadScene("GameScene");
        var size = GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta;
        // The canvas is at least 768 by 1280 with one side exactly at its minimum; the size is
        // printed on failure.
        Assert.True(size.x >= 768 && size.y >= 1280 && (size.x == 768 || size.y == 1280), size.ToString());
    }

    [Fact]
    public void CurvedMapSetsWorldCurvatureFromTheTextureAtTheNodesZ()
    {
        var node = new GameObject(); node.transform.position = new Vector3(0, 0, 45);
        // The texture sampled at z 45 gives values mapped by v / 255 - 0.5, so 170 gives about
        // 0.167 for X and 120 about -0.029 for Z; a texture path that loads nothing adds no
        // controller.
        CurvedMapController.Append(node, "Textures/Curve/curve01", 80);
        var bare = new GameObject();
        CurvedMapController.Append(bare, "Textures/Curve/none", 80);
        Run(0);
        Assert.Equal(170 / 255f - 0.5f, Shader.GetGlobalFloat("_Global_WorldCurved_X"), 3);
        Assert.Equal(120 / 255f - 0.5f, Shader.GetGlobalFloat("_Global_WorldCurved_Z"), 3);
        Assert.Null(bare.GetComponent<CurvedMapController>());
    }

    [Fact]
    public void FollowCameraSettlesAtTargetPlusOffsetShiftedByX()
    {
        var cam = new GameObject(); cam.transform.position = new Vector3(0, 5, -9);
        var f = cam.AddComponent<FollowCamera>(); f.Target = new GameObject().transform;
        f.Target.position = new Vector3(10, 0, 20);
        Run(3);
        // The camera starts at (0, 5, -9) and the target is at (10, 0, 20), so it settles at y 5
        // and z 20 - 9 = 11, with x one less than the target's 10.
        Assert.True(Vector3.Distance(new Vector3(9, 5, 11), cam.transform.position) < 0.01f);
    }

    [Fact]
    public void PopupIntroTweensFrameAndCloseDestroysAndNotifies()
    {
        var p = YHUtils.Instantiate("UI/RealNameDialog").AddComponent<PopupPanel>(); int closed = 0; p.onClose += () => closed++;
        var frame = YHUtils.FindGameObjectByName(p.gameObject, "frame").transform;
        // The frame starts 150 above its rest position and tweens down to 0.
        Assert.Equal(150f, frame.localPosition.y);
        Time.timeScale = 0; // the intro runs on unscaled time
        Run(0.6f);
        Assert.Equal(0f, frame.localPosition.y, 3);
        // After Close and one frame, onClose has fired once and the panel is destroyed, so the
        // Unity object tests false.
        p.Close(); Run(0);
        Assert.Equal(1, closed);
        Assert.False(p);
    }

    [Fact]
    public void ChangePanelsShowTheItemAndSelectItOnlyAfterAWatchedAd()
    {
        SceneManager.LoadScene("Start");
        var shop = ShopManager.Instance; var m = shop.motorcycleDic["M2"]; int closed = 0;
        MotorChangePanel.Create(m, null, () => closed++);
        var p = Object.FindObjectOfType<MotorChangePanel>().gameObject;
        T F<T>(string n) where T : Component => YHUtils.FindComponent<T>(p, n);
        // The panel shows M2's name, a value of 23 that fills the bar to 23/30, and the @2019
        // text.
        Assert.Equal((m.name, "23", GameManager.GetText("@2019")), (F<Text>("name").text, F<Text>("value").text, F<Text>("desc").text));
        Assert.Same(UGUIAtlas.GetSprite("icon_moto02"), F<Image>("icon").sprite);
        Assert.Equal(23 / 30f, F<Image>("bar").fillAmount, 3);
        // Without a watched ad, ok neither selects nor closes; once rewardedAdWatched is set, ok
        // selects M2 and closes once.
        Tap(p, "ok");
        Assert.Equal(("M1", 0), (shop.selectedMotorcycle.key, closed));
        YHApplicationImp.rewardedAdWatched = true;
        Tap(p, "ok");
        Assert.Equal(("M2", 1), (shop.selectedMotorcycle.key, closed));
        WeaponChangePanel.Create(shop.weaponDic["W2"], null, () => closed++);
        // Closing the weapon panel leaves W1 selected but still calls the close callback, making
        // the count 2.
        Tap(Object.FindObjectOfType<WeaponChangePanel>().gameObject, "close");
        Assert.Equal(("W1", 2), (shop.selectedWeapon.key, closed));
    }
}

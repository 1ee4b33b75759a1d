/*
 * Checks ShopManager and its motorcycle and weapon items after booting the Start scene with seeded
 * PlayerPrefs such as play count, gems, owned flags, levels and saved selection indices. The tests
 * follow buying with gems, upgrading to max, clamping stored levels, restoring an IAP purchase,
 * falling back to valid selections, and the purchasable, recommended and trial picks. The last
 * test swaps the weapon table through SetSerializeCsv and reloads the real table in a finally so
 * later tests see normal data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : World
{
    /// <summary>
    /// Prefs are written before the scene loads so the shop reads them while setting up; the
    /// returned singleton is the one that load created.
    /// </summary>
    static ShopManager Boot(int playTimes, int gem = 0)
    {
        PlayerPrefs.SetInt("gamePlayTimes", playTimes);
        PlayerPrefs.SetInt("gem", gem);
        SceneManager.LoadScene("Start");
        return ShopManager.Instance;
    }

    [Fact]
    public void ShopItemsGetUpgradeCountAdsAndName()
    {
        var shop = Boot(0);
        var (m1, m2) = (shop.motorcycles[0], shop.motorcycles[1]);
        // The first bike is owned from the start, the second is not.
        Assert.Equal((true, false), (m1.getted, m2.getted));
        m2.Get("gem");
        // Buying with gems stores motorM2 = 1, and upgrading from level 1 costs 300.
        Assert.Equal((true, 1, 300), (m2.getted, PlayerPrefs.GetInt("motorM2"), m2.upgradeCoinCost));
        m2.Upgrade("shop");
        // Level 2 is stored as motorM2level = 2 and uses attributeList[1], so level n maps to
        // index n - 1.
        Assert.Equal((2, 2, m2.template.attributeList[1]), (m2.level, PlayerPrefs.GetInt("motorM2level"), m2.attribute));
        // The name is the template name plus a size-32 suffix: @2014 formatted with the level
        // below max, @2013 at max.
        Assert.Equal(m2.template.name.text + "<size=32> (" + GameManager.GetText("@2014", 2) + ")</size>", m2.name);
        m2.Upgrade("shop");
        // The third level is max here, so the suffix switches to @2013 and the upgrade cost drops
        // to 0.
        Assert.Equal((m2.template.name.text + "<size=32> (" + GameManager.GetText("@2013") + ")</size>", 0), (m2.name, m2.upgradeCoinCost));
        m1.WatchAds();
        Assert.Equal((1, 0), (m2.watchAdsTimes, shop.weapons[1].watchAdsTimes));
        Assert.Equal(string.Empty, m1.iapPrice);
    }

    [Fact]
    public void ShopItemLevelClampMaxUpgradeAndRestoredPurchase()
    {
        PlayerPrefs.SetInt("motorM1level", 9);
        PlayerPrefs.SetInt("motorM2level", 0);
        var shop = Boot(0);
        var (m1, m2) = (shop.motorcycles[0], shop.motorcycles[1]);
        // A stored level of 9 loads as 3 and counts as max, while a stored 0 loads as 1.
        Assert.Equal((3, true, 1), (m1.level, m1.isMaxLevel, m2.level));
        // The handler fails the test if an upgrade at max still raises onUpgraded.
        m1.onUpgraded += _ => Assert.Fail("upgraded at max");
        m1.Upgrade("shop");
        // The clamped level is not written back; the pref still holds 9.
        Assert.Equal((3, 9), (m1.level, PlayerPrefs.GetInt("motorM1level")));
        var t = m2.template;
        // A bike built from M2's template data but with key MX and IAP product "bike.x", at level
        // 2.
        var iap = new ShopDataMotorcycle(new MotorcycleTemplate { key = "MX", name = t.name, quality = t.quality, getIAP = "bike.x", attributeList = t.attributeList }, 2);
        string method = null;
        iap.onGetted += (_, m) => method = m;
        GameApplication.Instance.IapProdcutsMap["bike.x"] = new YHApplication.IapProduct { price = "$1" };
        // Restoring a different product leaves it unowned, while iapPrice already reads "$1" from
        // IapProdcutsMap.
        GameApplication.Instance.RestoreIapForTest("bike.y", "r");
        Assert.Equal((false, "$1"), (iap.getted, iap.iapPrice));
        GameApplication.Instance.RestoreIapForTest("bike.x", "r");
        // Restoring its own product marks it owned and onGetted reports the method "iap".
        Assert.Equal((true, "iap"), (iap.getted, method));
    }

    [Fact]
    public void ShopResetsUnownedSelectionAndOffersItems()
    {
        PlayerPrefs.SetInt("selected_motorcycle_index", 1);
        PlayerPrefs.SetInt("selected_weapon_index", 2);
        PlayerPrefs.SetInt("weaponW3", 1);
        var shop = Boot(1, 300);
        // The weapon index 2 is kept because weaponW3 = 1 marks W3 owned; the bike index 1 points
        // at an unowned bike, so it resets to 0 and is saved.
        Assert.Same(shop.weapons[2], shop.selectedWeapon);
        Assert.Same(shop.motorcycles[0], shop.selectedMotorcycle);
        Assert.Equal(0, PlayerPrefs.GetInt("selected_motorcycle_index"));
        // With 300 gems and one play, M2 is purchasable, recommended and the trial bike,
        // weapons[1] is the trial weapon, and no weapon is recommended.
        Assert.Same(shop.motorcycles[1], shop.purchasableMotorcycle);
        Assert.Same(shop.motorcycles[1], shop.recommendMotor);
        Assert.Same(shop.motorcycles[1], shop.trialMotor);
        Assert.Same(shop.weapons[1], shop.trialWeapon);
        Assert.Null(shop.recommendWeapon);
    }

    [Fact]
    public void ShopFallsBackToFirstItemsWhenSavedIndexIsPastTheList()
    {
        PlayerPrefs.SetInt("selected_motorcycle_index", 9);
        PlayerPrefs.SetInt("selected_weapon_index", 9);
        var shop = Boot(0);
        Assert.Equal((shop.motorcycles[0], shop.weapons[0]), (shop.selectedMotorcycle, shop.selectedWeapon));
        // Out-of-range indices fall back to the first items and are saved as 0.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("selected_motorcycle_index"), PlayerPrefs.GetInt("selected_weapon_index")));
    }

    [Fact]
    public void PurchasableNeedsUnownedUnlockedPricedAffordable()
    {
        var shop = Boot(1, 500);
        // With 500 gems no weapon is purchasable yet; after CompleteGame, W3 (price 500, unlock
        // level 2) qualifies, and 499 gems is one short, so the pick goes back to null.
        Assert.Null(shop.purchasableWeapon);
        ThemeManager.Instance.CompleteGame();
        Assert.Same(shop.weapons[2], shop.purchasableWeapon);
        GameManager.gem = 499;
        Assert.Null(shop.purchasableWeapon);
        Assert.Same(shop.motorcycles[1], shop.purchasableMotorcycle);
        shop.motorcycles[1].Get("gem");
        // Once M2 is bought there is no purchasable bike left.
        Assert.Null(shop.purchasableMotorcycle);
    }

    [Fact]
    public void TrialWeaponFallsBackToLaterUnownedUnlocked()
    {
        var shop = Boot(1);
        // Index 1 and index 2 both yield weapons[1]; after weapons[1] is owned through an ad,
        // index 0 yields no trial weapon.
        shop.trialWeaponIndex = 1;
        Assert.Same(shop.weapons[1], shop.trialWeapon);
        shop.trialWeaponIndex = 2;
        Assert.Same(shop.weapons[1], shop.trialWeapon);
        shop.weapons[1].Get("ad");
        shop.trialWeaponIndex = 0;
        Assert.Null(shop.trialWeapon);
    }

    /// <summary>
    /// Builds one table row with fields joined by "%^%"; only the key, motions and type vary
    /// between rows, and rows are joined by "%-%".
    /// </summary>
    static string Row(string key, string motions, string type) =>
        string.Join("%^%", key, ",3003,", "Q1", "0", "", "0", "0", "p", "i", "", motions, type, "true", "0.5", "", "", "false", "false", "WA1_1");

    [Fact]
    public void WeaponTableParsesRowsAndLooksUpKeys()
    {
        SceneManager.LoadScene("Start");
        var (w1, w2, w3) = (WeaponTemplate.Tem("W1"), WeaponTemplate.Tem("W2"), WeaponTemplate.Tem("W3"));
        // W1 reads name 3003, sound 1005, three attributes, and attribute is the first of them.
        Assert.Equal(("3003", "1005", WeaponType.gun, 3, "WA1_1"), (w1.name.key, w1.sound.key, w1.type, w1.attributeList.Count, w1.attribute.key));
        // W2 has no sounds, so sound is null, and motion is the first of its two motions.
        Assert.Equal((0, null, 2, "attack01", WeaponType.stick), (w2.soundList.Count, w2.sound, w2.motionList.Count, w2.motion.key, w2.type));
        Assert.Equal((true, 0.5f, 500, 2), (w3.attackMultipleTargets, w3.attackBufferTime, w3.getGemPrice, w3.unlockLevel));
        Assert.Equal(new[] { "W1", "W2", "W3" }, WeaponTemplate.Lis().Select(w => w.key));
        try
        {
            // Four rows: "a" with two motions and type "laser", "a:b" with an empty type, "ab" as
            // gun and "a:2" as stick.
            WeaponTemplate.SetSerializeCsv(string.Join("%-%", Row("a", ",attack01,,attack02,", "laser"), Row("a:b", "", ""), Row("ab", "", "gun"), Row("a:2", "", "stick")));
            var a = WeaponTemplate.Tem("a");
            // Both "laser" and the empty type parse to None; ",3003," yields one name and
            // ",attack01,,attack02," two motions, so empty segments are skipped.
            Assert.Equal((1, 2, WeaponType.None, WeaponType.None), (a.nameList.Count, a.motionList.Count, a.type, WeaponTemplate.Tem("a:b").type));
            // Lis("a") returns "a" and the "a:" keys in table order but not "ab".
            Assert.Equal(new[] { "a", "a:b", "a:2" }, WeaponTemplate.Lis("a").Select(w => w.key));
            // Tem("a", 2) resolves the "a:2" row; level 3 has no row and gives null.
            Assert.Same(WeaponTemplate.Dic()["a:2"], WeaponTemplate.Tem("a", 2));
            Assert.Null(WeaponTemplate.Tem("a", 3));
            // Tem reads from the same dictionary Dic returns, so adding to it is seen at once.
            WeaponTemplate.Dic()["z"] = a;
            Assert.Same(a, WeaponTemplate.Tem("z"));
        }
        finally
        {
            // The real table is rebuilt from Config/WeaponTemplate with carriage returns and blank
            // lines dropped, then rejoined with the row separator.
            var lines = Resources.Load<TextAsset>("Config/WeaponTemplate").text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim() != "");
            WeaponTemplate.SetSerializeCsv(string.Join("%-%", lines));
        }
    }
}

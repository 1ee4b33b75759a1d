/*
 * Holds per-item shop state (owned flag, level, unlock rule, ad count), read from and written to
 * PlayerPrefs under id, which is the item type followed by key. The base constructor loads the
 * level and the owned flag. The generic layer stores the template and calls OnLevelUpdate so that
 * the subclass picks its attribute row. Get and Upgrade persist the change, raise events and send
 * tracking. Motorcycle and weapon subclasses take their limits from the template's attribute list
 * and keep one static ad counter per type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ShopData
{
    public enum ItemType
    {
        weapon,
        motor
    }

    public ShopData(string _key, int _index, QualityTemplate _quality, string _getIAP, int _getGemPrice, int _getAdsTimes, int _unlockLevel, int _maxLevel)
    {
        key = _key;
        // This reads the abstract type, so subclasses must answer it without depending on their
        // own constructor having run.
        id = type.ToString() + key;
        index = _index;
        getIAP = _getIAP;
        quality = _quality;
        unlockLevel = _unlockLevel;
        getGemPrice = _getGemPrice;
        getAdsTimes = _getAdsTimes;
        maxLevel = _maxLevel;
        // The stored level is clamped to 1..maxLevel, so a stale value beyond a shortened
        // attribute list still stays in range.
        level = Mathf.Clamp(PlayerPrefs.GetInt(id + "level", 1), 1, maxLevel);
        // An item with no gem price, no ad count and no IAP counts as owned from the start.
        // Otherwise the stored flag id = 1 decides.
        getted = (getGemPrice == 0 && getAdsTimes == 0 && getIAP == string.Empty) || PlayerPrefs.GetInt(id, 0) == 1;

        GameApplication.Instance.onIapRestored += OnIapRestored;
    }

    public abstract ItemType type { get; }


    public int index { get; private set; }

    #region get item
    public string id { get; private set; }

    public string key { get; private set; }

    public QualityTemplate quality { get; private set; }

    public int unlockLevel { get; private set; }

    /// <summary>
    /// Unlocked once the play count reaches unlockLevel.
    /// </summary>
    public bool unlock { get { return unlockLevel <= ThemeManager.Instance.playTimes; } }

    public int getGemPrice { get; private set; }

    public string getIAP { get; private set; }

    public string iapPrice
    {
        get
        {
            // No IAP product means no price string.
            if (getIAP == string.Empty) { return string.Empty; }
            return GameApplication.Instance.IapProdcutsMap[getIAP].price;
        }
    }

    private void OnIapRestored(string productIdentifier, string receipt)
    {
        // A restored purchase of this item's product grants it with method "iap".
        if (productIdentifier == getIAP) { Get("iap"); }
    }

    public int getAdsTimes { get; private set; }

    public void WatchAds()
    {
        // The counter is only increased; comparing it with getAdsTimes is left to callers.
        watchAdsTimes += 1;
        if (onWatchAds != null) { onWatchAds(); }
    }

    public abstract int watchAdsTimes { get; protected set; }

    public bool getted { get; private set; }

    /// <summary>
    /// Persists ownership before raising onGetted, so handlers see getted as true.
    /// </summary>
    public void Get(string method)
    {
        PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();
        getted = true;
        if (onGetted != null) { onGetted(this, method); }
        GameManager.TrackGetEqu(type, key, quality, method);
    }

    #endregion

    #region upgradable

    public int level { get; private set; }

    public int maxLevel { get; private set; }

    /// <summary>
    /// This relies on level never passing maxLevel, which the load clamp and the Upgrade guard
    /// keep.
    /// </summary>
    public bool isMaxLevel { get { return level == maxLevel; } }

    public abstract int upgradeCoinCost { get; }

    public void Upgrade(string site)
    {
        if (!isMaxLevel)
        {
            // The stored level is written before OnLevelUpdate, and the attribute is refreshed
            // before onUpgraded, so listeners read the new attribute.
            level += 1;
            PlayerPrefs.SetInt(id + "level", level);
            PlayerPrefs.Save();
            OnLevelUpdate();
            if (onUpgraded != null) { onUpgraded(this); }
            var dictionary = new Dictionary<string, object>();
            dictionary["type"] = "upgrade";
            dictionary["equ_id"] = key;
            dictionary["equ_position"] = type.ToString();
            dictionary["equ_qua"] = quality.level;
            dictionary["equ_lev"] = level;
            dictionary["site"] = site;
            GameManager.Track("gt_equ_growup", dictionary);
        }
    }

    protected abstract void OnLevelUpdate();

    public event Action<ShopData> onUpgraded;
    #endregion

    #region display

    public abstract string name { get; }

    public abstract string nameMax { get; }

    #endregion

    public event Action<ShopData, string> onGetted;
    public event Action onWatchAds;
}
/// <summary>
/// Adds a typed template and per-level attribute.
/// </summary>
public abstract class ShopDataGenericity<T, ATTRIBUTE_T> : ShopData
{
    public ShopDataGenericity(T template, string key, int index, QualityTemplate quality, string getIAP, int getGemPrice, int getAdsTimes, int unlockLevel, int maxLevel) :
        base(key, index, quality, getIAP, getGemPrice, getAdsTimes, unlockLevel, maxLevel)
    {
        // template must be set before OnLevelUpdate, because subclasses index
        // template.attributeList.
        this.template = template;
        OnLevelUpdate();
    }

    public ATTRIBUTE_T attribute { get; protected set; }

    public ATTRIBUTE_T maxAttribute { get; protected set; }

    public T template { get; protected set; }
}
public class ShopDataMotorcycle : ShopDataGenericity<MotorcycleTemplate, MotorcycleAttributeTemplate>
{
    private static int sMotorWatchAdsTimes = 0;

    /// <summary>
    /// maxLevel is the attribute list length, so levels 1..Count map to rows 0..Count-1.
    /// </summary>
    public ShopDataMotorcycle(MotorcycleTemplate template, int index) :
        base(template, template.key, index, template.quality, template.getIAP, template.getGemPrice, template.getAdsTimes, template.unlockLevel, template.attributeList.Count)
    {
        maxAttribute = template.attributeList[maxLevel - 1];
        // Every construction reloads the shared counter from PlayerPrefs.
        sMotorWatchAdsTimes = PlayerPrefs.GetInt("motorWatchAdsTimes", 0);
    }

    protected override void OnLevelUpdate()
    {
        // Level 3 selects attributeList[2].
        attribute = template.attributeList[level - 1];
    }

    public override string name
    {
        get
        {
            // At max level the "@2013" label replaces the level text; size=32 is a rich-text tag
            // that shrinks the suffix.
            return isMaxLevel ? nameMax : string.Format("{0}<size=32> ({1})</size>",
                template.name.text, GameManager.GetText("@2014", level));
        }
    }

    public override string nameMax
    {
        get
        {
            return string.Format("{0}<size=32> ({1})</size>",
                template.name.text, GameManager.GetText("@2013"));
        }
    }

    public override int upgradeCoinCost { get { return attribute.upgradeCoinCost; } }

    /// <summary>
    /// The count is static, so every motorcycle shares one persisted ad count.
    /// </summary>
    public override int watchAdsTimes
    {
        get { return sMotorWatchAdsTimes; }
        protected set
        {
            sMotorWatchAdsTimes = value;
            PlayerPrefs.SetInt("motorWatchAdsTimes", value);
            PlayerPrefs.Save();
        }
    }

    public override ItemType type { get { return ItemType.motor; } }
}
public class ShopDataWeapon : ShopDataGenericity<WeaponTemplate, WeaponAttributeTemplate>
{
    private static int sWeaponWatchAdsTimes = 0;

    public ShopDataWeapon(WeaponTemplate template, int index) :
        base(template, template.key, index, template.quality, template.getIAP, template.getGemPrice, template.getAdsTimes, template.unlockLevel, template.attributeList.Count)
    {
        maxAttribute = template.attributeList[maxLevel - 1];
        sWeaponWatchAdsTimes = PlayerPrefs.GetInt("weaponWatchAdsTimes", 0);
    }

    protected override void OnLevelUpdate()
    {
        attribute = template.attributeList[level - 1];
    }

    public override string name
    {
        get
        {
            return isMaxLevel ? nameMax : string.Format("{0}<size=32> ({1})</size>",
                template.name.text, GameManager.GetText("@2014", level));
        }
    }

    public override string nameMax
    {
        get
        {
            return string.Format("{0}<size=32> ({1})</size>",
                template.name.text, GameManager.GetText("@2013"));
        }
    }

    public override int upgradeCoinCost { get { return attribute.upgradeCoinCost; } }

    /// <summary>
    /// Shared by all weapons, separately from motorcycles.
    /// </summary>
    public override int watchAdsTimes
    {
        get { return sWeaponWatchAdsTimes; }
        protected set
        {
            sWeaponWatchAdsTimes = value;
            PlayerPrefs.SetInt("weaponWatchAdsTimes", value);
            PlayerPrefs.Save();
        }
    }

    public override ItemType type { get { return ItemType.weapon; } }
}

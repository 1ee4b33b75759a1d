/*
 * Builds the shop's motorcycle and weapon entries from the config lists and keeps each kind in an
 * ordered list and in a dictionary keyed by template key. It also remembers the selected item of
 * each kind in PlayerPrefs by list index. The object is created lazily on the first Instance
 * access. Each entry's onWatchAds event is routed back here, where qualifying unowned items are
 * granted. The purchase, trial and recommend getters scan entries, in list order or after the
 * current selection, to pick an item to offer.
 */
using System.Collections.Generic;

using Random = UnityEngine.Random;

public class ShopManager
{
    private static ShopManager sInstance = null;

    private ShopManager()
    {
        sInstance = this;

        List<MotorcycleTemplate> motorcycleTemplates = GameManager.config.Shop_MotorcycleList;
        motorcycles = new List<ShopDataMotorcycle>();
        motorcycleDic = new Dictionary<string, ShopDataMotorcycle>();
        for (int i = 0, count = motorcycleTemplates.Count; i < count; i++)
        {
            // The list position becomes the entry's index, which the saved selection and the trial
            // and recommend scans rely on.
            ShopDataMotorcycle info = new ShopDataMotorcycle(motorcycleTemplates[i], i);
            info.onWatchAds += this.OnWatchMotorAds;
            motorcycles.Add(info);
            // Dictionary.Add throws on a repeated key, so template keys must be unique within each
            // config list.
            motorcycleDic.Add(info.template.key, info);
        }
        int motorIndex = UnityEngine.PlayerPrefs.GetInt("selected_motorcycle_index", 0);
        // A stored index outside the list gives null here, which the check below treats like an
        // unowned item.
        mSelectedMotorcycle = motorIndex >= 0 && motorIndex < motorcycles.Count ? motorcycles[motorIndex] : null;
        if (mSelectedMotorcycle == null || !mSelectedMotorcycle.getted)//防止记录被篡改
        {
            // Assigning through the property rather than the field also rewrites the stored index,
            // so the fallback is persisted. This requires the config to hold at least one
            // motorcycle.
            selectedMotorcycle = motorcycles[0];
        }

        List<WeaponTemplate> weaponTemplates = GameManager.config.Shop_WeaponList;
        weapons = new List<ShopDataWeapon>();
        weaponDic = new Dictionary<string, ShopDataWeapon>();
        for (int i = 0, count = weaponTemplates.Count; i < count; i++)
        {
            ShopDataWeapon info = new ShopDataWeapon(weaponTemplates[i], i);
            info.onWatchAds += this.OnWatchWeaponAds;
            weapons.Add(info);
            weaponDic.Add(info.template.key, info);
        }
        int weaponIndex = UnityEngine.PlayerPrefs.GetInt("selected_weapon_index", 0);
        mSelectedWeapon = weaponIndex >= 0 && weaponIndex < weapons.Count ? weapons[weaponIndex] : null;
        if (mSelectedWeapon == null || !mSelectedWeapon.getted)//防止记录被篡改
        {
            selectedWeapon = weapons[0];
        }
    }

    /// <summary>
    /// The constructor stores itself in sInstance, so only the first access builds the shop and
    /// later accesses return that same object.
    /// </summary>
    public static ShopManager Instance { get { return sInstance ?? new ShopManager(); } }

    /// <summary>
    /// Handles every weapon's onWatchAds event by checking all weapons, not just the one that
    /// fired. It grants each unowned weapon whose watch count has reached a nonzero requirement.
    /// For example, getAdsTimes 3 with watchAdsTimes 3 grants the weapon, while getAdsTimes 0 never
    /// does.
    /// </summary>
    private void OnWatchWeaponAds()
    {
        foreach (var it in weapons)
        {
            if (!it.getted && it.getAdsTimes > 0 && it.watchAdsTimes >= it.getAdsTimes)
            {
                it.Get("ad");
            }
        }
    }
    /// <summary>
    /// Same rule as OnWatchWeaponAds, applied to motorcycles.
    /// </summary>
    private void OnWatchMotorAds()
    {
        foreach (var it in motorcycles)
        {
            if (!it.getted && it.getAdsTimes > 0 && it.watchAdsTimes >= it.getAdsTimes)
            {
                it.Get("ad");
            }
        }
    }

    /*Moto*/
    #region Motorcycle
    public List<ShopDataMotorcycle> motorcycles { get; private set; }
    public Dictionary<string, ShopDataMotorcycle> motorcycleDic { get; private set; }

    private ShopDataMotorcycle mSelectedMotorcycle;
    public ShopDataMotorcycle selectedMotorcycle
    {
        get { return mSelectedMotorcycle; }
        set
        {
            mSelectedMotorcycle = value;
            // Stores the list position rather than the key, so the saved choice maps to whichever
            // entry sits at that position in the config.
            UnityEngine.PlayerPrefs.SetInt("selected_motorcycle_index", value.index);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /*强制购买*/
    public ShopDataMotorcycle purchasableMotorcycle
    {
        get
        {
            // Yields the first entry in list order that is unowned, unlocked, has a positive gem
            // price and costs no more than the current gems, or null if there is none.
            ShopDataMotorcycle result = null;
            foreach (var it in motorcycles)
            {
                if (!it.getted && it.unlock && it.getGemPrice > 0 && it.getGemPrice <= GameManager.gem)
                {
                    result = it;
                    break;
                }
            }
            return result;
        }
    }

    /*试用*/
    public ShopDataMotorcycle trialMotor
    {
        get
        {
            List<ShopDataMotorcycle> tmpList = new List<ShopDataMotorcycle>();
            // Only entries after the current selection are candidates. With A, B, C, D and B
            // selected, an unowned unlocked C or D is picked at random. The int overload of
            // Random.Range excludes its upper bound, so every tmpList index can come up.
            for (int i = selectedMotorcycle.index + 1, count = motorcycles.Count; i < count; i++)
            {
                if (!motorcycles[i].getted && motorcycles[i].unlock)
                {
                    tmpList.Add(motorcycles[i]);
                }
            }
            return tmpList.Count > 0 ? tmpList[Random.Range(0, tmpList.Count)] : null;
        }
    }

    /*推荐购买*/
    public ShopDataMotorcycle recommendMotor
    {
        get
        {
            // Deterministic counterpart of trialMotor that returns the first unowned, unlocked
            // entry after the selection.
            for (int i = selectedMotorcycle.index + 1, count = motorcycles.Count; i < count; i++)
            {
                if (!motorcycles[i].getted && motorcycles[i].unlock)
                {
                    return motorcycles[i];
                }
            }
            return null;
        }
    }
    #endregion

    /*Weapon*/
    #region Weapon
    public List<ShopDataWeapon> weapons { get; private set; }
    public Dictionary<string, ShopDataWeapon> weaponDic { get; private set; }

    private ShopDataWeapon mSelectedWeapon;
    public ShopDataWeapon selectedWeapon
    {
        get { return mSelectedWeapon; }
        set
        {
            mSelectedWeapon = value;
            UnityEngine.PlayerPrefs.SetInt("selected_weapon_index", value.index);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /*强制购买*/
    public ShopDataWeapon purchasableWeapon
    {
        get
        {
            ShopDataWeapon result = null;
            foreach (var it in weapons)
            {
                if (!it.getted && it.unlock && it.getGemPrice > 0 && it.getGemPrice <= GameManager.gem)
                {
                    result = it;
                    break;
                }
            }
            return result;
        }
    }

    /*试用*/
    public ShopDataWeapon trialWeapon
    {
        get
        {
            // trialWeaponIndex is a persisted position in the config's TrialWeaponList. The weapon
            // there is preferred while it is unowned and unlocked; otherwise the random pick after
            // the selection is used, as in trialMotor. This getter does not change the position.
            int index = trialWeaponIndex;
            if (index < GameManager.config.TrialWeaponList.Count)
            {
                // The indexer throws if a trial entry's key is not among the shop weapons.
                ShopDataWeapon instance = weaponDic[GameManager.config.TrialWeaponList[index].key];
                if (!instance.getted && instance.unlock)
                {
                    return instance;
                }
            }

            List<ShopDataWeapon> tmpList = new List<ShopDataWeapon>();
            for (int i = selectedWeapon.index + 1, count = weapons.Count; i < count; i++)
            {
                if (!weapons[i].getted && weapons[i].unlock)
                {
                    tmpList.Add(weapons[i]);
                }
            }
            return tmpList.Count > 0 ? tmpList[Random.Range(0, tmpList.Count)] : null;
        }
    }
    public int trialWeaponIndex
    {
        get { return UnityEngine.PlayerPrefs.GetInt("__trialWeaponIndex__", 0); }
        set
        {
            UnityEngine.PlayerPrefs.SetInt("__trialWeaponIndex__", value);
            UnityEngine.PlayerPrefs.Save();
        }
    }

    /*推荐购买*/
    public ShopDataWeapon recommendWeapon
    {
        get
        {
            // Same first-match rule as recommendMotor, over weapons.
            for (int i = selectedWeapon.index + 1, count = weapons.Count; i < count; i++)
            {
                if (!weapons[i].getted && weapons[i].unlock)
                {
                    return weapons[i];
                }
            }
            return null;
        }
    }
    #endregion
}

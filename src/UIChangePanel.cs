/*
 * Two ItemChangePanel variants, one for motorcycles and one for weapons, supply the ad tag, text
 * keys, attribute maximum, attribute value and icon for the item held in shopData. Each Create
 * builds the panel through the base generic factory and then assigns shopData. The overrides cast
 * shopData to their own item type, so each panel must receive the matching kind of shop data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MotorChangePanel : ItemChangePanel {
    public override GameManager.eAdsTag adsTag {
        get { return GameManager.eAdsTag.reward_change_motor; }
    }

    public override string attributeNameKey {
        get { return "@8001"; }
    }

    public override float attributeMaxValue {
        get { return GameManager.config.Motor_attribute_max; }
    }

    public override float attributeValue {
        // A shopData of another type throws InvalidCastException here.
        get { return ((ShopDataMotorcycle)shopData).attribute.refValue; }
    }

    public override string descriptionKey {
        get { return "@2019"; }
    }

    public override string displayIcon {
        get { return ((ShopDataMotorcycle)shopData).template.icon; }
    }

    public static void Create(ShopDataMotorcycle sdm, Transform parent, Action closeCallback) {
        // shopData is assigned only after the base Create returns, so any setup inside that call
        // runs before the item is attached.
        Create<MotorChangePanel>(parent, closeCallback).shopData = sdm;
    }
}

public class WeaponChangePanel : ItemChangePanel {
    public override GameManager.eAdsTag adsTag {
        get { return GameManager.eAdsTag.reward_change_weapon; }
    }

    public override string attributeNameKey {
        get { return "@7001"; }
    }

    public override float attributeMaxValue {
        get { return GameManager.config.Weapon_attribute_max; }
    }

    public override float attributeValue {
        get { return ((ShopDataWeapon)shopData).attribute.refValue; }
    }

    public override string descriptionKey {
        get { return "@2018"; }
    }

    public override string displayIcon {
        get { return ((ShopDataWeapon)shopData).template.icon; }
    }

    public static void Create(ShopDataWeapon sdw, Transform parent, Action closeCallback) {
        // Same pattern as the motorcycle panel, using the weapon type.
        Create<WeaponChangePanel>(parent, closeCallback).shopData = sdw;
    }
}

/*
 * Base class for a popup that offers one shop item in return for watching a rewarded ad. Create
 * loads the prefab at "UI/" plus the subclass name, adds the subclass, and subscribes the caller's
 * onClose. Setting shopData fills in the UI from the subclass's abstract properties and connects
 * the ok button. When the ad is fully watched, the item becomes the selected motorcycle or weapon
 * and the panel closes. If the ad is not watched, a failure is tracked and the panel stays open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ItemChangePanel : PopupPanel
{
    private ShopData mShopData;

    public abstract GameManager.eAdsTag adsTag { get; }
    public abstract string attributeNameKey { get; }
    public abstract float attributeMaxValue { get; }
    public abstract float attributeValue { get; }
    public abstract string descriptionKey { get; }
    public abstract string displayIcon { get; }

    public static T Create<T>(Transform parent, Action onClose) where T : ItemChangePanel
    {
        // Adding the component runs its Awake immediately when the object is active, so the close
        // button is already connected when Create returns.
        T panel = YHUtils.Instantiate("UI/" + typeof(T).Name, parent).AddComponent<T>();
        panel.onClose += onClose;
        return panel;
    }

    public ShopData shopData
    {
        get { return mShopData; }
        set
        {
            mShopData = value;
            YHUtils.FindComponent<Text>(gameObject, "name").text = value.name;
            YHUtils.FindComponent<Image>(gameObject, "icon").sprite = UGUIAtlas.GetSprite(displayIcon);
            YHUtils.FindComponent<Text>(gameObject, "attrName").text = GameManager.GetText(attributeNameKey);
            // The bar fills to value divided by maximum, so 30 out of 100 gives 0.3.
            YHUtils.FindComponent<Image>(gameObject, "bar").fillAmount = attributeValue / attributeMaxValue;
            YHUtils.FindComponent<Text>(gameObject, "value").text = attributeValue.ToString();
            YHUtils.FindComponent<Text>(gameObject, "desc").text = GameManager.GetText(descriptionKey);
            CustomButton ok = YHUtils.FindComponent<CustomButton>(gameObject, "ok");
            // The same ads tag is used for the button, the ad request and every tracking event.
            ok.SetAdsTag(adsTag);
            ok.onClick = OnOkClick;
            Debug.Log(string.Format("{0}: {1} ({2}/{3})", GetType().Name, value.key, attributeValue, attributeMaxValue));
        }
    }

    #region UNITY_DELEGATE

    protected override void Awake()
    {
        base.Awake();
        YHUtils.FindComponent<CustomButton>(gameObject, "close").onClick = Close;
    }
    #endregion

    private void OnOkClick()
    {
        GameManager.TrackAd(GameManager.eTrackAdBehavior.gt_ad_button_click, adsTag, shopData.key);
        GameApplication.Instance.ShowRewardedAd(adsTag.ToString(), (watched) =>
        {
            if (watched)
            {
                // Any type other than motor is cast as a weapon.
                if (shopData.type == ShopData.ItemType.motor)
                {
                    ShopManager.Instance.selectedMotorcycle = (ShopDataMotorcycle)shopData;
                }
                else
                {
                    ShopManager.Instance.selectedWeapon = (ShopDataWeapon)shopData;
                }
                GameManager.TrackAd(GameManager.eTrackAdBehavior.gt_ad_reward_success, adsTag, shopData.key);
                Close();
            }
            else
            {
                GameManager.TrackAd(GameManager.eTrackAdBehavior.gt_ad_reward_fail, adsTag, shopData.key);
            }
        });
    }
}

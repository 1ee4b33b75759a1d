/*
 * A pointer-driven button fades its CanvasGroup to 0.3 alpha when pressed and back to 1 when
 * released, with taptic feedback. It fires onClick only if the press is still active at
 * pointer-up. Dragging off the pressed object cancels that press, and dragging back on restores
 * it. The mTouched flag, shared by Touch, Untouch and OnPointerUp, keeps this consistent.
 * Separately, a countdown in Update reports one ad-button-show event per enable or SetAdsTag call
 * when a tag is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using UnityEngine.Analytics;
using UnityEngine.UI;

/// <summary>
/// 自定义按钮
/// </summary>
public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameManager.eAdsTag adTrack = GameManager.eAdsTag.gt_undefined;
    public System.Action onClick;

    /// <summary>
    /// 是否需要播放点击的音效。目前，按钮都需要播放UI音效。
    /// </summary>
    public bool NeedClickUpSound = true;

    private bool mHasTrackAd = false;
    /// <summary>
    /// In practice OnEnable calls SetAdsTag, which overwrites this with 0.6.
    /// </summary>
    private float mDelayTrackAd = 1.0f;

    #region cache references

    private CanvasGroup mCanvasGroup = null;

    #endregion cache references

    #region record state members

    private bool mTouched = false;

    #endregion record state members

    #region Unity lifecycle

    void Awake()
    {
        // Awake runs before OnEnable, so every later fade can rely on a CanvasGroup existing.
        mCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        if(!mCanvasGroup)
        {
            mCanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
        }
    }

    void OnEnable()
    {
        // Stops any fade still running so it cannot overwrite the alpha set next.
        mCanvasGroup.DOKill(false);
        mCanvasGroup.alpha = 1.0f;

        mTouched = false;

        SetAdsTag(this.adTrack);
    }

    void OnDisable()
    {
        mCanvasGroup.DOKill(false);
        mCanvasGroup.alpha = 0.6f;

        // Clearing the flag means a pointer-up after re-enabling cannot click without a fresh
        // press.
        mTouched = false;
    }

    void Update()
    {
        if(!mHasTrackAd)
        {
            // Unscaled time keeps the countdown running while the game is paused with timeScale 0.
            mDelayTrackAd -= Time.unscaledDeltaTime;

            if(mDelayTrackAd < 0.0f)
            {
                mHasTrackAd = true;

                if(this.adTrack != GameManager.eAdsTag.gt_undefined)
                {
                    GameManager.TrackAd(GameManager.eTrackAdBehavior.gt_ad_button_show, this.adTrack, string.Empty);
                }
            }
        }
    }

    #endregion Unity lifecycle

    #region class methods

    private void Touch()
    {
        if(!mTouched)
        {
            mCanvasGroup.DOKill(false);

            // SetUpdate(true) lets the fade run while paused, and the id lets DOKill on the group
            // stop it.
            mCanvasGroup.DOFade(0.3f, 0.1f).SetUpdate(true).SetEase(Ease.Linear).SetId(mCanvasGroup);

            // 播放Taptic效果
            GameApplication.Instance.TapticImpact(YHApplication.TapticImpactType.Light);

            // Repeated OnDrag calls inside the button therefore do not restart the fade or the
            // taptic.
            mTouched = true;
        }
        
    }

    private void Untouch()
    {
        if(mTouched)
        {
            mCanvasGroup.DOKill(false);

            mCanvasGroup.DOFade(1.0f, 0.1f).SetUpdate(true).SetEase(Ease.Linear).SetId(mCanvasGroup);
            
            mTouched = false;
        }
    }

    #endregion class methods

    #region event sink

    /// <summary>
    /// Walks up from the hovered object's parents and returns true on reaching the pressed object.
    /// For example, hovering the pressed button's child label returns true. A null pointerEnter
    /// returns false.
    /// </summary>
    private bool IsInButton(PointerEventData eventData)
    {
        GameObject go = eventData.pointerEnter;
        while(go)
        {
            if(go == eventData.pointerPress)
            {
                return true;
            }
            else
            {
                if(go.transform.parent)
                {
                    go = go.transform.parent.gameObject;
                }
                else
                {
                    return false;
                }
            }
        }

        return false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // 查看，是否划出范围了，如果划出范围了，则移除Touch状态
        if(IsInButton(eventData))
        {
            Touch();
        }
        else
        {
            Untouch();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Touch();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // 滚动列表时点击列表项，松开后也会执行OnPointerUp，
        // 所以只在Touch状态下，才触发Click事件。
        if(mTouched == true)
        {
            if(onClick != null)
            {
                onClick();
            }

            if (NeedClickUpSound)
                SampleSound2D.PlayEffect("1012");

            GameApplication.Instance.TapticImpact(YHApplication.TapticImpactType.Medium);
        }

        // Runs even without a click, so the alpha always returns to 1.
        Untouch();
    }

    #endregion event sink

    public void SetAdsTag(GameManager.eAdsTag adsTag)
    {
        this.adTrack = adsTag;
        // Restarting the countdown reports the new tag once after 0.6 seconds.
        mDelayTrackAd = 0.6f;
        mHasTrackAd = false;
    }
}

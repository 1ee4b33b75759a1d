/*
 * Fades the object's CanvasGroup from 0 to 1 over 0.6 s, then back to 0 over 0.6 s, then calls
 * onDone. SetUpdate(true) makes both tweens ignore Time.timeScale.
 */
using DG.Tweening;
using UnityEngine;

public class SplashNode : MonoBehaviour
{
    public void Show(System.Action onDone)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        group.alpha = 0f;
        group.DOFade(1f, 0.6f).SetUpdate(true).OnComplete(() =>
        {
            group.DOFade(0f, 0.6f).SetUpdate(true).OnComplete(() =>
            {
                Debug.Log("Splash done.");
                if (onDone != null)
                {
                    onDone();
                }
            });
        });
    }
}

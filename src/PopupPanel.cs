/*
 * Plays a popup's opening animation on Awake, using DOTween tweens set to ignore time scale. A
 * child named bg fades from 0.3 to 0.7 alpha, a child named frame bounces down from 150 units up
 * while untilting, and transforms listed by a subclass scale in one after another. Close destroys
 * the object and then raises onClose.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PopupPanel : MonoBehaviour {
	public event System.Action  onClose;
	protected virtual void Awake() {
        Image bg = YHUtils.FindComponent<Image>(gameObject, "bg");
        if (bg) {
            bg.color = new Color(0.04f, 0.04f, 0.08f, 0.3f);
			bg.DOFade(0.7f, 0.5f).SetEase(Ease.Linear).SetUpdate(true);
		}
        GameObject frame = YHUtils.FindGameObjectByName(gameObject, "frame");

        if (frame) {
			frame.transform.localPosition = new Vector3(0f, 150f, 0f);
			frame.transform.localRotation = Quaternion.Euler(30f, 30f, 0f);
			frame.transform.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.OutBounce).SetUpdate(true);
			frame.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutBounce).SetUpdate(true);
		}
		if (popupTransforms != null) {
			for (int i = 0, imax = popupTransforms.Length; i < imax; ++i) {
				popupTransforms[i].localScale = Vector3.zero;
				// Each transform starts 0.3 s after the one before, so the third starts at 0.6 s.
				popupTransforms[i].DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(i * 0.3f);
			}
		}
	}


	public void Close() {
		GameObject.Destroy(this.gameObject);
		if (onClose != null) {
			onClose ();
		}
	}
	

	/// <summary>
	/// Subclasses override this to list the transforms that pop in. The default null skips the
	/// scaling.
	/// </summary>
	protected virtual Transform[] popupTransforms {get{ return null;}}
}

/*
 * Drives a rocket pickup that spins once every 3 s and bobs 0.3 up and down while showing a ray
 * light. AppendToPlayer moves it onto the player's mount point and removes the light.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Rocket:MonoBehaviour
{
    private Transform mLastRayLightEffect;

    public Transform warHead
    {
        get { return YHUtils.FindGameObjectByName(this.gameObject, "warhead").transform; }
    }

    void Awake()
    {
        mLastRayLightEffect = GameManager.PlayEffect("RayLight", this.transform);
        transform.DOLocalRotate(new Vector3(0, 360,0), 3.0f).SetLoops(-1).SetRelative().SetEase(Ease.Linear);
        transform.DOLocalMoveY(0.3f, 1.0f).SetLoops(-1,LoopType.Yoyo).SetRelative().SetEase(Ease.InOutSine);
    }

    public Rocket AppendToPlayer(Player player)
    {
        this.transform.parent = player.rocketMountPoint;
        // Kills the endless idle tweens before the 0.15 s snap to the mount, so they cannot pull
        // it away again.
        this.transform.DOKill();
        this.transform.DOLocalRotate(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        this.transform.DOLocalMove(Vector3.zero, 0.15f).SetEase(Ease.InSine);
        GameObject.Destroy(mLastRayLightEffect.gameObject);
        return this;
    }
}

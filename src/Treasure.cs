/*
 * Runs a treasure box that drops in, spins and waits to be shot while a gunsight sweeps across it.
 * Create spawns it to follow the player, and onEnterCompleted fires when the entry spin ends.
 * BeAttacked takes over a warhead and freezes the sight. From then on Update flies the warhead
 * toward the box: a hit destroys the box and reports true, while a miss explodes after 6 units,
 * reports false and calls Leave.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Treasure : MonoBehaviour
{
    private Transform followTarget;
    private Player player;
    private Transform mBox;
    private Transform mGunsight;
    private Transform mWarheadRoot;
    private Transform mWarheadRotate;
    private Transform mWarheadObject;

    public System.Action onEnterCompleted;
    private System.Action<bool> onAttackCompleted;

    public static Treasure Create(Player player)
    {
        Treasure treasure = YHUtils.Instantiate("Entities/MapElement/Treasure/Treasure").AddComponent<Treasure>();
        treasure.followTarget = player.transform;
        treasure.player = player;
        return treasure;
    }

    public Transform box { get { return mBox; } }
    public Transform gunSight { get { return mGunsight; } }
    /// <summary>
    /// The sight sweeps from -3.5 to 3.5, so x = 0.8 counts as a hit and x = -1.2 as a miss.
    /// </summary>
    public bool hasHitTheTarget { get { return Mathf.Abs(gunSight.localPosition.x) < 1f; } }

    void Awake()
    {
        mWarheadRoot = YHUtils.FindGameObjectByName(this.gameObject, "warheadRoot").transform;
        mWarheadRotate = YHUtils.FindGameObjectByName(mWarheadRoot.gameObject, "warheadRotate").transform;
        mGunsight = YHUtils.FindGameObjectByName(this.gameObject, "gunsight").transform;
        mBox = YHUtils.FindGameObjectByName(this.gameObject, "box").transform;


        mGunsight.localPosition = new Vector3(-3.5f, 0f, 0f);
        // SetUpdate(true) makes these tweens ignore Time.timeScale, so they keep moving even when
        // game time is slowed.
        mGunsight.DOLocalMoveX(3.5f, 1.0f).SetUpdate(true).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

        mBox.localPosition = new Vector3(0f, 12f, 0f);
        mBox.DOLocalMoveY(0f, 0.6f).SetEase(Ease.OutBack).SetUpdate(true);
        mBox.DOPunchScale(new Vector3(0.3f,-0.6f,0.3f), 1.0f, 10, 1f).SetDelay(0.3f).SetEase(Ease.OutSine).SetUpdate(true);
        // onEnterCompleted must be assigned within 0.6 s, before this first spin finishes, or it
        // is skipped.
        mBox.DOLocalRotate(new Vector3(0, 360, 0), 0.6f).SetUpdate(true).SetRelative().SetEase(Ease.Linear).OnComplete(() =>
            {
                mBox.DOLocalRotate(new Vector3(0, 360, 0), 3.0f).SetLoops(-1).SetRelative().SetEase(Ease.Linear);

                if (onEnterCompleted != null)
                {
                    onEnterCompleted();
                }
            }
        );
    }

    void Update()
    {
        if (followTarget)
        {
            // Keeps the treasure 1 unit above and 15 ahead of the player, with x fixed at 0.
            Vector3 position = followTarget.position + new Vector3(0,1f, 15f);
            position.x = 0f;
            this.transform.position = position;
        }

        if (mWarheadObject)
        {
            // On a hit the warhead root turns toward the box every frame; on a miss it keeps its
            // launch heading. Either way it moves 12 units per second along its forward.
            if (hasHitTheTarget)
                mWarheadRoot.LookAt(mBox);
                
            mWarheadRoot.localPosition += mWarheadRoot.forward * Time.deltaTime * 12.0f;

            if (hasHitTheTarget)
            {
                if (Vector3.Distance(mBox.position,mWarheadObject.position) < 2f)
                {
                    SampleSound2D.PlayEffect("1003");
                    GameManager.PlayITOEffect("baozha", this.transform,5f).localPosition = mBox.localPosition;
                    GameManager.PlayFlyEffect("Effect/Diamonds/Diamonds", mBox, player.spinePoint);
                    GameObject.Destroy(mBox.gameObject);
                    mWarheadObject.GetComponent<MeshRenderer>().enabled = false;
                    mWarheadObject = null;
                    followTarget = null;
                    if (onAttackCompleted != null)
                    {
                        onAttackCompleted(true);
                    }
                }
            }
            else
            {
                // A miss ends once the root is more than 6 units along local z.
                if (mWarheadRoot.localPosition.z > 6.0f)
                {
                    if (onAttackCompleted != null)
                    {
                        onAttackCompleted(false);
                    }
    

                    SampleSound2D.PlayEffect("1003");
                    GameManager.PlayITOEffect("baozha", this.transform,5f).position = mWarheadObject.position;

                    mWarheadObject.GetComponent<MeshRenderer>().enabled = false;
                    mWarheadObject = null;
                    Leave();
                }
            }
        }
    }

    public void BeAttacked(Transform warhead,System.Action<bool> callback)
    {
        onAttackCompleted = callback;

        mWarheadObject = warhead;
        // The root takes the warhead's pose, and the warhead becomes a child of warheadRotate,
        // which spins it four times, each turn lasting a random 0.5 to 1 s, while it swings
        // sideways and back.
        mWarheadRoot.position = warhead.position;
        mWarheadRoot.rotation = warhead.rotation;
        mWarheadObject.parent = mWarheadRotate;
        mWarheadRotate.DOLocalRotate(new Vector3(0,0,360), 0.5f + UnityEngine.Random.Range(0f,0.5f)).SetLoops(4).SetUpdate(true).SetRelative().SetEase(Ease.Linear);
        mWarheadObject.DOLocalMoveX(1.5f + UnityEngine.Random.Range(0f, 0.5f), 1.0f).SetLoops(2, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.OutSine);


        GameManager.PlayITOEffect("trail", mWarheadObject, 0f);
        SampleSound2D.PlayEffect("1001");

        // Stopping the sweep fixes the sight where it is, and that position decides hit or miss
        // for the rest of the flight.
        mGunsight.DOKill();

        if (hasHitTheTarget)
        {
            GameManager.PlayEffect("Explode", this.transform);
            GameApplication.Instance.TapticImpact(YHApplication.TapticImpactType.Medium);
        }
        
    }

    public void Leave()
    {
        // The box spins once more and rises 8 units, and the treasure stops following the player.
        mBox.DOKill();
        mBox.DOLocalRotate(new Vector3(0, 360, 0), 0.6f).SetRelative().SetEase(Ease.Linear);
        mBox.DOLocalMoveY(8f, 0.6f).SetRelative().SetEase(Ease.InBack);

        followTarget = null;
    }
}

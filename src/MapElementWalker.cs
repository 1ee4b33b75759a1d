/*
 * Runs a walking map obstacle that stops, turns and walks on its own until something with a
 * Rigidbody strikes it, and then it becomes a ragdoll. Enter sets up the components and a LiteFSM
 * with idle, walk and turn states, starting in idle. While the element is running, Update advances
 * the FSM, and each state uses a forward box cast to pick the next one. Serialize restores the yaw
 * and adds a bobbing warning marker. OnTriggerEnter stops the FSM, passes part of the striker's
 * velocity to the ragdoll bodies and raises onBeStriked.
 */
using UnityEngine;
using System;
using ALVOFEN;
using LitJson;
using DG.Tweening;

public class MapElementWalker:MapElement
{

    private ALVOFEN.LiteFSM mGameFSM;
    private Collider mMainCollider;
    private Animator mMainAnimator;
    private Transform mSelfTrans;
    private Transform mRagdollTrans;
    private Transform mWarning;
    private const float cBoxCastDistance = 1f;
    private Vector3 mBoxCastSize = Vector3.zero;
    private int mAnimatorWalkingID;
    private float mNextCheckTickTime;

    public static Action<MapElementWalker, Collider> onBeStriked = null;

	public MapElementWalker()
	{
	}

    private bool isWalking
    {
        get { return mMainAnimator.GetBool(mAnimatorWalkingID); }
        set { mMainAnimator.SetBool(mAnimatorWalkingID, value);}
    }

    public override void Enter()
    {
        base.Enter();
        this.gameObject.layer = (int)YHPhysicsLayerMask.Opponent;
        mSelfTrans = this.transform;
        mMainAnimator = this.GetComponent<Animator>();
        mMainCollider = this.GetComponent<Collider>();
        mMainCollider.isTrigger = true;
        mMainAnimator.applyRootMotion = false;

        mRagdollTrans = YHUtils.FindGameObjectByNameInAllChildren(this.gameObject, "Bip001 Pelvis").transform;
        // These are half extents for the box cast: half the collider size plus a margin, so the
        // cast box is 0.1 wider and 2 taller overall than the collider's bounds.
        mBoxCastSize = mMainCollider.bounds.size * 0.5f + new Vector3(0.05f, 1f, 0.05f);
        mGameFSM = new ALVOFEN.LiteFSM();


        mGameFSM.Add("walk", OnEnterWalkState , OnUpdateWalkState, OnExitWalkState);
        mGameFSM.Add("idle", OnEnterIdleState, OnUpdateIdleState,null);
        mGameFSM.Add("turn", OnEnterTurnState, null, null);
        // Idle comes first, so a walker waits a random time before its first move.
        mGameFSM.NextState = "idle";

        mAnimatorWalkingID = Animator.StringToHash("walking");
    }

    public override MapElementType type
    {
        get { return MapElementType.Walker; }
    }

    public override string resPathPrefix
    {
        get
        {
            return "Entities/MapElement/Walker/";
        }
    }

    public override float refz
    {
        get
        {
            // Follows the pelvis bone, which moves with the ragdoll after a strike, and falls back
            // to the base value if the bone was not found.
            return mRagdollTrans ? mRagdollTrans.position.z : base.refz;
        }
    }

    #region Serialize
    public override void Serialize(JsonData jsonData)
    {
        base.Serialize(jsonData);
        // Yaw is read as an int and written back rounded, so the saved facing keeps whole degrees
        // only.
        transform.localEulerAngles = new Vector3(0f, (int)jsonData["ry"], 0f);

        mWarning = YHUtils.Instantiate("Entities/Information/warning", transform).transform;

        // This relative, endless yoyo makes the marker rise 0.5 and fall back, taking 0.3 s each
        // way.
        mWarning.DOLocalMoveY(0.5f, 0.3f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetRelative(true);
    }

    public override JsonData ToJson()
    {
        JsonData jsonData = base.ToJson();
        jsonData["ry"] = Mathf.RoundToInt(this.transform.localEulerAngles.y);
        return jsonData;
    }
    #endregion


    #region Event Callback
    void Update()
    {
        if (!this.isRunning) return;

        mGameFSM.Update(Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!this.isRunning) return;

        Rigidbody rigidbody = other.GetComponentInParent<Rigidbody>();
        Vector3 velocity = Vector3.zero;
        float slope = 0f;

        if (rigidbody)
        {
            velocity = rigidbody.velocity;
            // The absolute cosine between the striker's velocity and the direction to this walker,
            // halved, gives a value from 0 to 0.5. A head-on hit gives 0.5, and a contact below
            // 0.15 (cosine below 0.3) is ignored.
            slope = Mathf.Abs(Vector3.Dot((this.transform.position - rigidbody.position).normalized, velocity.normalized));
            slope *= 0.5f;

            if (slope < 0.15f) return;
        }
        else
        {
            return;
        }

        // Clearing both flags stops Update, so the FSM no longer runs.
        this.isRunning = false;
        this.enabled = false;

        // Kills tweens on the transform, such as a turn in progress, so its completion cannot pick
        // a new state.
        mSelfTrans.DOKill();

        // The collider goes off so the trigger cannot fire again, and the Animator goes off so it
        // no longer drives the bones.
        mMainCollider.enabled = false;
        mMainAnimator.enabled = false;

        if (mWarning)
        {
            GameObject.Destroy(mWarning.gameObject);
        }



        GameObject ragdollRoot = YHUtils.FindGameObjectByName(this.gameObject, "Bip001");

        ragdollRoot.SetActive(true);


        // velocity still holds the striker's speed as read above. Example: with slope 0.5 and mass
        // 120 the factor is 1, and the striker keeps half its own velocity.
        velocity *= slope * rigidbody.mass / 60f;
        rigidbody.velocity *= 1f - slope;

        Rigidbody[] rigidbodies = ragdollRoot.GetComponentsInChildren<Rigidbody>();

        foreach (var rb in rigidbodies)
        {
            // Each bone's speed scales with its world height: a bone at y = 2 gets the full scaled
            // velocity, and one at y = 0 gets none.
            rb.velocity = rb.position.y * 0.5f * velocity;
        }

        if (onBeStriked != null)
        {
            onBeStriked(this, other);
        }

    }
    #endregion

    #region FSM Stub
    
    private bool HasObstacleInView()
    {
        // Sweeps the margin box from the collider centre along the facing for 1 unit; any hit
        // counts as blocked.
        return UnityEngine.Physics.BoxCast(mMainCollider.bounds.center, mBoxCastSize, mSelfTrans.forward, mSelfTrans.rotation, cBoxCastDistance);
    }

    private void OnEnterWalkState(LiteFSMState state)
    {
        isWalking = true;
        // Root motion lets the walk animation move the walker, and it is switched off again on
        // exit.
        mMainAnimator.applyRootMotion = true;
    }

    private void OnUpdateWalkState(LiteFSMState state)
    {
        if (HasObstacleInView())
        {
            state.Performer.NextState = "idle";
        }
    }

    private void OnExitWalkState(LiteFSMState state)
    {
        mMainAnimator.applyRootMotion = false;
    }

    private void OnEnterIdleState(LiteFSMState state)
    {
        isWalking = false;
        // Idle lasts a random 0.5 to 2.5 of the state's TickTime before a check, which keeps
        // walkers out of step.
        mNextCheckTickTime = UnityEngine.Random.Range(0.5f, 2.5f);
    }

    private void OnUpdateIdleState(LiteFSMState state)
    {
        if (state.TickTime > mNextCheckTickTime)
        {
            state.Performer.NextState = HasObstacleInView() ? "turn" : "walk";
        }
    }

    private void OnEnterTurnState(LiteFSMState state)
    {
        isWalking = true;
        // Turns 90 degrees left over 0.5 s with the walk animation on, then idles if the way is
        // still blocked, or else walks.
        mSelfTrans.DORotate(new Vector3(0f, -90f, 0f), 0.5f).SetEase(Ease.InOutSine).SetRelative(true).
            OnComplete(delegate { state.Performer.NextState = HasObstacleInView() ? "idle" : "walk"; });
    }
    #endregion
}

/*
 * Runs a computer-controlled motorcycle that races relative to a host bike. Create picks a random
 * motor from the AI template and builds the bike, then InitAI copies the template's radar, pursuit
 * and speed settings and dresses the rider with a random weapon, hat and suit. Each LateUpdate
 * ticks a three-state steering machine (running, turning, aligning): the states read box casts
 * forward, left and right and write targetX. The same update sets the rpm cap from the host's own
 * cap, based on how far ahead of or behind the host the AI is. Play starts steering and fixes the
 * waiting distance from the starting gap, so host must be assigned before Play and Stop run.
 */
using UnityEngine;
using DG.Tweening;

public class MotorcycleAI : Motorcycle
{
    //------------------------------------------------------------
    public MotorcycleHost host;
    //------------------------------------------------------------
    private int mBoxCastForwardLayerMask;
    //------------------------------------------------------------
    private int mBoxCastHorizontalLayerMask;
    //------------------------------------------------------------
    private Vector3 mBoxCastSize;
    //------------------------------------------------------------
    private bool mCanBeatback;
    //------------------------------------------------------------
    private int mBeAttackTimes;
    //------------------------------------------------------------
    private float mMaxPursuitPos;
    //------------------------------------------------------------
    private float mBoxCastDistance;
    //------------------------------------------------------------
    private float mPursuitDistance;
    //------------------------------------------------------------
    private float mPursuitWidth;
    //------------------------------------------------------------
    private float mSpeedScale;
    //------------------------------------------------------------
    private float mIdlingScale;
    //------------------------------------------------------------
    private float mSprintScale;
    //------------------------------------------------------------
    private float mWaitingDistance;
    //------------------------------------------------------------
    private MeshRenderer mRankMeshRender;
    //------------------------------------------------------------
    private Material mRankMaterial;
    //------------------------------------------------------------
    private Transform mEmojiTransform;
    //------------------------------------------------------------
    private Material mEmojiMaterial;
    //------------------------------------------------------------
    private ALVOFEN.LiteFSM mAIControllerFSM;
	//------------------------------------------------------------
	private bool mIsTurnLeft;

    //------------------------------------------------------------
    public static MotorcycleAI Create(GameWorldMap gameWorldMap, AITemplate template)
    {
        // Random.Range with integers excludes the upper bound, so any index in motorList can be
        // picked; the list must not be empty, because Random.Range(0, 0) returns 0 and indexing an
        // empty list throws.
        var motorTemplate = template.motorList[Random.Range(0, template.motorList.Count)];
        var go = Create<MotorcycleAI>(motorTemplate, template.motorLevel, gameWorldMap);
        go.InitAI(template);
        return go;
    }
    //------------------------------------------------------------
    public AITemplate aiTemplate { get; private set; }
    //------------------------------------------------------------
    private float forwardHitDistance
    {
        get
        {
            RaycastHit hitInfo;
            // Distance along z from the bike to the hit point, e.g. bike at z=10 and hit at z=16
            // gives 6; a miss returns 99999, which exceeds any radar distance, so the "<
            // mBoxCastDistance" checks read a miss as a clear road.
            if (BoxCast(Vector3.forward, out hitInfo, mBoxCastForwardLayerMask))
                return hitInfo.point.z - mSelfTrans.position.z;
            return 99999;
        }
    }
    //------------------------------------------------------------
    private float leftHitDistance
    {
        get
        {
            RaycastHit hitInfo;
            // Positive when the hit lies at lower x, e.g. bike at x=2 and hit at x=-1 gives 3; the
            // turning code treats lower x as the left side.
            if (BoxCast(Vector3.left, out hitInfo, mBoxCastHorizontalLayerMask))
                return mSelfTrans.position.x - hitInfo.point.x;
            return 99999;
        }
    }
    //------------------------------------------------------------
    private float rightHitDistance
    {
        get
        {
            RaycastHit hitInfo;
            // Mirror of leftHitDistance: hit x minus bike x, so a hit at higher x gives a positive
            // gap.
            if (BoxCast(Vector3.right, out hitInfo, mBoxCastHorizontalLayerMask))
                return hitInfo.point.x - mSelfTrans.position.x;
            return 99999;
        }
    }
    //------------------------------------------------------------
    private void InitAI(AITemplate ai)
    {
        aiTemplate = ai;

        // The radar distance is both the cast length and the threshold the steering states compare
        // forward distances against.
        mBoxCastDistance = aiTemplate.radarCastDistance;


        mPursuitDistance = aiTemplate.pursuitDistance;
        mPursuitWidth = aiTemplate.pursuitWidth;

        mSpeedScale = aiTemplate.speedScale;
        mIdlingScale = aiTemplate.idlingScale;
        mSprintScale = aiTemplate.sprintScale;

        // These are half-extents for Physics.BoxCast, so the box is 1 wide in x, 20 tall and 1.6
        // deep.
        mBoxCastSize = new Vector3(0.5f,10,0.8f);

        player.SetWeapon(ai.weaponList[Random.Range(0, ai.weaponList.Count)], ai.weaponLevel);
        player.hat = ai.hatList[Random.Range(0, ai.hatList.Count)];
        player.suit = ai.suitList[Random.Range(0, ai.suitList.Count)];

        // The integer draw is 0 to 99, so attackPossibility 30 gives beat-back on draws 0 to 29, a
        // 30% chance; 100 or more always succeeds and 0 or less never does.
        mCanBeatback = ai.attackPossibility > Random.Range(0, 100);
        // A beat-back bike may attack at once only when hurtToBeatBack is zero or less; otherwise
        // BeAttacked enables attack after that many hits, and a bike without beat-back starts
        // unable to attack.
        mCanAttack = mCanBeatback ? (ai.hurtToBeatBack <= 0) : false;
    }
    //------------------------------------------------------------
    protected override void Init(GameWorldMap map)
    {
        base.Init(map);

        groupID = 1;

        // The forward mask includes Obstacle, while the side mask swaps it for Boundary and
        // AccelerationRibbon, so lane changes stop at the track edges.
        mBoxCastForwardLayerMask = YHUtils.NameToLayer("Motor", "Vehicle", "Walker", "Obstacle");
        mBoxCastHorizontalLayerMask = YHUtils.NameToLayer("Motor", "Vehicle", "Walker", "Boundary", "AccelerationRibbon");

        // No state has an enter callback; each only runs its update handler while active.
        mAIControllerFSM = new ALVOFEN.LiteFSM();
        mAIControllerFSM.Add("running", null, OnRunningUpdate);
        mAIControllerFSM.Add("turning", null, OnTurningUpdate);
        mAIControllerFSM.Add("aligning", null, OnAligningUpdate);

        // Starting targetX at the current x keeps the bike in its lane until a steering state
        // moves it.
        targetX = mSelfTrans.position.x;


        mRankMeshRender = YHUtils.Instantiate(GameManager.GetText("@23005"), mSelfTrans).GetComponent<MeshRenderer>();
        // The material accessor yields a per-renderer instance, so changing its texture offset in
        // OnRankChanged affects only this bike's rank display.
        mRankMaterial = mRankMeshRender.material;

        // Pursuit speed matching applies only while the host is within this fraction of the map,
        // e.g. length 1000 and Pursuit_Range 0.8 stop pursuit once the host passes z=800.
        mMaxPursuitPos = map.length * GameManager.config.Pursuit_Range;
	}
    //------------------------------------------------------------
    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Steering runs after the base update each frame and only changes targetX; the base class
        // does the actual driving.
        mAIControllerFSM.Update(Time.deltaTime);

        if (host)
        {
            var hostPos = host.transform.position;
            var selfPos = mSelfTrans.position;

            var distance = selfPos.z - hostPos.z;
            // Positive distance means the AI is ahead; beyond mWaitingDistance it stops driving
            // until the host closes the gap.
            if (distance > mWaitingDistance)
            {
                drive = false;
            }
            else
            {
                drive = true;
                // Near the host, the cap blends from the host's cap toward idlingScale when ahead
                // or sprintScale when behind, by |distance|/mPursuitDistance; e.g. pursuit 20, 10
                // ahead and idling 0.8 give Lerp(1, 0.8, 0.5) = 0.9 times the host cap.
                if (hostPos.z < mMaxPursuitPos && Mathf.Abs(distance) < mPursuitDistance && Mathf.Abs(selfPos.x-hostPos.x) < mPursuitWidth)
                    mcf_max_rpm = host.attribute.mcf_max_rpm * Mathf.Lerp(1, distance > 0 ? mIdlingScale : mSprintScale, Mathf.Abs(distance) / mPursuitDistance);
                else
                    mcf_max_rpm = host.attribute.mcf_max_rpm * mSpeedScale;
            }
        }
    }

    //------------------------------------------------------------
    protected override void OnRankChanged()
    {
        // Rank 0 hides the display; other ranks pick a cell from a texture sheet.
        if (rank == 0)
        {
            mRankMeshRender.enabled = false;
        }else{
            mRankMeshRender.enabled = true;
            // Odd ranks use the column at x=0.36 and each pair of ranks moves down 0.125, e.g.
            // rank 3 gives (0.36, -0.125) and rank 4 gives (0, -0.25).
            mRankMaterial.mainTextureOffset = new Vector2((rank%2) * 0.36f,-0.125f * (rank/2));
        }
    }
    //------------------------------------------------------------
    protected override void BeAttacked(Motorcycle aggressor, Vector3 hitPoint, int combo)
    {
        base.BeAttacked(aggressor, hitPoint, combo);
        if (mCanBeatback)
        {
            // Only beat-back bikes count hits; e.g. with hurtToBeatBack 3, the third hit enables
            // attack, and later hits keep it enabled.
            if (++mBeAttackTimes >= aiTemplate.hurtToBeatBack)
            {
                mCanAttack = true;
            }
        }

        // A destroyed bike hides its rank at once, and its object is removed 8 seconds later so
        // the crash can play out.
        if (HP <= 0)
        {
            mRankMeshRender.enabled = false;
            //-----------------------------------------
            Destroy(gameObject, 8);
        }
    }
    //------------------------------------------------------------
    private bool BoxCast(Vector3 direction, out RaycastHit hitInfo, int layerMask)
    {
        var center = mSelfTrans.position;
        // The centre is lifted to y = 10.25, so the 10-unit half-height box spans about y 0.25 to
        // 20.25 and does not touch the ground.
        center.y = mBoxCastSize.y + 0.25f;
        // Identity rotation aligns the box with the world axes, so the distance getters can
        // compare plain x and z.
        return Physics.BoxCast(center, mBoxCastSize, direction, out hitInfo, Quaternion.identity, mBoxCastDistance, layerMask);
    }
    //------------------------------------------------------------
    private void OnRunningUpdate(ALVOFEN.LiteFSMState state)
    {
        // Using TickTime as the Lerp factor (clamped to 0..1) moves targetX toward the current x,
        // fading any steering offset left from turning or aligning.
        targetX = Mathf.Lerp(targetX, mSelfTrans.position.x, state.TickTime);

        if (forwardHitDistance < mBoxCastDistance)
        {
            var leftDis = leftHitDistance;
            var rightDis = rightHitDistance;
            // The bike turns only when at least one side has more than 1 unit of room; it goes to
            // the roomier side, and a tie, including two misses, turns right.
            if(leftDis > 1 || rightDis > 1)
            {
                mIsTurnLeft = leftDis > rightDis;
                state.Performer.NextState = "turning";
            }
        }
        else
        {
            // With the road clear, a bike more than 3.5 from centre heads back inward; positive x
            // means turning left, and it aligns only when that side has more than 1.5 units of
            // room.
            if (Mathf.Abs(mSelfTrans.position.x) > 3.5f)
            {
                mIsTurnLeft = mSelfTrans.position.x > 0;
                if (mIsTurnLeft)
                {
                    if(leftHitDistance > 1.5f)
                    {
                        state.Performer.NextState = "aligning";
                    }
                }
                else
                {
                    if (rightHitDistance > 1.5f)
                    {
                        state.Performer.NextState = "aligning";
                    }
                }

            }
		}
    }
    //------------------------------------------------------------
    private void OnTurningUpdate(ALVOFEN.LiteFSMState state)
    {
        var forwardDis = forwardHitDistance;
        if (forwardDis < mBoxCastDistance)
        {
			// The first factor ramps the turn in over half a unit of TickTime; the second grows as
			// the obstacle nears, floored at 0.3; e.g. radar 10 and obstacle 4 ahead give 0.6, so
			// targetX sits 3 units to the side.
			var v = Mathf.Clamp01(state.TickTime * 2) * Mathf.Max(0.3f,(mBoxCastDistance - forwardDis) / mBoxCastDistance);
            if (mIsTurnLeft)
            {
				// A side gap under 1 ends the turn, and running then re-evaluates both sides.
				if (leftHitDistance < 1)
				{
					state.Performer.NextState = "running";
				}
                else
                {
                    targetX = mSelfTrans.position.x - v * 5;
                }
            }else{
				if (rightHitDistance < 1)
				{
					state.Performer.NextState = "running";
				}
                else
                {
                    targetX = mSelfTrans.position.x + v * 5;
                }
			}
        }else{
            // Once nothing is within radar range ahead, the turn ends.
            state.Performer.NextState = "running";
		}
    }
    //------------------------------------------------------------
    private void OnAligningUpdate(ALVOFEN.LiteFSMState state)
    {
        // Aligning lasts only while the bike is over 3 from centre and the road ahead is clear;
        // anything else returns to running.
        if(Mathf.Abs(mSelfTrans.position.x) > 3 && forwardHitDistance > mBoxCastDistance)
        {
            // The target eases toward x=3 or x=-3 on the bike's own side; e.g. a bike at x=4
            // turning left moves down toward 3.
            targetX = Mathf.Lerp(targetX, mIsTurnLeft?3:-3, state.TickTime);

            if (mIsTurnLeft)
            {
                if (leftHitDistance < 1)
                {
                    state.Performer.NextState = "running";
                }
            }
            else
            {
                if (rightHitDistance < 1)
                {
                    state.Performer.NextState = "running";
                }
            }
        }
        else
        {
            state.Performer.NextState = "running";
        }
    }
    //------------------------------------------------------------
    public override void Play()
    {
        base.Play();
        // Steering stays idle until Play selects the running state.
        mAIControllerFSM.NextState = "running";
        // The starting gap is added to the template value; e.g. waitingDistance 15 with a start 5
        // ahead of the host lets the AI lead by up to 20 before it waits.
        mWaitingDistance = aiTemplate.waitingDistance + (transform.position.z - host.transform.position.z);
    }
    //------------------------------------------------------------
    public override void Stop()
    {
        base.Stop();
        mRankMeshRender.enabled = false;

        // A bike more than 5 units behind the host is removed at the end of the frame; otherwise
        // it stays visible for 5 seconds.
        var farBehind = host.transform.position.z - mSelfTrans.position.z > 5;
        Destroy(gameObject, farBehind ? 0 : 5);
    }
    //------------------------------------------------------------
    public override void ShowEmoji(bool happy)
    {
        // The emoji is created once, on first use, at zero scale so it can pop in.
        if(!mEmojiTransform)
        {
            mEmojiTransform = YHUtils.Instantiate("Entities/Information/emoji", mSelfTrans).transform;
            mEmojiMaterial = mEmojiTransform.GetComponent<MeshRenderer>().material;
            mEmojiTransform.localScale = Vector3.zero;
        }
        // Killing running tweens lets a repeated call restart the pop cleanly.
        mEmojiTransform.DOKill();
        // Both tweens start together: the pop grows over 0.3 s, and the shrink waits 1 s;
        // SetUpdate(true) lets them play regardless of Time.timeScale.
        mEmojiTransform.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
        mEmojiTransform.DOScale(0,0.1f).SetEase(Ease.Linear).SetUpdate(true).SetDelay(1);
		// The sheet has four columns at 0.25 steps; happy picks the y offsets -0.5 or -0.75,
		// otherwise 0 or -0.25.
		mEmojiMaterial.mainTextureOffset = new Vector2(Random.Range(0,4) * 0.25f,-(happy ? 0.5f : 0) - Random.Range(0,2) * 0.25f);
    }
}

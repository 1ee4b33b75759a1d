/*
 * Drives the rider on a motorcycle: animator parameters, cosmetics (suit texture, hat, crown),
 * weapon mounting and attack timing. SetWeapon builds the weapon model and a set of
 * attackDetectDirections that depends on the weapon type. Attack picks a random motion,
 * cross-fades into it and starts a coroutine that fires the caller's trigger after the motion's
 * delay: once for sticks, and for guns shot after shot until attackTimes is reached or the target
 * dies. CanAttack gates attacks on the cooldown and on the base layer sitting in the drive state.
 * InterruptAttack and the end of a gun burst reset the shared attack state, and ExecuteDeath and
 * Hurt throw the hat and weapon off as physics objects.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	//------------------------------------------------------------
	public Transform ikTarget;
	//------------------------------------------------------------
	public enum IKType
	{
		none,
		leftHand,
		rightHand
	}
	//------------------------------------------------------------
	public IKType ikType;
	//------------------------------------------------------------
	public Transform attackRefPoint;
	//------------------------------------------------------------
	public MeshRenderer crown;
    //------------------------------------------------------------
    public System.Action<float> onGunAttackOver;
    //------------------------------------------------------------
    public System.Action<int, int> onGunAttack;
	//------------------------------------------------------------
	public bool attacking;
	//------------------------------------------------------------
	private GameObject mWeaponObject;
	//------------------------------------------------------------
	private MeleeWeaponTrail mWeaponTrail;
	//------------------------------------------------------------
	private GameObject mWeaponFireEffectObject;
	//------------------------------------------------------------
	public Vector3[] attackDetectDirections;
	//------------------------------------------------------------
	private SuitTemplate mSuitTemplate;
	//------------------------------------------------------------
	private GameObject mHat;
	//------------------------------------------------------------
	private HatTemplate mHatTemplate;
	//------------------------------------------------------------
	public Transform hatMountPoint;
	//------------------------------------------------------------
	private int mAttackTimes;
	//------------------------------------------------------------
	private Motorcycle mAttackTarget;
	//------------------------------------------------------------
	private System.Action<int> mAttackTrigger;
	//------------------------------------------------------------
	private WeaponMotionTemplate mAttackMotion;
	//------------------------------------------------------------
	private Transform mBip001Spine;
	//------------------------------------------------------------
	private Transform mLeftWeaponMountPoint;
	//------------------------------------------------------------
	private Transform mRightWeaponMountPoint;
	//------------------------------------------------------------
	private Transform mLastAttackEffect;
	//------------------------------------------------------------
	private Animator mAnimator;
	//------------------------------------------------------------
	private float mLastAttackTime;
	//------------------------------------------------------------
	private int mSpeedValueID = -1;
	//------------------------------------------------------------
	private int mTurnValueID = -1;
	//------------------------------------------------------------
	private int mRunningID = -1;
	//------------------------------------------------------------
	private int mAniMirrorID = -1;
	//------------------------------------------------------------
	private int mDriveStateID = -1;
	//------------------------------------------------------------
	private int mShootingID = -1;
	//------------------------------------------------------------
	public static Player Create(Transform parent)
	{
		// Unity runs Awake during AddComponent on an active object, so the returned Player already
		// has its mount points and animator hashes.
		return YHUtils.Instantiate("Entities/Player/player", parent).AddComponent<Player>();
	}
	//------------------------------------------------------------
	public float aniSpeedValue
    {
		// The 0.15 s damping only advances when this is set every frame with that frame's
		// deltaTime.
		set { mAnimator.SetFloat(mSpeedValueID,value, 0.15f, Time.deltaTime); }
	}
	//------------------------------------------------------------
	public float aniTurnValue
	{
		set { mAnimator.SetFloat(mTurnValueID, value); }
	}
	//------------------------------------------------------------
	public bool aniRunning
	{
		set { mAnimator.SetBool(mRunningID, value); }
	}
	//------------------------------------------------------------
	public Animator mainAnimator
    {
        get { return mAnimator; }
    }
	//------------------------------------------------------------
	public Transform rocketMountPoint
    {
        // The mount point is searched by name on every access rather than cached.
        get { return YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponRocket").transform; }
    }
	//------------------------------------------------------------
	public Transform spinePoint
    {
        get { return mBip001Spine; }
    }
	//------------------------------------------------------------
	public WeaponTemplate weapon { get; private set; }
	//------------------------------------------------------------
	public WeaponAttributeTemplate weaponAttribute { get; private set; }
    //------------------------------------------------------------
    public bool weaponVisible
    {
        // Reads as false when no weapon model exists; writes are ignored in that case.
        get { return mWeaponObject ? mWeaponObject.activeSelf : false; }
        set { if (mWeaponObject) mWeaponObject.SetActive(value); }
    }
	//------------------------------------------------------------
	public SuitTemplate suit
	{
		get { return mSuitTemplate; }
		set
		{
			// A null suit keeps the previous suit and logs an error instead of clearing the
			// texture.
			if(value != null)
			{
				mSuitTemplate = value;
				// The texture goes onto a per-renderer material instance of the child named
				// SkinMesh.
				YHUtils.FindGameObjectByName(gameObject, "SkinMesh").GetComponent<SkinnedMeshRenderer>().material.mainTexture = Resources.Load<Texture>(mSuitTemplate.texPath);
			}
			else
			{
				Debug.LogError("角色套装不能为空!!!");
			}
		}
	}
	//------------------------------------------------------------
	public HatTemplate hat
	{
		get { return mHatTemplate; }
		set
		{
			// Assigning the current hat does nothing; a new or null hat destroys the old model,
			// and a null hat leaves none.
			if(mHatTemplate != value)
			{
				mHatTemplate = value;

				if (mHat) Destroy(mHat);

				if (mHatTemplate != null) 
                {
                    mHat = YHUtils.Instantiate(mHatTemplate.prefabPath, hatMountPoint);
                }
			}
		}
	}
	//------------------------------------------------------------
	protected virtual void Awake()
	{
		// SetWeapon repositions this reference point according to the weapon.
		attackRefPoint = YHUtils.AddChild(new GameObject("__AttackRefPoint"), transform).transform;

		hatMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Hat").transform;

		mBip001Spine = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Bip001 Spine").transform;

		// The crown sits on the hat mount and stays hidden until other code enables it.
		crown = YHUtils.Instantiate("Entities/Information/crown", hatMountPoint).GetComponent<MeshRenderer>();
		crown.enabled = false;

		mAnimator = GetComponent<Animator>();

		// The hashes are cached once for the animator calls; mDriveStateID is a full-path hash,
		// which CanAttack compares against fullPathHash.
		mSpeedValueID = Animator.StringToHash("SpeedValue");
		mTurnValueID = Animator.StringToHash("TurnValue");
		mRunningID = Animator.StringToHash("Running");
		mAniMirrorID = Animator.StringToHash("AniMirror");
		mShootingID = Animator.StringToHash("Shooting");
		mDriveStateID = Animator.StringToHash("Base Layer.drive");
    }
    //------------------------------------------------------------
    void OnAnimatorIK(int layerIndex)
    {
        if(ikTarget)
        {
            // With no IK hand, only a look-at with half body and half head weight is applied; with
            // a hand, the head looks fully, and that hand reaches toward the target at half
            // weight.
            mAnimator.SetLookAtPosition(ikTarget.transform.position);
            if (ikType == IKType.none) 
            {
                mAnimator.SetLookAtWeight(1, 0.5f, 0.5f);
                return;
            }
            mAnimator.SetLookAtWeight(1, 0, 1);

            var goal = (ikType == IKType.leftHand) ? AvatarIKGoal.LeftHand : AvatarIKGoal.RightHand;
            mAnimator.SetIKPosition(goal, ikTarget.transform.position);
            mAnimator.SetIKPositionWeight(goal, 0.5f);
        }
    }
	//------------------------------------------------------------
	public void SetWeapon(ShopDataWeapon shopDataWeapon)
	{
		SetWeapon(shopDataWeapon.template, shopDataWeapon.attribute);
	}
	//------------------------------------------------------------
	public void SetWeapon(WeaponTemplate weaponTemplate, int weaponLevel)
	{
        // Levels are 1-based and clamped, e.g. 3 attributes and level 5 give index 2, and level 0
        // gives index 0; the list must not be empty.
        var index = Mathf.Clamp(weaponLevel - 1, 0, weaponTemplate.attributeList.Count - 1);
        var attribute = weaponTemplate.attributeList[index];
		SetWeapon(weaponTemplate, attribute);
	}
	//------------------------------------------------------------
	public void SetWeapon(WeaponTemplate template, WeaponAttributeTemplate attribute)
	{
		weapon = template;
		weaponAttribute = attribute;

        if (mWeaponObject)
		{
			// DestroyImmediate removes the old model at once rather than at the end of the frame.
			DestroyImmediate(mWeaponObject);
		}

		mWeaponFireEffectObject = null;

        var attackDistance = attribute.attackDistance;

        if (template.type == WeaponType.gun)
        {
            mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponGunL").transform;
            mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponGunR").transform;
            // Guns sweep 11 directions at 6° steps from 60° to 120°; with cos on x and sin on z,
            // i=5 gives 90°, i.e. (0, 0, attackDistance).
            attackDetectDirections = new Vector3[11];
            var delta = 60.0f / (attackDetectDirections.Length - 1);
            for(int i = 0, end = attackDetectDirections.Length; i < end;++i )
            {
                var d = (60 + i * delta) * Mathf.Deg2Rad;
                attackDetectDirections[i] = new Vector3(Mathf.Cos(d) * attackDistance, 0, Mathf.Sin(d) * attackDistance);
            }

        }
        else
        {
            mLeftWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponL").transform;
            mRightWeaponMountPoint = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "weaponR").transform;

            if (template.attackMultipleTargets)
            {
                // Multi-target melee weapons use 7 directions at 30° steps, a half circle from +x
                // through +z to -x.
                attackDetectDirections = new Vector3[7];
                var delta = 180.0f / (attackDetectDirections.Length - 1);
                for (int i = 0, end = attackDetectDirections.Length; i < end; ++i)
                {
                    var d = i * delta * Mathf.Deg2Rad;
                    attackDetectDirections[i] = new Vector3(Mathf.Cos(d) * attackDistance, 0, Mathf.Sin(d) * attackDistance);
                }
            }
            else
            {
                // Single-target melee weapons check straight to either side.
                attackDetectDirections = new Vector3[2];
                attackDetectDirections[0] = new Vector3(attackDistance, 0, 0);
                attackDetectDirections[1] = new Vector3(-attackDistance, 0, 0);
            }
        }

        // An empty prefab path means no weapon model, so the trail and fire effect stay unset.
        if (template.prefabPath != string.Empty)
        {
            // The model starts on the left mount; ResetAttackDirection moves it to the side facing
            // each target.
            mWeaponObject = YHUtils.Instantiate(template.prefabPath, mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * attribute.modelScale);

			mWeaponTrail = YHUtils.FindComponent<MeleeWeaponTrail>(mWeaponObject, "trail");

            mWeaponFireEffectObject = YHUtils.FindGameObjectByName(mWeaponObject, "fire");
            // The fire effect starts hidden; each gun shot toggles it to replay.
            if (mWeaponFireEffectObject)
                mWeaponFireEffectObject.SetActive(false);
			
			if (mWeaponTrail)
			{
				mWeaponTrail.Emit = false;
				// The trail starts off and is rooted at the rider; ResetAttackDirection turns it
				// on for the swing.
				mWeaponTrail.root = transform;
			}
        }

        if (weapon.attackMultipleTargets)
        {
            attackRefPoint.localPosition = new Vector3(0, 0.5f, 0);
        }
        else
        {
            // Single-target weapons with a model put the reference point higher and further back
            // than weapons without one.
            attackRefPoint.localPosition = mWeaponObject ? new Vector3(0, 1f, -0.25f) : new Vector3(0, 0.8f, -0.1f);
        }
    }
	//------------------------------------------------------------
	public void FlyOut<T>(GameObject go,Vector3 velocity) where T : Collider
    {
        if (go)
        {
            // Detaching the object and adding a collider and a rigidbody (mass 10, drag 0.3) lets
            // it tumble away on its own; a null object is ignored.
            go.transform.parent = null;
            go.AddComponent<T>();
            var rig = go.AddComponent<Rigidbody>();
            rig.interpolation = RigidbodyInterpolation.Interpolate;
            rig.mass = 10;
            rig.drag = 0.3f;
            rig.velocity = velocity;
        }
    }
    //------------------------------------------------------------
    public void ExecuteDeath(Vector3 velocity)
    {
        // Every child rigidbody becomes dynamic with its collider on and the same launch velocity,
        // turning the rider into a ragdoll.
        var rigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (var item in rigidbodies)
        {
            item.isKinematic = false;
            item.GetComponent<Collider>().enabled = true;
            item.velocity = velocity;
            item.interpolation = RigidbodyInterpolation.Interpolate;
        }

        FlyOut<BoxCollider>(mWeaponObject, velocity);
        FlyOut<SphereCollider>(mHat, velocity);

        Destroy(this);
        // Removing this component and the animator stops them from driving the ragdoll bones.
        Destroy(mAnimator);
        if (mWeaponTrail)
            Destroy(mWeaponTrail.gameObject);
    }
	//------------------------------------------------------------
	public void Hurt(bool mirror, Vector3 rigVelocity)
	{
		//---------------------------------------------
		FlyOut<SphereCollider>(mHat, rigVelocity + new Vector3(mirror ? -2 : 2, 2, 4));
		// Clearing both references means a later hat assignment spawns a fresh hat instead of
		// destroying the thrown one.
		mHat = null;
		mHatTemplate = null;
		//---------------------------------------------
		mAnimator.SetBool(mAniMirrorID, mirror);
		mAnimator.Play("hurt");
	}
	//------------------------------------------------------------
	public bool CanAttack()
    {
        // An attack needs the cooldown to have passed, no transition on layer 0 and layer 0 in the
        // drive state.
        return Time.time - mLastAttackTime > weaponAttribute.attackInterval
               && !mAnimator.IsInTransition(0)
               && mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == mDriveStateID;
    }
	//------------------------------------------------------------
	public void InterruptAttack(bool killAttackEffect = true)
	{
        // Stopping coroutines cancels any pending trigger, so an interrupted attack never fires
        // its callback.
        StopAllCoroutines();

        mAnimator.SetBool(mShootingID, false);

        mAttackTrigger = null;
        mAttackTimes = 0;
        mLastAttackTime = Time.time;//将上一次的释放时间设为当前时间，实现武器cd
        ikTarget = null;
        ikType = IKType.none;

        attacking = false;//销毁攻击

        // Passing false keeps the effect playing, as the stick attack does when it ends normally.
        if (mLastAttackEffect && killAttackEffect)
            Destroy(mLastAttackEffect.gameObject);
	}
	//------------------------------------------------------------
	public void Attack(Motorcycle target, System.Action<int> onAttackTrigger)
    {
		//------------------------------------
		mAttackTarget = target;
		mAttackTrigger = onAttackTrigger;
		// The motion list must not be empty.
		mAttackMotion = weapon.motionList[Random.Range(0, weapon.motionList.Count)];

        if (weapon.attackEffect != string.Empty)
        {
            mLastAttackEffect = GameManager.PlayITOEffect(weapon.attackEffect, transform, 2);
            // Mirror is true when the target has larger x; the effect's first child is flipped on
            // x to face it and scaled by the weapon's model scale.
            var mirror = mAttackTarget.transform.position.x - transform.position.x > 0;
            if (mLastAttackEffect.childCount > 0)
            {
                mLastAttackEffect.GetChild(0).transform.localScale = new Vector3(mirror ? 1 : -1, 1, 1) * weaponAttribute.modelScale;
            }
        }

        mAnimator.CrossFade(mAttackMotion.key, 0.15f);

        mLastAttackTime = Time.time;
        // Stopping coroutines before starting a new one keeps a previous attack's coroutine from
        // firing alongside it.
        StopAllCoroutines();

        attacking = true;
		//------------------------------------
		switch(weapon.type)
        {
		case WeaponType.gun: 
            mAnimator.SetBool(mShootingID, true);
            StartCoroutine(ExecuteGunAttack());
            break;
		case WeaponType.stick:
            StartCoroutine(ExecuteStickAttack());
            break;
		}
    }
    //------------------------------------------------------------
    private bool ResetAttackDirection()
    {
        // The weapon moves to the right mount when the target has larger x; motions marked as
        // mirrored invert the animator's mirror flag.
        var mirror = mAttackTarget.transform.position.x - transform.position.x > 0;

        if (mWeaponObject)
        {
            YHUtils.AddChild(mWeaponObject, mirror ? mRightWeaponMountPoint : mLeftWeaponMountPoint, Vector3.zero, Quaternion.identity, Vector3.one * weaponAttribute.modelScale);
            if (mWeaponTrail)
            {
                mWeaponTrail.Emit = true;
                mWeaponTrail.emitTime = 2;
            }
        }

        mAnimator.SetBool(mAniMirrorID, mAttackMotion.mirror ? !mirror : mirror);

        return mirror;
    }
    //------------------------------------------------------------
    private System.Collections.IEnumerator ExecuteStickAttack()
    {
        ResetAttackDirection();

        // After the trigger delay, the trigger waits for the next fixed update so hit checks line
        // up with a physics step.
        yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);

        yield return new WaitForFixedUpdate();
        //-------------------------------------            
        if (mAttackTrigger != null)
        {
            // Sticks trigger once with index 0, then reset through InterruptAttack, which also
            // starts the cooldown.
            mAttackTrigger(0);
        }

        InterruptAttack(false);
    }
    //------------------------------------------------------------
    private System.Collections.IEnumerator ExecuteGunAttack()
    {
        bool mirror = ResetAttackDirection();
        // IK aims at the target's spine; single-hand guns reach with the hand on the target's
        // side.
        ikTarget = mAttackTarget.player.spinePoint;
        if(weapon.singleHand)
        {
            ikType = mirror ? IKType.rightHand : IKType.leftHand;
        }

        yield return new WaitForSeconds(mAttackMotion.attackTriggerDelay);

        yield return new WaitForFixedUpdate();
        //-------------------------------------
        if (mWeaponFireEffectObject) 
		{
			// Switching the effect off then on restarts it for every shot.
			mWeaponFireEffectObject.SetActive(false);
			mWeaponFireEffectObject.SetActive(true);
		}
        //-------------------------------------
        if (weapon.sound != null)
			SampleSound2D.PlayEffect(weapon.sound.key);
		//-------------------------------------
		if (mAttackTrigger != null)
        {
            // The trigger receives the zero-based shot index.
            mAttackTrigger(mAttackTimes);
        }
        //-------------------------------------
        var hasAttackTimes = ++mAttackTimes < weaponAttribute.attackTimes;
        if (hasAttackTimes && mAttackTarget && mAttackTarget.HP > 0)
        {
            if (onGunAttack != null)
                onGunAttack(mAttackTimes, weaponAttribute.attackTimes);
            // Each further shot is a new coroutine, which faces the target again and waits the
            // trigger delay again.
            StartCoroutine(ExecuteGunAttack());
        }
        else
        {
            mAnimator.SetBool(mShootingID, false);

            mAttackTrigger = null;
            attacking = false;
            ikTarget = null;
            ikType = IKType.none;
            mAttackTimes = 0;

            // A burst cut short by a dead or missing target sets the last attack time to 0, so the
            // cooldown check passes at once; a full burst starts the cooldown and reports its
            // length.
            if (hasAttackTimes)
            {
                mLastAttackTime = 0;
            }
            else
            {
                mLastAttackTime = Time.time;
                //-----------------------------
                if (onGunAttackOver != null)
                    onGunAttackOver(weaponAttribute.attackInterval);
            }
        }
    }
}

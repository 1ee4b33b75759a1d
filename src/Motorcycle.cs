/*
 * A bike-and-rider combatant driven by a small state machine. Create instantiates the prefab, adds
 * the component, picks the per-level attribute row and calls Init, which copies stats, creates the
 * Player and registers the "running", "outControl" and "dead" states. LateUpdate ticks the machine
 * each frame. In "running" the bike eases its forward speed, steers toward targetX, feeds the
 * Player's animation values and, when allowed, ray-casts for a rival in another group to strike.
 * BeAttacked subtracts the aggressor's weapon value from HP, and once HP reaches zero it switches
 * to "dead" and raises onDead.
 */
using System;
using UnityEngine;

public class Motorcycle : MonoBehaviour
{
    //------------------------------------------------------------
    private const float cAcceleration = 8f;
    //------------------------------------------------------------
    public float HP;
    //------------------------------------------------------------
    public int groupID;
    //------------------------------------------------------------
    public float targetX;
    //------------------------------------------------------------
    public bool drive;
    //------------------------------------------------------------
    public float mcf_max_rpm;
    //------------------------------------------------------------
    public float mcf_max_brakeTorque;
    //------------------------------------------------------------
    public float mcf_horizontal_sensitivity;
    //------------------------------------------------------------
    public ALVOFEN.LiteFSM mainFSM;
    //------------------------------------------------------------
    public Rigidbody mainRigidbody;
    //------------------------------------------------------------
    protected bool mCanAttack;
    //------------------------------------------------------------
    protected Transform mSelfTrans;
    //------------------------------------------------------------
    protected bool enableTireTrace;
    //------------------------------------------------------------
    protected string defaultTireEffectName;
    //------------------------------------------------------------
    private int mRank;
    //------------------------------------------------------------
    public event Action<Motorcycle> onDead;
    //------------------------------------------------------------
    public static T Create<T>(MotorcycleTemplate template, int level, GameWorldMap map) where T : Motorcycle
    {
        T motor = YHUtils.Instantiate(template.prefabPath).AddComponent<T>();
        motor.template = template;
        // Level is 1-based and clamped into the list, so with three rows, level 0 picks index 0
        // and level 5 picks index 2.
        motor.attribute = template.attributeList[Mathf.Clamp(level - 1, 0, template.attributeList.Count - 1)];
        // Init reads attribute, so it must run after template and attribute are assigned.
        motor.Init(map);
        return motor;
    }
    //------------------------------------------------------------
    public MotorcycleTemplate template { get; private set; }
    //------------------------------------------------------------
    public MotorcycleAttributeTemplate attribute { get; private set; }
    //------------------------------------------------------------
    public Player player { get; private set; }
    //------------------------------------------------------------
    public bool isRunning
    {
        // False before Init and in every state other than "running".
        get { return mainFSM != null && mainFSM.CurrentState == "running"; }
    }
    //------------------------------------------------------------
    public int rank
    {
        get { return mRank; }
        // Every assignment calls the hook, even when the value is unchanged.
        set { mRank = value; OnRankChanged(); }
    }
    //------------------------------------------------------------
    protected virtual void OnRankChanged()
    {
    }
    //------------------------------------------------------------
    protected virtual void Init(GameWorldMap map)
    {
        mSelfTrans = transform;
        mainRigidbody = GetComponent<Rigidbody>();
        player = Player.Create(mSelfTrans);
        HP = attribute.hp;
        mcf_max_rpm = attribute.mcf_max_rpm;
        mcf_max_brakeTorque = attribute.mcf_max_brakeTorque;
        mcf_horizontal_sensitivity = attribute.mcf_horizontal_sensitivity;

        mainFSM = new ALVOFEN.LiteFSM();
        mainFSM.Add("running", null, OnRunningUpdate);
        // Once this state's TickTime passes 0.6, the machine hands control back to "running".
        mainFSM.Add("outControl", null, state => { if (state.TickTime > 0.6f) state.Performer.NextState = "running"; });
        // The bike slides to a stop at the brake rate instead of halting at once.
        mainFSM.Add("dead", null, state => mainRigidbody.velocity = Vector3.MoveTowards(mainRigidbody.velocity, Vector3.zero, mcf_max_brakeTorque * Time.deltaTime));

        mCanAttack = true;
        // Every bike starts in group 0. Attacks skip targets with the same groupID, so groups must
        // be reassigned for bikes to hit each other.
        groupID = 0;
    }
    //------------------------------------------------------------
    protected virtual void LateUpdate()
    {
        // The guard covers frames before Init has created the machine.
        if (mainFSM != null) mainFSM.Update(Time.deltaTime);
    }
    //------------------------------------------------------------
    private void OnRunningUpdate(ALVOFEN.LiteFSMState state)
    {
        var dt = Time.deltaTime;
        // Example: vz 10, drive on, max 20, dt 0.02 gives 10 + 8×0.02 = 10.16. With drive off and
        // a brake rate of 30, it gives 10 − 0.6 = 9.4.
        var vz = Mathf.MoveTowards(mainRigidbody.velocity.z, drive ? mcf_max_rpm : 0, (drive ? cAcceleration : mcf_max_brakeTorque) * dt);
        // Proportional steering: a gap of 2 with sensitivity 3 gives vx 6. Vertical velocity is
        // set to 0 every frame in this state.
        var vx = (targetX - mSelfTrans.position.x) * mcf_horizontal_sensitivity;
        mainRigidbody.velocity = new Vector3(vx, 0, vz);

        // Without a Player the bike still moves but skips animation and attacks.
        if (!player) return;
        // vz 10 over max 20 gives 0.5. The max > 0 check avoids dividing by zero. Turn: vx 6 × 0.2
        // = 1.2, which is clamped to 1.
        player.aniSpeedValue = mcf_max_rpm > 0 ? vz / mcf_max_rpm : 0;
        player.aniTurnValue = Mathf.Clamp(vx * 0.2f, -1, 1);
        player.aniRunning = vz > 0.1f;

        if (mCanAttack && player.weaponAttribute != null && !player.attacking && player.CanAttack())
        {
            var mask = YHUtils.NameToLayer("Motor");
            var origin = player.attackRefPoint.position;
            // Each direction vector sets both the ray direction and its length. The first
            // direction whose hit is a living bike in another group triggers the attack and ends
            // the scan.
            foreach (var d in player.attackDetectDirections)
            {
                RaycastHit hit;
                if (!Physics.Raycast(origin, d.normalized, out hit, d.magnitude, mask)) continue;
                var target = hit.collider.GetComponentInParent<Motorcycle>();
                if (!target || target == this || target.HP <= 0 || target.groupID == groupID) continue;
                var point = hit.point;
                // The hit point is captured now, but damage lands later in the callback. The
                // callback re-checks that the target still exists and has HP left, since it may
                // have died in between.
                player.Attack(target, combo => { if (target && target.HP > 0) target.BeAttacked(this, point, combo); });
                break;
            }
        }
    }
    //------------------------------------------------------------
    public virtual void Play()
    {
        drive = true;
        // Play does not restore mCanAttack, so after Stop attacks stay off even if Play runs
        // again.
        mainFSM.NextState = "running";
        if (enableTireTrace && !string.IsNullOrEmpty(defaultTireEffectName))
            GameManager.PlayEffect(defaultTireEffectName, mSelfTrans);
    }
    //------------------------------------------------------------
    public virtual void Stop()
    {
        // The current state is kept. In "running", clearing drive makes the bike decelerate at the
        // brake rate.
        drive = false;
        mCanAttack = false;
        if (player) player.InterruptAttack();
    }
    //------------------------------------------------------------
    protected virtual void BeAttacked(Motorcycle aggressor, Vector3 hitPoint, int combo)
    {
        // Hits on a bike already at zero HP are ignored.
        if (HP <= 0) return;
        var weapon = aggressor.player.weapon;
        // Example: HP 100 and refValue 30 leave 70.
        HP -= aggressor.player.weaponAttribute.refValue;

        if (!string.IsNullOrEmpty(weapon.hitEffect))
            GameManager.PlayITOEffect(weapon.hitEffect, weapon.hitEffectToHead ? player.spinePoint : mSelfTrans, 2).position = hitPoint;

        // The first argument tells Hurt whether the aggressor is on the +x side.
        player.Hurt(aggressor.transform.position.x > mSelfTrans.position.x, mainRigidbody.velocity);
        aggressor.ShowEmoji(true);
        ShowEmoji(false);

        if (HP <= 0)
        {
            mainFSM.NextState = "dead";
            player.ExecuteDeath(mainRigidbody.velocity);
            if (onDead != null) onDead(this);
        }
    }
    //------------------------------------------------------------
    public virtual void ShowEmoji(bool happy)
    {
    }
}

/*
 * Exercises rider, bike, AI and rocket entities outside a race. Bike runs GameManager setup and
 * places a host bike at a given x, Ai places an AI on a fresh map 1000 long, Mount finds a named
 * child transform, and Fan checks a fan of scan directions. The tests cover mounting gear, attack
 * timing, hurt and ragdoll death, weapon level clamping, the host shoving an AI and collecting a
 * rocket, a preview bike without physics, and the rocket's idle motion and attachment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RiderTests : World
{
    // GameManager.Init through a bare GameApplication (no splash, no scene load).
    internal static void Init()
    {
        // The startup scene is blanked only for the call, and the finally puts it back even if
        // Init throws.
        var s = GameApplication.StartupScene; GameApplication.StartupScene = "";
        try { GameManager.Init(); } finally { GameApplication.StartupScene = s; }
    }
    internal static MotorcycleHost Bike(float x, float z = 0)
    {
        // Each call repeats Init, so a test that builds two bikes initialises twice.
        Init();
        var b = MotorcycleHost.Create(MotorcycleTemplate.Tem("M1"), 1, null);
        b.transform.position = new Vector3(x, 0, z);
        return b;
    }
    internal static MotorcycleAI Ai(MotorcycleHost host, float x, float z)
    {
        // Every call makes its own "map" GameObject.
        var map = new GameObject("map").AddComponent<GameWorldMap>(); map.length = 1000;
        var ai = MotorcycleAI.Create(map, AITemplate.Tem("A1"));
        ai.transform.position = new Vector3(x, 0, z); ai.targetX = x; ai.host = host;
        return ai;
    }
    static Transform Mount(Component c, string name) => YHUtils.FindGameObjectByNameInAllChildren(c.gameObject, name).transform;
    /// <summary>
    /// Each angle is measured from the +x axis in the xz plane and then made absolute, so (x, z)
    /// and (x, -z) give the same value; for example (0, 0, 8) gives Atan2(8, 0) = 90°. Angles and
    /// lengths are compared to 3 decimals.
    /// </summary>
    static void Fan(Vector3[] d, int n, float from, float to, float len)
    {
        Assert.Equal(n, d.Length);
        Assert.Equal(from, System.Math.Abs(System.Math.Atan2(d[0].z, d[0].x)) * 180 / System.Math.PI, 3);
        Assert.Equal(to, System.Math.Abs(System.Math.Atan2(d[n - 1].z, d[n - 1].x)) * 180 / System.Math.PI, 3);
        Assert.All(d, v => Assert.Equal(len, v.magnitude, 3));
    }

    [Fact]
    public void RiderArmsStrikesShootsIsHurtAndDies()
    {
        var p = Bike(0).player; var foe = Bike(2);
        p.SetWeapon(WeaponTemplate.Tem("W2"), 1); p.hat = HatTemplate.Tem("H1"); p.suit = SuitTemplate.Tem("S1");
        Assert.Equal(1, Mount(p, "weaponL").childCount);
        Assert.Equal(2, p.hatMountPoint.childCount); // crown and hat
        Assert.NotNull(Mount(p, "SkinMesh").GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        int hits = 0; p.Attack(foe, c => hits++);
        PlayerLoop.Frame(0.29f); PlayerLoop.Frame(0.02f); Assert.Equal(0, hits); // delay 0.3 s, then the next physics step
        // The hit lands only on the frame after the 0.3 s delay has been crossed, so it takes this
        // third frame.
        PlayerLoop.Frame(0.01f); Assert.Equal(1, hits);
        p.SetWeapon(WeaponTemplate.Tem("W1"), 1);
        // shots.Add records the int each callback passes; over 2 s the gun W1 is expected to
        // report shots 0, 1 and 2 in order.
        var shots = new List<int>(); p.Attack(foe, shots.Add); Run(2);
        Assert.Equal(new[] { 0, 1, 2 }, shots);
        p.Hurt(true, Vector3.zero);
        Assert.Equal(Animator.StringToHash("Base Layer.hurt"), p.mainAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash);
        // After the hurt, one of the two hat-mount children is gone.
        Assert.Equal(1, p.hatMountPoint.childCount);
        // The rigidbodies are collected before the death so the check sees the same bones
        // afterwards.
        var bones = p.GetComponentsInChildren<Rigidbody>(); var v = new Vector3(0, 0, 5);
        p.ExecuteDeath(v);
        // Exactly four bones must be non-kinematic and moving at the death velocity.
        Assert.Equal(4, bones.Count(b => !b.isKinematic && b.velocity == v));
    }

    [Fact]
    public void WeaponLevelIsClampedAndScanRaysFitTheWeapon()
    {
        var p = Player.Create(null); var gun = WeaponTemplate.Tem("W1");
        // Level 9 clamps to the last of three attributes (index 2) and level 0 to the first.
        p.SetWeapon(gun, 9); Assert.Same(gun.attributeList[2], p.weaponAttribute);
        p.SetWeapon(gun, 0); Assert.Same(gun.attributeList[0], p.weaponAttribute);
        // W1 fans 11 rays from 60° to 120°, each 8 long; W3 fans 7 rays from 0° to 180°, each 3
        // long; W2 uses just two rays along ±x of length 2.5.
        Fan(p.attackDetectDirections, 11, 60, 120, 8);
        p.SetWeapon(WeaponTemplate.Tem("W3"), 1);
        Fan(p.attackDetectDirections, 7, 0, 180, 3);
        p.SetWeapon(WeaponTemplate.Tem("W2"), 1);
        Assert.Equal(new[] { new Vector3(2.5f, 0, 0), new Vector3(-2.5f, 0, 0) }, p.attackDetectDirections);
    }

    [Fact]
    public void HostShovesAnAiPicksUpARocketOnceAndBrakes()
    {
        // The AI stands 3 units ahead in z of the host, which then moves toward it at 10.
        var host = Bike(0); var ai = Ai(null, 0, 3);
        host.mainRigidbody.velocity = new Vector3(0, 0, 10);
        Run(0.3f);
        Assert.Equal("outControl", ai.mainFSM.CurrentState);
        // The shoved AI is out of control and moving forward at 5, half the host's 10.
        Assert.Equal(5, ai.mainRigidbody.velocity.z, 3);
        int got = 0; host.onGetRocket += c => got++;
        var rocket = YHUtils.Instantiate("Entities/MapElement/Rocket/rocket");
        rocket.transform.position = host.transform.position; Run(0.1f);
        // The pickup fires once and the rocket's collider is switched off, so it cannot be
        // collected again.
        Assert.Equal(1, got); Assert.False(rocket.GetComponent<Collider>().enabled);
        host.Stop();
        // Stop sets drag 1 and a brake torque of 30.
        Assert.Equal((1f, 30f), (host.mainRigidbody.drag, host.mcf_max_brakeTorque));
    }

    [Fact]
    public void PreviewBikeHasNoPhysicsAndSeatsADressedRider()
    {
        var bike = PreviewMotorcycle.Create(MotorcycleTemplate.Tem("M1"), null);
        Assert.Empty(bike.GetComponentsInChildren<Collider>()); Assert.True(bike.GetComponent<Rigidbody>() == null);
        var w = WeaponTemplate.Tem("W3");
        bike.PutInPlayer(HatTemplate.Tem("H2"), w, SuitTemplate.Tem("S2"));
        var p = bike.player;
        // The rider is parented under the bike and gets the weapon's first attribute.
        Assert.Same(bike.transform, p.transform.parent); Assert.Same(w.attributeList[0], p.weaponAttribute);
        Assert.Equal((1, 2), (Mount(p, "weaponL").childCount, p.hatMountPoint.childCount));
        Assert.NotNull(Mount(p, "SkinMesh").GetComponent<SkinnedMeshRenderer>().material.mainTexture);
    }

    [Fact]
    public void RocketSpinsAndBobsThenSettlesOnTheRider()
    {
        var rocket = YHUtils.Instantiate("Entities/MapElement/Rocket/rocket").GetComponent<Rocket>();
        var t = rocket.transform; Run(1.5f);
        // After 1.5 s the rocket has turned to 180° about y and bobbed above 0.1.
        Assert.Equal(180, t.localEulerAngles.y, 0); Assert.True(t.localPosition.y > 0.1f);
        var p = Player.Create(null);
        // After AppendToPlayer the rocket moves onto the "weaponRocket" mount with a zero local
        // position and rotation.
        rocket.AppendToPlayer(p); Run(0.5f);
        Assert.Same(Mount(p, "weaponRocket"), t.parent);
        Assert.Equal((Vector3.zero, Vector3.zero), (t.localPosition, t.localEulerAngles));
        Assert.Equal(1, t.childCount); // the RayLight is gone, the warhead stays
    }
}

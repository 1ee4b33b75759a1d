/*
 * Runs the computer rider, the map's walkers and the treasure sight in a live world and checks
 * what they do. Each test builds its objects with helpers from World or RiderTests and advances
 * the world with Run. It then asserts on public members, or on private ones read through Field.
 * The static hook MapElementWalker.onBeStriked is shared by all tests, so both tests that set it
 * clear it again.
 */
using UnityEngine;
using Xunit;
using static RiderTests;

public class MapTests : World
{
    /// <summary>
    /// YHUtils.Instantiate gives null for a missing prefab, so a bad path throws on the next line.
    /// The side walls in the turning test use layer 12 instead of the default.
    /// </summary>
    static GameObject Barrier(float x, float z, int layer = 11)
    {
        var b = YHUtils.Instantiate("Entities/MapElement/Obstacle/barrier");
        b.transform.position = new Vector3(x, 0, z); b.layer = layer;
        return b;
    }
    /// <summary>
    /// Raising the collider centre by 0.9 makes a box 1.8 high span y 0 to 1.8 above pos.
    /// </summary>
    static void Hitter(Vector3 pos, Vector3 size, Vector3 velocity)
    {
        var go = new GameObject("hitter"); go.transform.position = pos;
        var c = go.AddComponent<BoxCollider>(); c.size = size; c.center = new Vector3(0, 0.9f, 0);
        var r = go.AddComponent<Rigidbody>(); r.velocity = velocity; r.mass = 120;
    }
    static Transform Warhead() => new GameObject("warhead").AddComponent<MeshRenderer>().transform;
    /// <summary>
    /// Reads the AI's private state machine and returns its current state name, such as running,
    /// turning or aligning.
    /// </summary>
    static string State(MotorcycleAI ai) => Field<ALVOFEN.LiteFSM>(ai, "mAIControllerFSM").CurrentState;

    [Fact]
    public void ComputerRiderKeepsPaceStrikesBackSteersShowsRankAndEmojiAndStops()
    {
        // Seeding before Ai is built fixes the rider's random choice, and extra Random calls in
        // between can change which rider the test gets.
        var host = Bike(0); Random.InitState(2); var ai = Ai(host, 2, 0); // a rider that strikes back (50%)
        host.Play(); ai.Play(); Run(3.5f);
        Assert.Equal(host.mainRigidbody.velocity.z, ai.mainRigidbody.velocity.z, 1);
        Assert.Equal(100, host.HP); // not armed before it is hurt
        host.player.SetWeapon(WeaponTemplate.Tem("W2"), 1); Run(0.5f);
        Assert.True(ai.HP < 100);
        Assert.True(YHUtils.FindGameObjectByName(ai.gameObject, "emoji(Clone)").transform.localScale.x > 0.5f);
        Run(2); Assert.True(host.HP < 100);
        Barrier(ai.transform.position.x, ai.transform.position.z + 7); Run(0.2f);
        Assert.Equal("turning", State(ai)); Assert.True(ai.targetX > ai.transform.position.x + 0.1f); // toward the freer side
        ai.rank = 3;
        Assert.Equal(new Vector2(0.36f, -0.125f), Field<Material>(ai, "mRankMaterial").mainTextureOffset);
        // The test uses == because a destroyed Unity object equals null only through Unity's
        // overloaded operator.
        ai.Stop(); Run(5.1f);
        Assert.True(ai == null);
    }

    [Fact]
    public void AiTurnsOnlyWithRoomAndRealignsFarFromCentre()
    {
        // Host and drive are cleared after Play, and the checks below expect the AI to stay near x
        // = 0, where the barriers are placed.
        var ai = Ai(Bike(-30), 0, 0); ai.Play(); ai.host = null; ai.drive = false;
        var walls = new[] { Barrier(-1.3f, 0, 12), Barrier(1.3f, 0, 12) }; var ahead = Barrier(0, 5);
        // Checking after each of four short steps makes even a brief switch to turning fail the
        // test.
        for (int i = 0; i < 4; i++) { Run(0.03f); Assert.Equal("running", State(ai)); } // blocked ahead, no room either side
        foreach (var w in walls) Object.Destroy(w);
        Run(0.2f); Assert.Equal("turning", State(ai)); Assert.True(ai.targetX > 0.2f);
        Object.Destroy(ahead); Run(0.1f); Assert.Equal("running", State(ai));
        ai.transform.position = new Vector3(5, 0, 0); Run(0.1f);
        Assert.Equal("aligning", State(ai)); Assert.True(ai.targetX < 5);
    }

    [Fact]
    public void AiSwervesRoundAWalkerInItsLane()
    {
        var ai = Ai(Bike(0, -30), 0, 0); ai.Play();
        var map = GameWorldMap.Create(LevelTemplate.Tem("L1")); map.Play();
        // Element 0 of L1 is a walker. It is moved into the AI's lane at z = 20 with its component
        // disabled.
        map.elements[0].transform.position = new Vector3(0, 0, 20); map.elements[0].enabled = false;
        // The hook is reset in finally so a failure cannot leave it set for later tests.
        MapElementWalker.onBeStriked = (s, c) => Assert.Fail("rode into the walker");
        try { Run(2.5f); }
        finally { MapElementWalker.onBeStriked = null; }
        Assert.True(ai.transform.position.z > 21 && Mathf.Abs(ai.transform.position.x) > 1);
    }

    [Fact]
    public void AiRpmFollowsTheHostByPosition()
    {
        var ai = Ai(Bike(0), 0, 0); ai.Play();
        // 23 lies halfway between 20 and 20 x 1.3 = 26, not between 16 and 26, so each reading
        // does not depend on the previous call.
        float Rpm(float x, float z) { ai.transform.position = new Vector3(x, 0, z); Run(0.03f); return ai.mcf_max_rpm; }
        Assert.Equal(16, Rpm(0, 10), 1);  // ahead: halfway to idlingScale 0.6 of 20
        Assert.Equal(23, Rpm(0, -10), 1); // behind: halfway to sprintScale 1.3
        Assert.Equal(18, Rpm(7, 0), 1);   // outside the pursuit box: speedScale 0.9
        Rpm(0, 31); Assert.False(ai.drive); // past the waiting distance
    }

    [Fact]
    public void WalkerFromJsonIdlesWalksTurnsAndRagdollsOnlyOnAHeadOnHit()
    {
        var map = GameWorldMap.Create(LevelTemplate.Tem("L1")); map.Play();
        var w = (MapElementWalker)map.elements[0]; var j = w.ToJson();
        // ToJson returns LitJson data, so each field is cast before the tuple comparison. The
        // walker starts at z = 90 facing ry 90, so the barrier below at x + 4 lies in its path.
        Assert.Equal(("Walker", "walker01", -3.5, 90.0, 90), ((string)j["type"], (string)j["name"], (double)j["x"], (double)j["z"], (int)j["ry"]));
        var anim = w.GetComponent<Animator>();
        Run(0.3f); Assert.False(anim.GetBool("walking"));
        Run(2.5f); Assert.True(anim.GetBool("walking"));
        var x = w.transform.position.x; Barrier(x + 4, 90); Run(6);
        Assert.True(anim.GetBool("walking")); Assert.Equal(1, w.transform.forward.z, 3); // walked up to it, turned a quarter left, walks on
        Assert.True(w.transform.position.x > x + 1.5f && w.transform.position.z > 90.5f);
        MapElementWalker struck = null; MapElementWalker.onBeStriked = (s, c) => struck = s;
        var v = (MapElementWalker)map.elements[1]; var p = v.transform.position;
        // The thin box spans x -0.6 +/- 0.1 beside the walker and moves +x at 3, covering 0.9
        // units in 0.3 s. It side-swipes the walker, which must not count as a strike.
        Hitter(p + new Vector3(-0.6f, 0, 1.8f), new Vector3(0.2f, 1.8f, 4), new Vector3(3, 0, 0)); Run(0.3f);
        Assert.Null(struck);
        Bike(p.x, p.z - 2).mainRigidbody.velocity = new Vector3(0, 0, 13); Run(0.3f);
        // The hook is cleared before the asserts so a failing assert cannot leave it set.
        MapElementWalker.onBeStriked = null;
        Assert.Same(v, struck); Assert.False(v.GetComponent<Collider>().enabled);
        Assert.True(YHUtils.FindGameObjectByName(v.gameObject, "Bip001").activeSelf);
        Assert.True(YHUtils.FindGameObjectByNameInAllChildren(v.gameObject, "Bip001 Pelvis").GetComponent<Rigidbody>().velocity.z > 1); // thrown by the bike's mass
    }

    [Fact]
    public void TreasureSightSweepsAndTheWarheadHitsOrMisses()
    {
        Init(); var p = Player.Create(null);
        var t = Treasure.Create(p); Run(0.5f);
        Assert.InRange(t.gunSight.localPosition.x, -1, 1);
        // hit is nullable, so null means the callback never ran, and Assert.True fails on null. It
        // stays true afterwards, so the later Assert.False proves a second call with false.
        bool? hit = null; t.BeAttacked(Warhead(), h => hit = h); Run(2);
        Assert.True(hit); Assert.True(t.box == null);
        var u = Treasure.Create(p); Run(1);
        u.BeAttacked(Warhead(), h => hit = h); Run(2.5f);
        Assert.False(hit); Assert.True(u.box.localPosition.y > 7);
    }

    [Fact]
    public void TreasureHitWindowIsUnderOneUnitEitherSide()
    {
        var sight = Treasure.Create(Player.Create(null));
        // Sets the sight and reads hasHitTheTarget with no Run, so the result follows only the
        // current position.
        bool At(float x) { sight.gunSight.localPosition = new Vector3(x, 0, 0); return sight.hasHitTheTarget; }
        Assert.Equal(new[] { false, true, true, false }, new[] { At(-1), At(-0.99f), At(0.99f), At(1) });
    }
}

/*
 * Drives whole races through the World helpers: StartRace brings up GameScene, Touch sends a built
 * pointer sequence to the object named "touch", and frames are stepped until private scene fields,
 * read by reflection, reach the wanted state. One test plays to the treasure and checks the play
 * count, the first task, the gem total and that closing moves on to level L2. The other kills the
 * host through the non-public BeAttacked and checks that a failure is counted and the scene
 * replaced.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : World
{
    /// <summary>
    /// With drag true the press carries a drag of delta (-40, 0) between down and up; with drag
    /// false it is a bare press and release, which UGUIEvent treats as a click.
    /// </summary>
    static void Touch(bool drag)
    {
        var touch = GameObject.Find("touch").GetComponent<UGUIEvent>(); var e = Pointer(touch.gameObject); e.delta = new Vector2(-40, 0);
        touch.OnPointerDown(e);
        if (drag) { touch.OnBeginDrag(e); touch.OnDrag(e); touch.OnEndDrag(e); }
        touch.OnPointerUp(e);
    }

    [Fact]
    public void RaceFinishesWithRocketTreasureTasksAndNextRace()
    {
        var scene = StartRace();
        Touch(true);
        // The cap of 3000 frames at 1/30 s is 100 s of game time, so a race that never readies the
        // treasure ends the loop and the asserts below fail.
        for (int i = 0; i < 3000 && !Field<bool>(scene, "mTreasureReady"); i++) PlayerLoop.Frame(1f / 30f);
        Assert.NotNull(Field<Rocket>(scene, "mRocket"));
        Assert.Equal(1, ThemeManager.Instance.playTimes);
        Assert.Equal(TaskNode.State.completed, TaskManager.Instance.taskNodes[0].state); // K1..K3: beat, win, pass
        var treasure = Field<Treasure>(scene, "mTreasure");
        while (!treasure.hasHitTheTarget) PlayerLoop.Frame(1f / 60f);
        // This tap has no drag, so it reaches the click handler.
        Touch(false); Run(4);
        Assert.Equal(50, GameManager.gem);
        var close = GameObject.Find("close"); var button = close.GetComponent<CustomButton>();
        button.OnPointerDown(Pointer(close)); button.OnPointerUp(Pointer(close));
        Run(0.2f);
        // A different GameScene instance shows the scene was reloaded.
        Assert.NotSame(scene, Object.FindObjectOfType<GameScene>());
        Assert.Equal("L2", ThemeManager.Instance.currentLevel.key);
    }

    [Fact]
    public void HostDeathCountsAFailureAndRestartsTheRace()
    {
        var scene = StartRace();
        var host = Field<MotorcycleHost>(scene, "mHost"); host.HP = 1;
        // BeAttacked is non-public on Motorcycle, so it is invoked by reflection with the first AI
        // as attacker; HP was set to 1 beforehand so this single hit is enough for the death path.
        typeof(Motorcycle).GetMethod("BeAttacked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host, new object[] { Field<System.Collections.Generic.List<MotorcycleAI>>(scene, "mAIs")[0], Vector3.zero, 0 });
        Run(2.5f);
        // The failure is counted while playTimes stays 0.
        Assert.Equal((1, 0), (ThemeManager.Instance.currentLevelFailedTimes, ThemeManager.Instance.playTimes));
        Assert.NotSame(scene, Object.FindObjectOfType<GameScene>());
    }
}

/*
 * Checks that theme and level progress and the daily tasks follow saved PlayerPrefs values. Each
 * test writes its prefs first and then loads the Start scene. After that it works through the
 * ThemeManager, TaskManager and GameApplication instances.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests : World
{
    static string[] Keys() => TaskManager.Instance.taskNodes.Select(n => n.template.key).ToArray();

    [Fact]
    public void ThemeLevelFollowsPlayCountAroundTheRing()
    {
        PlayerPrefs.SetInt("gamePlayTimes", 1);
        SceneManager.LoadScene("Start");
        var tm = ThemeManager.Instance;
        var native = GameApplication.Instance.nativeValues;
        // With this data, play counts 1, 2 and 3 give L2 in T1, L3 in T2 and then L1 in T1.
        // play_lev is reported as the play count plus one.
        Assert.Equal(("T1", "L2", 1, "2"), (tm.currentTheme.template.key, tm.currentLevel.key, tm.currentLevelIndexInTheme, native["play_lev"]));
        tm.currentLevelFailedTimes += 2;
        tm.CompleteGame();
        Assert.Equal(("T2", "L3", 0, "3", 2), (tm.currentTheme.template.key, tm.currentLevel.key, tm.currentLevelIndexInTheme, native["play_lev"], PlayerPrefs.GetInt("gamePlayTimes")));
        // CompleteGame clears the current failure count and stores the 2 failures under
        // failedTimes_1.
        Assert.Equal((0, 2), (tm.currentLevelFailedTimes, PlayerPrefs.GetInt("failedTimes_1")));
        tm.currentTheme.SetupGlobalEnvironment();
        var fog = (Color32)RenderSettings.fogColor;
        Assert.Equal((230, 190, 140, "desert"), ((int)fog.r, (int)fog.g, (int)fog.b, RenderSettings.skybox.name));
        var t2 = tm.currentTheme;
        tm.CompleteGame();
        Assert.Equal(("T1", "L1", 3), (tm.currentTheme.template.key, tm.currentLevel.key, tm.playTimes));
        // The two themes point at each other through next, forming a ring.
        Assert.Same(tm.currentTheme, t2.next);
        Assert.Same(t2, tm.currentTheme.next);
    }

    [Fact]
    public void DailyTasksDrawProgressSaveReloadAndRefresh()
    {
        SceneManager.LoadScene("Start");
        var tasks = TaskManager.Instance;
        Assert.Equal(new[] { "K1", "K2", "K3" }, Keys());
        Assert.Equal(string.Format(GameManager.GetText("@4001"), 1), tasks.taskNodes[0].description);
        tasks.BeatPlayer(); tasks.Win();
        tasks.taskNodes[0].Get();
        tasks.Save();
        // A new TaskManager takes over Instance and must rebuild its nodes from what Save wrote.
        var reloaded = new GameObject().AddComponent<TaskManager>();
        Assert.Same(reloaded, TaskManager.Instance);
        Assert.Equal(new[] { TaskNode.State.getted, TaskNode.State.completed, TaskNode.State.processing }, reloaded.taskNodes.Select(n => n.state));
        Assert.True(reloaded.hasCompletedTask);
        Assert.False(reloaded.canRefresh);
        // canRefresh is false while a node is uncollected and true once Pass and Get have
        // collected all three. ResetRefreshTime turns it false again.
        reloaded.Pass();
        reloaded.taskNodes.ForEach(n => n.Get());
        Assert.True(reloaded.canRefresh);
        reloaded.ResetRefreshTime();
        Assert.True(reloaded.refreshRemainingTimes > 0);
        Assert.False(reloaded.canRefresh);
    }

    [Fact]
    public void TaskSeekClampsAndNodesClampToTarget()
    {
        // A seek index of 6 starts the draw at K6, and the stored index then reads 8, the last key
        // shown.
        PlayerPrefs.SetInt("task_seekindex", 6);
        SceneManager.LoadScene("Start");
        var tasks = TaskManager.Instance;
        Assert.Equal(new[] { "K6", "K7", "K8" }, Keys());
        Assert.Equal(8, PlayerPrefs.GetInt("task_seekindex"));
        tasks.ResetTask();
        Assert.Equal(new[] { "K6", "K7", "K8" }, Keys());
        var meters = tasks.taskNodes[1];
        // The -500 is ignored, leaving 600 of a target of 1000 (progress 0.6). Get leaves the
        // unfinished node processing.
        tasks.DriveMeters(600); tasks.DriveMeters(-500);
        meters.Get();
        Assert.Equal((0.6f, 600, TaskNode.State.processing), (meters.progress, meters.instanceValue, meters.state));
        // Another 600 would make 1200, but the value is clamped to 1000 with progress 1 and state
        // completed.
        tasks.DriveMeters(600);
        Assert.Equal((1f, 1000, TaskNode.State.completed), (meters.progress, meters.instanceValue, meters.state));
        // A node read back as getted reports progress 1 even though its stored value is 5.
        var loaded = TaskNode.Serialize(JsonMapper.ToObject("{\"key\":\"K7\",\"state\":2,\"instanceValue\":5}"));
        Assert.Equal((1f, TaskNode.State.getted), (loaded.progress, loaded.state));
    }
}

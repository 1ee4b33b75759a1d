using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests : World
{
    [Fact]
    public void RaceRunsToTheFinishAndAdvancesTheLevel()
    {
        var scene = StartRace();
        Assert.NotNull(scene);
        var host = Field<MotorcycleHost>(scene, "mHost");
        Assert.Equal(0, ThemeManager.Instance.playTimes);
        Run(40);
        Assert.True(host.transform.position.z >= Field<GameWorldMap>(scene, "mMap").length);
        Assert.Equal(1, ThemeManager.Instance.playTimes);
        Assert.NotNull(Object.FindObjectOfType<MotorChangePanel>());
    }
}

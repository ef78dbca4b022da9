using UnityEngine;
using Xunit;

public class ModeTests : MissionTest
{
    [Fact]
    public void SoldierMissionIsWonBySavingTheSoldierAtTheBase()
    {
        Soldier soldier = null;
        SafeZone zone = null;
        TakeOff(2, () =>
        {
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            zone = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Soldier, GM.mission.Mode);

        LandAt(soldier.transform.position);
        Assert.Equal(1, GM.onHeli);
        Assert.False(Heli.soldierCollector.isEmpty);

        LandAt(zone.transform.position, 2f);
        Assert.Equal(1, GM.saved);
        Assert.True(Heli.soldierCollector.isEmpty);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }
}

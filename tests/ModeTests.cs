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

    [Fact]
    public void CargoMissionIsWonByBringingTheCrateToTheBase()
    {
        Cargo cargo = null;
        SafeZone zone = null;
        TakeOff(4, () =>
        {
            cargo = Scenes.Cargo(new Vector3(20, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Cargo, GM.mission.Mode);
        var hook = Heli.cargoCollector;
        Assert.NotNull(hook);

        cargo.transform.position = hook.transform.position;
        EngineHost.Run(0.2f);
        Assert.Equal("SavedCargo", cargo.tag);
        Assert.True(hook.IsTaken());

        // The rope carries the crate along; the stand-in has no joints, so it is moved with the helicopter.
        cargo.GetComponent<Rigidbody>().isKinematic = true;
        cargo.transform.position = zone.transform.position;
        LandAt(zone.transform.position + new Vector3(0, 0, 0), 1.5f);
        Assert.Equal(1, GM.saved);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void SearchAndDestroyIsWonWhenEveryEnemyIsDownAndTheHelicopterIsBack()
    {
        JeepController a = null, b = null;
        SafeZone zone = null;
        TakeOff(5, () =>
        {
            a = Scenes.Jeep(new Vector3(30, 0.5f, 0));
            b = Scenes.Jeep(new Vector3(35, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.SearchAndDestroy, GM.mission.Mode);
        a.AddDamage(-1000);
        EngineHost.Step();
        Assert.Equal(1, GM.destroyed);
        LandAt(zone.transform.position);
        Assert.Equal(GameManager.eState.inprogress, GM.State);

        b.AddDamage(-1000);
        EngineHost.Run(0.5f);
        Assert.Equal(2, GM.destroyed);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void PrecisionStrikeCountsOnlyTheWantedTargets()
    {
        JeepController target = null, other = null;
        SafeZone zone = null;
        TakeOff(26, () =>
        {
            target = Scenes.Jeep(new Vector3(30, 0.5f, 0), true);
            other = Scenes.Jeep(new Vector3(35, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.PrecisionStrike, GM.mission.Mode);
        Assert.Same(target.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_WantedEnemy));
        other.AddDamage(-1000);
        LandAt(zone.transform.position);
        Assert.Equal(0, GM.destroyed);
        Assert.Equal(GameManager.eState.inprogress, GM.State);

        target.AddDamage(-1000);
        EngineHost.Run(0.5f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }
}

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

    [Fact]
    public void DeploySoldiersLeaveOnlyAtTheirOwnZone()
    {
        Soldier soldier = null;
        SafeZone target = null, wrong = null;
        TakeOff(30, () =>
        {
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            target = Scenes.Zone(new Vector3(60, 0.5f, 0), "BaseZone", "target");
            wrong = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone", "wrong");
            soldier.safeZones.Add(target.gameObject);
        });
        Assert.Equal(Mission.eMissionMode.Deploy, GM.mission.Mode);
        LandAt(soldier.transform.position);
        Assert.Equal(1, GM.onHeli);

        LandAt(wrong.transform.position, 1.5f);
        Assert.Equal(0, GM.saved);
        Assert.Equal(1, GM.onHeli);

        Heli.transform.position += Vector3.up * 10;
        EngineHost.Step();
        LandAt(target.transform.position, 1.5f);
        Assert.Equal(1, GM.saved);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void DeployFastRopeSoldiersRideTheRopeToTheZone()
    {
        Soldier soldier = null;
        SafeZone zone = null;
        TakeOff(33, () =>
        {
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            zone = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.DeployFastRope, GM.mission.Mode);
        var rope = Heli.ropeSoldierCollector1;
        Assert.NotNull(rope);
        var hook = rope.transform.parent.parent;

        hook.position = soldier.transform.position;
        EngineHost.Run(0.2f);
        Assert.False(rope.isEmpty);
        Assert.True(Heli.soldierCollector.isEmpty);

        hook.position = zone.transform.position;
        EngineHost.Run(1f);
        Assert.Equal(1, GM.saved);
        LandAt(zone.transform.position);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void ConvojCaptivesAreFreedByDestroyingTheCage()
    {
        Soldier soldier = null;
        Cage cage = null;
        SafeZone zone = null;
        TakeOff(7, () =>
        {
            cage = Scenes.Cage(new Vector3(20, 0.9f, 0));
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Convoj, GM.mission.Mode);
        Assert.False(cage.collector.isEmpty);
        Assert.Equal(0, GM.onHeli);

        var shot = Scenes.Projectile(cage.transform.position, 1000f);
        EngineHost.Run(0.2f);
        Object.Destroy(shot.gameObject);
        EngineHost.Step();
        Assert.True(cage.collector.isEmpty);
        Assert.Equal("Soldier", soldier.tag);

        LandAt(soldier.transform.position);
        Assert.Equal(1, GM.onHeli);
        LandAt(zone.transform.position, 2f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    static EnemyConvoyManager CloseAirSupport(out TargetOjectContainer buildings, out SafeZone zone)
    {
        EnemyConvoyManager convoy = null;
        TargetOjectContainer b = null;
        SafeZone z = null;
        TakeOff(27, () =>
        {
            b = Scenes.Buildings(new Vector3(-60, 0.5f, 0), 2);
            convoy = Scenes.EnemyConvoy(new Vector3(40, 0.5f, 0), 2);
            Scenes.Activator(new Vector3(100, 0, 0), convoy.gameObject);
            z = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
            Object.FindObjectOfType<GameManager>().enemiConvoys = new ConvoyManager[] { convoy };
        });
        buildings = b;
        zone = z;
        Assert.Equal(Mission.eMissionMode.CloseAirSupport, GM.mission.Mode);
        Assert.False(convoy.gameObject.activeSelf);
        return convoy;
    }

    [Fact]
    public void CloseAirSupportIsWonWhenTheConvoyWokenOnTheWayIsDestroyed()
    {
        var convoy = CloseAirSupport(out var buildings, out var zone);
        Heli.transform.position = new Vector3(100, 5, 0);
        EngineHost.Step();
        Assert.True(convoy.gameObject.activeSelf);
        foreach (var m in convoy.members) m.GetComponent<EnemyController>().AddDamage(-1000);
        EngineHost.Run(0.3f);
        Assert.False(convoy.IsAlive());
        LandAt(zone.transform.position, 1.5f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void CloseAirSupportFailsWhenTheBuildingsAreDestroyed()
    {
        CloseAirSupport(out var buildings, out _);
        Assert.Equal(200f, buildings.GetFullHealth());
        var parts = buildings.GetComponentsInChildren<TargetObject>();
        parts[0].AddHealth(-150f);
        EngineHost.Step();
        Assert.Equal(100f, buildings.GetHealth());
        Assert.Equal(GameManager.eState.inprogress, GM.State);
        parts[1].AddHealth(-100f);
        EngineHost.Step();
        Assert.Equal(GameManager.eState.failed, GM.State);
        Assert.Equal(GameManager.eDeathType.FriendlyBuildingsDestroyed, GM.deathType);
        NoExceptions();
    }

    [Fact]
    public void AttackSupplyTargetsStayWantedOnTheRadarAndWinWhenAllAreDown()
    {
        EnemyConvoyManager supply = null;
        SafeZone zone = null;
        TakeOff(29, () =>
        {
            supply = Scenes.EnemyConvoy(new Vector3(60, 0.5f, 0), 2);
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
            Object.FindObjectOfType<GameManager>().targetConvoys = new ConvoyManager[] { supply };
        });
        Assert.Equal(Mission.eMissionMode.AttackSupply, GM.mission.Mode);
        EngineHost.Step();
        // Marked wanted before the members came on the radar as plain enemies.
        Assert.Contains(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_WantedEnemy), supply.members);
        Assert.Null(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));

        supply.members[0].GetComponent<EnemyController>().AddDamage(-1000);
        EngineHost.Step();
        Assert.Equal(1, GM.destroyed);
        supply.members[1].GetComponent<EnemyController>().AddDamage(-1000);
        EngineHost.Run(0.3f);
        LandAt(zone.transform.position, 1.5f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void EscortFailsWhenTheEscortedConvoyIsLost()
    {
        EnemyConvoyManager escorted = null;
        TakeOff(28, () =>
        {
            escorted = Scenes.EnemyConvoy(new Vector3(60, 0.5f, 0), 1);
            escorted.members[0].tag = "Player";
            Scenes.Jeep(new Vector3(80, 0.5f, 0));
            Object.FindObjectOfType<GameManager>().targetConvoys = new ConvoyManager[] { escorted };
        });
        Assert.Equal(Mission.eMissionMode.Escort, GM.mission.Mode);
        Assert.Equal(1, GM.saved);
        EngineHost.Step();

        escorted.members[0].GetComponent<EnemyController>().AddDamage(-1000);
        EngineHost.Run(0.3f);
        Assert.Equal(GameManager.eState.failed, GM.State);
        Assert.Equal(GameManager.eDeathType.FriendlyConvoyDestroyed, GM.deathType);
        NoExceptions();
    }

    [Fact]
    public void BuildMissionIsWonWhenTheCrateIsSetAtItsBuildingSite()
    {
        Cargo cargo = null;
        BuildPoint site = null;
        SafeZone zone = null;
        TakeOff(31, () =>
        {
            var gm = Object.FindObjectOfType<GameManager>();
            var building = new GameObject("building");
            building.transform.position = new Vector3(60, 0.5f, 0);
            cargo = Scenes.Cargo(new Vector3(60, 0.5f, 0));
            cargo.transform.SetParent(building.transform);
            var pointGo = new GameObject("buildPoint");
            pointGo.transform.position = new Vector3(60, 0.5f, 0);
            var box = pointGo.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6, 6, 6);
            Scenes.Child(pointGo, "door");
            site = pointGo.AddComponent<BuildPoint>();
            site.matchingCargo = cargo.gameObject;
            site.checkpointSmokes = null;
            cargo.safeZones.Add(pointGo);
            gm.cargos = new System.Collections.Generic.List<GameObject> { cargo.gameObject };
            gm.cargoStartPoint = Scenes.Child(new GameObject("start"), "point").transform;
            gm.cargoStartPoint.position = new Vector3(20, 0.5f, 0);
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Build, GM.mission.Mode);
        Assert.True(site.gameObject.activeSelf);
        Assert.True(Mathf.Abs(cargo.transform.position.x - 20f) < 1f);

        var hook = Heli.cargoCollector;
        cargo.transform.position = hook.transform.position;
        EngineHost.Run(0.2f);
        Assert.True(hook.IsTaken());
        cargo.GetComponent<Rigidbody>().isKinematic = true;
        cargo.transform.position = site.transform.position;
        EngineHost.Run(0.5f);
        Assert.Empty(GM.cargos);
        LandAt(zone.transform.position, 1.5f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void ConvojVehiclesShowOnTheRadarByTheirSideAndLeaveItWhenDestroyed()
    {
        JeepConvoy enemy = null, ours = null;
        TakeOff(7, () =>
        {
            enemy = Scenes.ConvoyJeep(new Vector3(60, 0.5f, 0), "Convoy");
            ours = Scenes.ConvoyJeep(new Vector3(70, 0.5f, 0), "Player");
        });
        EngineHost.Step();
        Assert.Same(enemy.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));
        Assert.Same(ours.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Neutral));

        enemy.AddDamage(-1000f);
        EngineHost.Run(0.2f);
        Assert.True(enemy.IsKilled());
        Assert.Null(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));
        NoExceptions();
    }
}

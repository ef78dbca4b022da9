/*
 * Drives each mission mode from start to end in its own scene. The content callback inside TakeOff
 * builds the level through the scene builder, and the helicopter is then flown with FlyTo and
 * SetDownAt, or placed with LandAt. Each test checks the mode its scene index reports, the
 * GameManager's counters for passengers, saved and destroyed, the radar entries and the final
 * state. Armed missions buy and mount the M60 door gun during flight preparation through
 * TakeOffArmed. References to built objects are captured into locals, so they hold values only
 * after TakeOff returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests : MissionTest
{
    [Fact]
    public void SoldiersRunToTheLandedHelicopterUpToItsSeatsAndAreSavedAtTheBase()
    {
        Soldier[] soldiers = null;
        SafeZone zone = null;
        TakeOff(2, () =>
        {
            // Four soldiers stand at x 20, 21, 22 and 23.
            soldiers = Enumerable.Range(0, 4).Select(i => Scenes.Soldier(new Vector3(20 + i, 0.9f, 0))).ToArray();
            zone = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Soldier, GM.mission.Mode);
        Assert.Equal(HelicopterInfo.eType.Cobra, Heli.Type);

        // Set down near them: they see it come, run to it and take the Cobra's three seats.
        FlyTo(16, 6);
        SetDownAt(16);
        EngineHost.Run(3f);
        // Four soldiers but three seats, so three board, the HUD reads 3/3, and the one left
        // behind is the only one still tagged Soldier.
        Assert.Equal(3, GM.onHeli);
        Assert.Equal("3/3", GM.hud.lbl_carrying.text);
        Assert.Equal(1, soldiers.Count(s => s.CompareTag("Soldier")));

        FlyTo(40, 6);
        SetDownAt(40);
        EngineHost.Run(2f);
        // The three are saved at the base, but the mission stays in progress while one soldier is
        // still out.
        Assert.Equal(3, GM.saved);
        Assert.True(Heli.soldierCollector.isEmpty);
        Assert.Equal(GameManager.eState.inprogress, GM.State);

        // A second trip fetches the last soldier, making four saved and the mission a success.
        FlyTo(16, 6);
        SetDownAt(16);
        EngineHost.Run(2f);
        FlyTo(40, 6);
        SetDownAt(40);
        EngineHost.Run(1f);
        Assert.Equal(4, GM.saved);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void CargoMissionIsWonByCarryingTheCrateOnTheRopeToTheBase()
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

        // Sinking over the crate until the hook takes it.
        FlyTo(20, 8);
        SetDownAt(20);
        Assert.True(hook.IsTaken());
        // Once hooked the crate is tagged SavedCargo, and once delivered it is tagged Saved.
        Assert.Equal("SavedCargo", cargo.tag);

        FlyTo(40, 10);
        // Above 3 units means the crate hangs on the rope and is not dragged along the ground.
        Assert.True(cargo.transform.position.y > 3f, "carried at " + cargo.transform.position);
        SetDownAt(40);
        Assert.Equal(1, GM.saved);
        Assert.Equal("Saved", cargo.tag);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    /// <summary>Takes off in an attack mission with the M60 door gun bought and equipped.</summary>
    static void TakeOffArmed(int scene, System.Action content) =>
        TakeOff(scene, content, start =>
        {
            // The level is raised to the scene index before the door gun is bought.
            User.ActLevel = scene;
            Equip(start, WeaponInfo.eType.M60DoorMounted, WeaponCard.eWeaponSlot.Door);
        });

    [Fact]
    public void SearchAndDestroyIsWonByTheGunThenLandingAtTheBase()
    {
        JeepController a = null, b = null;
        SafeZone zone = null;
        TakeOffArmed(5, () =>
        {
            a = Scenes.Jeep(new Vector3(30, 0.5f, 0));
            b = Scenes.Jeep(new Vector3(35, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.SearchAndDestroy, GM.mission.Mode);
        // Ammo and coins are recorded before the fight to measure what the fight uses and earns.
        int ammo = GM.mainWeapons[0].CurrentAmmo;
        int coins = User.coins;

        // The gun aims and fires by itself once the jeeps are in its range.
        FlyTo(15, 8, () => a.IsKilled() && b.IsKilled());
        // Both jeeps count as destroyed, and the gun's ammo is lower, so it did the shooting.
        Assert.Equal(2, GM.destroyed);
        Assert.True(GM.mainWeapons[0].CurrentAmmo < ammo);
        // Each wreck's coins fly to the helicopter and are collected when they touch it.
        EngineHost.Run(3f);
        // The two wrecks bring six coins in all.
        Assert.Equal(coins + 6, User.coins);

        // The base lies behind the start at x -20, so the flight turns back for the landing.
        FlyTo(-20, 8);
        SetDownAt(-20);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void PrecisionStrikeCountsOnlyTheWantedTargetAndTheRadarThenShowsTheBase()
    {
        JeepController target = null, other = null;
        SafeZone zone = null;
        TakeOffArmed(26, () =>
        {
            // The extra true marks this jeep as the wanted target, and the radar assert below
            // picks it out as the first wanted enemy.
            target = Scenes.Jeep(new Vector3(30, 0.5f, 0), true);
            other = Scenes.Jeep(new Vector3(35, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.PrecisionStrike, GM.mission.Mode);
        Assert.Same(target.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_WantedEnemy));
        // The base is kept off the radar until the goal is met.
        Assert.Null(GM.radar.GetRadarObject(zone.transform));

        FlyTo(15, 8, () => target.IsKilled() && other.IsKilled());
        // Both jeeps die, but only the wanted one counts as destroyed.
        Assert.Equal(1, GM.destroyed);
        // Once the goal is met, the radar turns to the landing zones and shows the base.
        EngineHost.Run(3f);
        Assert.Equal(eRadarMode.eRM_ShowLandingZone, GM.radar.radarMode);
        Assert.True(GM.radar.GetRadarObject(zone.transform).activeSelf);

        FlyTo(-20, 8);
        SetDownAt(-20);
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
            // The soldier may leave only at the zones in his own list, which holds just the target
            // zone.
            soldier.safeZones.Add(target.gameObject);
        });
        Assert.Equal(Mission.eMissionMode.Deploy, GM.mission.Mode);
        LandAt(soldier.transform.position);
        Assert.Equal(1, GM.onHeli);

        // Landing at a zone not in his list leaves him on board and nobody saved.
        LandAt(wrong.transform.position, 1.5f);
        Assert.Equal(0, GM.saved);
        Assert.Equal(1, GM.onHeli);

        // Lifted ten units and run one frame between the two placements, so the helicopter leaves
        // the ground before LandAt puts it at the target.
        Heli.transform.position += Vector3.up * 10;
        EngineHost.Step();
        LandAt(target.transform.position, 1.5f);
        Assert.Equal(1, GM.saved);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void FastRopeSoldiersRideTheRopePastAZoneNotTheirsAndLeaveAtTheirOwn()
    {
        Soldier soldier = null;
        SafeZone target = null, wrong = null;
        TakeOff(33, () =>
        {
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            wrong = Scenes.Zone(new Vector3(40, 0.5f, 0), "BaseZone", "wrong");
            target = Scenes.Zone(new Vector3(60, 0.5f, 0), "BaseZone", "target");
            soldier.safeZones.Add(target.gameObject);
        });
        Assert.Equal(Mission.eMissionMode.DeployFastRope, GM.mission.Mode);
        // Both ropes are watched, since the soldier may grab either one.
        var ropes = new[] { Heli.ropeSoldierCollector1, Heli.ropeSoldierCollector2 };

        // Hovering low over the soldier: he runs under the helicopter and grabs a rope.
        FlyTo(20, 4, () => ropes.Any(r => !r.isEmpty));
        // A soldier on a rope is not in the cabin.
        Assert.True(Heli.soldierCollector.isEmpty);
        // Low over the wrong zone the ropes touch it, and nobody lets go.
        var carrying = ropes.First(r => !r.isEmpty).GetComponent<Collider>();
        // Flies until the rope's collider bounds overlap the wrong zone, then waits a second more
        // to show that nobody lets go there.
        FlyTo(40, 4, () => carrying.bounds.Intersects(wrong.GetComponent<Collider>().bounds));
        EngineHost.Run(1f);
        Assert.Equal(0, GM.saved);
        // Flies toward the target until the soldier counts as saved, after which both ropes are
        // empty.
        FlyTo(60, 4, () => GM.saved == 1);
        Assert.Equal(1, GM.saved);
        Assert.True(ropes.All(r => r.isEmpty));
        SetDownAt(60);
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
            // The soldier stands at the cage's own position, and the cage's collector holds him,
            // so he is not on board.
            cage = Scenes.Cage(new Vector3(20, 0.9f, 0));
            soldier = Scenes.Soldier(new Vector3(20, 0.9f, 0));
            zone = Scenes.Zone(new Vector3(-30, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Convoj, GM.mission.Mode);
        Assert.False(cage.collector.isEmpty);
        Assert.Equal(0, GM.onHeli);

        // A projectile with 1000 damage is put on the cage, then removed after 0.2 seconds. One
        // frame later the cage is empty and the soldier is tagged Soldier.
        var shot = Scenes.Projectile(cage.transform.position, 1000f);
        EngineHost.Run(0.2f);
        Object.Destroy(shot.gameObject);
        EngineHost.Step();
        Assert.True(cage.collector.isEmpty);
        Assert.Equal("Soldier", soldier.tag);

        // Once freed, he boards like any soldier and is flown to the base.
        LandAt(soldier.transform.position);
        Assert.Equal(1, GM.onHeli);
        LandAt(zone.transform.position, 2f);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    /// <summary>
    /// Builds two buildings, a two-vehicle enemy convoy and a base at x -20, and registers the
    /// convoy as the enemy convoy. A NaN for activatorAt adds no activator. The out values are
    /// copied from locals after TakeOff because a lambda cannot assign out parameters.
    /// </summary>
    static EnemyConvoyManager CloseAirSupport(Vector3 convoyAt, Vector3 buildingsAt, out TargetOjectContainer buildings, out SafeZone zone, float activatorAt = float.NaN)
    {
        EnemyConvoyManager convoy = null;
        TargetOjectContainer b = null;
        SafeZone z = null;
        TakeOffArmed(27, () =>
        {
            b = Scenes.Buildings(buildingsAt, 2);
            convoy = Scenes.EnemyConvoy(convoyAt, 2);
            if (!float.IsNaN(activatorAt)) Scenes.Activator(new Vector3(activatorAt, 0, 0), convoy.gameObject);
            z = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
            Object.FindObjectOfType<GameManager>().enemiConvoys = new ConvoyManager[] { convoy };
        });
        buildings = b;
        zone = z;
        Assert.Equal(Mission.eMissionMode.CloseAirSupport, GM.mission.Mode);
        return convoy;
    }

    [Fact]
    public void CloseAirSupportIsWonWhenTheConvoyWokenOnTheWayIsDestroyed()
    {
        // The activator at x 30 holds the convoy inactive until the helicopter flies there.
        var convoy = CloseAirSupport(new Vector3(60, 0.5f, 0), new Vector3(-60, 0.5f, 0), out var buildings, out var zone, 30f);
        Assert.False(convoy.gameObject.activeSelf);
        FlyTo(30, 8);
        Assert.True(convoy.gameObject.activeSelf);
        // Flying on toward 45 brings the convoy within reach of the door gun, and the flight stops
        // once the convoy is dead.
        FlyTo(45, 8, () => !convoy.IsAlive());
        Assert.False(convoy.IsAlive());
        FlyTo(-20, 8);
        SetDownAt(-20);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void CloseAirSupportFailsWhenTheConvoyShootsTheBuildingsDown()
    {
        // The convoy drives to the buildings, far from the helicopter, and opens fire on them.
        CloseAirSupport(new Vector3(-30, 0.5f, 0), new Vector3(-75, 0.5f, 0), out var buildings, out _);
        // Two buildings give a full health of 200.
        Assert.Equal(200f, buildings.GetFullHealth());
        // The helicopter is left idle for up to 60 seconds while the convoy wears the buildings
        // down to zero.
        RunUntil(() => GM.State != GameManager.eState.inprogress, 60);
        Assert.Equal(0f, buildings.GetHealth());
        Assert.Equal(GameManager.eState.failed, GM.State);
        Assert.Equal(GameManager.eDeathType.FriendlyBuildingsDestroyed, GM.deathType);
        NoExceptions();
    }

    [Fact]
    public void AttackSupplyTargetsStayWantedOnTheRadarAndWinWhenAllAreDown()
    {
        EnemyConvoyManager supply = null;
        SafeZone zone = null;
        TakeOffArmed(29, () =>
        {
            supply = Scenes.EnemyConvoy(new Vector3(60, 0.5f, 0), 2);
            zone = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
            // Registered as the target convoy, which makes its members wanted targets.
            Object.FindObjectOfType<GameManager>().targetConvoys = new ConvoyManager[] { supply };
        });
        Assert.Equal(Mission.eMissionMode.AttackSupply, GM.mission.Mode);
        // One frame puts the members on the radar.
        EngineHost.Step();
        // Marked wanted before the members came on the radar as plain enemies.
        Assert.Contains(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_WantedEnemy), supply.members);
        // No member appears as a plain enemy.
        Assert.Null(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));

        // Forty seconds are allowed, since two vehicles take longer to destroy.
        FlyTo(25, 8, () => !supply.IsAlive(), 40f);
        Assert.Equal(2, GM.destroyed);
        FlyTo(-20, 8);
        SetDownAt(-20);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void AttackSupplyFailsWhenTheSupplyConvoyDrivesAway()
    {
        EnemyConvoyManager supply = null;
        // Unarmed, so the convoy cannot be stopped.
        TakeOff(29, () =>
        {
            supply = Scenes.EnemyConvoy(new Vector3(60, 0.5f, 0), 2);
            // Turned off for the convoy here.
            supply.stopInOrder = false;
            Object.FindObjectOfType<GameManager>().targetConvoys = new ConvoyManager[] { supply };
        });
        RunUntil(() => GM.State != GameManager.eState.inprogress, 40);
        Assert.Equal(GameManager.eState.failed, GM.State);
        Assert.Equal(GameManager.eDeathType.convoyleft, GM.deathType);
        // Its first vehicle has driven from x 60 to below 45 by the time it counts as gone.
        Assert.True(supply.members[0].transform.position.x < 45f);
        NoExceptions();
    }

    [Fact]
    public void EscortIsWonWhenTheConvoyReachesTheEndOfItsRoute()
    {
        ConvoyManager convoy = null;
        SafeZone zone = null;
        TakeOff(28, () =>
        {
            // A convoy tagged Player is escorted, and its one vehicle counts as saved from the
            // start.
            convoy = Scenes.Convoy(new Vector3(60, 0.5f, 0), "Player");
            Scenes.Jeep(new Vector3(120, 0.5f, 0));
            zone = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
            Object.FindObjectOfType<GameManager>().targetConvoys = new[] { convoy };
        });
        Assert.Equal(Mission.eMissionMode.Escort, GM.mission.Mode);
        Assert.Equal(1, GM.saved);
        RunUntil(() => GM.missionComplete, 40);
        Assert.True(GM.missionComplete);
        // The route leads toward smaller x, and the convoy ends below 25 when it completes.
        // Success still needs a landing at the base.
        Assert.True(convoy.members[0].transform.position.x < 25f);

        FlyTo(-20, 8);
        SetDownAt(-20);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void EscortFailsWhenTheEscortedConvoyIsLost()
    {
        ConvoyManager escorted = null;
        TakeOff(28, () =>
        {
            // Two escorted vehicles count as two saved.
            escorted = Scenes.Convoy(new Vector3(100, 0.5f, 0), "Player", "Player");
            // Enemy jeeps at x 85 and 75 stand on the convoy's route.
            Scenes.Jeep(new Vector3(85, 0.5f, 0));
            Scenes.Jeep(new Vector3(75, 0.5f, 0));
            Object.FindObjectOfType<GameManager>().targetConvoys = new[] { escorted };
        });
        Assert.Equal(Mission.eMissionMode.Escort, GM.mission.Mode);
        Assert.Equal(2, GM.saved);
        // The enemy jeeps on the route shoot the vehicles up one by one.
        RunUntil(() => GM.State == GameManager.eState.failed, 60);
        // Both vehicles are lost, so saved drops to zero and the cause is the destroyed friendly
        // convoy.
        Assert.Equal(0, GM.saved);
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
            // The crate starts inside the building at x 60, the same place as the build point.
            cargo = Scenes.Cargo(new Vector3(60, 0.5f, 0));
            cargo.transform.SetParent(building.transform);
            var pointGo = new GameObject("buildPoint");
            pointGo.transform.position = new Vector3(60, 0.5f, 0);
            // A trigger box of six units with a door child marks the site, and the crate must be
            // set down there.
            var box = pointGo.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6, 6, 6);
            Scenes.Child(pointGo, "door");
            site = pointGo.AddComponent<BuildPoint>();
            site.matchingCargo = cargo.gameObject;
            site.checkpointSmokes = null;
            cargo.safeZones.Add(pointGo);
            gm.cargos = new System.Collections.Generic.List<GameObject> { cargo.gameObject };
            // The start point is a child named point at x 20, where the mission moves the crate at
            // start, as the assert below checks.
            gm.cargoStartPoint = Scenes.Child(new GameObject("start"), "point").transform;
            gm.cargoStartPoint.position = new Vector3(20, 0.5f, 0);
            zone = Scenes.Zone(new Vector3(-20, 0.5f, 0), "BaseZone");
        });
        Assert.Equal(Mission.eMissionMode.Build, GM.mission.Mode);
        Assert.True(site.gameObject.activeSelf);
        Assert.True(Mathf.Abs(cargo.transform.position.x - 20f) < 1f);

        FlyTo(20, 8);
        SetDownAt(20);
        Assert.True(Heli.cargoCollector.IsTaken());
        FlyTo(60, 8);
        SetDownAt(60);
        // After delivery the crate leaves the list and the site leaves the radar.
        Assert.Empty(GM.cargos);
        Assert.Null(GM.radar.GetRadarObject(site.transform));
        FlyTo(-20, 8);
        SetDownAt(-20);
        Assert.Equal(GameManager.eState.success, GM.State);
        NoExceptions();
    }

    [Fact]
    public void ConvojVehiclesShowOnTheRadarByTheirSideAndLeaveItWhenDestroyed()
    {
        JeepConvoy enemy = null, ours = null;
        TakeOff(7, () =>
        {
            // The first jeep is tagged Convoy and the second Player, so the radar shows one as an
            // enemy and the other as neutral.
            var jeeps = Scenes.Convoy(new Vector3(60, 0.5f, 0), "Convoy", "Player").GetComponentsInChildren<JeepConvoy>();
            enemy = jeeps[0];
            ours = jeeps[1];
        });
        EngineHost.Step();
        Assert.Same(enemy.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));
        Assert.Same(ours.gameObject, GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Neutral));

        enemy.AddDamage(-1000f);
        EngineHost.Run(0.2f);
        // After the damage and 0.2 seconds the enemy jeep is killed and gone from the radar's
        // enemies.
        Assert.True(enemy.IsKilled());
        Assert.Null(GM.radar.GetFirstGameObjectByRelation(eRelation.eR_Enemy));
        NoExceptions();
    }

    [Fact]
    public void DogTagIsPickedUpByFlyingThroughIt()
    {
        TakeOff(2, () =>
        {
            var place = new GameObject("dogtagPlace");
            place.transform.position = new Vector3(15, 4, 0);
            // One dogtag place at x 15, height 4, where the mission spawns the tag.
            Object.FindObjectOfType<GameManager>().dogtagPlaces = new System.Collections.Generic.List<Transform> { place.transform };
        });
        var tag = Find<Dogtag>();
        Assert.NotNull(tag);
        // Unity's bool on a destroyed object gives false, so the flight stops as soon as the tag
        // is picked up and destroyed.
        FlyTo(15, 4, () => !tag);
        Assert.True(!tag);
        NoExceptions();
    }
}

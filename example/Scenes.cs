// The start's scene builder: there are no scene files, so for each build index it creates the root
// objects that the game's code looks up, in the order their Awake needs, with blank placeholders
// (no mesh, no art) where the code indexes a list or finds a child by name. No level design.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Level content a caller adds to a mission scene while it is built (soldiers, zones...).</summary>
    public static Action<int> Content;

    public static void Register()
    {
        EngineHost.SceneBuilder = Build;
        Resources.Provider = Blank;
        Layers();
    }

    // ---- project settings: the layers the code names and which of them meet ----
    const int PlayerLayer = 8, GroundLayer = 9, DynamicEnemyLayer = 10, EnemyLayer = 11,
        ProjectileLayer = 12, EnemyProjectileLayer = 13, SensorLayer = 14;

    static void Layers()
    {
        string[] names = { "Player", "Ground", "DynamicEnemy", "Enemy", "Projectile", "EnemyProjectile", "Sensor" };
        for (int i = 0; i < names.Length; i++) EngineHost.LayerNames[PlayerLayer + i] = names[i];
        // Rounds miss their own side and each other; the helicopter's sensing triggers (hold, awake
        // triggers, weapon ranges) are never hit.
        foreach (int round in new[] { ProjectileLayer, EnemyProjectileLayer })
            foreach (int other in new[] { ProjectileLayer, EnemyProjectileLayer, SensorLayer, DynamicEnemyLayer })
                Physics.IgnoreLayerCollision(round, other);
        Physics.IgnoreLayerCollision(ProjectileLayer, PlayerLayer);
        Physics.IgnoreLayerCollision(EnemyProjectileLayer, EnemyLayer);
        // The helicopter's collector of nearby enemies meets enemies only.
        for (int layer = 0; layer < 32; layer++)
            if (layer != EnemyLayer) Physics.IgnoreLayerCollision(DynamicEnemyLayer, layer);
    }

    // Fonts and the weapon preview objects are asked for by name; each gets a blank one.
    static UnityEngine.Object Blank(string path, Type type)
    {
        if (type == typeof(Font)) return new Font { name = path };
        if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) return EngineHost.Prefab(path);
        return null;
    }

    public static void Build(int index)
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<PostEffect>();

        var settings = new GameObject("GameSettings").AddComponent<GameSettings>();
        // The settings' inspector data: each weapon's ammunition and the shop's catalogue.
        foreach (var weapon in settings.Table<WeaponInfo>("weapons"))
            weapon.Ammo = weapon.Type == WeaponInfo.eType.Rocket || weapon.Type == WeaponInfo.eType.TOW ? 12 : 100;
        settings.Table<IAPItem>("iapItems").AddRange(Catalogue());

        var storage = new GameObject("Storage").AddComponent<Storage>();
        storage.p_helicopters = Enum.GetValues(typeof(HelicopterInfo.eType)).Cast<HelicopterInfo.eType>()
            .Where(t => t != HelicopterInfo.eType.None).Select(t => HelicopterPrefab(t, settings)).ToList();
        storage.p_weapons = Enum.GetValues(typeof(WeaponInfo.eType)).Cast<WeaponInfo.eType>().Select(WeaponPrefab).ToList();
        storage.p_enemy_soldier = EngineHost.Prefab("Vietcong", typeof(Rigidbody), typeof(Animation)).AddComponent<Vietcong>();
        storage.p_enemy_soldier.animRun = new[] { new AnimationClip { name = "run" } };
        storage.p_sprites = Enumerable.Range(0, 12).Select(i => new Sprite { name = "sprite" + i }).ToList();

        storage.p_dogtag.gameObject.AddComponent<SphereCollider>().isTrigger = true;

        new GameObject("SoundManager").AddComponent<SoundManager>();
        var localization = new GameObject("Localization").AddComponent<Localization>();
        localization.languages = Enum.GetValues(typeof(Language.eLanguage)).Cast<Language.eLanguage>()
            .Where(l => l != Language.eLanguage.MAX).Select(l => new Language { language = l }).ToList();
        new GameObject("LocalNotification").AddComponent<LocalNotification>();
        new GameObject("PluginManager").AddComponent<PluginManager>();
        new GameObject("UserAnalytics").AddComponent<UserAnalytics>();

        if (index >= 1) BuildGameManager();

        var game = new GameObject("CGame").AddComponent<CGame>();
        game.p_PopupLayer = PopupLayerPrefab();
        game.p_MenuLayer = MenuLayerPrefab(settings);
        game.p_timeManager = EngineHost.Prefab("TimeManager", typeof(TimeManager)).GetComponent<TimeManager>();
        game.materialQueue = new Material[0];
        game.p_Tutorial = null;
        if (index == 1)
        {
            var tutorial = new GameObject("Tutorial").AddComponent<Tutorial>();
            new GameObject("enemies").transform.SetParent(tutorial.transform);
            game.p_Tutorial = tutorial;
        }
        Content?.Invoke(index);
    }

    static void BuildGameManager()
    {
        var root = new GameObject("GameManager");
        var gm = root.AddComponent<GameManager>();
        root.AddComponent<CameraManager>();
        gm.helicopter = null;
        gm.hud = null;
        gm.thunder = null;
        gm.rope = null;
        gm.p_HUD = HudPrefab();
        gm.ropePrefabs = Enumerable.Range(0, 4).Select(RopePrefab).ToList();
        var ropeCollector = CollectorPrefab("RopeCollector", 2);
        ropeCollector.tag = "Player";
        Resources.Register("RopeCollector", ropeCollector);
        Resources.Register("coin", EngineHost.Prefab("coin", typeof(Rigidbody), typeof(SphereCollider), typeof(Coin)));
        var map = new GameObject("map");
        new GameObject("entities").transform.SetParent(map.transform);
    }

    // One item for each product: what a purchase grants, as its name says.
    static IEnumerable<IAPItem> Catalogue() =>
        PluginManager.IAP_Ids.Select(product =>
        {
            string name = product.Key.ToString();
            return new IAPItem
            {
                id = product.Value, eid = product.Key,
                ammount = name.StartsWith("CoinPack") ? new[] { 1000, 3000, 7000, 20000 }[int.Parse(name.Substring(8)) - 1] : 0,
                fuel = name.EndsWith("Fuel"), hind = name.StartsWith("Hind"), checkpoint = name == "Checkpoint" || name == "HindFullCPFuel"
            };
        });

    // ---- level content: blank objects a mission's code looks for, placed by a caller's Content ----
    /// <summary>A flat ground on the layer that soldiers stand on.</summary>
    public static GameObject Ground()
    {
        var go = new GameObject("ground") { tag = "Ground", layer = GroundLayer };
        go.transform.position = new Vector3(0, -5f, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(1000, 10, 20);
        return go;
    }

    public static Soldier Soldier(Vector3 position)
    {
        var go = new GameObject("soldier") { tag = "Soldier" };
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>().height = 1.8f;
        go.AddComponent<Animation>();
        var s = go.AddComponent<Soldier>();
        s.animIdle = new[] { new AnimationClip { name = "idle" } };
        s.animRunToHeli = new[] { new AnimationClip { name = "run" } };
        s.animRunToSave.name = "runToSave";
        s.tr = null; s.rb = null; s.cc = null; s.trP = null;
        s.speed = 3f;
        // Its model wakes the soldier when the camera sees it.
        var model = Child(go, "model");
        model.AddComponent<MeshRenderer>();
        model.AddComponent<DisableIfNotVisible>().objectToDisable = s;
        return s;
    }

    /// <summary>A landing zone; tag BaseZone for the mission's base, Checkpoint for a checkpoint.</summary>
    public static SafeZone Zone(Vector3 position, string tag, string name = "zone")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(6, 6, 6);
        Child(go, "door").transform.localPosition = new Vector3(2, 0, 0);
        var zone = go.AddComponent<SafeZone>();
        zone.isCheckpoint = tag == "Checkpoint";
        zone.checkpointSmokes = null;
        return zone;
    }

    /// <summary>A jeep; mustBeDestroyed makes it a precision strike target.</summary>
    public static JeepController Jeep(Vector3 position, bool mustBeDestroyed = false)
    {
        var go = new GameObject("jeep") { tag = "Jeep", layer = EnemyLayer };
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        var jeep = go.AddComponent<JeepController>();
        jeep.stationary = true;
        jeep.mustBeDestroyed = mustBeDestroyed;
        jeep.enemyMG = Gun(go);
        jeep.alive = Child(go, "alive");
        jeep.destroyed = Child(go, "destroyed");
        jeep.destroyed.SetActive(false);
        jeep.waypoints = new Transform[0];
        return jeep;
    }

    public static Cargo Cargo(Vector3 position)
    {
        var go = new GameObject("cargo") { tag = "Cargo" };
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        var cargo = go.AddComponent<Cargo>();
        cargo.Helper = null;
        return cargo;
    }

    /// <summary>An enemy convoy of jeeps driving along two waypoints.</summary>
    public static EnemyConvoyManager EnemyConvoy(Vector3 position, int count)
    {
        var go = new GameObject("enemyConvoy");
        go.transform.position = position;
        var manager = go.AddComponent<EnemyConvoyManager>();
        manager.waypoints = Waypoints(go, position);
        manager.members = Enumerable.Range(0, count).Select(i =>
        {
            var jeep = Jeep(position + new Vector3(4 * i, 0, 0));
            jeep.stationary = false;
            jeep.gameObject.AddComponent<Rigidbody>();
            jeep.transform.SetParent(go.transform);
            return jeep.gameObject;
        }).ToArray();
        manager.fireAllowedTrigger = null;
        manager.convoySpawnPoint = null;
        return manager;
    }

    /// <summary>
    /// The scene's convoy (the root /ConvoyManager) with its route: one vehicle per tag ("Convoy" for
    /// an enemy, "Player" for an escorted one), one behind the other, under the object the manager
    /// reads its members from.
    /// </summary>
    public static ConvoyManager Convoy(Vector3 position, params string[] tags)
    {
        var route = new GameObject("ConvoyManager");
        var vehicles = Child(route, "convoy");
        for (int i = 0; i < tags.Length; i++)
        {
            var go = Child(vehicles, "convoyJeep" + i);
            go.tag = tags[i];
            go.layer = tags[i] == "Player" ? 0 : EnemyLayer;
            go.transform.position = position + new Vector3(5 * i, 0, 0);
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
            var jeep = go.AddComponent<JeepConvoy>();
            jeep.enemyMG = tags[i] == "Player" ? null : Gun(go);
            jeep.collector = null;
            jeep.soldierTrigger = null;
            jeep.target = null;
            jeep.life = 100f;
            jeep.alive = Child(go, "alive");
            jeep.destroyed = Child(go, "destroyed");
            jeep.destroyed.SetActive(false);
            // An escorted vehicle draws enemy fire as a defended building part does; the sphere is a
            // body of its own, so the waypoints and rounds it takes in don't reach the vehicle.
            if (tags[i] == "Player")
                AwakeSphere(go, "near", AwakeTrigger.tType.Enemies, 15f).gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }
        var manager = route.AddComponent<ConvoyManager>();
        typeof(ConvoyManager).GetField("newConvoy", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, vehicles);
        manager.members = vehicles.GetComponentsInChildren<JeepConvoy>(true).Select(j => j.gameObject).ToArray();
        manager.waypoints = Waypoints(route, position);
        manager.convoySpawnPoint = null;
        manager.fireAllowedTrigger = null;
        return manager;
    }

    // Two waypoints under a child named "waypoints", leading back towards the start; a vehicle
    // moves on when it drives through one.
    static Transform[] Waypoints(GameObject route, Vector3 from) =>
        Enumerable.Range(0, 2).Select(i =>
        {
            var wp = Child(route, "waypoints/wp" + i);
            wp.tag = "Waypoint";
            wp.transform.position = from + new Vector3(-20 * (i + 1), 0, 0);
            var box = wp.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2, 4, 10);
            return wp.transform;
        }).ToArray();

    // An enemy's machine gun, with its pool of rounds, aimed by its vehicle.
    static EnemyMG Gun(GameObject vehicle)
    {
        var gun = Child(vehicle, "gun").AddComponent<EnemyMG>();
        gun.transform.localPosition = new Vector3(0, 0.8f, 0);
        gun.rateOfFire = 2f;
        gun.fireCone = 1f;
        gun.muzzleMesh = Child(gun.gameObject, "muzzle").transform;
        gun.muzzleMesh.gameObject.AddComponent<MeshRenderer>();
        gun.ammoBox = Child(gun.gameObject, "ammoBox").transform;
        Rounds(gun.ammoBox, WeaponInfo.eType.Enemy_Shot, EnemyProjectileLayer, 5f);
        return gun;
    }

    // A pool of inactive rounds under a weapon's ammo box; a shot takes the first one.
    static void Rounds(Transform box, WeaponInfo.eType type, int layer, float damage)
    {
        for (int i = 0; i < 10; i++)
        {
            var round = Child(box.gameObject, "round" + i);
            round.tag = "Projectile";
            round.layer = layer;
            round.AddComponent<BoxCollider>();
            round.AddComponent<Rigidbody>().isKinematic = true;
            round.AddComponent<MeshRenderer>();
            var ammo = round.AddComponent<Ammo>();
            ammo.type = type;
            ammo.damage = damage;
            ammo.speed = 30f;
            ammo.life = 2f;
            ammo.hitParticle = null;
            ammo.myParticle = null;
            round.SetActive(false);
        }
    }

    /// <summary>A trigger that wakes an object (a convoy) when something passes.</summary>
    public static ConvoyActivator Activator(Vector3 position, GameObject target)
    {
        var go = new GameObject("activator");
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 20, 20);
        var a = go.AddComponent<ConvoyActivator>();
        a.objectToActivate = target;
        return a;
    }

    /// <summary>
    /// Defended buildings: a container of target parts, each hit through its collider and drawing
    /// the fire of enemies that come near.
    /// </summary>
    public static TargetOjectContainer Buildings(Vector3 position, int parts)
    {
        var go = new GameObject("buildings");
        go.transform.position = position;
        var c = go.AddComponent<TargetOjectContainer>();
        for (int i = 0; i < parts; i++)
        {
            var part = Child(go, "part" + i);
            part.transform.localPosition = new Vector3(3 * i, 1, 0);
            part.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            part.AddComponent<TargetObject>();
            AwakeSphere(part, "near", AwakeTrigger.tType.Enemies, 15f);
        }
        return c;
    }

    /// <summary>A cage holding captives, with its collector seats.</summary>
    public static Cage Cage(Vector3 position)
    {
        var go = new GameObject("cage") { tag = "Cage" };
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = true;
        var cage = go.AddComponent<Cage>();
        cage.alive = Child(go, "alive");
        cage.destroyed = Child(go, "destroyed");
        cage.destroyed.SetActive(false);
        var seats = Child(go, "collector");
        seats.AddComponent<BoxCollider>().isTrigger = true;
        seats.AddComponent<Rigidbody>().isKinematic = true;
        cage.collector = seats.AddComponent<SoldierCollector>();
        cage.collector.slots = Enumerable.Range(0, 2).Select(i => new SoldierCollector.Slot { position = Child(seats, "slot" + i).transform }).ToArray();
        return cage;
    }

    /// <summary>A projectile as a helicopter weapon fires it.</summary>
    public static Ammo Projectile(Vector3 position, float damage)
    {
        var go = new GameObject("projectile") { tag = "Projectile", layer = ProjectileLayer };
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<MeshRenderer>();
        var ammo = go.AddComponent<Ammo>();
        ammo.damage = damage;
        ammo.life = 5f;
        ammo.hitParticle = null;
        ammo.myParticle = null;
        return ammo;
    }

    // ---- prefabs ----
    static Helicopter HelicopterPrefab(HelicopterInfo.eType type, GameSettings settings)
    {
        var go = EngineHost.Prefab(type.ToString(), typeof(Rigidbody));
        go.tag = "Player";
        // The body's collider sits one level down (zones and pickups look at the collider's parent),
        // under the pivot, so that the helicopter stands on the ground at its spawn point.
        var playable = Child(go, "playable");
        playable.layer = PlayerLayer;
        playable.AddComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
        var heli = go.AddComponent<Helicopter>();
        heli.playable = playable;
        heli.Type = type;
        heli.groundLayer = 1 << GroundLayer;
        heli.liftForce = 15f;
        go.GetComponent<Rigidbody>().drag = 1f;
        heli.torqueForce = heli.proTorqueForce = 2f;
        heli.maxRot = 30f;
        heli.maxDeTorque = 2f;
        heli.maxHealth = 100f;
        heli.MainWeaponPositions = new[] { Vector3.forward };
        // The hold has the helicopter's seats.
        int seats = settings.Table<HelicopterInfo>("helicopters").First(i => i.Type == type).Slots;
        heli.soldierCollector = CollectorPrefab("soldierCollector", seats).GetComponent<SoldierCollector>();
        heli.soldierCollector.transform.SetParent(go.transform, false);
        heli.soldierCollector.gameObject.layer = SensorLayer;
        heli.ropeSoldierCollector1 = heli.ropeSoldierCollector2 = null;
        // Spheres that call soldiers aboard and set enemies on the helicopter; they sit a level
        // deeper than the body, so that zones don't take them for the helicopter.
        heli.awakeTriggers = new List<AwakeTrigger>
        {
            AwakeSphere(go, "awakeTriggers/Soldiers", AwakeTrigger.tType.Soldiers, 8f),
            AwakeSphere(go, "awakeTriggers/Enemies", AwakeTrigger.tType.Enemies, 20f),
        };
        foreach (var trigger in heli.awakeTriggers)
        {
            trigger.gameObject.layer = SensorLayer;
            trigger.keepDistance = 10f;
        }
        return heli;
    }

    // A trigger sphere at a child of the object that wakes what comes into it for that object.
    static AwakeTrigger AwakeSphere(GameObject owner, string path, AwakeTrigger.tType type, float radius)
    {
        var go = Child(owner, path);
        var sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        var trigger = go.AddComponent<AwakeTrigger>();
        trigger.awakeType = type;
        trigger.awakeObject = owner;
        return trigger;
    }

    static HeliWeapon WeaponPrefab(WeaponInfo.eType type)
    {
        var go = EngineHost.Prefab(type.ToString());
        go.layer = SensorLayer;
        // The range trigger: Start sizes it to fireDistance, and the targets are what it holds.
        go.AddComponent<SphereCollider>().isTrigger = true;
        var w = go.AddComponent<HeliWeapon>();
        w.Type = type;
        w.fireDistance = 25f;
        w.fireCone = 1f;
        w.rateOfFire = 5f;
        w.muzzleMesh.gameObject.AddComponent<MeshRenderer>();
        w.otherTransform = null;
        Rounds(w.ammoBox, type, ProjectileLayer, 10f);
        return w;
    }

    static GameObject CollectorPrefab(string name, int seats)
    {
        var go = EngineHost.Prefab(name, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = new Vector3(3, 3, 3);
        var c = go.AddComponent<SoldierCollector>();
        c.slots = Enumerable.Range(0, seats).Select(i => new SoldierCollector.Slot { position = Child(go, "slot" + i).transform }).ToArray();
        return go;
    }

    static GameObject RopePrefab(int i)
    {
        var go = EngineHost.Prefab("rope" + i);
        // The segment hangs from the helicopter once it carries; the hook hangs from the segment.
        var segment = Child(go, "segment");
        segment.AddComponent<Rigidbody>().isKinematic = true;
        segment.AddComponent<CharacterJoint>();
        var hook = Child(go, "hook");
        hook.transform.localPosition = new Vector3(0, -3, 0);
        hook.AddComponent<Rigidbody>();
        hook.AddComponent<CharacterJoint>().connectedBody = segment.GetComponent<Rigidbody>();
        hook.AddComponent<BoxCollider>().isTrigger = true;
        hook.AddComponent<LineRenderer>();
        var collector = hook.AddComponent<CargoCollector>();
        collector.hookModel = Child(hook, "hookModel").transform;
        collector.ropes = new[] { segment.transform };
        return go;
    }

    static HUD HudPrefab()
    {
        var go = EngineHost.Prefab("HUD", typeof(Canvas));
        var hud = go.AddComponent<HUD>();
        var radar = Child(go, "radar").AddComponent<Radar>();
        Child(radar.gameObject, "leftarrow");
        hud.radar = radar;
        // Each ammo gauge sits in a group of its own and has an empty marker as child 0.
        foreach (var gauge in new[] { hud.minimi, hud.m60, hud.minigun, hud.grenadedoor, hud.gatling, hud.chaingun, hud.grenade, hud.gunpod, hud.chaingunGunpod, hud.rockets, hud.tow })
        {
            Nest(gauge, gauge.name + "Panel");
            Nest(gauge.transform.parent, gauge.name + "Group");
            Child(gauge.gameObject, "empty");
        }
        Nest(hud.carrying.transform, "carryingPanel");
        return hud;
    }

    static PopupLayer PopupLayerPrefab()
    {
        var go = EngineHost.Prefab("PopupLayer");
        var layer = go.AddComponent<PopupLayer>();
        // Screens the layer opens at run time start empty, as in the scene data.
        layer.dialogGUI = null; layer.outOfFuelGUI = null; layer.checkpointGUI = null; layer.missionCompletedGUI = null;
        layer.missionFailedGUI = null; layer.congratPopupGUI = null; layer.tutorialGUI = null; layer.tutorialSuccessGUI = null;
        layer.StartGameGUI = null;
        NamePrefabs(layer);
        Nest(layer.p_CheckpointGUI.LifesTimer, "LifesTimerPanel");
        var checkpoint = layer.p_CheckpointGUI;
        checkpoint.TakeOFFButtons = new[] { Child(checkpoint.gameObject, "lightgray"), Child(checkpoint.gameObject, "takeoff") };
        Child(checkpoint.gameObject, "lightgray/AmmoPanel/Money.Button/hand").SetActive(false);
        checkpoint.IAP_Button_freeservice.AddComponent<Button>();
        checkpoint.IAP_Button_freesave.AddComponent<Button>();
        // The tutorial's frames hold their text at a "TextHolder".
        var tutorialGUI = layer.p_TutorialGUI;
        foreach (var border in new[] { tutorialGUI.border_capacity, tutorialGUI.border_money, tutorialGUI.border_time, tutorialGUI.border_mission, tutorialGUI.border_weapons })
            Child(border, "TextHolder");
        Nest(layer.p_ShopPopupGUI.Timeleft, "TimeleftPanel");
        // The tutorial looks its popup up among the loaded assets.
        Resources.Register("TutorialGUI", layer.p_TutorialGUI.gameObject);
        var options = layer.p_OptionsGUI.gameObject;
        options.AddComponent<TextLocalizer>().isOptions = true;
        Child(options, "btn_cloudsave/button2").AddComponent<Image>();
        Child(options, "btn_cloudsave/led").AddComponent<Image>();
        var completed = layer.p_MissionCompletedGUI;
        completed.stars = Enumerable.Range(0, 3).Select(i => Child(completed.gameObject, "star" + i)).ToArray();
        completed.Helicopters = Enum.GetNames(typeof(HelicopterInfo.eType)).Select(n => new Sprite { name = n }).ToArray();
        completed.Weapons = Enum.GetNames(typeof(WeaponInfo.eType)).Select(n => new Sprite { name = n }).ToArray();
        var details = layer.p_MissionDetailsGUI;
        details.photos = Enumerable.Range(0, 8).Select(i => new Sprite { name = "photo" + i }).ToArray();
        Child(details.gameObject, "Folder/Reward");
        Child(details.gameObject, "Folder/Time");
        return layer;
    }

    static MenuLayer MenuLayerPrefab(GameSettings settings)
    {
        var layer = EngineHost.Prefab("MenuLayer").AddComponent<MenuLayer>();
        layer.StartGameGUI = null;
        NamePrefabs(layer);
        Nest(layer.p_MainMenuGUI.Timeleft, "TimeleftPanel");
        var start = layer.p_StartGameGUI;
        Nest(start.EarlyBuyLabel, "EarlyBuy");
        Nest(start.TimeLabel, "TimePanel");
        foreach (var info in settings.Table<WeaponInfo>("weapons"))
        {
            var card = Child(start.WeaponPickerHolder.gameObject, "card_" + info.Type).AddComponent<WeaponCard>();
            card.Type = info.Type;
            Child(card.Equipped.gameObject, "label").AddComponent<Text>();
            Child(card.UnEquipButton.gameObject, "label").AddComponent<Text>();
            string n = info.Type.ToString();
            card.Slot = n.EndsWith("DoorMounted") ? WeaponCard.eWeaponSlot.Door
                : n.StartsWith("Gunpod") || n == "Rocket" || n == "TOW" ? WeaponCard.eWeaponSlot.WingInner : WeaponCard.eWeaponSlot.Nose;
        }
        Child(start.WeaponPicker, "scroll").AddComponent<ScrollRect>();
        var map = layer.p_SelectMissionGUI.gameObject;
        for (int level = 1; level <= 33; level++)
        {
            var item = Child(map, "mission" + level);
            item.AddComponent<RectTransform>();
            var gui = item.AddComponent<SelectMissionItemGUI>();
            gui.stars = Enumerable.Range(0, 3).Select(i => Child(item, "star" + i)).ToArray();
            Child(item, "completed.Image");
            Child(item, "marker").AddComponent<Image>();
        }
        return layer;
    }

    // A list of the settings' inspector data.
    static List<T> Table<T>(this GameSettings settings, string name) =>
        (List<T>)typeof(GameSettings).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(settings);

    // ---- helpers ----
    /// <summary>Names each prefab a layer holds after its screen's class, as the prefab assets are.</summary>
    static void NamePrefabs(MonoBehaviour layer)
    {
        foreach (var f in layer.GetType().GetFields())
            if (f.Name.StartsWith("p_") && f.GetValue(layer) is Component c) c.gameObject.name = c.GetType().Name;
    }

    /// <summary>Moves a screen's part under a holder of its own, for code that reads part.transform.parent.</summary>
    static void Nest(Component part, string holder)
    {
        var parent = part.transform.parent;
        var h = Child(parent.gameObject, holder);
        part.transform.SetParent(h.transform, false);
    }

    public static GameObject Child(GameObject parent, string path)
    {
        var t = parent.transform;
        foreach (var name in path.Split('/'))
        {
            var next = t.Find(name);
            if (next == null)
            {
                var go = new GameObject(name);
                go.transform.SetParent(t, false);
                next = go.transform;
            }
            t = next;
        }
        return t.gameObject;
    }

    /// <summary>The screens open under the menu and popup layers.</summary>
    public static string[] OpenScreens() =>
        UnityEngine.Object.FindObjectsOfType<GUILayer>().Select(g => g.GetType().Name).ToArray();
}

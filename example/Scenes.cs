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

        var storage = new GameObject("Storage").AddComponent<Storage>();
        storage.p_helicopters = Enum.GetValues(typeof(HelicopterInfo.eType)).Cast<HelicopterInfo.eType>()
            .Where(t => t != HelicopterInfo.eType.None).Select(HelicopterPrefab).ToList();
        storage.p_weapons = Enum.GetValues(typeof(WeaponInfo.eType)).Cast<WeaponInfo.eType>().Select(WeaponPrefab).ToList();
        storage.p_enemy_soldier = EngineHost.Prefab("Vietcong", typeof(Rigidbody), typeof(Animation)).AddComponent<Vietcong>();
        storage.p_enemy_soldier.animRun = new[] { new AnimationClip { name = "run" } };
        storage.p_sprites = Enumerable.Range(0, 12).Select(i => new Sprite { name = "sprite" + i }).ToList();

        new GameObject("GameSettings").AddComponent<GameSettings>();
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
        game.p_MenuLayer = MenuLayerPrefab();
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

    // ---- level content: blank objects a mission's code looks for, placed by a caller's Content ----
    /// <summary>A flat ground on the layer that soldiers stand on.</summary>
    public static GameObject Ground()
    {
        var go = new GameObject("ground") { tag = "Ground", layer = 9 };
        go.transform.position = new Vector3(0, -0.5f, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 20);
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
        var go = new GameObject("jeep") { tag = "Jeep" };
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        var jeep = go.AddComponent<JeepController>();
        jeep.stationary = true;
        jeep.mustBeDestroyed = mustBeDestroyed;
        jeep.enemyMG = null;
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

    /// <summary>The scene's convoy route (the root /ConvoyManager) and a vehicle driving it.</summary>
    public static JeepConvoy ConvoyJeep(Vector3 position, string tag)
    {
        var route = GameObject.Find("/ConvoyManager");
        if (route == null)
        {
            route = new GameObject("ConvoyManager");
            var manager = route.AddComponent<ConvoyManager>();
            manager.waypoints = Waypoints(route, position);
            manager.convoySpawnPoint = null;
            manager.fireAllowedTrigger = null;
        }
        var go = new GameObject("convoyJeep") { tag = tag };
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        var jeep = go.AddComponent<JeepConvoy>();
        jeep.enemyMG = null;
        jeep.collector = null;
        jeep.soldierTrigger = null;
        jeep.target = null;
        jeep.life = 100f;
        jeep.alive = Child(go, "alive");
        jeep.destroyed = Child(go, "destroyed");
        jeep.destroyed.SetActive(false);
        return jeep;
    }

    // Two waypoints under a child named "waypoints", leading back towards the start.
    static Transform[] Waypoints(GameObject route, Vector3 from) =>
        Enumerable.Range(0, 2).Select(i =>
        {
            var wp = Child(route, "waypoints/wp" + i);
            wp.tag = "Waypoint";
            wp.transform.position = from + new Vector3(-20 * (i + 1), 0, 0);
            return wp.transform;
        }).ToArray();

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

    /// <summary>Defended buildings: a container of target parts.</summary>
    public static TargetOjectContainer Buildings(Vector3 position, int parts)
    {
        var go = new GameObject("buildings");
        go.transform.position = position;
        var c = go.AddComponent<TargetOjectContainer>();
        for (int i = 0; i < parts; i++) Child(go, "part" + i).AddComponent<TargetObject>();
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
        var go = new GameObject("projectile") { tag = "Projectile" };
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
    static Helicopter HelicopterPrefab(HelicopterInfo.eType type)
    {
        var go = EngineHost.Prefab(type.ToString(), typeof(Rigidbody));
        go.tag = "Player";
        // The body's collider sits one level down: zones and pickups look at the collider's parent.
        var playable = Child(go, "playable");
        playable.AddComponent<BoxCollider>();
        var heli = go.AddComponent<Helicopter>();
        heli.playable = playable;
        heli.Type = type;
        heli.liftForce = 15f;
        heli.torqueForce = heli.proTorqueForce = 2f;
        heli.maxRot = 30f;
        heli.maxDeTorque = 2f;
        heli.maxHealth = 100f;
        heli.MainWeaponPositions = new[] { Vector3.forward };
        heli.soldierCollector = CollectorPrefab("soldierCollector", 4).GetComponent<SoldierCollector>();
        heli.soldierCollector.transform.SetParent(go.transform, false);
        heli.ropeSoldierCollector1 = heli.ropeSoldierCollector2 = null;
        return heli;
    }

    static HeliWeapon WeaponPrefab(WeaponInfo.eType type)
    {
        var go = EngineHost.Prefab(type.ToString());
        var w = go.AddComponent<HeliWeapon>();
        w.Type = type;
        w.muzzleMesh.gameObject.AddComponent<MeshRenderer>();
        w.otherTransform = null;
        return w;
    }

    static GameObject CollectorPrefab(string name, int seats)
    {
        var go = EngineHost.Prefab(name, typeof(BoxCollider));
        go.GetComponent<BoxCollider>().isTrigger = true;
        var c = go.AddComponent<SoldierCollector>();
        c.slots = Enumerable.Range(0, seats).Select(i => new SoldierCollector.Slot { position = Child(go, "slot" + i).transform }).ToArray();
        return go;
    }

    static GameObject RopePrefab(int i)
    {
        var go = EngineHost.Prefab("rope" + i);
        var segment = Child(go, "segment");
        segment.AddComponent<Rigidbody>().isKinematic = true;
        segment.AddComponent<CharacterJoint>();
        var hook = Child(go, "hook");
        hook.AddComponent<Rigidbody>().isKinematic = true;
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
        layer.p_CheckpointGUI.TakeOFFButtons = new[] { Child(layer.p_CheckpointGUI.gameObject, "lightgray"), Child(layer.p_CheckpointGUI.gameObject, "takeoff") };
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

    static MenuLayer MenuLayerPrefab()
    {
        var layer = EngineHost.Prefab("MenuLayer").AddComponent<MenuLayer>();
        layer.StartGameGUI = null;
        NamePrefabs(layer);
        Nest(layer.p_MainMenuGUI.Timeleft, "TimeleftPanel");
        var start = layer.p_StartGameGUI;
        Nest(start.EarlyBuyLabel, "EarlyBuy");
        Nest(start.TimeLabel, "TimePanel");
        foreach (var info in new GameSettings().Weapons())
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

    static IEnumerable<WeaponInfo> Weapons(this GameSettings settings) =>
        (List<WeaponInfo>)typeof(GameSettings).GetField("weapons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(settings);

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

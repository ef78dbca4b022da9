/*
 * Extends the convoy manager for members driven by EnemyController. Init gives each member its
 * route and the index of the waypoint where it stops, and registers members with the fire trigger
 * so they hold fire until it allows them. Awake records each member's starting pose as a spawn
 * point, and RespawnNewMembers places fresh copies of the member prefabs there before rerunning
 * Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyConvoyManager : ConvoyManager
{
    public Transform[] waypoints2;
    public GameObject[] memberPrefabs;
    public Transform[] spawnpoints;

    EnemyController[] enemies;
    public bool stopInOrder = true;

    public float startTime = -1;

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// base.Awake has already run Init on the inspector members; afterwards each member's pose is
    /// copied into a new child transform under a Spawnpoints object.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (members != null && members.Length > 0)
        {
            spawnpoints = new Transform[members.Length];
            Transform parent = new GameObject("Spawnpoints").transform;
            parent.parent = transform;
            for (int i = 0; i < members.Length; i++)
            {
                spawnpoints[i] = new GameObject("SP" + i).transform;
                spawnpoints[i].position = members[i].transform.position;
                spawnpoints[i].rotation = members[i].transform.rotation;
                spawnpoints[i].parent = parent;
            }
        }
    }

    /// <summary>
    /// The trigger list is rebuilt from scratch on every Init, so respawned members replace the old
    /// entries.
    /// </summary>
    protected override void Init()
    {
        if (fireAllowedTrigger)
            fireAllowedTrigger.objectsToActivate.Clear();
        if (members != null)
        {
            int[] wpCounter = new int[2] { 0, 0 };
            enemies = new EnemyController[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                // A missing member is logged and skipped, leaving its enemies entry null, which
                // IsAlive and the counters pass over.
                if (members[i] == null)
                {
                    Logger.LogWarning("Tomi, valami van itt megint");
                    continue;
                }

                EnemyController enemy = members[i].GetComponent<EnemyController>();
                enemies[i] = enemy;
                enemy.SetConvoj(this);

                if (stopInOrder)
                {
                    if (waypoints2.Length > 0)
                    {
                        // With a second route, even members take waypoints and odd members take
                        // waypoints2, each route keeping its own counter.
                        if (i % 2 == 0)
                        {
                            enemy.waypoints = waypoints;
                            // Each later member on a route stops one waypoint earlier: with 6
                            // waypoints, members 0, 2 and 4 get last indices 6, 5 and 4.
                            enemy.last_wp_index = waypoints.Length - wpCounter[0]++;
                        }
                        else
                        {
                            enemy.waypoints = waypoints2;
                            enemy.last_wp_index = waypoints2.Length - wpCounter[1]++;
                        }
                    }
                    else
                    {
                        enemy.waypoints = waypoints;
                        enemy.last_wp_index = waypoints.Length - wpCounter[0]++;
                    }
                }
                else
                {
                    // Without stopInOrder every member drives to the end of the main route.
                    enemy.waypoints = waypoints;
                    enemy.last_wp_index = waypoints.Length;
                }

                if (fireAllowedTrigger)
                    fireAllowedTrigger.objectsToActivate.Add(members[i].GetComponent<EnemyController>());
            }
        }

        // Runs after the list is filled; an empty list deactivates the trigger, otherwise every
        // listed member loses permission to fire.
        if (fireAllowedTrigger)
            fireAllowedTrigger.Init();
    }

    public override bool IsAlive()
    {
        for (int i = 0; i < enemies.Length; i++)
            if (enemies[i] != null && enemies[i].IsKilled() == false) return true;

        return false;
    }

    /// <summary>
    /// Zero blocks respawn, and a negative count allows it every time. Old members are detached
    /// from the manager first so they remain in the scene. Members and spawn points are indexed by
    /// prefab index, so both must hold at least memberPrefabs.Length entries.
    /// </summary>
    public override bool RespawnNewMembers()
    {
        if (respawnCount == 0)
            return false;

        for (int i = 0; i < members.Length; i++)
            if (members[i] != null)
                members[i].transform.parent = null;

        if (members.Length != memberPrefabs.Length)
            enemies = new EnemyController[memberPrefabs.Length];

        for (int i = 0; i < memberPrefabs.Length; i++)
        {
            members[i] = Instantiate(memberPrefabs[i]);
            members[i].transform.position = spawnpoints[i].position;
            members[i].transform.rotation = spawnpoints[i].rotation;
        }

        Init();
        respawnCount--;

        return true;
    }

    public override int GetLivingMemberCount()
    {
        int cnt = 0;

        for (int i = 0; i < enemies.Length; i++)
            if (enemies[i] != null && enemies[i].IsKilled() == false) cnt++;

        return cnt;
    }

    public override int GetKilledMemberCount()
    {
        int cnt = 0;

        for (int i = 0; i < enemies.Length; i++)
            if (enemies[i] != null && enemies[i].IsKilled() == true) cnt++;

        return cnt;
    }

    /* SAVEABLE OBJECTS */

    EnemyController[] saved_enemies;

    /// <summary>
    /// Only the array of references is copied; each enemy's own state is handled by its own Save
    /// and Reset.
    /// </summary>
    override protected void Save()
    {
        base.Save();
        // save your data
        saved_enemies = new EnemyController[enemies.Length];
        enemies.CopyTo(saved_enemies, 0);
    }

    override protected void Reset()
    {
        base.Reset();
        // reset your data
        enemies = new EnemyController[saved_enemies.Length];
        saved_enemies.CopyTo(enemies, 0);
    }
}

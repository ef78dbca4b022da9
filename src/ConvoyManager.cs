/*
 * Tracks one convoy: its route waypoints, its current member objects and its respawn budget. Awake
 * runs the virtual Init, which takes the children of the newConvoy object as members and links
 * each one's JeepConvoy back to this manager. SpawnNewConvoy and RespawnNewMembers create a fresh
 * convoy and then rerun Init. Liveness and kill counts are read from the jeeps array that Init
 * fills, and Save/Reset snapshot the respawn budget, prefab index, member list and active state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConvoyManager : SaveableObject
{
    public Transform[] waypoints;
    public Transform convoySpawnPoint;
    public GameObject[] convoyPrefabs;
    public GameObject[] members;
    /// <summary>
    /// A negative value allows unlimited spawns, a positive value is the number still allowed, and
    /// zero blocks further spawns.
    /// </summary>
    [SerializeField] public int respawnCount = -1;
    JeepConvoy[] jeeps;

    public int index;

    List<GameObject> allWaypoints = new List<GameObject>();

    [SerializeField]
    GameObject newConvoy = null;
    public FireAllowedTrigger fireAllowedTrigger;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Awake()
    {
        base.Awake();

        Init();

        // Only the direct child named waypoints is searched, and each of its children becomes a
        // known waypoint for HasWaypoint.
        Transform wpts = transform.FindChild("waypoints");
        if (wpts)
            for (int i = 0; i < wpts.childCount; i++)
                allWaypoints.Add(wpts.GetChild(i).gameObject);
    }

    public bool HasWaypoint(GameObject wp)
    {
        return allWaypoints.IndexOf(wp) >= 0;
    }

    protected virtual void Init()
    {
        // Members are the convoy object's children in order, and each must carry a JeepConvoy,
        // because the GetComponent result is used without a null check.
        if (newConvoy != null)
        {
            members = new GameObject[newConvoy.transform.childCount];
            jeeps = new JeepConvoy[newConvoy.transform.childCount];

            for (int i = 0; i < newConvoy.transform.childCount; i++)
            {
                members[i] = newConvoy.transform.GetChild(i).gameObject;
                jeeps[i] = members[i].GetComponent<JeepConvoy>();
                jeeps[i].SetConvoj(this);
            }
        }
    }

    /// <summary>
    /// Returns the index of target in waypoints, or -1 both when it is absent and when it is the
    /// final waypoint: with three waypoints, the second gives 1 and the third gives -1.
    /// </summary>
    public int CheckWPIdx(Transform target)
    {
        for (int i = 0; i < waypoints.Length; i++)
        {
            if (waypoints[i] == target)
            {
                if (i == waypoints.Length - 1)
                    return -1;

                return i;
            }
                
        }

        return -1;
    }

    public bool SpawnNewConvoy()
    {
        if (convoyPrefabs.Length > 0 && convoyPrefabs[index] != null)
        {
            // With respawnCount -1 the decrement makes it -2 and spawning continues; with 1 it
            // becomes 0 and later calls return false.
            if (respawnCount < 0 || respawnCount > 0)
            {
                newConvoy = Instantiate(convoyPrefabs[index], convoySpawnPoint.position, convoySpawnPoint.rotation) as GameObject;
                Init();
                respawnCount--;

                return true;
            }
        }

        return false;
    }

    public virtual bool IsAlive()
    {
        for (int i = 0; i < jeeps.Length; i++)
            if (jeeps[i].IsKilled() == false) return true;

        return false;
    }

    public virtual bool RespawnNewMembers()
    {
        return SpawnNewConvoy();
    }

    public void SetRelation(eRelation relation)
    {
        for (int i = 0; i < members.Length; i++)
            CGame.gameManager.radar.SetRelation(members[i], relation);
    }

    public virtual int GetLivingMemberCount()
    {
        int cnt = 0;

        for (int i = 0; i < jeeps.Length; i++)
            if (jeeps[i].IsKilled() == false) cnt++;

        return cnt;
    }

    public virtual int GetKilledMemberCount()
    {
        int cnt = 0;

        for (int i = 0; i < jeeps.Length; i++)
            if (jeeps[i].IsKilled() == true) cnt++;

        return cnt;
    }

    /* SAVEABLE OBJECTS */
    
    protected int saved_respawnCount;
    protected int saved_index;
    protected GameObject[] saved_members;
    protected bool saved_activeInHierarchy;

    /// <summary>
    /// Copies the member references into a new array, so later replacement of entries in members
    /// does not alter the snapshot.
    /// </summary>
    override protected void Save()
    {
        base.Save();
        // save your data
        saved_respawnCount = respawnCount;
        saved_index = index;
        saved_members = new GameObject[members.Length];
        members.CopyTo(saved_members, 0);
        saved_activeInHierarchy = gameObject.activeInHierarchy;
    }


    /// <summary>
    /// Restores into a fresh array, so the snapshot stays intact for further resets.
    /// </summary>
    override protected void Reset()
    {
        base.Reset();
        // reset your data
        respawnCount = saved_respawnCount;
        index = saved_index;
        members = new GameObject[saved_members.Length];
        saved_members.CopyTo(members, 0);
        gameObject.SetActive(saved_activeInHierarchy);
    }
}

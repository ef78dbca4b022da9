/*
 * A saveable cargo crate that remembers its mass, its start pose and the safe zones it may be
 * delivered to. Start registers it on the radar as friendly and highlighted. Save records its
 * pose, whether it was delivered and whether a FixedJoint holds it. Reset restores that state and
 * uses the shared Xs list to space undelivered crates apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cargo : SaveableObject
{
    private Transform tr;

    public GameObject Helper;

    /// <summary>
    /// Offset added to the crate's position where the rope's last segment and the hook attach.
    /// </summary>
    public Vector3 FixingPoint = new Vector3(0f, 0.3f, 0f);

    public Vector3 startPos;

    public Quaternion startRot;
    public List<GameObject> safeZones;

    /// <summary>
    /// Cached in Awake so Reset can rebuild a missing Rigidbody with the same mass.
    /// </summary>
    private float mass;

    private bool saved;

    private bool linked;
    /// <summary>
    /// X positions of crates placed by Reset. The list is shared by every Cargo and is only ever
    /// added to.
    /// </summary>
    public static List<float> Xs = new List<float>();
    
    protected override void Awake()
    {
        base.Awake();
        this.mass = base.GetComponent<Rigidbody>().mass;
        base.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
    }

    protected override void Start()
    {
        base.Start();
        this.tr = base.transform;
        this.startPos = this.tr.position;
        this.startRot = this.tr.rotation;
        CGame.gameManager.radar.Add(gameObject, eRelation.eR_Friendly);
        CGame.gameManager.radar.HighLight(transform, true);
    }

    public bool IsValidSafeZone(GameObject zone)
    {
        // A null or empty list accepts any zone.
        if (this.safeZones == null || safeZones.Count == 0)
        {
            return true;
        }
        
        for (var i = 0; i < this.safeZones.Count; ++i)
        {
            if (this.safeZones[i] == zone)
            {
                return true;
            }
        }

        return false;
    }

    protected override void Save()
    {
        base.Save();
        this.savedTransformPosition = base.transform.position;
        this.savedTransformRotation = base.transform.rotation;
        this.saved = (base.tag == "Saved");
        this.linked = (base.GetComponent<FixedJoint>() != null);
    }

    protected override void Reset()
    {
        base.Reset();
        var p = savedTransformPosition;
        p.z = 0;
        base.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        if (!this.saved)
        {
            // Each recorded x closer than 2 pushes the crate 2 units away from it, and each entry
            // is checked once, in order. With Xs holding 5 and p.x at 6, p.x becomes 8. An exact
            // match moves toward +x, because Mathf.Sign(0) is 1.
            for (var i = 0; i < Xs.Count; i++)
            {
                if (Mathf.Abs(Xs[i] - p.x) < 2)
                {
                    p.x += Mathf.Sign(p.x - Xs[i]) * 2;
                }
            }

            p.y += 2;
        }
        Xs.Add(p.x);
        base.transform.position = p;

        base.tag = (this.saved ? "Saved" : "Cargo");

        CGame.gameManager.radar.HighLight(transform, !this.saved);
        if (!this.saved && base.GetComponent<Rigidbody>() == null)
        {
            var rigid = base.gameObject.AddComponent<Rigidbody>();
            rigid.mass = this.mass;
        }
    }

    private void Update()
    {
        if (this.Helper != null)
        {
            // Keeps the helper turned to match the camera's yaw only.
            this.Helper.transform.rotation = Quaternion.Euler(0f, CGame.mainCamera.rotation.eulerAngles.y, 0f);
        }
    }
}

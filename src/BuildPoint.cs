/*
 * A SafeZone that accepts one specific cargo and sets it down on a recorded pose. Start records
 * where matchingCargo was placed in the scene, moves the cargo to the game manager's start point
 * and hides this point. While enabled, the point shows on the radar and the cargo's rigidbody gets
 * a two-second rotation lock. FixObject treats gameManager.cargos as a queue whose first entry is
 * the current cargo: on delivery it locks the cargo in place, removes it from the list, and
 * activates the next cargo and its first safe zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildPoint : SafeZone
{
    public GameObject matchingCargo;

    public Transform matchingCargoTransform;

    /// <summary>
    /// Seconds left until the cargo's rotation is released; float.MaxValue means no countdown is
    /// running.
    /// </summary>
    private float freeze_timer = float.MaxValue;

    protected override void Start()
    {
        base.Start();
        if (this.matchingCargo)
        {
            // The scene placement of matchingCargo becomes the target pose. It is kept in a
            // separate, unparented object so that moving the cargo doesn't move it.
            this.matchingCargoTransform = new GameObject("fixTransform").transform;
            this.matchingCargoTransform.position = this.matchingCargo.transform.position;
            this.matchingCargoTransform.rotation = this.matchingCargo.transform.rotation;

            matchingCargo.transform.parent = null;
            matchingCargoTransform.parent = null;

            this.matchingCargo.transform.position = CGame.gameManager.cargoStartPoint.position;
            // The cargo starts visible only when gameManager.cargos is empty at this point.
            this.matchingCargo.SetActive(CGame.gameManager.cargos.Count == 0);
            base.gameObject.SetActive(false);
            
            var p = transform.position;
            p.z = 0;
            transform.position = p;
        }
    }

    void OnEnable()
    {
        if (CGame.gameManager)
        {        
            CGame.gameManager.radar.Add(gameObject, eRelation.eR_Neutral);
            var rb = matchingCargo.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.interpolation = RigidbodyInterpolation.Interpolate;
                rb.isKinematic = false;
                rb.freezeRotation = true;
                // Rotation is held for 2 seconds so the cargo can't tip while it settles; Update
                // then releases it.
                freeze_timer = 2f;
            }
        }
    }

    void Update()
    {
        if (freeze_timer < 0)
        {
            var rb = matchingCargo.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.freezeRotation = false;
            }

            // Resetting to float.MaxValue stops the countdown, since subtracting deltaTime each
            // frame leaves it far above zero.
            freeze_timer = float.MaxValue;
        }
        else
        {
            freeze_timer -= Time.deltaTime;
        }
    }
    
    

    void OnDisable()
    {
        CGame.gameManager.radar.Remove(transform);
    }
    

    protected override void FixObject(GameObject o)
    {
        if (o == this.matchingCargo)
        {
            o.transform.position = this.matchingCargoTransform.position;
            o.transform.rotation = this.matchingCargoTransform.rotation;
                    
            o.GetComponent<Rigidbody>().isKinematic = true;
            CGame.gameManager.radar.Remove(o.transform);
            
            
            // Highlights are cleared for cargos[0] before the list changes, so this acts on the
            // current head of the queue.
            CGame.gameManager.cargos[0].GetComponent<Cargo>().safeZones[0].GetComponent<SafeZone>().ClearHighlighted();
            CGame.gameManager.radar.HighLight(CGame.gameManager.cargos[0].transform, false);
            
            
            CGame.gameManager.cargos.Remove(o);
            o.GetComponent<Cargo>().safeZones[0].SetActive(false);

            if (CGame.gameManager.cargos.Count > 0)
            {
                CGame.gameManager.cargos[0].SetActive(true);
                CGame.gameManager.cargos[0].GetComponent<Cargo>().safeZones[0].SetActive(true);
            }


        }
    }
}

/*
 * Drives gameplay from a trigger volume in one of three modes, picked by awakeType. In Soldiers
 * mode, soldiers that enter are sent toward the helicopter and flares are fired, and soldiers that
 * leave are called back. In Enemies mode, tanks and jeeps that stay inside get awakeObject as
 * their target and are told to attack, convoys are told to attack, and all three are stood down on
 * exit. In CameraTarget mode the camera follows whatever stays inside, except flares, saved
 * objects and slots, and resets when something leaves.
 */
using UnityEngine;

public class AwakeTrigger : MonoBehaviour
{
    public enum tType
    {
        Soldiers,
        Enemies,
        CameraTarget
    }

    public AwakeTrigger.tType awakeType;

    public GameObject awakeObject;

    /// <summary>
    /// Distance from awakeObject that tanks and jeeps try to hold; see the SetGo call in
    /// OnTriggerStay.
    /// </summary>
    public float keepDistance;

    private void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (this.awakeType == AwakeTrigger.tType.Soldiers)
        {
            if (other.gameObject.tag == "Soldier")
            {
                Soldier soldier = other.GetComponent<Soldier>();
                soldier.GoToHeli(true);
            }
            else if (other.gameObject.tag == "Flare")
            {
                SoldierFlare flare = other.GetComponent<SoldierFlare>();
                flare.Shoot();
            }
        }
    }

    /// <summary>
    /// Runs every physics step while a collider stays inside, so the target and attack calls repeat
    /// each step. TankController's AttackHeli checks its attackStarted flag, so the repeats don't
    /// activate the rocket shooter again.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (this.awakeType == AwakeTrigger.tType.CameraTarget)
        {
            if (!other.CompareTag("Flare") && other.CompareTag("Saved") == false && !other.CompareTag("slot"))
            {
                CGame.cameraManager.SetTarget(other.transform);
            }
        }
        if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Tank")
        {
            TankController tank = other.GetComponent<TankController>();
            if (tank)
            {
                float distance = (tank.transform.position - this.awakeObject.transform.position).magnitude;
                // SetTarget only runs for vehicles that are not following waypoints, because &&
                // stops at the first false. A waypoint vehicle keeps its route and only gets the
                // shoot target in the branch below. If SetTarget returns false, neither branch
                // acts.
                if (!tank.IsGoingWaypoint() && tank.SetTarget(this.awakeObject, distance, null))
                {
                    tank.SetShootTarget(this.awakeObject, distance);
                    StartCoroutine(tank.AttackHeli(true));
                    // The drive value is the gap beyond keepDistance, clamped to -1..1. With
                    // keepDistance 10, a distance of 12 gives 1, 10.5 gives 0.5 and 9.5 gives
                    // -0.5.
                    tank.SetGo(Mathf.Clamp(distance - this.keepDistance, -1f, 1f));
                }
                else if (tank.IsGoingWaypoint())
                {
                    tank.SetShootTarget(this.awakeObject, distance);
                    StartCoroutine(tank.AttackHeli(true));
                }
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Jeep")
        {
            JeepController jeep = other.GetComponent<JeepController>();
            if (jeep)
            {
                float distance = (jeep.transform.position - this.awakeObject.transform.position).magnitude;
                if (!jeep.IsGoingWaypoint() && jeep.SetTarget(this.awakeObject, distance, null))
                {
                    jeep.SetShootTarget(this.awakeObject, distance);
                    StartCoroutine(jeep.AttackHeli(true));
                    jeep.SetGo(Mathf.Clamp(distance - this.keepDistance, -1f, 1f));
                }
                else if (jeep.IsGoingWaypoint())
                {
                    jeep.SetShootTarget(this.awakeObject, distance);
                    StartCoroutine(jeep.AttackHeli(true));
                }
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Convoy")
        {
            JeepConvoy convoy = other.GetComponent<JeepConvoy>();
            if (convoy)
            {
                StartCoroutine(convoy.AttackHeli(true));
            }
        }
    }

    /// <summary>
    /// Undoes OnTriggerStay: passing null targets with a float.MaxValue distance clears both the
    /// movement target and the shoot target.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (this.awakeType == AwakeTrigger.tType.Soldiers)
        {
            if (other.gameObject.tag == "Soldier")
            {
                Soldier soldier = other.GetComponent<Soldier>();
                soldier.GoToHeli(false);
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Tank")
        {
            TankController tank = other.GetComponent<TankController>();
            tank.SetShootTarget(null, float.MaxValue);
            StartCoroutine(tank.AttackHeli(false));
            tank.SetTarget(null, float.MaxValue, null);
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Jeep")
        {
            JeepController jeep = other.GetComponent<JeepController>();
            jeep.SetShootTarget(null, float.MaxValue);
            StartCoroutine(jeep.AttackHeli(false));
            jeep.SetTarget(null, float.MaxValue, null);
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Convoy")
        {
            JeepConvoy convoy = other.GetComponent<JeepConvoy>();
            if (convoy)
            {
                StartCoroutine(convoy.AttackHeli(false));
            }
        }
        // This check is separate from the chain above, so any collider that leaves resets the
        // camera, including the tags that OnTriggerStay ignores.
        if (this.awakeType == AwakeTrigger.tType.CameraTarget)
        {
            CGame.cameraManager.ResetTarget();
        }
    }
}

using UnityEngine;

/// <summary>
/// Trigger volume whose effect depends on awakeType: it calls soldiers to the helicopter, sets
/// enemies attacking awakeObject, or moves the camera target.
/// </summary>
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
                Soldier component = other.GetComponent<Soldier>();
                // A Soldier-tagged collider is assumed to carry Soldier; the call fails if the
                // component is missing.
                component.GoToHeli(true);
            }
            else if (other.gameObject.tag == "Flare")
            {
                SoldierFlare component2 = other.GetComponent<SoldierFlare>();
                component2.Shoot();
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (this.awakeType == AwakeTrigger.tType.CameraTarget)
        {
            // Flares, saved objects and slots never take over the camera target.
            if (!other.CompareTag("Flare") && other.CompareTag("Saved") == false && !other.CompareTag("slot"))
            {
                CGame.cameraManager.SetTarget(other.transform);
            }
        }
        if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Tank")
        {
            TankController component = other.GetComponent<TankController>();
            if (component)
            {
                float num = (component.transform.position - this.awakeObject.transform.position).magnitude;
                // A tank on a waypoint route keeps its route and only shoots. Otherwise it chases
                // when SetTarget accepts the new target.
                if (!component.IsGoingWaypoint() && component.SetTarget(this.awakeObject, num, null))
                {
                    component.SetShootTarget(this.awakeObject, num);
                    StartCoroutine(component.AttackHeli(true));
                    // go is the distance past keepDistance, clamped to -1..1. For example, at
                    // distance 3 with keepDistance 5, go is -1 and the tank backs off.
                    component.SetGo(Mathf.Clamp(num - this.keepDistance, -1f, 1f));
                }
                else if (component.IsGoingWaypoint())
                {
                    component.SetShootTarget(this.awakeObject, num);
                    StartCoroutine(component.AttackHeli(true));
                }
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Jeep")
        {
            JeepController component2 = other.GetComponent<JeepController>();
            if (component2)
            {
                float num2 = (component2.transform.position - this.awakeObject.transform.position).magnitude;
                if (!component2.IsGoingWaypoint() && component2.SetTarget(this.awakeObject, num2, null))
                {
                    component2.SetShootTarget(this.awakeObject, num2);
                    StartCoroutine(component2.AttackHeli(true));
                    component2.SetGo(Mathf.Clamp(num2 - this.keepDistance, -1f, 1f));
                }
                else if (component2.IsGoingWaypoint())
                {
                    component2.SetShootTarget(this.awakeObject, num2);
                    StartCoroutine(component2.AttackHeli(true));
                }
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Convoy")
        {
            JeepConvoy component3 = other.GetComponent<JeepConvoy>();
            if (component3)
            {
                StartCoroutine(component3.AttackHeli(true));
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (this.awakeType == AwakeTrigger.tType.Soldiers)
        {
            if (other.gameObject.tag == "Soldier")
            {
                Soldier component = other.GetComponent<Soldier>();
                component.GoToHeli(false);
            }
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Tank")
        {
            // Unlike the Enter path, this does not check that the component exists.
            TankController component2 = other.GetComponent<TankController>();
            component2.SetShootTarget(null, float.MaxValue);
            StartCoroutine(component2.AttackHeli(false));
            component2.SetTarget(null, float.MaxValue, null);
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Jeep")
        {
            JeepController component3 = other.GetComponent<JeepController>();
            component3.SetShootTarget(null, float.MaxValue);
            StartCoroutine(component3.AttackHeli(false));
            component3.SetTarget(null, float.MaxValue, null);
        }
        else if (this.awakeType == AwakeTrigger.tType.Enemies && other.gameObject.tag == "Convoy")
        {
            JeepConvoy component4 = other.GetComponent<JeepConvoy>();
            if (component4)
            {
                StartCoroutine(component4.AttackHeli(false));
            }
        }
        // Leaving a camera trigger always resets the camera target, for any collider that leaves.
        if (this.awakeType == AwakeTrigger.tType.CameraTarget)
        {
            CGame.cameraManager.ResetTarget();
        }
    }
}

/*
 * A trigger volume that follows the helicopter every physics step and reports tanks, jeeps and
 * convoys in the helicopter's cave to the camera manager. It removes whatever leaves.
 * SetHelicopter must be called before the first FixedUpdate.
 */
using UnityEngine;

public class EnemyCollector : MonoBehaviour
{
    private Transform helicopter;

    private Transform thisTransform;

    public void SetHelicopter(Transform t)
    {
        this.helicopter = t;
    }

    private void Start()
    {
        base.gameObject.layer = LayerMask.NameToLayer("DynamicEnemy");
        this.thisTransform = base.transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        if ((other.gameObject.tag == "Tank" || other.gameObject.tag == "Jeep") &&
            other.GetComponent<EnemyController>().caveID == CGame.gameManager.helicopter.caveID)
        {
            CGame.cameraManager.AddEnemy(other.transform);
        }
        if (other.gameObject.tag == "Convoy" && other.GetComponent<JeepConvoy>().caveID == CGame.gameManager.helicopter.caveID)
        {
            CGame.cameraManager.AddEnemy(other.transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Removal checks neither tag nor cave, so every collider that leaves is passed on.
        CGame.cameraManager.RemoveEnemy(other.transform);
    }

    private void FixedUpdate()
    {
        this.thisTransform.position = this.helicopter.position;
    }
}

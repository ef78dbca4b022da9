/*
 * Lets a pointer drag turn the helicopter about its vertical axis outside an in-progress game.
 * Pointer down freezes its physics and records its pose, drag sets a target yaw, Update lifts it
 * and eases it toward that yaw, and pointer up restores physics.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class HeliRotator : MonoBehaviour
{

    public float RotateSpeed = 8;
    private Vector3 heliPos = Vector3.zero, targetRot = Vector3.zero;
    private float lerpTime = 0;
    private PointerEventData pData;

    void Start()
    {

    }

    void Update()
    {
        if (CGame.gameManager.State != GameManager.eState.inprogress && CGame.gameManager.helicopter != null && CGame.gameManager.helicopter.rigidbody != null && CGame.gameManager.helicopter.rigidbody.isKinematic == true)
        {
            Transform tr = CGame.gameManager.helicopter.transform;
            // The helicopter rises one unit per second and stops once it is 0.1 above the grab
            // height or at a height of 1.1.
            if (tr.position.y < heliPos.y + 0.1f)
            {
                if (tr.position.y < 1.1f)
                {
                    tr.position = tr.position + new Vector3(0, Time.deltaTime, 0);
                }
            }
            if (pData != null && Mathf.Abs(pData.delta.x) >= 1)
            {
                // lerpTime restarts at each drag event and grows every frame, so the blend
                // tightens toward the target.
                lerpTime = Mathf.Clamp01(lerpTime + Time.deltaTime);
                tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.Euler(targetRot), lerpTime);
            }
        }
        Input.multiTouchEnabled = false;
    }

    public void OnPointerDown(BaseEventData data)
    {
        pData = (PointerEventData)data;

        CGame.gameManager.helicopter.rigidbody.isKinematic = true;

        heliPos = CGame.gameManager.helicopter.transform.position;
        targetRot = CGame.gameManager.helicopter.transform.rotation.eulerAngles;
    }

    public void OnPointerUp(BaseEventData data)
    {
        CGame.gameManager.helicopter.rigidbody.isKinematic = false;
    }

    public void OnPointerDrag(BaseEventData data)
    {
        lerpTime = 0;
        // A delta.x of 2 with RotateSpeed 8 puts the target yaw 16 degrees below the current one.
        targetRot = CGame.gameManager.helicopter.transform.rotation.eulerAngles - new Vector3(0, pData.delta.x * RotateSpeed, 0);
    }
}

/*
 * Keeps this object at the main camera's position every frame, using the camera transform cached
 * in Start.
 */
using UnityEngine;

public class LightPosition : MonoBehaviour
{
    Transform tr;
    Transform camTr;
    void Start()
    {
        tr = transform;
        camTr = CGame.mainCamera.transform;
    }
    void Update()
    {
        tr.position = camTr.position;
    }
}

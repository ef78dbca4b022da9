/*
 * Each frame places every listed transform at the main camera's x and y scaled by its own
 * multipliers, keeping its z. A multiplier of 0.5 follows at half the camera's movement.
 */
using System;
using UnityEngine;

public class Scroller : MonoBehaviour
{
    [Serializable]
    public class scrollObject
    {
        public float xMultiplier;
        public float yMultiplier;
        public Transform tr;
    }
    public scrollObject[] scrollObjects;

    void Update()
    {
        foreach (scrollObject scr in scrollObjects)
        {
            scr.tr.position = new Vector3(CGame.mainCamera.transform.position.x * scr.xMultiplier, CGame.mainCamera.transform.position.y * scr.yMultiplier, scr.tr.position.z);
        }
    }
}

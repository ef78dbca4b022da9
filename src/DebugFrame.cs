/*
 * Draws an editor-only gizmo frame: four lines joining corners at (±w, ±h, 0) and a sphere of
 * radius 10 at each corner. The corners are world coordinates, so the object's own position and
 * rotation are ignored.
 */
using UnityEngine;

public class DebugFrame : MonoBehaviour
{
    public Color color;
    public float w;
    public float h;

    void OnDrawGizmos()
    {
        Gizmos.color = this.color;
        Vector3 vTopLeft = new Vector3(-w,-h,0);
        Vector3 vTopRight = new Vector3(w, -h, 0);
        Vector3 vBotRight = new Vector3(w, h, 0);
        Vector3 vBotLeft = new Vector3(-w, h, 0);

        Gizmos.DrawSphere(vTopLeft, 10);
        Gizmos.DrawSphere(vTopRight, 10);
        Gizmos.DrawSphere(vBotLeft, 10);
        Gizmos.DrawSphere(vBotRight, 10);

        Gizmos.DrawLine(vTopLeft, vTopRight);
        Gizmos.DrawLine(vTopRight, vBotRight);
        Gizmos.DrawLine(vBotRight, vBotLeft);
        Gizmos.DrawLine(vBotLeft, vTopLeft);

    }
}

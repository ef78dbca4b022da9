/*
 * Draws the BoxCollider on the same object as a green box in the editor: always as a wireframe
 * while ShowInSceneView is set, and as a translucent solid box when the object is selected. It
 * also exposes RGB and BSC modifier vectors and a blend time as public settings.
 */
using UnityEngine;

/// <summary>
/// Создаёт объём с собственными настройками Color Modifier
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ColorModVolume : MonoBehaviour {

	public Vector3 RGBModifier = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 BSCModifier = new Vector3(1.0f, 1.0f, 1.0f);

	public float BlendTime = 1.0f;

	public bool ShowInSceneView = true;

	void OnDrawGizmos() {
		if(ShowInSceneView) {
			BoxCollider col = GetComponent<BoxCollider>();
			if (col != null) {
					Gizmos.color = Color.green;
					// Collider center and size are in local space, so the object's transform
					// matrix makes the box follow its position, rotation and scale.
					Gizmos.matrix = transform.localToWorldMatrix;
					Gizmos.DrawWireCube(col.center, col.size);
			}
		}
				
	}
	
	void OnDrawGizmosSelected() {

		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null) {
			Color color = Color.green;
			// An alpha of 0.2 keeps the filled box see-through over the scene.
			color.a = 0.2f;
			Gizmos.color = color;
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube(col.center, col.size);
		}

	}

}

/*
 * Draws the box collider's world bounds in the Scene view as a dimmed, half-transparent cyan cube,
 * fetching the collider lazily.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxColliderVisual : MonoBehaviour {
	
	private BoxCollider collider;
	
	protected void OnDrawGizmos() {
		if (collider == null) {
			collider = GetComponent<BoxCollider>();
		}

		Gizmos.color = (Color.cyan / 2f);
		Gizmos.DrawCube(collider.bounds.center, collider.bounds.size);
	}
}

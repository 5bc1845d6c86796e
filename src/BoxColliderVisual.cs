using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxColliderVisual : MonoBehaviour {
	
	private BoxCollider collider;
	
	protected void OnDrawGizmos() {
		if (this.collider == null) {
			this.collider = base.GetComponent<BoxCollider>();
		}

		Gizmos.color = (Color.cyan / 2f);
		Gizmos.DrawCube(this.collider.bounds.center, this.collider.bounds.size);
	}
}

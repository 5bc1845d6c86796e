/*
 * Each frame, moves and resizes the parent RectTransform to cover the current TutorialMask's
 * Element. A left click released inside that area starts a 0.1 s delay, after which the current
 * mask is hidden and the next one shown.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour {

	public TutorialMask Current;
	public TutorialMask Next;

	private RectTransform parentTransform;

	protected void Awake() {
		parentTransform = (RectTransform) transform.parent;
	}

	private float delayTimer;

	protected void Update() {
		if (delayTimer > 0) {
			delayTimer -= Time.deltaTime;
			if (delayTimer <= 0) {
				Current.gameObject.SetActive (false);

				if (Next != null) {
					Next.gameObject.SetActive (true);
				}
			}

			return;
		}

		if (Current != null) {
			parentTransform.position = Current.Element.position;
			parentTransform.sizeDelta = new Vector2(Current.Element.rect.width, Current.Element.rect.height);

			if (Input.GetMouseButtonUp(0)) {
				if (RectTransformUtility.RectangleContainsScreenPoint(parentTransform, Input.mousePosition, Camera.main)) {

					delayTimer = 0.1f;
				}
			}
		}
	}
}

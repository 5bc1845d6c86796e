/*
 * On enable, registers itself as the button's current step and hands over its successor, chaining
 * tutorial steps.
 */
using UnityEngine;

public class TutorialMask : MonoBehaviour {

	public RectTransform Element;
	public TutorialButton MaskButton;
	public TutorialMask Next;

	protected void OnEnable() {
		MaskButton.Current = this;
		MaskButton.Next = Next;
	}
}

/*
 * Shows the popup: activates its GameObject and restores full scale.
 */
using UnityEngine;

public class PopupControl : MonoBehaviour
{
	public void Open()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.one;
	}
}

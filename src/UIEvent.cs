/*
 * Plays its assigned clip through MainMenu's shared audio source and skips when no clip is set.
 */
using UnityEngine;

public class UIEvent : MonoBehaviour
{
	[SerializeField] private AudioClip _audio;

	public void PlayAudio ()
	{
		if (_audio)
		{
			MainMenu.Instance.PlaySound (_audio);
		}
	}
}

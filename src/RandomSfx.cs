/*
 * Plays a random clip from _effects on its AudioSource, then ignores further Play calls until
 * Update has counted _restTime seconds down.
 */
using UnityEngine;

public class RandomSfx : MonoBehaviour {
	private AudioSource _audio;

	[SerializeField]private AudioClip[] _effects;

	private float _currentRest;
	[SerializeField]private float _restTime=1;

	private void Awake()
	{
		_audio=GetComponent<AudioSource>();
	}

	public void Play()
	{
		if(!_audio)
			return;

		if(_currentRest>0)
			return;

		// The integer Range excludes its upper bound, so the index is always in the array.
		AudioClip c=_effects[Random.Range(0,_effects.Length)];

		_audio.clip=c;
		_audio.Play();
		_currentRest=_restTime;
	}

	private void Update()
	{
		if(_currentRest>0)
			_currentRest-=Time.deltaTime;
	}
}

/*
 * Plays one random song on its own AudioSource at start. Sound effects cycle through a pool of
 * sources, and the last awakened instance is exposed statically.
 */
using UnityEngine;

public class ManagerAudio : MonoBehaviour {

	private static ManagerAudio _instance;
	public static ManagerAudio Instance {
		get {
			return _instance;
		}
	}

	[SerializeField]
	private AudioSource[] _audios;

	[SerializeField]
	private AudioClip[] _songs;

	private AudioSource _audio;

	void Awake() {
		_instance = this;
		
		_audio = GetComponent<AudioSource>();
	}

	void Start() {
		AudioClip clip = null;
		if (_songs.Length > 0) {
			clip = _songs[Random.Range(0, _songs.Length)];
		}

		_audio.clip = clip;
		_audio.Play();
	}

	private int _channelIndex = -1;
	public void Play(AudioClip audio) {
		// Round-robin: with three sources, successive calls use 0, 1, 2, 0, so a new sound cuts
		// off the one started three calls earlier.
		_channelIndex ++;
		if (_channelIndex >= _audios.Length) {
			_channelIndex = 0;
		}

		AudioSource source = _audios[_channelIndex];

		source.clip = audio;
		source.Play();
	}

}

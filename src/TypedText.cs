/*
 * Reveals a UI Text one character at a time, after a start delay and with a fixed delay per
 * character. An optional sound plays for each character. Awake retypes whatever text the component
 * already holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TypedText : MonoBehaviour {

	[SerializeField] float _startDelay;
	float _currentStart;
	UnityEngine.UI.Text _text;
	[SerializeField] float _delayPerWords;
	float _currentDelay;
	string _fullText;
	AudioSource _audio;
	bool _setup;

	Queue<char> _chars = new Queue<char>();

	void Awake () {
		Setup();
		Type(_text.text);
	}

	void Setup(){
		// Guarded so Type can run before Awake and still find its components.
		if(_setup)	return;
		_setup = true;

		_text = GetComponent<UnityEngine.UI.Text>();
		_audio = GetComponent<AudioSource>();
	}

	public void Type(string text){
		// Null or empty text is ignored, which leaves the current text and queue untouched.
		if(string.IsNullOrEmpty(text))	return;
		Setup();
		char[] texts = text.ToCharArray();

		_chars = new Queue<char>(texts);
		_currentDelay = _delayPerWords;
		_fullText = string.Empty;
		_text.text = string.Empty;
		_currentStart = _startDelay;
	}
	
	// Update is called once per frame
	void Update () {
		if(_chars.Count > 0){

			_currentStart -= Time.deltaTime;
			if(_currentStart <= 0){
				_currentDelay -= Time.deltaTime;
				if(_currentDelay <= 0){
					_currentDelay = _delayPerWords;
					_fullText += _chars.Dequeue();
					_text.text = _fullText;
					if(_audio)
						_audio.Play();
				}
			}
		}
	}
}

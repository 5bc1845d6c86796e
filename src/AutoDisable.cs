/*
 * Re-enables the assigned LineRenderer each time the object is enabled and hides it again after
 * _disableTime seconds, while the object itself stays active.
 */
using UnityEngine;

public class AutoDisable : MonoBehaviour {

	[SerializeField]
	private float _disableTime;
	private float _currentTime;

	[SerializeField]
	private LineRenderer _lineRenderer;

	void OnEnable() {
		_lineRenderer.enabled = true;
		_currentTime = _disableTime;
	}

	void Update() {
		_currentTime -= Time.deltaTime;
		
		if (_currentTime <= 0) {
			_lineRenderer.enabled = false;
		}
	}
}

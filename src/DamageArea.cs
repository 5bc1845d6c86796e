/*
 * Applies an effect on a fixed interval to each Character inside its trigger. Trigger enter and
 * exit keep the target list free of duplicates. Each time the _rate countdown reaches zero in
 * FixedUpdate, live targets go to Affect and dead ones leave the list. Subclasses override Affect
 * to change the effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class DamageArea : MonoBehaviour {

	[SerializeField]
	protected float _amount;

	[SerializeField]
	private float _rate;
	private float _currentRate;

	private Transform _transform;
	private List<Character> _targets = new List<Character>();

	void Awake() {
		_transform = transform;
		_currentRate = _rate;
	}

	public float Damage {
		get {
			return _amount;
		}
		set {
			_amount = value;
		}
	}

	public float Rate {
		get {
			return _rate;
		}
		set {
			_rate = value;
		}
	}

	public float Area {
		get {
			// Diagonal length of the collider's local size, not its volume.
			return GetComponent<BoxCollider>().size.magnitude;
		}
	}

	void OnTriggerEnter(Collider collider) {
		Character target = collider.GetComponent<Character>();
		if (target) {
			if (!_targets.Contains(target)) {
				_targets.Add(target);
			}
		}
	}

	void OnTriggerExit(Collider collider) {
		Character target = collider.GetComponent<Character>();
		if (target) {
			if (_targets.Contains(target)) {
				_targets.Remove(target);
			}
		}
	}

	protected virtual void Affect(Character character) {
		character.Damage(_amount, _transform.position, 0, 0, 0, null);
	}

	void FixedUpdate() {
		_currentRate -= Time.deltaTime;
		if (_currentRate <= 0) {
			_currentRate = _rate;

			// Dead targets are removed after the loop so the list is not changed while it is being
			// indexed.
			List<Character> remove = new List<Character>();
			for (int i = 0; i < _targets.Count; i ++) {
				Character target = _targets[i];
				if (target.Dead) {
					remove.Add(target);

					continue;
				}

				Affect(target);
			}

			for (int i = 0; i < remove.Count; i ++) {
				_targets.Remove(remove[i]);
			}
		}
	}
}

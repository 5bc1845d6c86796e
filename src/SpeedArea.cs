/*
 * Uses the DamageArea interval logic, but each tick calls SpeedUp on targets with _amount.
 */
using UnityEngine;

public class SpeedArea : DamageArea {

	protected override void Affect(Character character) {
		character.SpeedUp(_amount);
	}

}

/*
 * Uses the DamageArea interval logic, but each tick heals targets by _amount.
 */
using UnityEngine;

public class HealArea : DamageArea {

	protected override void Affect(Character character) {
		character.Heal(_amount, true);
	}
}

/*
 * Stores the Character given to Setup in a private field.
 */
using UnityEngine;

public class Ability : ScriptableObject
{
	private Character _character;

	public void Setup(Character character)
	{
		_character = character;
	}
}

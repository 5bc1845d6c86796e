/*
 * Spawns one team's units at its spawn points and wires them into the match. Start picks the
 * GridFormation whose Team matches this grid. When a debug level is assigned, it instead builds an
 * enemy formation from that level's slots. SetupUnit turns each filled slot into a unit, setting
 * stats, tags, physics layers and player upgrades by side, then registering the unit with Manager.
 * The first unit spawned from a formation with a flag carries that flag, and Start finally reports
 * completion to Manager.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class BattleGrid : MonoBehaviour {

	public enum teamside {
		Player,
		Enemy
	}

	[SerializeField]
	private teamside _team;
	public teamside Team {
		get {
			return _team;
		}
	}

	private GridFormation _gridData;

	[SerializeField]
	private Transform[] _spawnPoints;
	public Transform[] SpawnPoints {
		get {
			return _spawnPoints;
		}
	}

	void Start() {
		// Ensures at most one flag is created per grid, across all slots and clones.
		bool flagged = false;

		GridFormation[] grids = FindObjectsOfType<GridFormation>();
		foreach (GridFormation grid in grids) {
			if (grid.Team == _team) {
				_gridData = grid;
				break;
			}
		}

		// The debug branch spawns no clones or flags and pairs slot i with spawn point i, so the
		// slot list must be at least as long as SpawnPoints.
		if (_debugLevel) {
			_gridData = new GridFormation();
			_gridData.Team = teamside.Enemy;
			_gridData.Slots = _debugLevel.GridFormation.Slots;

			for (int i = 0; i < SpawnPoints.Length; i ++) {
				Transform point = SpawnPoints[i];
				GridSlot gridslot = _gridData.Slots[i];
				if (gridslot) {
					SetupUnit(gridslot.UnitPath, gridslot, point.position, Quaternion.identity);
				}
			}
		}
		else {
			// Without a matching formation Start stops here, so Manager.SetupComplete is not
			// called for this grid.
			if (!_gridData) {
				return;
			}

			for (int i = 0; i < SpawnPoints.Length; i ++) {
				Transform point = SpawnPoints[i];
				GridSlot gridslot = _gridData.Slots[i];
				if (gridslot) {
					// With CloneAmount above zero, each slot spawns that many units at the same
					// point; otherwise it spawns one.
					if (Manager.Instance.GameSetup.CloneAmount > 0) {
						for (int j = 0; j < Manager.Instance.GameSetup.CloneAmount; j ++) {
							Character character = SetupUnit(gridslot.UnitPath, gridslot, point.position, Quaternion.identity);

							if (!flagged) {
								if (_gridData.Flag) {
									flagged = true;

									Flag flag = Instantiate(Manager.Instance.GameSetup.Database.FlagPrefab);
									flag.Setup(_gridData.Flag, character);
								}
							}
						}
					}
					else {
						Character character = SetupUnit(gridslot.UnitPath, gridslot, point.position, Quaternion.identity);

						if (!flagged) {
							if (_gridData.Flag) {
								flagged = true;
								
								Flag flag = Instantiate(Manager.Instance.GameSetup.Database.FlagPrefab);
								flag.Setup(_gridData.Flag, character);
							}
						}
					}
				}
			}
		}

		print(Team + "Setup!");
		Manager.Instance.SetupComplete();
	}

	public Character SetupUnit(string characterPath, GridSlot gridslot, Vector3 position, Quaternion rotation) {
		// characterPath is a Resources path. The loaded prefab needs Character and NavMeshAgent
		// components for the lines below.
		GameObject unit = Instantiate(Resources.Load(characterPath), position, rotation) as GameObject;

		Character unitcharacter = unit.GetComponent<Character>();
		unitcharacter.damage = gridslot.damage;
		unitcharacter.lives = gridslot.lives;
		
		NavMeshAgent unitAgent = unitcharacter.GetComponent<NavMeshAgent>();
		unitAgent.speed = gridslot.speed;
		unitAgent.stoppingDistance = gridslot.range;

		GameSetup setup = Manager.Instance.GameSetup;
		
		unitcharacter.Grid = this;

		if (_team == teamside.Player) {
			unitcharacter.tag = setup.AllyTag;
			unitcharacter.attackTag = setup.EnemyTag;

			unitcharacter.gameObject.layer = setup.AllyUnitLayer.LayerIndex;

			DamageArea damage = unitcharacter.GetComponentInChildren<DamageArea>();
			if (damage) {
				damage.gameObject.layer = setup.AllyDamageLayer.LayerIndex;
			}

			archer bow = unitcharacter.GetComponent<archer>();
			if (bow) {
				bow.TargetsLayer = setup.AllyTargetLayer;
			}

			// Upgrades is indexed by slot Id. Each loop below sums bonuses for levels 0 through
			// the saved level.
			int slotLevel = SaveManager.Instance.Data.Upgrades[gridslot.Id];
			float count = 0;

			if (gridslot.Upgrade == GridSlot.upgrade.Attack) {
					
				for (int i = 0; i < slotLevel + 1; i ++) {
					// Each level adds its percentage of the base stat, rounded up. Example: base
					// damage 10 with level percentages 5 and 12 at saved level 1 gives ceil(0.5) +
					// ceil(1.2) = 1 + 2 = 3.
					int val = Mathf.CeilToInt(MainMenu.Instance.Database.AttackLevels.Level(i) / 100f * unitcharacter.damage);
					count += val;
				}
			}
			else if (gridslot.Upgrade == GridSlot.upgrade.Health) {

				for (int i = 0; i < slotLevel + 1; i ++) {
					int val = Mathf.CeilToInt(MainMenu.Instance.Database.HealthLevels.Level(i) / 100f * unitcharacter.lives);
					count += val;
				}
			}
			else if (gridslot.Upgrade == GridSlot.upgrade.Speed) {
				
				for (int i = 0; i < slotLevel + 1; i ++) {
					int val = Mathf.CeilToInt(MainMenu.Instance.Database.SpeedLevels.Level(i) / 100f * unitAgent.speed);
					count += val;
				}
			}

			// count is an absolute bonus, not a multiplier. For any other upgrade type it stays 0.
			unitcharacter.Upgrade(gridslot.Upgrade, count);

			Manager.Instance.AddCharacter(unitcharacter, teamside.Player);
		}
		else if (_team == teamside.Enemy) {
			unitcharacter.tag = setup.EnemyTag;
			unitcharacter.attackTag = setup.AllyTag;

			unitcharacter.gameObject.layer = setup.EnemyUnitLayer.LayerIndex;

			archer bow = unitcharacter.GetComponent<archer>();
			if (bow) {
				bow.TargetsLayer = setup.EnemyTargetLayer;
			}

			// Enemy damage areas are found through the archer component, so enemies without one
			// keep their prefab layer on damage areas.
			DamageArea damage = bow ? bow.DamageArea : null;
			if (damage) {
				damage.gameObject.layer = setup.EnemyDamageLayer.LayerIndex;
			}

			Manager.Instance.AddCharacter(unitcharacter, teamside.Enemy);
		}

		return unitcharacter;
	}

	[SerializeField]
	private LevelData _debugLevel;

	/// <summary>
	/// Caches one recoloured material per source texture, so later units with the same texture
	/// reuse it.
	/// </summary>
	private Dictionary<Texture, Material> _colorPair = new Dictionary<Texture, Material>();

	public void ColorIt(Character character, GridSlot slot) {
		if (!character.Renderer) {
			return;
		}

		if (character.SkinColors.Threshold <= 0) {
			return;
		}

		Material material = null;
		// On a hit, the cached material replaces the renderer's material. On a miss, the character
		// recolours itself and the returned material is stored for later units.
		if (_colorPair.TryGetValue(character.Renderer.material.mainTexture, out material)) {
			character.Renderer.material = material;
		}
		else {
			Texture tex = character.Renderer.material.mainTexture;
			_colorPair.Add(tex, null);

			Material newMaterial = character.ColorIt();

			_colorPair[tex] = newMaterial;
		}
	}

	/// <summary>
	/// Draws each spawn point. It also marks the midpoint of the first and last points and draws an
	/// axis-aligned cross from that midpoint toward their x and z extents.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		for (int i = 0; i < SpawnPoints.Length; i ++) {
			if (SpawnPoints[i]) {
				Gizmos.DrawSphere(SpawnPoints[i].position, 0.5f);
			}
		}

		Vector3 a = SpawnPoints[0].position;
		Vector3 b = SpawnPoints[SpawnPoints.Length - 1].position;

		Vector3 c = Vector3.Lerp(a, b, 0.5f);
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(c, 0.5f);

		Gizmos.color = Color.yellow;
		Vector3 a2 = a;
		a2.z = c.z;

		Gizmos.DrawLine(a2, c);

		Vector3 b2 = b;
		b2.z = c.z;

		Gizmos.DrawLine(b2, c);

		Vector3 c2 = a;
		c2.x = c.x;

		Gizmos.DrawLine(c2, c);

		Vector3 d2 = b;
		d2.x = c.x;
		
		Gizmos.DrawLine(d2, c);
	}
}

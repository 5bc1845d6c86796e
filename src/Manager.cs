/*
 * Runs one match as a scene-wide singleton. Each frame it drives every registered character's
 * update and fixed update, and the update of each projectile that is still alive and active.
 * Characters go into a master list and an ally or enemy list, and removing the last of either side
 * ends the match: EndMatch pays gold, shows the win or lose panel, may show an interstitial ad and
 * saves last. Play starts only after two SetupComplete calls, either at once or through a loading
 * screen. It also switches the camera between fly mode and first- or third-person views of a
 * clicked unit, and launches specials that can each be used once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;

public class Manager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened Manager is the one other classes reach through
	/// Instance.
	/// </summary>
	private static Manager _instance;
	public static Manager Instance { get { return _instance; } }

	public enum cameraMode { Fly, Fps, Tps }

	[SerializeField] private GameSetup _gameSetup;
	[SerializeField] private FlyCamera _flyCamera;

	[Header ("End of match")]
	[SerializeField] private GameObject _winPanel;
	[SerializeField] private GameObject _losePanel;
	[SerializeField] private AudioClip _winSound;
	[SerializeField] private AudioClip _loseSound;
	/// <summary>
	/// Number of ad-eligible matches between interstitials: with 3, the counter goes 1, 2, 3, the
	/// ad shows on the third, and the counter resets to 0.
	/// </summary>
	[SerializeField] private int _interstitialFrequency;

	/// <summary>
	/// Starts true so nothing acts before startGame; EndMatch sets it back to true.
	/// </summary>
	private bool _gameSet = true;
	private bool _paused;
	/// <summary>
	/// Counts SetupComplete calls; the match waits for at least two.
	/// </summary>
	private int _gridsReady;

	private List<Character> _allies = new List<Character> ();
	private List<Character> _enemies = new List<Character> ();
	private List<Character> _characters = new List<Character> ();
	/// <summary>
	/// Filled in AddCharacter so that GetCharacter can skip GetComponent for known colliders.
	/// </summary>
	private Dictionary<Collider, Character> _colliders = new Dictionary<Collider, Character> ();

	private List<Projectile> _projectiles = new List<Projectile> ();
	/// <summary>
	/// Filled lazily by GetProjectile; a transform without a Projectile is stored with a null
	/// value.
	/// </summary>
	private Dictionary<Transform, Projectile> _projectileTransforms = new Dictionary<Transform, Projectile> ();

	private cameraMode _cameraMode = cameraMode.Fly;
	private Character _pickedUnit;
	private Character _controlledUnit;

	private bool _specialAUsed;
	private bool _specialBUsed;

	public GameSetup GameSetup { get { return _gameSetup; } }
	/// <summary>
	/// Also true while paused, so code that checks GameSet (like archer) stops during a pause as
	/// well as before and after a match.
	/// </summary>
	public bool GameSet { get { return _gameSet || _paused; } }
	public bool Paused { get { return _paused; } }
	public List<Character> Allies { get { return _allies; } }
	public List<Character> Enemies { get { return _enemies; } }
	public cameraMode CameraMode { get { return _cameraMode; } }
	public Character ControlledUnit { get { return _controlledUnit; } }

	void Awake ()
	{
		_instance = this;
	}

	void Update ()
	{
		// Runs from the end so that removing the current element during its call does not skip the
		// next one.
		for (int i = _characters.Count - 1; i >= 0; i--)
		{
			_characters [i].ManageUpdate ();
		}

		for (int i = _projectiles.Count - 1; i >= 0; i--)
		{
			// Unity's bool conversion is false for destroyed objects, so those are pruned here;
			// inactive ones stay listed but are not updated.
			if (!_projectiles [i])
			{
				_projectiles.RemoveAt (i);
			}
			else if (_projectiles [i].gameObject.activeInHierarchy)
			{
				_projectiles [i].ManageUpdate ();
			}
		}

		// Picking happens only in Fps or Tps mode while no unit is picked.
		if (_cameraMode != cameraMode.Fly && !_pickedUnit && Input.GetMouseButtonDown (0))
		{
			PickUnit ();
		}
	}

	void FixedUpdate ()
	{
		for (int i = _characters.Count - 1; i >= 0; i--)
		{
			_characters [i].ManageFixedUpdate ();
		}
	}

	#region Characters
	/// <summary>
	/// Only the team lists, which decide when the match ends, are filled here; the update list is
	/// filled by the other overload. Duplicates are ignored.
	/// </summary>
	public void AddCharacter (Character character, BattleGrid.teamside team)
	{
		List<Character> side = team == BattleGrid.teamside.Player ? _allies : _enemies;
		if (!side.Contains (character))
		{
			side.Add (character);
		}
	}

	public void AddCharacter (Character character)
	{
		if (_characters.Contains (character))
		{
			return;
		}
		_characters.Add (character);

		Collider collider = character.GetComponent<Collider> ();
		if (collider)
		{
			// The indexer overwrites, so a collider registered again maps to the latest character.
			_colliders [collider] = character;
		}
	}

	public void RemoveCharacter (Character character)
	{
		_allies.Remove (character);
		_enemies.Remove (character);
		_characters.Remove (character);

		// Runs once per match because EndMatch sets _gameSet; if both sides are empty, the enemy
		// count of 0 makes it a win.
		if (!_gameSet && (_allies.Count == 0 || _enemies.Count == 0))
		{
			EndMatch (_enemies.Count == 0);
		}
	}

	public Character GetCharacter (Collider collider)
	{
		Character character;
		// Colliders that were not registered fall back to GetComponent, and that result is not
		// cached.
		return _colliders.TryGetValue (collider, out character) ? character : collider.GetComponent<Character> ();
	}
	#endregion

	#region Projectiles
	public void AddProjectile (Projectile projectile)
	{
		if (!_projectiles.Contains (projectile))
		{
			_projectiles.Add (projectile);
		}
	}

	public Projectile GetProjectile (Transform projectile)
	{
		Projectile component;
		if (!_projectileTransforms.TryGetValue (projectile, out component))
		{
			component = projectile.GetComponent<Projectile> ();
			_projectileTransforms [projectile] = component;
		}
		return component;
	}
	#endregion

	#region Match
	public void SetupComplete ()
	{
		_gridsReady++;
		if (_gridsReady < 2)
		{
			return;
		}

		// With a loading screen present, only its progress is set to 1 and startGame is not called
		// here.
		LoadingScreen loading = FindObjectOfType<LoadingScreen> ();
		if (loading)
		{
			loading.SetProgress (1);
		}
		else
		{
			startGame ();
		}
	}

	public void startGame ()
	{
		_gameSet = false;
		Time.timeScale = 1;
	}

	public void Pause (bool pause)
	{
		_paused = pause;
		// A timeScale of 0 zeroes deltaTime and stops physics steps.
		Time.timeScale = pause ? 0 : 1;
	}

	private void EndMatch (bool won)
	{
		_gameSet = true;

		GameDatabase.MatchSetup match = GameDatabase.Match;
		SaveManager.SaveData data = SaveManager.Instance.Data;

		int gold = 0;
		// A negative Level marks a custom match, which pays no gold.
		if (match.Level >= 0)
		{
			if (!won)
			{
				gold = _gameSetup.LoseMatchGoldReward;
			}
			else if (match.Level == data.Level)
			{
				LevelData level = _gameSetup.Database.Levels [match.Level];
				data.Level++;
				gold = level.GoldReward;

				if (SocialManager.Instance)
				{
					SocialManager.Instance.ReportAchievement (100, level.AchievementId);
				}
			}
			else
			{
				gold = _gameSetup.WinReplayLevelReward;
			}
		}

		data.Gold += gold;
		UIManager.Instance.GainedGold (gold);

		(won ? _winPanel : _losePanel).SetActive (true);
		ManagerAudio.Instance.Play (won ? _winSound : _loseSound);

		// Matches count toward an ad unless ads were turned off, or always when AlwaysShowAds is
		// set.
		if (!data.NoAds || _gameSetup.AlwaysShowAds)
		{
			data.InterstitialAdCounter++;
			if (data.InterstitialAdCounter >= _interstitialFrequency)
			{
				data.InterstitialAdCounter = 0;
				Advertisement.Show ();
			}
		}

		// Last: the save's listeners may belong to the menu that is gone.
		SaveManager.Instance.Save ();
	}
	#endregion

	#region Scenes
	public void LevelsMenu ()
	{
		OpenMenu (GameDatabase.MatchSetup.menuMode.Levels);
	}

	public void NextLevelMenu ()
	{
		OpenMenu (GameDatabase.MatchSetup.menuMode.NextLevel);
	}

	public void RematchCustom ()
	{
		OpenMenu (GameDatabase.MatchSetup.menuMode.RematchCustom);
	}

	public void RematchLevel ()
	{
		// Custom matches (Level below 0) rematch as custom.
		OpenMenu (GameDatabase.Match.Level < 0 ? GameDatabase.MatchSetup.menuMode.RematchCustom : GameDatabase.MatchSetup.menuMode.RematchLevel);
	}

	private void OpenMenu (GameDatabase.MatchSetup.menuMode mode)
	{
		GameDatabase.Match.MenuMode = mode;
		// Restores time so the menu does not load frozen after a pause.
		Time.timeScale = 1;
		SceneManager.LoadScene ("MainMenu");
	}

	public void OpenScene (string name)
	{
		SceneManager.LoadScene (name);
	}

	public void RestartScene ()
	{
		SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
	}
	#endregion

	#region Camera
	public void FlyMode ()
	{
		// Toggles the mode: from fly it goes to Fps, and from Fps or Tps it returns to fly.
		FlyMode (_cameraMode != cameraMode.Fly);
	}

	public void FlyMode (bool activate)
	{
		if (activate)
		{
			ExitFpsMode ();
		}
		else
		{
			PickMode (cameraMode.Fps);
		}
	}

	public void ThirdMode ()
	{
		PickMode (cameraMode.Tps);
	}

	private void PickMode (cameraMode mode)
	{
		// Clears any picked or controlled unit first, so after a mode switch a unit must be picked
		// again.
		ExitFpsMode ();
		_cameraMode = mode;
	}

	public void ExitFpsMode ()
	{
		if (_controlledUnit)
		{
			_controlledUnit.Controlled = false;
		}
		_controlledUnit = null;
		_pickedUnit = null;
		_cameraMode = cameraMode.Fly;

		// Detaches the camera from a Tps anchor while keeping its world position.
		_flyCamera.transform.SetParent (null);
		_flyCamera.enabled = true;
	}

	private void PickUnit ()
	{
		RaycastHit hit;
		if (!Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit, Mathf.Infinity, _gameSetup.PickableLayer))
		{
			return;
		}

		Character unit = hit.collider.GetComponentInParent<Character> ();
		if (!unit || unit.Dead)
		{
			return;
		}

		Transform camera = _flyCamera.transform;
		_flyCamera.enabled = false;
		_pickedUnit = unit;
		unit.FpsMode (camera);

		// In Tps the camera snaps to the unit's third-person anchor; in Fps it is only handed to
		// unit.FpsMode.
		if (_cameraMode == cameraMode.Tps)
		{
			camera.SetParent (unit.ThirdPersonPosition);
			camera.localPosition = Vector3.zero;
			camera.localRotation = Quaternion.identity;
		}
	}

	public void ControlUnit ()
	{
		// Needs a picked unit and unit control enabled in the setup.
		if (!_pickedUnit || !_gameSetup.EnableUnitControlling)
		{
			return;
		}
		_controlledUnit = _pickedUnit;
		_controlledUnit.Controlled = true;
	}

	public void ShakeCamera (float amount, float duration)
	{
		StartCoroutine (Shake (amount, duration));
	}

	IEnumerator Shake (float amount, float duration)
	{
		Transform camera = _flyCamera.transform;
		while (duration > 0)
		{
			// Adds a random offset of up to ±amount on each axis and removes it on the next frame,
			// so the camera ends where it started apart from any moves made in between.
			Vector3 offset = new Vector3 (Random.Range (-amount, amount), Random.Range (-amount, amount), Random.Range (-amount, amount));
			camera.localPosition += offset;
			yield return null;
			camera.localPosition -= offset;
			duration -= Time.deltaTime;
		}
	}
	#endregion

	public void PickSpecial (int number)
	{
		Special special = null;
		if (number == 1 && !_specialAUsed)
		{
			special = GameDatabase.Match.SpecialA;
			// Uses Unity's bool conversion: the special is marked used only if one was configured.
			_specialAUsed = special;
		}
		else if (number == 2 && !_specialBUsed)
		{
			special = GameDatabase.Match.SpecialB;
			_specialBUsed = special;
		}

		if (special)
		{
			// SpawnOffset is used as the world position, with the prefab's rotation.
			Instantiate (special, special.SpawnOffset, special.transform.rotation);
		}
	}
}

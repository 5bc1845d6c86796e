/*
 * Runs the main menu scene. It keeps one reachable instance, moves between panels through a
 * history list, sets up level buttons and flag choices, and acts on the request that the previous
 * scene left in GameDatabase.Match. A panel change takes two steps: a caller sets NextPanel or a
 * back or home request and closes the current panel, then OpenNextPanel makes the switch, either
 * at once or later for animated panels. Start also applies first-launch defaults, saving, shop
 * setup and resolution. Other UI components use the sound and message helpers through Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MainMenu: MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last MainMenu to wake replaces any earlier one.
	/// </summary>
	private static MainMenu _instance;
	public static MainMenu Instance 
	{
		get { return _instance; }
	}

	/// <summary>
	/// Static, so the captured resolution survives reloads of the menu scene. Start records it only
	/// once, which makes SetResolution always scale from the first captured value instead of
	/// compounding the 90% on each visit.
	/// </summary>
	public static bool _resolutionSet;
	public static Resolution _originalResolution;

	[Header ("Panels")]
	[SerializeField] private UIPanel _gameTitle;

	private UIPanel _currentPanel;
	public UIPanel CurrentPanel
	{get { return _currentPanel; }}
	private UIPanel _nextPanel;
	public UIPanel NextPanel
	{
		get { return _nextPanel; }
		set { _nextPanel = value; }
	}
	public RentPanel RentPanel
	{get { return _rentPanel; }}

	[SerializeField] private UIPanel _levelsModePanel;
	[SerializeField] private UIPanel _customMatchPanel;
	[SerializeField] private UIPanel _levelFormationPanel;
    [SerializeField] private Button _currentFlag;
    [SerializeField] private GameObject _flagsPanel;
    [SerializeField] private FlagButton _flagTemplate;
    [SerializeField] private RentPanel _rentPanel;
    public StatInfo StatInfoPopup
    {get { return _statInfoPopup; }}

	[SerializeField] [Header ("Levels")] private Sprite _unlockedLevelIcon;
	public Sprite UnlockedLevelIcon
	{get { return _unlockedLevelIcon; }}
	[SerializeField] private Sprite _nextLevelIcon;
	public Sprite NextLevelIcon
	{get { return _nextLevelIcon; }}
	[SerializeField] private Sprite _lockedLevelIcon;
	public Sprite LockedLevelIcon
	{get { return _lockedLevelIcon; }}
	[SerializeField] private LevelButton[] _levelButtons;
	[SerializeField] private TypedText _enemyNames;
	[SerializeField] private Text[] _levelNameTexts;

	[SerializeField] [Header ("Messaging")] private GameObject _messageContainer;
	[SerializeField] private Text _messageText;

	[Header ("Audio")]
	[SerializeField] private AudioClip _UISound;
    [SerializeField] private AudioClip _unitSlotSound;
    [SerializeField] private AudioClip _purchaseSound;
	private AudioSource _audio;

	[SerializeField] [Header ("Effects")] private Animator _courtains;

	[SerializeField] private GameObject[] _showOnFirstTime;

    [SerializeField] private Shop _shop;

	[SerializeField] private GameDatabase _database;
	public GameDatabase Database
	{get { return _database; }}
	[SerializeField] private GameSetup _setup;
	public GameSetup Setup
	{get { return _setup; }}

    [SerializeField] private DebugMenu _debugMenu;


	/// <summary>
	/// These are pending back and home requests that OpenNextPanel reads. They take priority over
	/// NextPanel and are cleared once used.
	/// </summary>
	private bool _goBack;
	private bool _goHome;

	/// <summary>
	/// Holds the panels left behind by forward moves, oldest first. Index 0 is the home target and
	/// the last entry is the back target.
	/// </summary>
	private List<UIPanel> _panelHistory = new List<UIPanel>();

    [SerializeField] private StatInfo _statInfoPopup;

	void Awake ()
	{
		_instance = this;

		// Skipped when advertising is already initialized, for example on a later visit to the
		// menu.
		if (!Advertisement.isInitialized)
		{
			Advertisement.Initialize ("YOUR_GAME_ID");
		}


		_audio = GetComponent<AudioSource> ();


		// Inactive children are included. Each panel marked open by default goes through
		// OpenNextPanel, so a second such panel would push the first into history; every other
		// panel starts hidden.
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel> (true))
		{
			if (panel.OpenByDefault)
			{
				_nextPanel = panel;
				OpenNextPanel ();
			}
			else
			{
				panel.gameObject.SetActive (false);
			}
		}
	}

	void Start ()
	{
        // Runs as a coroutine across frames while the rest of the setup carries on.
        StartCoroutine(UnloadAssets());

		Application.targetFrameRate = Setup.FrameRate;

        if (!_resolutionSet)
        {
            _resolutionSet = true;
            _originalResolution = Screen.currentResolution;
        }
        // The 90% mode is applied on every menu start.
        SetResolution(1);
      
		// Time.timeScale is global and persists across scene loads, so normal speed is restored
		// here.
		Time.timeScale = 1f;

		int lastestLevel = SaveManager.Instance.Data.Level;
		LevelButton lastestLevelButton = null;

		// The request is read and then replaced with an empty one, so it is acted on for this menu
		// load only.
		GameDatabase.MatchSetup nextMatch = GameDatabase.Match;

		GameDatabase.Match = new GameDatabase.MatchSetup ();

		// Buttons past the database's level count get a budget of 0 and an empty scene name. The
		// button whose index equals the saved level is kept for the next-level mode.
		for (int i = 0; i < _levelButtons.Length; i++)
		{
			int budget = 0;
			string scene = string.Empty;

			if (i < Database.Levels.Length)
			{
				budget = Database.Levels [i].PlayerCostLimit;
				scene = Database.Levels [i].Scene.ToString ();
			}

			_levelButtons [i].Setup (i, lastestLevel, budget, scene);

			if (i == lastestLevel)
			{
				lastestLevelButton = _levelButtons [i];
			}
		}

		if (nextMatch != null)
		{
			if (nextMatch.MenuMode == GameDatabase.MatchSetup.menuMode.Levels || nextMatch.MenuMode == GameDatabase.MatchSetup.menuMode.NextLevel)
			{
				LevelsPanelMode ();

				if (nextMatch.MenuMode == GameDatabase.MatchSetup.menuMode.NextLevel && lastestLevelButton)
				{
					// Simulates a click on the saved level's button, so the next level opens as if
					// the player had chosen it.
					lastestLevelButton.GetComponent<Button> ().onClick.Invoke ();
				}
			}
			else if (nextMatch.MenuMode == GameDatabase.MatchSetup.menuMode.RematchCustom)
			{
				CustomPanelMode ();
				GridUI.Instance.SetupCustom (false);
				GridUI.Instance.SetSceneCustom (nextMatch.Scene);
			}
			else if (nextMatch.MenuMode == GameDatabase.MatchSetup.menuMode.RematchLevel)
			{
				// Pressing the level clears the grids, so the kept army is placed back after it.
				GridSlot[] army = (GridSlot[])GridUI.Instance.PlayerFormation.Slots.Clone ();
				_levelButtons [nextMatch.Level].Press ();
				// Writes each kept slot back and redraws its icon, then refreshes the grid and
				// opens the formation panel for the level.
				for (int i = 0; i < army.Length; i++)
				{
					GridUI.Instance.PlayerFormation.Slots [i] = army [i];
					GridUI.Instance.GridIcons [i].Set (army [i]);
				}
				GridUI.Instance.Refresh ();
				GridFormationLevelMode ();
			}
		}

        // One button is cloned from the template for each database flag, under the template's
        // parent, and gets its index for SetFlag. The template itself is then hidden.
        Transform holderTransform = _flagTemplate.transform.parent;
        for (int i = 0; i < Database.Flags.Length; i++)
        {
            FlagButton flagButton = Instantiate(_flagTemplate, holderTransform);
            flagButton.Setup(i, Database.Flags[i]);
        }
        _flagTemplate.gameObject.SetActive(false);

		// On first launch this clicks the current flag button, sets both volumes to 0.8 and shows
		// the first-time objects. Later launches show the saved flag sprite instead and hide those
		// objects.
		if (!SaveManager.Instance.Data.NoFirstTime)
		{
            _currentFlag.onClick.Invoke();

            SaveManager.Instance.SetMusic(0.8f);
            SaveManager.Instance.SetSfx(0.8f);

            SaveManager.Instance.UpdateUI();

			for (int i = 0; i < _showOnFirstTime.Length; i++)
			{
				_showOnFirstTime [i].SetActive (true);
			}

			// Skip Login after first playthrough
			SocialManager.Instance.Login ();
		}
		else
		{
            _currentFlag.image.sprite = Database.Flags[SaveManager.Instance.Data.Flag];

            for (int i = 0; i < _showOnFirstTime.Length; i++)
			{
				_showOnFirstTime [i].SetActive (false);
			}
		}

		// Save the first time after the initial setup
		if (!SaveManager.Instance.Data.NoFirstTime)
		{
			// This must come after the branch above, which reads the same flag to decide on
			// first-launch behavior.
			SaveManager.Instance.Data.NoFirstTime = true;
			SaveManager.Instance.SetFirstTime ();
		}

        if (_shop)
		{
			_shop.InitShop ();
        }

		// Init
		_messageContainer.SetActive (false);

        _statInfoPopup.Hide();

        // Instant Debug Menu
        if (_setup.EnableIngameDebugMenu)
        {
            Instantiate(_debugMenu);
        }
    }


    // Screen resolution settings
    /*
    0 - Original resolution
    1 - Smaller than original (90%)
	2 - Smallest (1/2 of the original)
    */
    public void SetResolution(int mode)
    {
        // Starts from the captured resolution, so any mode other than 1 or 2 gives the original
        // size. For example, from 1920x1080, mode 1 gives 1728x972 (90%, truncated) and mode 2
        // gives 960x540.
        Resolution res = _originalResolution;
        switch (mode)
        {
            case 0: res = _originalResolution; break;
            case 1:
                res.width = (int)(_originalResolution.width * 0.9f);
                res.height = (int)(_originalResolution.height * 0.9f);
                break;
            case 2:
                res.width = (_originalResolution.width / 2);
                res.height = (_originalResolution.height / 2);
                break;
        }
        // Always applied in full screen.
        Screen.SetResolution(res.width, res.height, true);
    }

    IEnumerator DelayedRefresh ()
	{
		yield return new WaitForSeconds (1f);
        GridUI.Instance.Refresh();
        GridUI.Instance.RefreshSlots();
    }

    public void ShowMessage (string message)
	{
		_messageContainer.SetActive (true);
		_messageText.text = message;
	}

    public void OpenRentPanel(GridSlot unit, ShopButton shopbutton)
	{
        // Does nothing when no rent panel is assigned.
        if (_rentPanel)
        {
            _rentPanel.gameObject.SetActive(true);
            _rentPanel.Show(unit, shopbutton);
        }
    }

    public void PlaySound (AudioClip audio)
	{
		// All sounds share one AudioSource, so a new clip replaces and restarts whatever was
		// playing. A missing source or a null clip plays nothing.
		if (_audio && audio)
		{
			_audio.clip = audio;
			_audio.Play ();
		}
	}

	public void PlayUI ()
	{
		PlaySound (_UISound);
	}

    public void PlayUnitSlot()
    {
        PlaySound(_unitSlotSound);
    }

    public void PlayPurchase ()
	{
		PlaySound (_purchaseSound);
	}

    public void SetFlag(int flag)
    {
        // The index must be valid for Database.Flags. The choice is saved immediately.
        Sprite flagSprite = Database.Flags[flag];
        _currentFlag.image.sprite = flagSprite;

        // Save
        SaveManager.Instance.Data.Flag = flag;
        SaveManager.Instance.Save();
    }


	private void LevelsPanelMode ()
	{
		_nextPanel = _levelsModePanel;
		OpenNextPanel ();
	}

	private void CustomPanelMode ()
	{
		_nextPanel = _customMatchPanel;
		OpenNextPanel ();
	}

	private void GridFormationLevelMode ()
	{
		_nextPanel = _levelFormationPanel;
		OpenNextPanel ();
	}


	public void HomePanel ()
	{
		// Does nothing when the history is empty, so the first panel cannot be left this way.
		// Otherwise it sets the request and closes the current panel, and OpenNextPanel completes
		// the move.
		if (_panelHistory.Count > 0)
		{
			_goHome = true;
			_currentPanel.Close ();
		}
	}

	public void PreviousPanel ()
	{
		// Works like HomePanel, except that OpenNextPanel then reopens the most recent history
		// entry.
		if (_panelHistory.Count > 0)
		{
			_goBack = true;
			_currentPanel.Close ();
		}
	}

	/// <summary>
	/// Completes the requested transition, checking home first, then back, then forward; with
	/// nothing pending it does nothing. Example: from A, opening B and then C leaves the history as
	/// [A, B]. Back then reopens B and leaves [A], and home reopens A and empties the history.
	/// </summary>
	public void OpenNextPanel ()
	{
		// Go Home
		if (_goHome)
		{
			
			UIPanel panel = _panelHistory[0];
			_panelHistory.Clear();

			panel.Open ();

			_currentPanel = panel;

			_goHome = false;
		}
		// Go back panel
		else if (_goBack)
		{
			UIPanel panel = _panelHistory[_panelHistory.Count -1];
			_panelHistory.Remove (panel);

			panel.Open ();

			_currentPanel = panel;

			_goBack = false;
		}
		// Go Next Panel
		else if (_nextPanel)
		{
			// Save panel history (if one panel is still open)
			if (_currentPanel)
			{
				_panelHistory.Add (_currentPanel);
			}

			_nextPanel.Open ();

			_currentPanel = _nextPanel;
			_nextPanel = null;
		}
	}

	public void SetLevelName (string name)
	{
		for (int i = 0; i < _levelNameTexts.Length; i++)
		{
			_levelNameTexts [i].text = name;
		}
	}

	/// <summary>
	/// Builds a comma-separated summary in the dictionary's enumeration order and pluralizes counts
	/// above 1: a key ending in "man" becomes "men", any other key gains "s". Example: {Swordsman:
	/// 3, Archer: 1} gives "3 Swordsmen, 1 Archer". An empty dictionary types an empty string.
	/// </summary>
	public void SetEnemyNames (Dictionary<string, int> units)
	{
		string names = string.Empty;

		int validUnits = 0;

		foreach(KeyValuePair<string, int> unit in units)
		{
			validUnits++;

			names += unit.Value + " " + unit.Key;

			if (unit.Value > 1)
			{
				if (unit.Key.EndsWith("man"))
				{
					// The "man" just appended is still at the end of names at this point, so
					// trimming three characters removes it.
					names = names.Substring (0, names.Length -3) + "men";
				}
				else
				{
					names += "s";
				}
			}

			// validUnits counts the entries so far, so the separator is left off after the last
			// one.
			if (validUnits < units.Count)
			{
				names += ", ";
			}
		}

		_enemyNames.Type (names);
	}

    public delegate void d_cursormove(float amount);
    public d_cursormove OnCursorMove;
    private Vector2 _previousCursor;

    /// <summary>
    /// Fires OnCursorMove with the straight-line distance since the last stored position; a move
    /// from (0,0) to (3,4) reports 5. The position is stored even when there is no listener.
    /// </summary>
    private void CheckCursor()
    { 
        Vector2 cursor = Input.mousePosition;
        if (cursor != _previousCursor)
        {
            if (OnCursorMove != null)
            {
                float amount = (cursor - _previousCursor).magnitude;
                OnCursorMove(amount);
            }
            _previousCursor = cursor;
        }
    }

    void Update ()
	{
        // Polled every frame while a Shop instance exists.
        if (Shop.Instance)
        {
            Shop.Instance.CheckAdButtons();
        }
	}

    IEnumerator UnloadAssets()
    {
        // Counts frames until the asynchronous unload completes, then logs the count.
        AsyncOperation ao = Resources.UnloadUnusedAssets();

        int count = 0;
        while (!ao.isDone)
        {
            yield return null;
            count++;
        }

        Debug.Log("Done unloading assets. Took frames: " + count);
    }
}

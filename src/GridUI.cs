/*
 * Runs the formation setup screen as a scene singleton that other components reach through
 * Instance, which Awake assigns. It builds unit and special buttons from MainMenu's database,
 * filtered by save data. It also holds the SelectedUnit that grid cells place and keeps the cost
 * texts and sliders in step with the player and enemy formations. The normal grid edits
 * PlayerFormation; in custom mode grid A edits PlayerFormation and grid B edits EnemyFormation.
 * StartBattle and StartCustomBattle check that both formations have cost, set flags, call Setup on
 * each formation and load the loading screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GridUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so Instance returns whichever GridUI woke last.
    /// </summary>
    static GridUI _instance;

    [SerializeField]
    string _battleScene;

    [SerializeField]
    GridFormation _playerFormation;

    [SerializeField]
    GridFormation _enemyFormation;

    
    GridSlot _selectedUnit;

    [SerializeField, Header("Selected Unit")]
    GridUIUnitButton[] _unitDisplayers;

    [SerializeField, Header("Other")]
    Sprite _emptySlot;

    [SerializeField]
    Animator _animator;
    /// <summary>
    /// Animator parameter names, hashed once in Awake so the zoom methods avoid string lookups.
    /// </summary>
    const string _flip = "Flip";
    const string _leftUp = "ZoomLeftUp";
    const string _rightUp = "ZoomRightUp";
    const string _leftBottom = "ZoomLeftBottom";
    const string _rightBottom = "ZoomRightBottom";

    int _flipHash, _leftUpHash, _rightUpHash, _leftBottomHash, _rightBottomHash;

    /// <summary>
    /// Buttons created by the last list rebuild, destroyed at the start of the next rebuild so
    /// lists are not duplicated; this list holds both the normal and the custom unit buttons.
    /// </summary>
    List<GameObject> _createdUnits = new List<GameObject>();
    List<GameObject> _createdSpecials = new List<GameObject>();


    [SerializeField]
    GridSlotButton[] _gridIcons;

    [SerializeField]
    GridUIUnitButton _unitButtonTemplate;

    [SerializeField]
    SpecialShopButton _specialButtonTemplate;

    [SerializeField]
    Slider _costSlider;

    [SerializeField]
    Text _costText;



    [SerializeField, Header("Custom Mode")]
    Animator _teamAAnimator;

    [SerializeField]
    Animator _teamBAnimator;

    [SerializeField]
    GridSlotButton[] _gridIconsA;

    [SerializeField]
    GridSlotButton[] _gridIconsB;

    [SerializeField]
    GridUIUnitButton _customUnitButtonTemplate;

    [SerializeField]
    Slider _teamACostSlider;

    [SerializeField]
    Text _teamACostText;

    [SerializeField]
    Slider _teamBCostSlider;

    [SerializeField]
    Text _teamBCostText;    


    [SerializeField]
    Text _customSceneText;
    /// <summary>
    /// Default scene for custom matches until SetSceneCustom picks another.
    /// </summary>
    string _customScene = "Desert";

    [SerializeField]
    Animator _gridWarning;


    public static GridUI Instance
    {
        get{ return _instance;}
    }

    public GridSlot SelectedUnit
    {
        get { return _selectedUnit; }
        // Pushes each new selection to every displayer so all of them show the current unit's
        // stats.
        set
        {
            _selectedUnit = value;

            if (_unitDisplayers != null)
            {
                for (int i = 0; i < _unitDisplayers.Length; i++)
                {
                    _unitDisplayers[i].SetUnit(_selectedUnit);
                }
            }
        }
    }

    public Sprite EmptySlot
    {
        get { return _emptySlot; }
    }

    public GridFormation PlayerFormation
    {
        get { return _playerFormation; }
    }

    public GridFormation EnemyFormation
    {
        get { return _enemyFormation; }
    }






    void Awake()
    {
        _instance = this;

        // Indexes follow array position so each button writes its own formation slot; GridIconsA
        // and GridIconsB must be at least as long as GridIcons.
        for (int i = 0; i < GridIcons.Length; i++)
        {
            GridIcons[i].Index = i;
            GridIconsA[i].Index = i;
            GridIconsB[i].Index = i;
        }


        _flipHash = Animator.StringToHash(_flip);
        _leftUpHash = Animator.StringToHash(_leftUp);
        _rightUpHash = Animator.StringToHash(_rightUp);
        _leftBottomHash = Animator.StringToHash(_leftBottom);
        _rightBottomHash = Animator.StringToHash(_rightBottom);
    }

    void Start()
    {
        // Rebuilds the lists whenever saved data changes; OnDestroy removes the handler so the
        // save manager does not call into a destroyed screen.
        SaveManager.Instance.OnDataChange += RefreshUnitsList;

        RefreshUnitsList();
    }


    void OnDestroy()
    {
        SaveManager.Instance.OnDataChange -= RefreshUnitsList;
    }

    void RefreshUnitsList()
    {
        // Both Start and data changes reset the list to category 0, the first category member.
        RefreshUnitListByCategory(0);
    }

    public GridSlotButton[] GridIconsA
    {
        get { return _gridIconsA; }
    }
    public GridSlotButton[] GridIconsB
    {
        get { return _gridIconsB; }
    }
    public GridSlotButton[] GridIcons
    {
        get { return _gridIcons; }
    }





    
    /// <summary>
    /// Rebuilds three lists for one category: normal buttons for unlocked units, custom-mode
    /// buttons for every unit except locked epic ones, and buttons for unlocked specials. Unlock
    /// flags come from save data arrays indexed in parallel with the database arrays, so save entry
    /// i must describe database entry i.
    /// </summary>
    public void RefreshUnitListByCategory(int categoryIndex)
    {        
        //Clear
        for (int g=0; g<_createdUnits.Count; g++)
        {
            Destroy(_createdUnits[g]);
        }
        _createdUnits.Clear();
        for (int s = 0; s < _createdSpecials.Count; s++)
        {
            Destroy(_createdSpecials[s]);
        }
        _createdSpecials.Clear();



        //References
        var unitButtonsContainer = _unitButtonTemplate.transform.parent;
        var customButtonsContainer = _customUnitButtonTemplate.transform.parent;
        var specialButtonsContainer = _specialButtonTemplate.transform.parent;
        var database = MainMenu.Instance.Database;
        var saveData = SaveManager.Instance.Data;

        //Instantiate unit list
        List<GridUIUnitButton> createdUnits = new List<GridUIUnitButton>();
        List<GridUIUnitButton> createdCustomUnits = new List<GridUIUnitButton>();
        for (int i = 0; i < database.Units.Length; i++)
        {
            var unit = database.Units[i];
            if((int)unit.Category != categoryIndex)
            {
                continue;
            }

            bool unlocked = saveData.Units[i];
            //Original unit buttons
            if (unlocked)
            {
                var unitButton = Instantiate(_unitButtonTemplate, unitButtonsContainer);
                unitButton.Setup(database.Units[i]);
                unitButton.gameObject.SetActive(true);
                _createdUnits.Add(unitButton.gameObject);
                createdUnits.Add(unitButton);

                // Selects the first unlocked unit in database order, before sorting, and only in
                // the list for the mode currently open.
                if (!IsCustomMatchOpen && createdUnits.Count==1)
                {
                    unitButton.Select();
                }
            }
            //Custom Unit buttons

            //by default show all
            bool shouldBeVisible = true;
            // Locked units still get a custom button; only a locked epic unit is hidden.
            if (database.Units[i].Epic && !unlocked)
            {
                shouldBeVisible = false;
            }

            if (shouldBeVisible)
            {
                var unitButton = Instantiate(_customUnitButtonTemplate, customButtonsContainer);
                unitButton.Setup(database.Units[i]);
                unitButton.gameObject.SetActive(true);
                _createdUnits.Add(unitButton.gameObject);
                createdCustomUnits.Add(unitButton);

                if (IsCustomMatchOpen && createdCustomUnits.Count == 1)
                {
                    unitButton.Select();
                }
            }




        }
        

        //To make the order change position in the display, each must be set As last sibling
        createdUnits.Sort((GridUIUnitButton x, GridUIUnitButton y) => { return x.Unit.Cost.CompareTo(y.Unit.Cost); });
        // Moving each button to the end in ascending cost order leaves the layout sorted cheapest
        // first; units of equal cost may come out in any order because List.Sort is not stable.
        for (int i = 0; i < createdUnits.Count; i++)
        {
            createdUnits[i].transform.SetAsLastSibling();
        }

        createdCustomUnits.Sort((GridUIUnitButton x, GridUIUnitButton y) => { return x.Unit.Cost.CompareTo(y.Unit.Cost); });
        for (int i = 0; i < createdCustomUnits.Count; i++)
        {
            createdCustomUnits[i].transform.SetAsLastSibling();
        }




        //Instantiate special shop buttons
        for (int i = 0; i < database.Specials.Length; i++)
        {
            // Specials use the same index pairing: save flag i unlocks database special i, and i
            // is passed to the button.
            bool unlocked = saveData.Specials[i];
            if (unlocked)
            {
                var unitButton = Instantiate(_specialButtonTemplate, specialButtonsContainer);
                unitButton.Setup(database.Specials[i], false, i);
                unitButton.gameObject.SetActive(true);
                _createdSpecials.Add(unitButton.gameObject);
            }   
        }

        

        // Templates stay hidden so only the clones show; the clones are activated explicitly above
        // because they copy the template's active state, which is off after the first rebuild.
        _unitButtonTemplate.gameObject.SetActive(false);
        _specialButtonTemplate.gameObject.SetActive(false);
        _customUnitButtonTemplate.gameObject.SetActive(false);
    }




    /// <summary>
    /// Fires the Flip trigger and clears all four zoom flags, then sets the flag for command 1 to 4
    /// (left up, right up, left bottom, right bottom); any other command leaves every flag off.
    /// </summary>
    public void ZoomGrid(int command)
    {
        _animator.SetTrigger(_flipHash);

        _animator.SetBool(_leftUpHash, false);
        _animator.SetBool(_rightUpHash, false);
        _animator.SetBool(_leftBottomHash, false);
        _animator.SetBool(_rightBottomHash, false);

        switch (command)
        {
            case 1:
                _animator.SetBool(_leftUpHash, true);
                break;

            case 2:
                _animator.SetBool(_rightUpHash, true);
                break;

            case 3:
                _animator.SetBool(_leftBottomHash, true);
                break;

            case 4:
                _animator.SetBool(_rightBottomHash, true);
                break;
        }
    }

    /// <summary>
    /// Same scheme as ZoomGrid, on team A's animator.
    /// </summary>
    public void ZoomCustomGridA(int command)
    {
        _teamAAnimator.SetTrigger(_flipHash);

        _teamAAnimator.SetBool(_leftUpHash, false);
        _teamAAnimator.SetBool(_rightUpHash, false);
        _teamAAnimator.SetBool(_leftBottomHash, false);
        _teamAAnimator.SetBool(_rightBottomHash, false);

        switch (command)
        {
            case 1:
                _teamAAnimator.SetBool(_leftUpHash, true);
                break;

            case 2:
                _teamAAnimator.SetBool(_rightUpHash, true);
                break;

            case 3:
                _teamAAnimator.SetBool(_leftBottomHash, true);
                break;

            case 4:
                _teamAAnimator.SetBool(_rightBottomHash, true);
                break;
        }
    }

    /// <summary>
    /// Same scheme, on team B's animator.
    /// </summary>
    public void ZoomCustomGridB(int command)
    {
        _teamBAnimator.SetTrigger(_flipHash);

        _teamBAnimator.SetBool(_leftUpHash, false);
        _teamBAnimator.SetBool(_rightUpHash, false);
        _teamBAnimator.SetBool(_leftBottomHash, false);
        _teamBAnimator.SetBool(_rightBottomHash, false);

        switch (command)
        {
            case 1:
                _teamBAnimator.SetBool(_leftUpHash, true);
                break;

            case 2:
                _teamBAnimator.SetBool(_rightUpHash, true);
                break;

            case 3:
                _teamBAnimator.SetBool(_leftBottomHash, true);
                break;

            case 4:
                _teamBAnimator.SetBool(_rightBottomHash, true);
                break;
        }
    }







    /// <summary>
    /// Recomputes the cost displays from the formations' TotalCost; the main slider shows the
    /// player's share of the match limit, so 45 of 100 gives 0.45.
    /// </summary>
    public void Refresh()
    {
        int limit = GameDatabase.Match.CostLimit;
        int total = PlayerFormation.TotalCost;

        if (_costText)
        {
            _costText.text = total + "/" + limit;
        }
        if (_costSlider)
        {
            _costSlider.value = (float)total / limit;
        }

  
        // The float total forces float division below; with player 30 and enemy 70, the sliders
        // read 0.3 and 0.7.
        float totalBothTeams = PlayerFormation.TotalCost + EnemyFormation.TotalCost;
        if (_teamACostText)
        {
            _teamACostText.text = total.ToString();
        }
        if (_teamACostSlider)
        {
            float share = total / totalBothTeams;
            // When both teams are empty the share is 0/0, which is NaN, so it is shown as 0.
            if (float.IsNaN(share))
            {
                share = 0;
            }
            _teamACostSlider.value = share;
        }

        int totalEnemy = EnemyFormation.TotalCost;
        if (_teamBCostText)
        {
            _teamBCostText.text = totalEnemy.ToString();
        }
        if (_teamBCostSlider)
        {
            float share = totalEnemy / totalBothTeams;
            if (float.IsNaN(share))
            {
                share = 0;
            }
            _teamBCostSlider.value = share;
        }
    }

    /// <summary>
    /// Updates only the icons of cells that hold a unit; the formations are not read.
    /// </summary>
    public void RefreshSlots()
    {
        for (int i = 0; i < GridIcons.Length; i++)
        {
            GridIcons[i].Refresh();
        }
        for (int i = 0; i < GridIconsA.Length; i++)
        {
            GridIconsA[i].Refresh();
        }
        for (int i = 0; i < GridIconsB.Length; i++)
        {
            GridIconsB[i].Refresh();
        }
    }

    


    public void Clear()
    {
        for (int i = 0; i < GridIcons.Length; i++)
        {
            GridIcons[i].Clear();
        }
        // ClearA and ClearB each call Refresh too, so Refresh runs three times per Clear.
        ClearA();
        ClearB();

        Instance.Refresh();
    }
    public void ClearPlayer()
    {
        for (int i = 0; i < GridIcons.Length; i++)
        {
            GridIcons[i].ClearPlayer();
        }

        Instance.Refresh();
    }
    /// <summary>
    /// Team A cells use ClearPlayer, so grid A maps to PlayerFormation, while grid B maps to
    /// EnemyFormation through ClearEnemy.
    /// </summary>
    public void ClearA()
    {
        for (int i = 0; i < GridIconsA.Length; i++)
        {
            GridIconsA[i].ClearPlayer();
        }

        Instance.Refresh();
    }
    public void ClearB()
    {
        for (int i = 0; i < GridIconsB.Length; i++)
        {
            GridIconsB[i].ClearEnemy();
        }

        Instance.Refresh();
    }
        

    /// <summary>
    /// Prepares a custom match with level -1 and a cost limit of 100000, the limit the cost checks
    /// in GridSlotButton compare against. With clear set, both formations and all grid cells are
    /// emptied first.
    /// </summary>
    public void SetupCustom(bool clear)
    {
        if (clear)
        {
            Instance.PlayerFormation.Clear();
            Instance.EnemyFormation.Clear();
            Instance.Clear();
        }
        

        GameDatabase.Match.Level = -1;
        GameDatabase.Match.CostLimit = 100000;
        GameDatabase.Match.Scene = _customScene;

        Refresh();
    }

    /// <summary>
    /// "Random" picks a uniform index from 0 to Length - 1 over the LevelData.sceneNames names,
    /// because the integer Random.Range excludes its upper bound; any other string is used as
    /// given.
    /// </summary>
    public void SetSceneCustom(string scene)
    {
        if(scene == "Random")
        {
            var names = Enum.GetNames(typeof(LevelData.sceneNames));
            int random = UnityEngine.Random.Range(0, names.Length);
            scene = names[random];
        }

        _customScene = scene;

        _customSceneText.text = _customScene;

        GameDatabase.Match.Scene = _customScene;
    }

    /// <summary>
    /// Decides which list, normal or custom, gets its first button auto-selected on a rebuild.
    /// </summary>
    public bool IsCustomMatchOpen
    {
        get; set;
    }



    /// <summary>
    /// If either formation has a total cost under 1, the warning shows and the screen stays.
    /// Otherwise the player flag is taken from the database by the saved flag index, both
    /// formations run Setup, and the loading screen scene loads.
    /// </summary>
    public void StartBattle()
    {
        if(_playerFormation.TotalCost<1 || EnemyFormation.TotalCost<1)
        {
            if (_gridWarning)
            {
                _gridWarning.SetTrigger("Show");
            }

            return;
        }

        _playerFormation.Flag = MainMenu.Instance.Database.Flags[SaveManager.Instance.Data.Flag];
        _playerFormation.Setup();
        EnemyFormation.Setup();        

        SceneManager.LoadScene("LoadingScreen");
    }

    public void StartCustomBattle()
    {
        if (_playerFormation.TotalCost < 1 || EnemyFormation.TotalCost < 1)
        {
            if (_gridWarning)
            {
                _gridWarning.SetTrigger("Show");
            }

            return;
        }

        _playerFormation.Flag = MainMenu.Instance.Database.Flags[SaveManager.Instance.Data.Flag];
        // Unlike StartBattle, the enemy also gets a flag here, picked at random from all database
        // flags.
        EnemyFormation.Flag = MainMenu.Instance.Database.Flags[UnityEngine.Random.Range(0, MainMenu.Instance.Database.Flags.Length)];
        _playerFormation.Setup();
        EnemyFormation.Setup();

        print("Loading scene: "+GameDatabase.Match.Scene);
        SceneManager.LoadScene("LoadingScreen");
    }

    
}

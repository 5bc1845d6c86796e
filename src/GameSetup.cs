/*
 * Asset holding global game settings: ally and enemy tags, targeting, unit and damage layers,
 * renting terms, reward amounts, ad timing, the audio mixer and the content database. The
 * debuggable values are read through getters that return DebugMenu.Options while a DebugMenu
 * instance exists and the serialized fields otherwise. A live debug panel therefore overrides the
 * asset without changing it. Pooling, AlwaysShowAds, PickableLayer and EnableIngameDebugMenu have
 * no such override.
 */
using UnityEngine;
using UnityEngine.Audio;

public class GameSetup : ScriptableObject
{
    [SerializeField]
    string _allyTag;
    [SerializeField]
    string _enemyTag;

    [SerializeField]
    LayerMask _allyTargetLayer;
    [SerializeField]
    LayerMask _enemyTargetLayer;
    [SerializeField]
    SingleUnityLayer _allyUnitLayer;
    [SerializeField]
    SingleUnityLayer _enemyUnitLayer;
    [SerializeField]
    SingleUnityLayer _allyDamageLayer;
    [SerializeField]
    SingleUnityLayer _enemyDamageLayer;
    [SerializeField]
    LayerMask _mapLimitsLayer;
    [SerializeField]
    LayerMask _pickableLayer;

    [Header("Renting"), SerializeField]
    double _rentCostPercent;
    [SerializeField]
    int _rentBattles;

    [SerializeField]
    [Tooltip("Give infinite money on fresh game start. Use carefully!")]
    bool _infiniteMoney = false;

    [SerializeField]
    bool _enableUnitControlling = false;

    #region DebuggableVariables
    [Header("Debugging"), Tooltip("Enable pooling"), SerializeField]
    bool _pooling = true;

    [SerializeField, Tooltip("Override no Ads IAP")]
    bool _alwaysShowAds;

    [SerializeField]
    bool _useAreaMode = false;

    /// <summary>
    /// Range constrains only inspector editing; the getter can return whatever value
    /// DebugMenu.Options holds.
    /// </summary>
    [SerializeField, Tooltip("Clone each unit placed by this amount"), Range(0, 10)]
    int _cloneAmount = 0;

    /// <summary>
    /// Exposed as DisableShadows and overridden by DebugMenu.Options.Shadows, which holds the same
    /// flag.
    /// </summary>
    [SerializeField]
    bool _disableShadows = false;
    
    [SerializeField]
    bool _disableAnimators = false;

    [SerializeField, Tooltip("How often units should check for the nearest enemy"), Range(0, 10)]
    float _lookTargetFrequency = 0.5f;

    [SerializeField, Tooltip("Units will only target a new enemy after they kill their current one")]
    bool _onlyTargetWhenKilled = false;

    [SerializeField, Range(0, 60)]
    int _frameRate = 30;

    [SerializeField]
    bool _enableIngameDebugMenu;
    #endregion

    [SerializeField]
    AudioMixer _mixer;

    [SerializeField]
    float _adsTimeLimit;
    [SerializeField]
    int _loseMatchGoldReward;
    [SerializeField]
    int _winReplayLevelReward;
    
    [Space(10), SerializeField]
    GameDatabase _database;

    public string AllyTag { get { return _allyTag; } }
    public string EnemyTag { get { return _enemyTag; } }

    public LayerMask AllyTargetLayer { get { return _allyTargetLayer; } }
    public LayerMask EnemyTargetLayer { get { return _enemyTargetLayer; } }
    
    public SingleUnityLayer AllyUnitLayer { get { return _allyUnitLayer; } }
    public SingleUnityLayer EnemyUnitLayer { get { return _enemyUnitLayer; } }

    public SingleUnityLayer AllyDamageLayer { get { return _allyDamageLayer; } }
    public SingleUnityLayer EnemyDamageLayer { get { return _enemyDamageLayer; } }
    
    public GameDatabase Database { get { return _database; } }

    #region DebuggableVariables
    public bool Pooling { get { return _pooling; } }
    #endregion

    public AudioMixer Mixer { get { return _mixer; } }

    public LayerMask MapLimitsLayer { get { return _mapLimitsLayer; } }

    public float AdsTimeLimit { get { return _adsTimeLimit; } }
    public bool InfiniteMoney { get { return _infiniteMoney; } }
    public int LoseMatchGoldReward { get { return _loseMatchGoldReward; } }
    public int WinReplayLevelReward { get { return _winReplayLevelReward; } }
    public double RentCostPercent { get { return _rentCostPercent; } }
    public int RentBattles { get { return _rentBattles; } }

    #region DebuggableVariables
    /// <summary>
    /// While a DebugMenu exists, Options wins even for values the panel has no widget for, because
    /// its Awake copies every value into Options first.
    /// </summary>
    public bool EnableUnitControlling { get { return DebugMenu.Instance ? DebugMenu.Options.UnitControl : _enableUnitControlling; } }
    public bool AlwaysShowAds { get { return _alwaysShowAds; } }
    public bool UseAreaMode { get { return DebugMenu.Instance ? DebugMenu.Options.AreaMode : _useAreaMode; } }
    public int CloneAmount { get { return DebugMenu.Instance ? DebugMenu.Options.CloneAmount : _cloneAmount; } }
    public bool DisableShadows { get { return DebugMenu.Instance ? DebugMenu.Options.Shadows : _disableShadows; } }
    public bool DisableAnimators { get { return DebugMenu.Instance ? DebugMenu.Options.Animators : _disableAnimators; } }
    public float LookTargetFrequency { get { return DebugMenu.Instance ? DebugMenu.Options.TargetFrequency : _lookTargetFrequency; } }
    
    public LayerMask PickableLayer { get { return _pickableLayer; } }

    public bool OnlyTargetWhenKilled { get { return DebugMenu.Instance ? DebugMenu.Options.TargetKill : _onlyTargetWhenKilled; } }

    /// <summary>
    /// DebugMenu.FrameRate also sets Application.targetFrameRate; this getter only reports the
    /// value.
    /// </summary>
    public int FrameRate { get { return DebugMenu.Instance ? DebugMenu.Options.Framerate : _frameRate; } }
    
    public bool EnableIngameDebugMenu { get { return _enableIngameDebugMenu; } }
#endregion
}

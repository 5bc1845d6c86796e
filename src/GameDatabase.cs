/*
 * Asset holding the game's content tables: levels, unlockable units, three-step upgrade prices for
 * health, attack and speed, specials, flag sprites, in-app products, and loading screen images and
 * hints. The static Match carries the chosen match settings between scenes, because a static field
 * is not tied to any loaded object. OnValidate keeps each unit's Id equal to its index in the
 * units array.
 */
using UnityEngine;

public class GameDatabase : ScriptableObject
{
    /// <summary>
    /// Static, so it is not saved with the asset and starts null on each run.
    /// </summary>
    static MatchSetup _match = null;
    public class MatchSetup
    {
        public enum menuMode { Main, Levels, NextLevel, RematchCustom, RematchLevel }

        public int Level;
        public string Scene;
        public Special SpecialA, SpecialB;
        public int CostLimit;
        public menuMode MenuMode;
    }
    public static MatchSetup Match { get { return _match; } set { _match = value; } }

    [SerializeField]
    Flag _flagPrefab;

    [SerializeField]
    LevelData[] _levels;
    public LevelData[] Levels { get { return _levels; } }

    [SerializeField, Header("Units")]
    int _unlockedAtStart;
    [SerializeField]
    GridSlot[] _units;
    public GridSlot[] Units { get { return _units; } }
    public int UnlockedAtStart { get { return _unlockedAtStart; } }

    [Header("Upgrades")]
    [SerializeField]
    UpgradeGroup _healthLevels;
    [SerializeField]
    UpgradeGroup _attackLevels;
    [SerializeField]
    UpgradeGroup _speedLevels;
    /// <summary>
    /// Three upgrade steps, each pairing a level value with a gold amount. Level(n) and Gold(n)
    /// return step n for n from 1 to 3 and 0 for anything else, so Gold(4) is 0.
    /// </summary>
    [System.Serializable]
    public class UpgradeGroup
    {
        [SerializeField]
        int _level1;
        [SerializeField]
        int _gold1;

        [SerializeField]
        int _level2;
        [SerializeField]
        int _gold2;

        [SerializeField]
        int _level3;
        [SerializeField]
        int _gold3;

        public int Level1 { get { return _level1; } }
        public int Level2 { get { return _level2; } }
        public int Level3 { get { return _level3; } }

        public int Gold1 { get { return _gold1; } }
        public int Gold2 { get { return _gold2; } }
        public int Gold3 { get { return _gold3; } }

        public int Level(int level)
        {
            if(level == 1)
            {
                return Level1;
            }
            else if(level == 2)
            {
                return Level2;
            }
            else if(level == 3)
            {
                return Level3;
            }
            return 0;
        }
        public int Gold(int level)
        {
            if (level == 1)
            {
                return Gold1;
            }
            else if (level == 2)
            {
                return Gold2;
            }
            else if (level == 3)
            {
                return Gold3;
            }
            return 0;
        }
    }
    public UpgradeGroup HealthLevels { get { return _healthLevels; } }
    public UpgradeGroup AttackLevels { get { return _attackLevels; } }
    public UpgradeGroup SpeedLevels { get { return _speedLevels; } }

    [SerializeField, Header("Specials")]
    SpecialItem[] _specials;
    public SpecialItem[] Specials { get { return _specials; } }
    [System.Serializable]
    public class SpecialItem
    {
        [SerializeField]
        string _name;
        [SerializeField, TextArea]
        string _description;
        [SerializeField]
        Sprite _icon;
        [SerializeField]
        Special _special;
        [SerializeField]
        int _gold;

        public Special Special { get { return _special; } }
        public int Gold { get { return _gold; } }
        public string Name { get { return _name; } }
        public string Description { get { return _description; } }
        public Sprite Icon { get { return _icon; } }
    }

    [SerializeField, Header("Flags")]
    int _defaultFlag;
    [SerializeField]
    Sprite[] _flags;
    public Flag FlagPrefab { get { return _flagPrefab; } }
    public Sprite[] Flags { get { return _flags; } }

    [SerializeField, Header("IAP")]
    IAPProduct[] _products;
    public IAPProduct[] Products { get { return _products; } }
    /// <summary>
    /// Store entry with a generic id, separate Apple and Google ids, a gold amount and an icon.
    /// </summary>
    [System.Serializable]
    public class IAPProduct
    {
        [SerializeField]
        string _name;
        [SerializeField]
        string _id;
        [SerializeField]
        string _appleId;
        [SerializeField]
        string _googleId;
        [SerializeField]
        int _gold;
        [SerializeField]
        Sprite _icon;

        public string Id { get { return _id; } }
        public string AppleId { get { return _appleId; } }
        public string GoogleId { get { return _googleId; } }
        public int Gold { get { return _gold; } }
        public Sprite Icon { get { return _icon; } }
    }
    [SerializeField]
    IAPProduct _noAdsIAP;
    public IAPProduct NoAdsIAP { get { return _noAdsIAP; } }

    [SerializeField, Header("Loading Screen")]
    Sprite[] _loadingImages;
    [SerializeField]
    string[] _loadingHints;
    /// <summary>
    /// With int arguments, Random.Range excludes the upper bound, so each entry is equally likely;
    /// an empty array throws.
    /// </summary>
    public Sprite GetLoadingImage { get{ return _loadingImages[Random.Range(0, _loadingImages.Length)]; } }
    public string GetLoadingHint { get { return _loadingHints[Random.Range(0, _loadingHints.Length)]; } }

    public int DefaultFlag { get { return _defaultFlag; } }

    [SerializeField, Header("Attributes")]
    StatsDisplayer.StatType[] _stats;
    public StatsDisplayer.StatType[] Stats { get { return _stats; } }

    /// <summary>
    /// Runs in the editor whenever the asset changes, renumbering units so that each Id equals its
    /// array index. Reordering units therefore changes their Ids.
    /// </summary>
    private void OnValidate()
    {
        for(int i = 0; i < _units.Length; i++)
        {
            _units[i].Id = i;
        }
    }
}

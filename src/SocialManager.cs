/*
 * Keeps one manager across scenes that signs into Google Play Games and reports achievement
 * progress through Unity's Social API. Awake destroys any later copy, and Start logs in, caches
 * the database unit count and keeps the object alive across scene loads. ShopButton and
 * UpgradeShopButton call UnlockUnit and UpgradeUnit after each purchase.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    [SerializeField]
    private GameDatabase _database;

    private const string _achievementUnlockOneUnit = "YOUR_ACHIEVEMENT_UNLOCK_ONE_UNIT_ID";
    private const string _achievementUnlock10Units = "YOUR_ACHIEVEMENT_UNLOCK_10_UNITS_ID";
    private const string _achievementUnlockAllUnits = "YOUR_ACHIEVEMENT_UNLOCK_ALL_UNITS_ID";
    private const string _achievementUpgradeAUnit = "YOUR_ACHIEVEMENT_UPGRADE_A_UNIT_ID";

    private int _totalUnits;


    private static SocialManager _instance;

    public static SocialManager Instance
    {
        get
        {
            return _instance;
        }
    }



    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Login();
        // Cached once for the all-units percentage in UnlockUnit, so Start has to run before that
        // is called.
        _totalUnits = _database.Units.Length;
        DontDestroyOnLoad(gameObject);
    }

    public void Login()
    {
        // create client configuration
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
        .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();

        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(Authentication, false);
    }

    void Authentication(bool success)
    {
        if (success)
        {
            print("Succefully authenticated");
        }
        else
        {
            print("Could not authenticate");
        }
    }

    public void ShowAchievements()
    {
        // When not signed in this only starts a new login; the achievements screen opens on a
        // later call.
        if (!UnityEngine.Social.localUser.authenticated)
        {
            Login();
            return;
        }
        UnityEngine.Social.ShowAchievementsUI();
    }

    public void UnlockUnit()
    {
        ReportAchievement(100, _achievementUnlockOneUnit);
        // Progress is reported as a percentage; e.g. 15 saved units with 3 unlocked at start give
        // 12 unlocks, reported as 120, and 15 of 20 total units report 75.
        var unlocks = SaveManager.Instance.GetData(SaveManager.DataSet.Units) - _database.UnlockedAtStart;
        ReportAchievement(unlocks / 10f * 100f, _achievementUnlock10Units);
        ReportAchievement(((float)SaveManager.Instance.GetData(SaveManager.DataSet.Units) / _totalUnits) * 100, _achievementUnlockAllUnits);
    }

    public void UpgradeUnit()
    {
        ReportAchievement(100, _achievementUpgradeAUnit);
    }

    public void ReportAchievement(float progress, string name)
    {
        // The result callback ignores the outcome, so a failed report is neither logged nor
        // retried.
        UnityEngine.Social.ReportProgress(name, progress, success => { });
    }
}

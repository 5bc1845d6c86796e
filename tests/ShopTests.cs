/*
 * Drives the main menu's shop, store, ads, tutorial and sounds end to end through the World base
 * class, which gives each test a fresh save folder and reset static state. Each test seeds the
 * save data (usually gold, through Shop), types player commands with Do or Log, and reads the
 * results back three ways: UI text and child visibility on the cards, fields of Data, and whole
 * lines of the save file through Saved. The static helpers look objects up in Engine.Objects and
 * take the last active match, so a freshly cloned card is read rather than an older one.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : World
{
    // The newest active card of a list (NAME or its clones) whose Name text reads LABEL.
    static Transform Card(string name, string label) => Engine.Objects.Last(g => g.activeInHierarchy && g.name.StartsWith(name)
        && g.transform.Find("Name")?.GetComponent<Text>().text == label).transform;
    /// <summary>
    /// Walks the child names one Find at a time from the card, so Text(card, "Stats", "Damage")
    /// reads the Text on card/Stats/Damage.
    /// </summary>
    static string Text(Transform card, params string[] path) => path.Aggregate(card, (t, n) => t.Find(n)).GetComponent<Text>().text;
    /// <summary>
    /// Reads the child's own activeSelf flag, so the answer does not depend on whether the card
    /// itself is currently visible.
    /// </summary>
    static bool Shown(Transform card, string child) => card.Find(child).gameObject.activeSelf;
    /// <summary>
    /// Gives the Name text of the list's active direct children in their child order, so the
    /// assertions also check the order of the listing.
    /// </summary>
    static string[] Listed(string list) => Object(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => Text(t, "Name")).ToArray();
    static bool Interactable(string name) => Object(name).GetComponent<CanvasGroup>().interactable;
    /// <summary>
    /// Null when the source has no clip assigned, which lets a test check that a sound has not been
    /// played yet.
    /// </summary>
    static string Clip(string name) => Object(name).GetComponent<AudioSource>().clip?.name;

    /// <summary>
    /// The save file holds one field per line as name, type and value separated by tabs, so tests
    /// match whole lines such as "Gold\tInt32\t100".
    /// </summary>
    string[] Saved => SaveFile.Split(Environment.NewLine);
    /// <summary>
    /// Gold is written before the shop opens, and FlagsClose is clicked first, as every test that
    /// reaches the menu does.
    /// </summary>
    void Shop(int gold) { Data.Gold = gold; Do("click FlagsClose", "click OpenShop"); }

    [Fact]
    public void ShopListsUnitsByGoldThenCost_BuysWithGold_RentPanelBuysTheEpic()
    {
        Shop(2600);
        // The first three units are owned at the start (Units begins
        // true,true,true,false,false,false), and they lead the list ahead of Vampire and Cannon.
        Assert.Equal(new[] { "Swordsman", "Archer", "Rifleman", "Vampire", "Cannon" }, Listed("UnitShopList"));
        Assert.Equal(new[] { "Dragon" }, Listed("EpicShopList"));
        Assert.Equal(new[] { "Swordsman", "Archer", "Rifleman" }, Listed("UpgradeShopList"));
        // Owned units show no Buy button.
        Assert.False(Shown(Card("UnitCard", "Archer"), "Buy"));
        Assert.Equal("500", Text(Card("UnitCard", "Cannon"), "Price"));

        // 2600 - 500 = 2100, and Cannon is stored at Units[3].
        Do("click Buy:Cannon");
        Assert.Equal(2100, Data.Gold);
        Assert.True(Data.Units[3]);
        Assert.False(Shown(Card("UnitCard", "Cannon"), "Buy"));
        // A newly bought unit joins the end of the upgrade list.
        Assert.Equal("Cannon", Listed("UpgradeShopList").Last());

        // An epic opens the rent panel instead of buying at once.
        Do("click BuyEpic:Dragon");
        Assert.Equal(new[] { "Dragon", "500", "2,000", "$0.99" }, new[] { "RentName", "RentPrice", "RentGoldPrice", "RentIAPPrice" }.Select(Text));
        // The gold price is paid in full: 2100 - 2000 = 100, and the panel closes.
        Do("click RentBuyGold");
        Assert.Equal(100, Data.Gold);
        Assert.Null(Object("RentPanel"));
        Assert.False(Shown(Card("EpicCard", "Dragon"), "BuyEpic"));
        Assert.Contains("Gold\tInt32\t100", Saved);
        // Cannon at index 3 and Dragon at index 5 are now both true.
        Assert.Contains("Units\tBoolean[]\tTrue,True,True,True,False,True", Saved);
        // Owning the Dragon does not put it in the upgrade list.
        Assert.DoesNotContain("Dragon", Listed("UpgradeShopList"));
        Data.Gold = 5000; // owned: neither the card nor its stat help leads to the rent panel
        Do("click EpicCard:Dragon", "pointer click StatHelp:Dragon");
        Assert.Null(Object("RentPanel"));
    }

    [Fact]
    public void Rule_TooLittleGoldShowsTheMessageAndSpendsNothing_TheExactPriceSuffices()
    {
        // 79 gold is one short of the Swordsman upgrade's 80, the cheapest item tried here.
        Shop(79);
        // In each case the last string is the tail of the expected message and the strings before
        // it are the commands to run; the rent-gold case runs while the panel from the epic case
        // is still open.
        foreach (string[] c in new[] {
            new[] { "click Buy:Vampire", "buy this unit." },
            new[] { "click BuyUpgrade:Swordsman", "upgrade this unit." }, new[] { "click BuySpecial:Healing", "buy this Special." },
            new[] { "click BuyEpic:Dragon", "click RentBuyGold", "buy this unit." }, new[] { "click RentGold", "rent this unit." } })
        {
            // Dismisses the previous case's message before the next purchase.
            Do("click MessageOk");
            Do(c.SkipLast(1).ToArray());
            Assert.Equal("You don't have enough money to " + c.Last(), Text("MessageText"));
        }
        // Every refused purchase leaves gold, units, upgrades and specials untouched.
        Assert.Equal(79, Data.Gold);
        Assert.Equal(new[] { true, true, true, false, false, false }, Data.Units);
        Assert.Equal(0, Data.Upgrades.Sum());
        Assert.DoesNotContain(true, Data.Specials);

        Data.Gold = 80;
        Do("click MessageOk", "click BuyUpgrade:Swordsman");
        // 80 - 80 = 0, so a balance equal to the price is enough, and Upgrades[1] rises to 1.
        Assert.Equal((0, 1), (Data.Gold, Data.Upgrades[1]));
        Data.Gold = 500; // a quarter of the Dragon's 2,000
        // Renting takes the 500, unlocks Units[5], and closes both the rent panel and the message.
        Do("click RentGold");
        Assert.Equal(0, Data.Gold);
        Assert.True(Data.Units[5]);
        Assert.Null(Object("RentPanel"));
        Assert.Null(Object("Message"));
    }

    [Fact]
    public void UpgradeCardShowsLevelBonusPriceAndStars_BuyRaisesTheSavedUpgradeUpToLevelThree()
    {
        // Three upgrades cost 150 + 300 + 600 = 1050, leaving 50 of the 1100.
        Shop(1100);
        Transform card = Card("UpgradeCard", "Archer");
        Assert.Equal(new[] { "UPGRADE 1", "Attack + 1", "150", "Damage: 4 <color=#FF00AEFF> + 1</color>" },
            new[] { Text(card, "UpgradeLevel"), Text(card, "UpgradeAmount"), Text(card, "UpgradePrice"), Text(card, "Stats", "Damage") });
        Do("click BuyUpgrade:Archer");
        Assert.Equal(new[] { "UPGRADE 2", "Attack + 1", "300", "Damage: 5 <color=#FF00AEFF> + 1</color>" },
            new[] { Text(card, "UpgradeLevel"), Text(card, "UpgradeAmount"), Text(card, "UpgradePrice"), Text(card, "Stats", "Damage") });
        // 1100 - 150 = 950; the price doubles with each level.
        Assert.Equal((950, 1), (Data.Gold, Data.Upgrades[0]));
        Assert.True(Shown(card, "Star1") && !Shown(card, "Star2"));
        Do("click BuyUpgrade:Archer");
        // Damage goes from 4 +1 to 5 +1 to 6 +2, so the third level's bonus is larger.
        Assert.Equal(new[] { "Attack + 2", "600", "Damage: 6 <color=#FF00AEFF> + 2</color>" },
            new[] { Text(card, "UpgradeAmount"), Text(card, "UpgradePrice"), Text(card, "Stats", "Damage") });
        Do("click BuyUpgrade:Archer");
        Assert.Equal((50, 3), (Data.Gold, Data.Upgrades[0]));
        Assert.Equal("Damage: 8", Text(card, "Stats", "Damage")); // 1 + 1 + 2: each level's bonus rounded up
        Assert.True(Shown(card, "Star3"));
        // At level three the buy button is hidden.
        Assert.False(Shown(card, "BuyUpgrade"));
        Assert.Contains("Upgrades\tInt32[]\t3,0,0,0,0,0", Saved);
    }

    [Fact]
    public void Rule_UpgradeBonusAndPriceForHealthAndSpeed_PercentOfTheStatRoundedUp_PriceIsPercentOfUnitGold()
    {
        // The two first upgrades cost 80 + 200 = 280, leaving 320 of the 600.
        Shop(600);
        Transform sword = Card("UpgradeCard", "Swordsman"), rifle = Card("UpgradeCard", "Rifleman");
        Assert.Equal(new[] { "Health + 3", "80", "Speed + 1", "200" },
            new[] { Text(sword, "UpgradeAmount"), Text(sword, "UpgradePrice"), Text(rifle, "UpgradeAmount"), Text(rifle, "UpgradePrice") });
        Do("click BuyUpgrade:Swordsman", "click BuyUpgrade:Rifleman");
        Assert.Equal(320, Data.Gold);
        // The Swordsman's second upgrade costs 200, and its health reads 33 after the first +3.
        Assert.Equal(new[] { "Health + 6", "200", "Health: 33 <color=#FF00AEFF> + 6</color>" },
            new[] { Text(sword, "UpgradeAmount"), Text(sword, "UpgradePrice"), Text(sword, "Stats", "Health") });
        Assert.Equal(new[] { "Speed + 1", "400", "Speed: 4 <color=#FF00AEFF> + 1</color>" },
            new[] { Text(rifle, "UpgradeAmount"), Text(rifle, "UpgradePrice"), Text(rifle, "Stats", "Speed") });
    }

    [Fact]
    public void BuySpecialSpendsGoldAndUnlocksIt()
    {
        Shop(600);
        // Barrage costs 500: 600 - 500 = 100.
        Do("click BuySpecial:Barrage");
        Assert.Equal(100, Data.Gold);
        // Barrage is Specials[0]; Healing stays locked.
        Assert.Equal(new[] { true, false }, Data.Specials);
        Assert.False(Shown(Card("SpecialCard", "Barrage"), "BuySpecial"));
        Assert.True(Shown(Card("SpecialCard", "Healing"), "BuySpecial"));
        Assert.Contains("Specials\tBoolean[]\tTrue,False", Saved);
        // The bought special can be chosen in the level's formation panel.
        Do("click ShopBack", "click Level1", "click Special:Barrage");
        Assert.Equal("Barrage", Text("CurrentSpecialName"));
    }

    [Fact]
    public void StoreListsGoldPacksWithBonusAndNoAds_UnpaidPurchasesChangeNothing()
    {
        Shop(0);
        // Each pack row joins the texts of its active children with spaces, so a pack without a
        // bonus shows only its amount and price.
        Assert.Equal(new[] { "1,000 $0.99", "2,500 2% BONUS $0.99", "6,000 6% BONUS $0.99", "15,000 12% BONUS $0.99" },
            Object("GoldPackList").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t =>
                string.Join(" ", t.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => c.GetComponent<Text>()?.text).Where(s => s != null))));
        Assert.Equal("$0.99", Text("NoAdsPrice"));

        // Three of these are store purchases, and the rest is a restore request.
        string log = Log("click GoldPack#2", "click NoAds", "click BuyEpic:Dragon", "click RentBuyIAP", "click RestorePurchases");
        // Counting the pieces from the split minus one gives the number of failures: one each for
        // the pack, no-ads and the rent purchase.
        Assert.Equal(3, log.Split("OnPurchaseFailed").Length - 1);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", log);
        Assert.Equal(0, Data.Gold);
        Assert.False(Data.NoAds || Data.Units[5]);
        Assert.NotNull(Object("NoAds"));
        // A failed rent purchase leaves the panel open.
        Assert.NotNull(Object("RentPanel"));
    }

    [Fact]
    public void Rule_PaidStoreAddsAPacksGold_SetsNoAdsAndHidesItsButton_UnlocksTheEpicAndClosesTheRentPanel()
    {
        // Set after World's constructor has reset the statics, so it holds for this test's store.
        UnityEngine.Purchasing.UnityPurchasing.Paid = true;
        Shop(0);
        Do("click GoldPack#2", "click NoAds");
        // The menu scene loads again, as after a battle: the store keeps answering the first shop.
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        // After the reload the shop opens anew, and the IAP rent purchase must finish without any
        // exception being logged.
        Assert.DoesNotContain("Exception", Log("wait 0.1", "click OpenShop", "click BuyEpic:Dragon", "click RentBuyIAP"));
        // The pack bought adds 2500 to an empty balance.
        Assert.Equal(2500, Data.Gold);
        Assert.True(Data.NoAds);
        Assert.Null(Object("NoAds"));
        Assert.True(Data.Units[5]);
        Assert.Null(Object("RentPanel"));
        Assert.False(Shown(Card("EpicCard", "Dragon"), "BuyEpic"));
        Assert.Contains("NoAds\tBoolean\tTrue", Saved);
        Assert.Contains("Units\tBoolean[]\tTrue,True,True,False,False,True", Saved);
    }

    [Fact]
    public void RewardedAdsPayWhenFinished_AdsButtonThenWaitsOutItsTimeLimit()
    {
        Shop(0);
        // The button shows the reward while it is usable.
        Assert.Equal("+250", Text("AdsReward"));
        Assert.True(Interactable("AdsButton"));
        // A finished ad pays 250 and stamps LastAd with the current time.
        Do("click AdsWatch");
        Assert.Equal(250, Data.Gold);
        Assert.InRange((DateTime.Now - Data.LastAd).TotalSeconds, 0, 5);
        Assert.False(Interactable("AdsButton"));
        // The reward text turns into a countdown under a minute, at 0:5x just after the ad.
        Assert.Matches("^0:5\\d$", Text("AdsReward"));
        // A separate ad button pays 100 more: 250 + 100 = 350.
        Do("click ShowAd");
        Assert.Equal(350, Data.Gold);
    }

    [Fact]
    public void Rule_AdTimeLimitCountsFromTheLastAd()
    {
        // 30 seconds since the last ad leaves the countdown in the 0:2x range.
        Data.LastAd = DateTime.Now.AddSeconds(-30);
        Shop(0);
        Assert.False(Interactable("AdsButton"));
        Assert.Matches("^0:2\\d$", Text("AdsReward"));
        // A watch while the time limit runs pays nothing.
        Do("click AdsWatch");
        Assert.Equal(0, Data.Gold);
        Data.LastAd = DateTime.Now.AddSeconds(-100); // the 30 s passing on the clock too
        // Game time passes along with the moved clock, after which the button is usable and shows
        // the reward again.
        Do("wait 31");
        Assert.True(Interactable("AdsButton"));
        Assert.Equal("+250", Text("AdsReward"));
    }

    [Fact]
    public void InterstitialCountSkipsNoAdsUnlessAlwaysShowAds()
    {
        Data.NoAds = true;
        Do("click FlagsClose", "click Level1", "click Slot1", "click Slot2", "click Slot3");
        for (int round = 0; round < 2; round++)
        {
            Fight(); // the rematch keeps the level grid
            // With NoAds the first battle does not raise the counter; once _alwaysShowAds is set,
            // the second does, so it equals the round.
            Assert.Equal(round, Data.InterstitialAdCounter);
            Build.Set(Assets.Setup, "_alwaysShowAds", true);
            Do("click RematchLevel", "wait 1");
        }
    }

    [Fact]
    public void AchievementsButtonPrintsTheProgressThatUnlocksAndUpgradesReport()
    {
        Data.Gold = 600;
        // The menu's achievement report depends on this login.
        Assert.True(Social.localUser.authenticated); // logged in at start
        string log = Log("click FlagsClose", "click OpenShop", "click Buy:Vampire", "click BuyUpgrade:Vampire", "click ShopBack", "click Achievements");
        // Four of six units owned after buying the Vampire gives 66.67% for all units.
        foreach (string line in new[] { "UNLOCK_ONE_UNIT_ID: 100%", "UNLOCK_10_UNITS_ID: 10%", "UNLOCK_ALL_UNITS_ID: 66.67%", "UPGRADE_A_UNIT_ID: 100%" })
            Assert.Contains("YOUR_ACHIEVEMENT_" + line, log);
    }

    [Fact]
    public void StatsCardShowsEpicColourAndOnlyNonZeroRows_HoldOverlayAndStatHelp()
    {
        Shop(0);
        Transform archer = Card("UnitCard", "Archer"), cannon = Card("UnitCard", "Cannon"), vampire = Card("UnitCard", "Vampire"), dragon = Card("EpicCard", "Dragon");
        // Rows are read straight off the card: rate, range, accuracy and cost.
        Assert.Equal(new[] { "Attack per sec: 0.83", "Range: 12", "Accuracy: 70%", "10" }, new[] { "Rate", "Range", "Accuracy", "Cost" }.Select(r => Text(archer, r)));
        // Rows whose stat is zero are hidden, and only epics show the icon.
        Assert.False(Shown(archer, "KnockbackRow") || Shown(archer, "AreaDamageRow") || Shown(archer, "LifeStealRow") || Shown(archer, "EpicIcon"));
        Assert.Equal(new[] { "Knockback: 5", "Area Damage: 10", "25%" }, new[] { Text(cannon, "KnockbackRow", "Knockback"),
            Text(cannon, "AreaDamageRow", "AreaDamage"), Text(vampire, "LifeStealRow", "LifeSteal") });
        Assert.Equal(Color.white, archer.Find("Background").GetComponent<Image>().color);
        // Epic cards take an orange background; others stay white.
        Assert.Equal(new Color(1, 0.6f, 0), dragon.Find("Background").GetComponent<Image>().color);
        Assert.True(Shown(dragon, "EpicIcon"));
        Assert.Equal("Accuracy: 60%", Text(dragon, "Accuracy")); // a float's 7 digits, as Unity prints it

        // At 0.3 s of holding the overlay is still off; after 0.6 s in total it turns on.
        Do("pointer down UnitCard:Archer", "wait 0.3");
        Assert.False(archer.Find("HoldOverlay").GetComponent<CanvasGroup>().interactable);
        Do("wait 0.3");
        Assert.True(archer.Find("HoldOverlay").GetComponent<CanvasGroup>().interactable);
        Do("pointer up UnitCard:Archer");
        Assert.False(archer.Find("HoldOverlay").GetComponent<CanvasGroup>().interactable);
        // Leaving the card before the hold completes cancels it, so the overlay stays off even 0.8
        // s after the press.
        Do("pointer down UnitCard:Archer", "wait 0.3", "pointer exit UnitCard:Archer", "wait 0.5");
        Assert.False(archer.Find("HoldOverlay").GetComponent<CanvasGroup>().interactable);

        // Holding the stat help shows the stat's info only after the same 0.6 s.
        Do("pointer down StatHelp:Dragon", "wait 0.3");
        Assert.Null(Object("StatInfo"));
        Do("wait 0.3");
        Assert.Equal(("Damage", "Harm done by each attack."), (Text("StatInfoTitle"), Text("StatInfoDescription")));
        Do("pointer exit StatHelp:Dragon");
        Assert.Null(Object("StatInfo"));
        Assert.Null(Object("RentPanel"));
        // A quick tap on an unowned epic's stat help opens the rent panel and shows no info.
        Do("pointer down StatHelp:Dragon", "pointer click StatHelp:Dragon");
        Assert.Equal("Dragon", Text("RentName"));
        Assert.Null(Object("StatInfo"));
    }

    [Fact]
    public void TutorialStepsOnATapInsideTheHighlight_HelpPagerPages()
    {
        // A tap at 500,500 leaves the first tutorial step open, while one at 100,100 moves it on
        // to the second.
        Do("mouse 500 500", "wait 0.2");
        Assert.NotNull(Object("TutorialMask1"));
        Do("mouse 100 100", "wait 0.2");
        Assert.Null(Object("TutorialMask1"));
        Assert.NotNull(Object("TutorialMask2"));
        Do("wait 0.1");
        // The second highlight settles at 960,540, and a tap there closes the step.
        Assert.Equal(new Vector3(960, 540, 0), Object("TutorialHighlight").transform.position);
        Do("mouse 960 540", "wait 0.2");
        Assert.Null(Object("TutorialMask2"));

        // Names the pager objects that are active, in this fixed order, relying on Unity's
        // conversion of a GameObject to bool.
        string[] Pager() => new[] { "HelpPage1", "HelpPage2", "HelpPage3", "HelpPrevious", "HelpNext", "HelpClose" }.Where(n => Object(n)).ToArray();
        Do("click FlagsClose", "click Help");
        // The first page has no Previous button, and the last shows Close in place of Next.
        Assert.Equal(new[] { "HelpPage1", "HelpNext" }, Pager());
        Do("click HelpNext");
        Assert.Equal(new[] { "HelpPage2", "HelpPrevious", "HelpNext" }, Pager());
        Do("click HelpNext");
        Assert.Equal(new[] { "HelpPage3", "HelpPrevious", "HelpClose" }, Pager());
        Do("click HelpPrevious");
        Assert.Equal(new[] { "HelpPage2", "HelpPrevious", "HelpNext" }, Pager());
    }

    [Fact]
    public void MenuSoundsTypedTextRestingSfxAndBattleAudio()
    {
        Object("SfxTest").GetComponent<AudioSource>().clip = null; // played by the first run's SetSfx
        // A slide straight after opening plays nothing; after a second's rest the next slide plays
        // the Test clip.
        Do("click FlagsClose", "click OpenSettings", "slide Sfx 0.5");
        Assert.Null(Clip("SfxTest"));
        Do("wait 1", "slide Sfx 0.6");
        Assert.Equal("Test", Clip("SfxTest"));
        // Menu actions change the menu's clip: UI for buttons, Page for help, Purchase for a buy.
        Assert.Equal("UI", Clip("MainMenu"));
        Do("click SettingsBack", "click Help");
        Assert.Equal("Page", Clip("MainMenu"));
        Data.Gold = 300;
        Do("click HelpClose", "click OpenShop", "click Buy:Vampire");
        Assert.Equal("Purchase", Clip("MainMenu"));

        Do("click ShopBack", "click Level1");
        string typed = Text("EnemyNames");
        // Right after entering the level the enemy names are only partly typed, a prefix shorter
        // than the full 22 characters.
        Assert.True(typed.Length > 0 && "2 Swordsmen, 3 Archers".StartsWith(typed) && typed.Length < 22);
        Do("wait 1.5"); // a character a frame at most
        Assert.Equal("2 Swordsmen, 3 Archers", Text("EnemyNames"));
        // The typing sound is still playing.
        Assert.True(Object("EnemyNames").GetComponent<AudioSource>().isPlaying);
        // Placing a unit in a slot plays the slot sound.
        Do("toggle Unit:Archer on", "click Slot1");
        Assert.Equal("UnitSlot", Clip("MainMenu"));

        Fight();
        // A battle plays one of the two songs and ends with the win or lose clip on Channel0.
        Assert.Contains(Clip("Audio"), new[] { "Battle Song 1", "Battle Song 2" });
        Assert.True(Object("Audio").GetComponent<AudioSource>().isPlaying);
        Assert.Contains(Clip("Channel0"), new[] { "Win", "Lose" });
    }
}

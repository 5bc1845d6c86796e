// The MainMenu scene. Names for the commands (see Commands.cs for NAME:LABEL and NAME#N):
// Home panel, the level map (open at start): Level1..Level3 (LevelButton.Press, then the formation
//   panel), PlayCustom, OpenShop, OpenSettings, CurrentFlag (opens FlagsPanel), Achievements, Help.
// FlagsPanel popup (opened on the first run): Flag#N (the N-th flag), FlagsClose.
// HelpPager: HelpNext, HelpPrevious, HelpClose. Tutorial (first run): taps "mouse 100 100" (FlagsClose),
//   then "mouse 960 540" (Level1).
// LevelFormationPanel: Slot1..Slot9 (grid index N-1), toggles CatMedieval, CatModern, CatCreatures,
//   CatEpic, Unit:UNITNAME; Special:SPECIALNAME (equip), StartBattle, ClearPlayer, Zoom0..Zoom4,
//   FormationBack, FormationHome. Texts CostText, EnemyNames, LevelName, CurrentSpecialName.
// CustomMatchPanel: SlotA1..SlotA9 (player), SlotB1..SlotB9 (opponent), toggles CustomCatMedieval..
//   CustomCatEpic, CustomUnit:UNITNAME; SceneDesert, SceneIsland, SceneRiver, SceneSnow, SceneWoods,
//   SceneRandom, StartCustomBattle, Clear, ClearA, ClearB, ZoomA0..4, ZoomB0..4, CustomBack.
//   Texts TeamACost, TeamBCost, CustomScene.
// ShopPanel: Buy:UNITNAME, BuyEpic:UNITNAME (rent options), BuyUpgrade:UNITNAME,
//   BuySpecial:SPECIALNAME, GoldPack#N, NoAds, ShowAd, RestorePurchases, AdsWatch (AdsButton), ShopBack.
//   Unit cards (UnitCard, EpicCard, Unit, CustomUnit) take pointer down/up/exit; StatHelp:UNITNAME
//   (pointer down, wait 0.5: StatInfo; a quick pointer click taps the button above it).
// RentPanel popup: RentBuyGold, RentGold, RentBuyIAP, RentClose. Message popup: MessageOk.
// SettingsPanel: sliders Music, Sfx; Resolution0..Resolution2; SettingsBack.
// Always shown: Gold, FPS.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MenuScene
{
    const PanelButton.buttonFuntion Back = PanelButton.buttonFuntion.BackPanel;

    public static void Register()
    {
        SceneManager.Register("MainMenu", Create);
    }

    static void Create()
    {
        // Start runs in creation order: SaveManager loads the save before anyone reads it.
        SaveManager save = Build.Go("SaveManager").AddComponent<SaveManager>();
        Build.Set(Build.Go("SocialManager").AddComponent<SocialManager>(), "_database", Assets.Database);
        // Before MainMenu: the kept formations are taken over before a level is pressed.
        GridFormation player = Formation("PlayerFormation", BattleGrid.teamside.Player), enemy = Formation("EnemyFormation", BattleGrid.teamside.Enemy);
        GameObject root = Build.UI("MainMenu");
        Transform r = root.transform;
        root.AddComponent<AudioSource>();
        MainMenu menu = root.AddComponent<MainMenu>();
        GridUI grid = Build.Go("GridUI").AddComponent<GridUI>();
        Sprite empty = Build.Sprite("EmptySlot");
        UIPanel home = Panel("HomePanel", r, true), formation = Panel("LevelFormationPanel", r),
            custom = Panel("CustomMatchPanel", r), shopPanel = Panel("ShopPanel", r), settings = Panel("SettingsPanel", r);

        // Home: the level map. LevelButton.Setup runs in MainMenu.Start and needs its buttons live,
        // and MainMenu.Awake hides every panel but the default one.
        Transform h = home.transform, map = Build.UI("LevelMap", h).transform;
        map.gameObject.AddComponent<ScrollRect>();
        map.gameObject.AddComponent<AutoScroll>();
        LevelButton[] levels = new LevelButton[3];
        for (int i = 0; i < levels.Length; i++)
        {
            string n = "Level" + (i + 1);
            Button b = Build.Button(n, map);
            Build.Text(n + "Number", b.transform);
            levels[i] = b.gameObject.AddComponent<LevelButton>();
            Build.Set(levels[i], "_beatenIndicator", Build.Image(n + "Beaten", b.transform).gameObject);
            Build.Set(levels[i], "_lockIcon", Build.Image(n + "Lock", b.transform).gameObject);
            b.onClick.AddListener(levels[i].Press);
            Nav(b, formation);
        }
        Place(levels[0].transform, 960, 540, 200, 100);
        Nav(Build.Button("PlayCustom", h, () => grid.SetupCustom(true)), custom);
        Nav(Build.Button("OpenShop", h), shopPanel);
        Nav(Build.Button("OpenSettings", h), settings);
        GameObject flags = Build.UI("FlagsPanel", r, false);
        Button currentFlag = Build.Button("CurrentFlag", h, () => flags.SetActive(true));
        AchievementsButton achievements = Build.Button("Achievements", h).gameObject.AddComponent<AchievementsButton>();
        achievements.GetComponent<Button>().onClick.AddListener(achievements.ShowAchievements);

        Button flag = Build.Button("Flag", Build.UI("FlagList", flags.transform).transform);
        FlagButton flagButton = flag.gameObject.AddComponent<FlagButton>();
        flag.onClick.AddListener(flagButton.Press);
        Button flagsClose = Build.Button("FlagsClose", flags.transform, () => flags.SetActive(false));
        Place(flagsClose.transform, 100, 100, 160, 60);

        GameObject help = Build.UI("HelpPager", r, false);
        Pager pager = help.AddComponent<Pager>();
        string[] pages = { "Place your army on the grid.", "Beat a level to open the next one.", "Spend your gold in the shop." };
        Build.Set(pager, "_pages", pages.Select((text, i) => Build.Text("HelpPage" + (i + 1), help.transform, text).gameObject).ToArray());
        Build.Set(pager, "_nextButton", Build.Button("HelpNext", help.transform, pager.Next).gameObject);
        Build.Set(pager, "_previousButton", Build.Button("HelpPrevious", help.transform, pager.Previous).gameObject);
        Build.Set(pager, "_closeButton", Build.Button("HelpClose", help.transform, () => help.SetActive(false)).gameObject);
        Button helpButton = Build.Button("Help", h, () => help.SetActive(true));
        UIEvent helpSound = Build.Set(helpButton.gameObject.AddComponent<UIEvent>(), "_audio", Build.Clip("Page"));
        helpButton.onClick.AddListener(helpSound.PlayAudio);

        // Level formation: the player's grid, the unit list by category, specials, the enemy's names.
        Transform f = formation.transform;
        Categories(formation, "Cat", grid);
        GameObject playerGrid = Build.UI("PlayerGrid", f);
        GridSlotButton[] slots = Slots("Slot", playerGrid.transform, empty, false);
        GridUIUnitButton unit = UnitTemplate("Unit", f);
        Button special = Build.Button("Special", Build.UI("SpecialList", f).transform);
        SpecialShopButton equip = SpecialItem(special.gameObject, "");
        special.onClick.AddListener(equip.Equip);
        Build.Set(equip, "_currentSpecialIndicator", SpecialItem(Build.UI("CurrentSpecial", f), "CurrentSpecial"));
        Slider cost = Build.Slider("CostSlider", f);
        Text costText = Build.Text("CostText", f), levelName = Build.Text("LevelName", f), enemyNames = Build.Text("EnemyNames", f);
        enemyNames.gameObject.AddComponent<AudioSource>().clip = Build.Clip("Type");
        TypedText typed = Build.Set(enemyNames.gameObject.AddComponent<TypedText>(), "_delayPerWords", 0.01f);
        Build.Button("StartBattle", f, grid.StartBattle);
        Build.Button("ClearPlayer", f, grid.ClearPlayer);
        Nav(Build.Button("FormationBack", f), null, Back);
        Nav(Build.Button("FormationHome", f), null, PanelButton.buttonFuntion.HomePanel);

        // Custom match: both sides, the scene choice.
        Transform c = custom.transform;
        Categories(custom, "CustomCat", grid).isCustom = true;
        GameObject gridA = Build.UI("GridA", c), gridB = Build.UI("GridB", c);
        GridSlotButton[] slotsA = Slots("SlotA", gridA.transform, empty, false), slotsB = Slots("SlotB", gridB.transform, empty, true);
        GridUIUnitButton customUnit = UnitTemplate("CustomUnit", c);
        Slider teamA = Build.Slider("TeamASlider", c), teamB = Build.Slider("TeamBSlider", c);
        Text teamAText = Build.Text("TeamACost", c), teamBText = Build.Text("TeamBCost", c), sceneText = Build.Text("CustomScene", c, "Desert");
        foreach (string scene in Enum.GetNames(typeof(LevelData.sceneNames)).Append("Random"))
            Build.Button("Scene" + scene, c, () => grid.SetSceneCustom(scene));
        Build.Button("StartCustomBattle", c, grid.StartCustomBattle);
        Build.Button("Clear", c, grid.Clear);
        Build.Button("ClearA", c, grid.ClearA);
        Build.Button("ClearB", c, grid.ClearB);
        for (int k = 0; k < 5; k++)
        {
            int zoom = k;
            Build.Button("Zoom" + k, f, () => grid.ZoomGrid(zoom));
            Build.Button("ZoomA" + k, c, () => grid.ZoomCustomGridA(zoom));
            Build.Button("ZoomB" + k, c, () => grid.ZoomCustomGridB(zoom));
        }
        Nav(Build.Button("CustomBack", c), null, Back);

        // Shop: lives on its panel, so Shop.Start fills it on the first visit, with the cards live
        // (UpgradeShopButton.Setup looks its StatsDisplayer up among live children).
        Transform s = shopPanel.transform;
        Shop shop = shopPanel.gameObject.AddComponent<Shop>();
        Button pack = Build.Button("GoldPack", Build.UI("GoldPackList", s).transform);
        IAPButton packButton = Build.Set(pack.gameObject.AddComponent<IAPButton>(), "_icon", pack.image);
        Build.Set(packButton, "_gold", Build.Text("PackGold", pack.transform));
        Build.Set(packButton, "_bonus", Build.Text("PackBonus", pack.transform));
        Build.Set(packButton, "_price", Build.Text("PackPrice", pack.transform));
        pack.onClick.AddListener(packButton.Buy);
        Button noAds = Build.Button("NoAds", s);
        IAPButton noAdsButton = Build.Set(noAds.gameObject.AddComponent<IAPButton>(), "_icon", noAds.image);
        Build.Set(noAdsButton, "_price", Build.Text("NoAdsPrice", noAds.transform));
        noAds.onClick.AddListener(noAdsButton.BuyStringId);
        GameObject specialCard = Build.UI("SpecialCard", Build.UI("SpecialShopList", s).transform);
        SpecialShopButton specialShop = SpecialItem(specialCard, "");
        Build.Set(specialShop, "_description", Build.Text("Description", specialCard.transform));
        Build.Set(specialShop, "_price", Build.Text("Price", specialCard.transform));
        Build.Set(specialShop, "_buyButton", Build.Button("BuySpecial", specialCard.transform, specialShop.Buy));
        Build.Set(shop, "_buyUnitTemplate", UnitCard("UnitCard", Build.UI("UnitShopList", s).transform, false));
        Build.Set(shop, "_buyEpicUnitTemplate", UnitCard("EpicCard", Build.UI("EpicShopList", s).transform, true));
        Build.Set(shop, "_upgradeTemplate", UpgradeCard(Build.UI("UpgradeShopList", s).transform));
        Build.Set(shop, "_specialTemplate", specialShop);
        Build.Set(shop, "_iapButtonTemplate", packButton);
        Build.Set(shop, "_noAdsButtons", new[] { noAdsButton });
        Build.Set(shop, "_adsGoldReward", 100);
        Build.Button("ShowAd", s, shop.ShowAd);
        Build.Button("RestorePurchases", s, shop.RestorePurchases);
        GameObject ads = Build.UI("AdsButton", s);
        ads.AddComponent<CanvasGroup>();
        AdsButton adsButton = Build.Set(ads.AddComponent<AdsButton>(), "_reward", 250);
        Build.Set(adsButton, "_rewardText", Build.Text("AdsReward", ads.transform));
        Build.Button("AdsWatch", ads.transform, adsButton.ShowAd);
        Nav(Build.Button("ShopBack", s), null, Back);

        // Settings: a popup panel.
        Transform st = settings.transform;
        settings.gameObject.AddComponent<PopupControl>();
        // Where a fresh mixer stands: sliders at 1, texts 100.
        Slider music = Build.Slider("Music", st, save.SetMusic, 0, 1, 1), sfx = Build.Slider("Sfx", st, save.SetSfx, 0, 1, 1);
        Build.Text("MusicSliderText", music.transform).gameObject.AddComponent<SliderText>();
        Text musicText = Build.Text("MusicValue", st, "100"), sfxText = Build.Text("SfxValue", st, "100");
        for (int k = 0; k < 3; k++)
        {
            int mode = k;
            Build.Button("Resolution" + k, st, () => menu.SetResolution(mode));
        }
        Nav(Build.Button("SettingsBack", st), null, Back);
        GameObject sfxTest = Build.Go("SfxTest", save.transform);
        sfxTest.AddComponent<AudioSource>();
        RandomSfx sfxPlayer = Build.Set(sfxTest.AddComponent<RandomSfx>(), "_effects", new[] { Build.Clip("Test") });

        // Popups and always-shown parts.
        GameObject rentPanel = Build.UI("RentPanel", r, false);
        Transform rp = rentPanel.transform;
        RentPanel rent = rentPanel.AddComponent<RentPanel>();
        Build.Set(rent, "_name", Build.Text("RentName", rp));
        Build.Set(rent, "_description", Build.Text("RentDescription", rp));
        Build.Set(rent, "_icon", Build.Image("RentIcon", rp));
        Build.Set(rent, "_iapPrice", Build.Text("RentIAPPrice", rp));
        Build.Set(rent, "_rentPrice", Build.Text("RentPrice", rp));
        Build.Set(rent, "_goldPrice", Build.Text("RentGoldPrice", rp));
        Build.Button("RentBuyGold", rp, rent.BuyGold);
        Build.Button("RentGold", rp, rent.RentGold);
        Build.Button("RentBuyIAP", rp, rent.BuyIAP);
        Build.Button("RentClose", rp, () => rentPanel.SetActive(false));
        GameObject message = Build.UI("Message", r);
        Text messageText = Build.Text("MessageText", message.transform);
        Build.Button("MessageOk", message.transform, () => message.SetActive(false));
        GameObject infoObject = Build.UI("StatInfo", r);
        StatInfo info = Build.Set(infoObject.AddComponent<StatInfo>(), "_title", Build.Text("StatInfoTitle", infoObject.transform));
        Build.Set(info, "_description", Build.Text("StatInfoDescription", infoObject.transform));
        Build.Set(info, "_icon", Build.Image("StatInfoIcon", infoObject.transform));
        GameObject gold = Build.UI("GoldDisplay", r);
        Type elementType = typeof(DataDisplayer).GetNestedType("Element", BindingFlags.NonPublic);
        Array elements = Array.CreateInstance(elementType, 1);
        object element = Build.Set(Activator.CreateInstance(elementType, true), "_data", SaveManager.DataSet.Gold);
        elements.SetValue(Build.Set(element, "_text", Build.Text("Gold", gold.transform, "0")), 0);
        Build.Set(gold.AddComponent<DataDisplayer>(), "_elements", elements);
        Text fps = Build.Text("FPS", r);
        Build.Set(Build.Set(fps.gameObject.AddComponent<FPSCounter>(), "_text", fps), "_colors", new Gradient());
        Build.UI("IOSOnly", r).AddComponent<DestroyIfNotIOS>();
        GameObject tutorial = Build.UI("Tutorial", r, false);
        TutorialButton tap = Build.UI("TutorialButton", Build.UI("TutorialHighlight", tutorial.transform).transform).AddComponent<TutorialButton>();
        Mask("TutorialMask1", tutorial.transform, flagsClose, tap, Mask("TutorialMask2", tutorial.transform, levels[0], tap, null, false), true);

        Build.Wire(save, "_gameSetup", Assets.Setup, "_musicSlider", music, "_musicText", musicText, "_sfxSlider", sfx,
            "_sfxText", sfxText, "_sfxTest", sfxPlayer);
        Build.Wire(menu, "_levelsModePanel", home, "_customMatchPanel", custom, "_levelFormationPanel", formation,
            "_currentFlag", currentFlag, "_flagTemplate", flagButton, "_rentPanel", rent,
            "_unlockedLevelIcon", Build.Sprite("LevelBeaten"), "_nextLevelIcon", Build.Sprite("LevelNext"),
            "_lockedLevelIcon", Build.Sprite("LevelLocked"), "_levelButtons", levels, "_enemyNames", typed,
            "_levelNameTexts", new[] { levelName }, "_messageContainer", message, "_messageText", messageText,
            "_UISound", Build.Clip("UI"), "_unitSlotSound", Build.Clip("UnitSlot"), "_purchaseSound", Build.Clip("Purchase"),
            "_showOnFirstTime", new[] { tutorial }, "_database", Assets.Database, "_setup", Assets.Setup,
            "_debugMenu", Assets.DebugMenu, "_statInfoPopup", info);
        Build.Wire(grid, "_playerFormation", player,
            "_enemyFormation", enemy, "_emptySlot", empty,
            "_animator", playerGrid.AddComponent<Animator>(), "_gridIcons", slots, "_unitButtonTemplate", unit,
            "_specialButtonTemplate", equip, "_costSlider", cost, "_costText", costText,
            "_teamAAnimator", gridA.AddComponent<Animator>(), "_teamBAnimator", gridB.AddComponent<Animator>(),
            "_gridIconsA", slotsA, "_gridIconsB", slotsB, "_customUnitButtonTemplate", customUnit,
            "_teamACostSlider", teamA, "_teamACostText", teamAText, "_teamBCostSlider", teamB, "_teamBCostText", teamBText,
            "_customSceneText", sceneText, "_gridWarning", Build.UI("GridWarning", r).AddComponent<Animator>());
    }

    static UIPanel Panel(string name, Transform parent, bool home = false)
    {
        return Build.Set(Build.UI(name, parent, home).AddComponent<UIPanel>(), "_openByDefault", home);
    }

    static Button Nav(Button button, UIPanel to, PanelButton.buttonFuntion function = PanelButton.buttonFuntion.OpenPanel)
    {
        PanelButton nav = Build.Set(button.gameObject.AddComponent<PanelButton>(), "_panelToOpen", to);
        Build.Set(nav, "_buttonFunction", function);
        button.onClick.AddListener(nav.Press);
        return button;
    }

    static void Place(Transform t, float x, float y, float width, float height)
    {
        ((RectTransform)t).sizeDelta = new Vector2(width, height);
        t.position = new Vector3(x, y, 0);
    }

    static GridFormation Formation(string name, BattleGrid.teamside team)
    {
        GridFormation formation = Build.Go(name).AddComponent<GridFormation>();
        formation.Slots = new GridSlot[9];
        formation.Team = team;
        return formation;
    }

    static MatchMenuPanel Categories(UIPanel panel, string prefix, GridUI grid)
    {
        MatchMenuPanel match = panel.gameObject.AddComponent<MatchMenuPanel>();
        match.gridUI = grid;
        match.toggleGroup = Build.UI(prefix + "Group", panel.transform).AddComponent<ToggleGroup>();
        foreach (GridSlot.category category in Enum.GetValues(typeof(GridSlot.category)))
        {
            Toggle toggle = Build.Toggle(prefix + category, match.toggleGroup.transform, null, match.toggleGroup);
            CategorySwitch change = toggle.gameObject.AddComponent<CategorySwitch>();
            change.category = category;
            toggle.onValueChanged.AddListener(change.OnToggleChange);
            if (!match.toggle) match.toggle = toggle;
        }
        return match;
    }

    static GridSlotButton[] Slots(string prefix, Transform parent, Sprite empty, bool opponent)
    {
        GridSlotButton[] slots = new GridSlotButton[9];
        for (int i = 0; i < slots.Length; i++)
        {
            Button b = Build.Button(prefix + (i + 1), parent);
            b.image.sprite = empty;
            GridSlotButton slot = slots[i] = Build.Set(b.gameObject.AddComponent<GridSlotButton>(), "_icon", b.image);
            b.onClick.AddListener(opponent ? (UnityAction)slot.SetOpponent : slot.Set);
        }
        return slots;
    }

    // Templates the game clones: listeners are method groups, so each copy calls its own component.
    static GridUIUnitButton UnitTemplate(string name, Transform parent)
    {
        ToggleGroup group = Build.UI(name + "List", parent).AddComponent<ToggleGroup>();
        Toggle toggle = Build.Toggle(name, group.transform, null, group);
        GridUIUnitButton unit = toggle.gameObject.AddComponent<GridUIUnitButton>();
        unit.toggle = toggle;
        toggle.onValueChanged.AddListener(unit.OnToggleChanged);
        return Build.Set(unit, "_stats", Card(toggle.gameObject));
    }

    static ShopButton UnitCard(string name, Transform list, bool epic)
    {
        // An epic card's buy button leads to the rent panel and holds the stat help, whose tap it takes.
        GameObject card = Build.UI(name, list);
        ShopButton shop = card.AddComponent<ShopButton>();
        Button buy = Build.Button(epic ? "BuyEpic" : "Buy", card.transform, epic ? (UnityAction)shop.Options : shop.Buy);
        Build.Set(shop, "_stats", Card(card, epic ? buy.transform : card.transform));
        Build.Set(shop, "_name", card.transform.Find("Name").GetComponent<Text>());
        Build.Set(shop, "_icon", card.transform.Find("Icon").GetComponent<Image>());
        Build.Set(shop, "_price", Build.Text("Price", card.transform));
        Build.Set(shop, "_buyButton", buy);
        return shop;
    }

    static UpgradeShopButton UpgradeCard(Transform list)
    {
        Transform t = Build.UI("UpgradeCard", list).transform;
        UpgradeShopButton upgrade = t.gameObject.AddComponent<UpgradeShopButton>();
        Build.Wire(upgrade, "_icon", Build.Image("Icon", t), "_name", Build.Text("Name", t), "_upgradeLevelText", Build.Text("UpgradeLevel", t),
            "_upgradeAmountText", Build.Text("UpgradeAmount", t), "_upgradePriceText", Build.Text("UpgradePrice", t),
            "_upgradeStars", new[] { Build.UI("Star1", t, false), Build.UI("Star2", t, false), Build.UI("Star3", t, false) },
            "_buyButton", Build.Button("BuyUpgrade", t, upgrade.Buy));
        Card(Build.UI("Stats", t));
        return upgrade;
    }

    static SpecialShopButton SpecialItem(GameObject item, string prefix)
    {
        SpecialShopButton special = Build.Set(item.AddComponent<SpecialShopButton>(), "_icon", Build.Image(prefix + "Icon", item.transform));
        return Build.Set(special, "_name", Build.Text(prefix + "Name", item.transform));
    }

    // A unit's stats card: every row (the three optional ones inside rows that hide), the hold
    // overlay, and a StatHelp for the first stat (under help when given).
    static StatsDisplayer Card(GameObject card, Transform help = null)
    {
        Transform t = card.transform;
        StatsDisplayer stats = card.AddComponent<StatsDisplayer>();
        Build.Wire(stats, "_name", Build.Text("Name", t), "_icon", Build.Image("Icon", t), "_epicIcon", Build.Image("EpicIcon", t),
            "_colorableBackground", Build.Image("Background", t), "_epicColor", new Color(1, 0.6f, 0),
            "_holdToActivate", Build.UI("HoldOverlay", t).AddComponent<CanvasGroup>());
        foreach (string row in new[] { "Speed", "Damage", "Rate", "Health", "Range", "Accuracy", "Cost" })
            Build.Set(stats, "_" + row.ToLower(), Build.Text(row, t));
        foreach (string row in new[] { "Knockback", "AreaDamage", "LifeSteal" })
            Build.Set(stats, "_" + char.ToLower(row[0]) + row.Substring(1), Build.Text(row, Build.UI(row + "Row", t).transform));
        Build.Set(Build.UI("StatHelp", help ?? t).AddComponent<StatHelp>(), "_stat", 0);
        return stats;
    }

    static TutorialMask Mask(string name, Transform parent, Component element, TutorialButton button, TutorialMask next, bool active)
    {
        TutorialMask mask = Build.UI(name, parent, active).AddComponent<TutorialMask>();
        mask.Element = (RectTransform)element.transform;
        mask.MaskButton = button;
        mask.Next = next;
        return mask;
    }
}

/*
 * Exercises the formation grids and the match flow around them: listing units by category, placing
 * units under cost and count limits, clearing and zooming the grids, and starting level or custom
 * matches. It also covers the loading screen and the menu paths offered after a battle, along with
 * the gold each kind of match pays. Reads go through GridUI.Instance and GameDatabase.Match, which
 * persist between the menu and battle scenes. Some private database fields are read by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests : World
{
    static GridUI G { get { return GridUI.Instance; } }
    static GridSlot[] Units { get { return Assets.Database.Units; } }
    static string Active { get { return SceneManager.GetActiveScene().name; } }
    /// <summary>
    /// Returns only the active children of a list, so units hidden by the category filter are left
    /// out.
    /// </summary>
    static string[] Listed(string list) { return Object(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<GridUIUnitButton>().Unit.Name).ToArray(); }
    /// <summary>
    /// Shows each empty slot as "-", which lets a whole formation be compared as one array.
    /// </summary>
    static string[] Names(GridFormation f) { return f.Slots.Select(s => s ? s.Name : "-").ToArray(); }
    static Sprite Icon(string slot) { return Object(slot).GetComponent<Image>().sprite; }
    static Animator Anim(string name) { return Object(name).GetComponent<Animator>(); }
    /// <summary>
    /// Reads a private instance field of the GameDatabase by reflection, such as the loading hints
    /// and images.
    /// </summary>
    static T Asset<T>(string field) { return (T)typeof(GameDatabase).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assets.Database); }
    /// <summary>
    /// The toggle selects the unit, and each following slot click places that unit.
    /// </summary>
    void Place(string unit, params string[] slots) { Do("toggle " + unit + " on"); foreach (string s in slots) Do("click " + s); }

    [Fact]
    public void ArmyGrid_ListsSortedUnitsPlacesShowsCostClearsAndZooms()
    {
        Do("click FlagsClose", "click Level1");
        // Level 1 lists Swordsman before Archer, and Archer starts selected.
        Assert.Equal(new[] { "Swordsman", "Archer" }, Listed("UnitList"));
        Assert.Equal("Archer", G.SelectedUnit.Name);
        Do("toggle CatModern on");
        // Only Rifleman appears while unit 3 is locked. Once it is unlocked and the category is
        // re-toggled, Cannon joins the list.
        Assert.Equal(new[] { "Rifleman" }, Listed("UnitList"));
        Data.Units[3] = true;
        Do("toggle CatMedieval on", "toggle CatModern on", "toggle Unit:Cannon on");
        Assert.Equal(new[] { "Rifleman", "Cannon" }, Listed("UnitList"));
        Assert.Same(Units[3], G.SelectedUnit);
        Do("click Slot5");
        Assert.Same(Units[3], G.PlayerFormation.Slots[4]);
        Assert.Same(Units[3].Icon, Icon("Slot5"));
        // A 30-cost cannon against a limit of 50 shows "30/50", and the slider reads 30/50 = 0.6.
        Assert.Equal("30/50", Text("CostText"));
        Assert.Equal(0.6f, Object("CostSlider").GetComponent<Slider>().value, 3);
        // Clicking an occupied slot again removes the unit and restores the empty-slot icon.
        Do("click Slot5");
        Assert.Null(G.PlayerFormation.Slots[4]);
        Assert.Same(G.EmptySlot, Icon("Slot5"));
        Assert.Equal("0/50", Text("CostText"));
        Place("Unit:Rifleman", "Slot1", "Slot2");
        Do("click ClearPlayer");
        Assert.All(G.PlayerFormation.Slots, Assert.Null);
        Assert.Same(G.EmptySlot, Icon("Slot1"));
        // Clearing the player grid leaves the enemy grid intact, with its total cost still 46.
        Assert.Equal(46, G.EnemyFormation.TotalCost);
        Assert.Equal("0/50", Text("CostText"));
        // Zoom1 and Zoom4 set opposite corner flags and clear the other one. Zoom0 clears them
        // all.
        Do("click Zoom1");
        Assert.True(Anim("PlayerGrid").GetBool("ZoomLeftUp"));
        Do("click Zoom4");
        Assert.False(Anim("PlayerGrid").GetBool("ZoomLeftUp"));
        Assert.True(Anim("PlayerGrid").GetBool("ZoomRightBottom"));
        Do("click Zoom0");
        Assert.False(Anim("PlayerGrid").GetBool("ZoomRightBottom"));
        Do("click FormationHome", "click PlayCustom", "click ZoomA2", "click ZoomB3");
        Assert.True(Anim("GridA").GetBool("ZoomRightUp"));
        Assert.True(Anim("GridB").GetBool("ZoomLeftBottom"));
        Assert.False(Anim("GridB").GetBool("ZoomRightUp"));
        // Custom grids: each clear empties its own side only.
        Place("CustomUnit:Archer", "SlotA1", "SlotB2");
        Do("click ClearA");
        Assert.Null(G.PlayerFormation.Slots[0]);
        Assert.Same(G.EmptySlot, Icon("SlotA1"));
        Assert.Same(Units[0], G.EnemyFormation.Slots[1]);
        Assert.Equal("10", Text("TeamBCost"));
        // The archer placed back in A1 costs 10, which shows up in TeamACost after side B is
        // cleared.
        Do("click SlotA1", "click ClearB");
        Assert.Null(G.EnemyFormation.Slots[1]);
        Assert.Same(G.EmptySlot, Icon("SlotB2"));
        Assert.Same(Units[0], G.PlayerFormation.Slots[0]);
        Assert.Equal("10", Text("TeamACost"));
        Do("click SlotB1", "click Clear");
        Assert.Equal(0, G.PlayerFormation.TotalCost + G.EnemyFormation.TotalCost);
        Assert.Same(G.EmptySlot, Icon("SlotA1"));
        Assert.Same(G.EmptySlot, Icon("SlotB1"));
        Assert.Equal("0", Text("TeamACost"));
    }

    [Fact]
    public void ArmyGrid_RefusesPastCostLimitAndMaxAllowedOnBothSides()
    {
        Data.Units[3] = true;
        Do("click FlagsClose", "click Level1");
        Do("toggle CatModern on");
        // The second cannon would bring the cost to 60, above 50, so it is refused and slot 2
        // stays empty.
        Place("Unit:Cannon", "Slot1", "Slot2");
        Assert.Null(G.PlayerFormation.Slots[1]);
        Assert.Same(G.EmptySlot, Icon("Slot2"));
        Assert.Equal("30/50", Text("CostText"));
        // A rifleman fits (30 + 15 = 45), but a second one would reach 60 and is refused.
        Place("Unit:Rifleman", "Slot2", "Slot3");
        Assert.Equal("45/50", Text("CostText"));
        Assert.Null(G.PlayerFormation.Slots[2]);
        Do("click FormationHome", "click PlayCustom", "toggle CustomCatModern on");
        // Custom matches ignore the cost limit, yet each side still takes only two cannons, so the
        // third slot on each side stays empty.
        Place("CustomUnit:Cannon", "SlotA1", "SlotA2", "SlotA3", "SlotB1", "SlotB2", "SlotB3");
        Assert.Equal(new[] { "Cannon", "Cannon", "-" }, Names(G.PlayerFormation).Take(3));
        Assert.Equal(new[] { "Cannon", "Cannon", "-" }, Names(G.EnemyFormation).Take(3));
        Assert.Same(G.EmptySlot, Icon("SlotA3"));
        Assert.Equal("60", Text("TeamBCost"));
    }

    [Fact]
    public void CustomMatch_SetsUpBothSidesPicksSceneAndStarts()
    {
        Do("click FlagsClose", "click PlayCustom");
        // A custom match has level -1 and a cost limit of 100000.
        Assert.Equal(-1, GameDatabase.Match.Level);
        Assert.Equal(100000, GameDatabase.Match.CostLimit);
        Assert.Equal("Archer", G.SelectedUnit.Name);
        Do("toggle CustomCatModern on");
        Assert.Equal(new[] { "Rifleman", "Cannon" }, Listed("CustomUnitList"));
        Do("toggle CustomCatEpic on");
        Assert.Empty(Listed("CustomUnitList"));
        // Toggling the category leaves Archer selected, so A1 and A2 receive archers.
        Place("CustomCatMedieval", "SlotA1", "SlotA2");
        Place("CustomUnit:Swordsman", "SlotB4");
        Assert.Equal(new[] { "Archer", "Archer" }, Names(G.PlayerFormation).Take(2));
        Assert.Equal("Swordsman", G.EnemyFormation.Slots[3].Name);
        Assert.Same(Units[1].Icon, Icon("SlotB4"));
        Assert.Equal("20", Text("TeamACost"));
        Assert.Equal("8", Text("TeamBCost"));
        // The slider shows side A's share of the combined cost: 20 / (20 + 8).
        Assert.Equal(20f / 28, Object("TeamASlider").GetComponent<Slider>().value, 3);
        Do("click SceneRandom");
        // The random pick must be one of the scene names and is written straight into the match
        // settings.
        Assert.Contains(Text("CustomScene"), Enum.GetNames(typeof(LevelData.sceneNames)));
        Assert.Equal(Text("CustomScene"), GameDatabase.Match.Scene);
        Do("click SceneSnow", "click StartCustomBattle");
        Assert.Equal("Snow", GameDatabase.Match.Scene);
        // Starting goes through the LoadingScreen scene first. The chosen scene is active after
        // three seconds with both sides spawned.
        Assert.Equal("LoadingScreen", Active);
        Assert.Contains(G.EnemyFormation.Flag, Assets.Database.Flags);
        Do("wait 3");
        Assert.Equal("Snow", Active);
        Assert.Equal(2, Manager.Instance.Allies.Count);
        Assert.Single(Manager.Instance.Enemies);
    }

    [Fact]
    public void StartBattle_RefusesAnEmptySideThenKeepsFlaggedFormationsAndLoads()
    {
        // Flag#3 chooses Flags[2]. StartBattle with an empty player grid shows the warning and
        // stays in the main menu.
        Do("click Flag#3", "click FlagsClose", "click Level1", "click StartBattle");
        Assert.True(Anim("GridWarning").GetBool("Show"));
        Assert.Equal("MainMenu", Active);
        // A custom match with only side A filled is refused in the same way.
        Do("click FormationHome", "click PlayCustom", "click SlotA1", "click StartCustomBattle");
        Assert.Equal("MainMenu", Active);
        Do("click CustomBack", "click Level1", "click Slot1", "click StartBattle");
        Assert.Equal("LoadingScreen", Active);
        Assert.Null(Object("MainMenu"));
        // Both formation objects outlive the main menu, keeping the chosen flag for the player and
        // the level's own flag for the enemy.
        GridFormation player = Object("PlayerFormation").GetComponent<GridFormation>(), enemy = Object("EnemyFormation").GetComponent<GridFormation>();
        Assert.Same(Assets.Database.Flags[2], player.Flag);
        Assert.Same(Assets.Database.Levels[0].Flag, enemy.Flag);
        Assert.Equal("Archer", player.Slots[0].Name);
        Assert.Equal(5, enemy.Slots.Count(s => s));
    }

    [Fact]
    public void LoadingScreen_ShowsHintLoadsSceneAdditivelyFillsBarAndPlaysOnlyWhenReady()
    {
        Do("click FlagsClose", "click Level1", "click Slot1", "click StartBattle", "wait 0.05");
        Assert.Contains(Text("Hint"), Asset<string[]>("_loadingHints"));
        Assert.Contains(Object("Background").GetComponent<Image>().sprite, Asset<Sprite[]>("_loadingImages"));
        // The loading screen holds timeScale at 0 while the scene loads.
        Assert.Equal(0, Time.timeScale);
        var dots = new System.Collections.Generic.List<string> { Text("Loading") };
        // Keeps pressing Play until Desert is loaded. The screen must stay up the whole time, and
        // each new dot count is recorded once.
        while (!SceneManager.GetSceneByName("Desert").isLoaded)
        {
            Do("click Play");
            Assert.NotNull(Object("LoadingScreen"));
            if (dots.Last() != Text("Loading")) dots.Add(Text("Loading"));
        }
        Do("wait 0.1");
        Assert.Equal(new[] { "LOADING", "LOADING.", "LOADING..", "LOADING...", "LOADING....", "LOADING.....", "LOADING......" }, dots);
        Assert.Equal("Desert", Active);
        // Desert becomes the active scene while LoadingScreen stays loaded alongside it, so the
        // scene was loaded additively.
        Assert.True(SceneManager.GetSceneByName("LoadingScreen").isLoaded);
        Do("wait 0.5");
        Slider bar = Object("LoadingSlider").GetComponent<Slider>();
        Assert.InRange(bar.value, 0.01f, 0.99f);
        // Partway through filling the bar, GameSet stays true so the battle does not run behind
        // the screen.
        Assert.True(Manager.Instance.GameSet);
        Do("wait 5");
        Assert.Equal(1, bar.value, 3);
        Assert.True(Object("Tap").GetComponent<Text>().enabled);
        // Only after the bar is full and the tap prompt is shown does Play close the screen, clear
        // GameSet and restore timeScale 1.
        Do("click Play");
        Assert.Null(Object("LoadingScreen"));
        Assert.False(Manager.Instance.GameSet);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AfterBattle_NextLevelMenuPressesTheNewLevel()
    {
        Do("click FlagsClose", "click Level1");
        Place("Unit:Archer", "Slot1", "Slot2", "Slot3", "Slot4", "Slot5");
        Fight();
        Do("click NextLevelMenu", "wait 2");
        Assert.Equal("MainMenu", Active);
        Assert.NotNull(Object("LevelFormationPanel"));
        // Match.Level is 0-based, so 1 means "Level 2", which has a cost limit of 70.
        Assert.Equal(1, GameDatabase.Match.Level);
        Assert.Equal("Level 2", Text("LevelName"));
        Assert.Equal("3 Swordsmen, 2 Riflemen, 1 Archer", Text("EnemyNames"));
        Assert.Equal(Assets.Database.Levels[1].GridFormation.Slots, G.EnemyFormation.Slots);
        Assert.Equal("0/70", Text("CostText"));
    }

    [Fact]
    public void AfterBattle_MenuModesRematchRestartAndOpenScene()
    {
        Do("click FlagsClose", "click Level1");
        Place("Unit:Archer", "Slot1", "Slot2", "Slot3", "Slot4", "Slot5");
        Fight();
        Do("click RematchLevel", "wait 0.2");
        Assert.NotNull(Object("LevelFormationPanel"));
        // A rematch goes back to level index 0 and keeps the full formation (50/50, archer in slot
        // 5).
        Assert.Equal(0, GameDatabase.Match.Level);
        Assert.Equal("Level 1", Text("LevelName"));
        Assert.Equal("50/50", Text("CostText"));
        Assert.Same(Units[0].Icon, Icon("Slot5"));
        Fight();
        Do("click RestartScene", "wait 0.2");
        Assert.Equal("Desert", Active);
        Assert.False(Manager.Instance.GameSet);
        Assert.Equal(5, Manager.Instance.Allies.Count);
        // Runs at most 4000 frames, stopping once the restarted fight ends.
        for (int i = 0; i < 4000 && !Manager.Instance.GameSet; i++) Engine.Frame();
        Do("click LevelsMenu", "wait 0.2");
        Assert.NotNull(Object("HomePanel"));
        Assert.Null(Object("LevelFormationPanel"));
        // Side B's slot gets the default Archer, and Woods becomes the scene.
        Do("click PlayCustom", "click SlotA1", "click SlotA2", "click SlotB1", "click SceneWoods");
        Fight("StartCustomBattle");
        // After a custom match, both rematch buttons reopen the custom panel with the same scene,
        // level -1 and the same formation.
        foreach (string rematch in new[] { "RematchCustom", "RematchLevel" }) // a level rematch after a custom match: the custom grid
        {
            Do("click " + rematch, "wait 0.2");
            Assert.NotNull(Object("CustomMatchPanel"));
            Assert.Equal("Woods", GameDatabase.Match.Scene);
            Assert.Equal("Woods", Text("CustomScene"));
            Assert.Equal(-1, GameDatabase.Match.Level);
            Assert.Same(Units[0].Icon, Icon("SlotB1"));
            Assert.Equal("20", Text("TeamACost"));
            Fight("StartCustomBattle");
            Assert.Equal("Woods", Active);
        }
        Do("click OpenScene", "wait 0.2");
        Assert.Equal("MainMenu", Active);
        Assert.NotNull(Object("HomePanel"));
        Assert.Null(Object("CustomMatchPanel"));
    }

    [Fact]
    public void MatchPay_NewLevelReplayLossAndCustom()
    {
        Do("click FlagsClose", "click Level1");
        Place("Unit:Archer", "Slot1", "Slot2", "Slot3", "Slot4", "Slot5");
        Fight();
        // Beating level 1 for the first time sets Data.Level to 1 and pays 100.
        Assert.Equal(1, Data.Level);
        Assert.Equal(100, Data.Gold);
        Assert.Equal("100", Text("WinPanelGold"));
        Assert.Contains("achievement_level_1: 100%", Log("click LevelsMenu", "wait 0.2", "click Achievements"));
        // Data.Level is set to 2 by hand before level 2 is won, so the win leaves it at 2 while
        // still paying 100 (total 200).
        Data.Level = 2;
        Data.Upgrades[0] = 3;
        Do("click Level2");
        Place("Unit:Archer", "Slot1", "Slot2", "Slot3", "Slot4", "Slot5", "Slot6", "Slot7");
        Fight();
        Assert.NotNull(Object("WinPanel"));
        Assert.Equal(2, Data.Level);
        Assert.Equal(200, Data.Gold);
        Assert.Equal("100", Text("WinPanelGold"));
        Do("click LevelsMenu", "wait 0.2", "click Level1");
        Place("Unit:Swordsman", "Slot1");
        // A lone swordsman loses level 1, which pays 50 and leaves the level unchanged.
        Fight();
        Assert.NotNull(Object("LosePanel"));
        Assert.Equal(2, Data.Level);
        Assert.Equal(250, Data.Gold);
        Assert.Equal("50", Text("LosePanelGold"));
        Do("click LevelsMenu", "wait 0.2", "click PlayCustom", "click SlotA1", "click SlotA2", "click SlotB1");
        // The custom win pays 0, and the values survive a fresh Start from the save file.
        Fight("StartCustomBattle");
        Assert.Equal(250, Data.Gold);
        Assert.Equal("0", Text("WinPanelGold"));
        Start();
        Assert.Equal(250, Data.Gold);
        Assert.Equal(2, Data.Level);
    }
}

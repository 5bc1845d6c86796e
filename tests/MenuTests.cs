/*
 * Covers the main menu and the save data behind it. It checks the defaults written on first start,
 * reading every saved tag back on the next start, growing older saves, panel history, flags and
 * level buttons, and audio sliders mapped onto mixer decibels. It also covers the gold display and
 * several small components driven by frames. Save state is read through Data and the SaveFile
 * text, whose lines have the form name, type and value separated by tabs. Start() reruns the game
 * from the saved file, so values written before it show what is persisted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// A minimal subclass used only to test Singleton's GetInstance.
    /// </summary>
    public class Single : Singleton<Single> { }

    /// <summary>
    /// Takes the last object with that name from Engine.Objects. It is used here for panels that
    /// are read or changed while Object(name) finds none.
    /// </summary>
    static GameObject Any(string name) { return Engine.Objects.Last(g => g.name == name); }
    static Sprite Shown(string name) { return Object(name).GetComponent<Button>().image.sprite; }
    /// <summary>
    /// Fails the test if the mixer has no such exposed parameter.
    /// </summary>
    static float Mixer(string name) { float v; Assert.True(MainMenu.Instance.Setup.Mixer.GetFloat(name, out v)); return v; }
    /// <summary>
    /// Reads the count of the menu's private panel history by reflection.
    /// </summary>
    static int History() { return ((System.Collections.IList)typeof(MainMenu).GetField("_panelHistory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MainMenu.Instance)).Count; }

    [Fact]
    public void FirstStartWritesDefaultsAndNextStartReadsEveryTag()
    {
        Assert.Equal(0, Data.Gold);
        Assert.Equal(new[] { true, true, true, false, false, false }, Data.Units);
        Assert.Equal(new int[6], Data.Upgrades);
        Assert.Equal(0, Data.Flag);
        Assert.False(Data.NoAds);
        Assert.Equal(0.8f, Data.MusicVolume);
        Assert.Equal(0.8f, Data.SfxVolume);
        Assert.NotNull(Object("Tutorial"));
        Assert.NotNull(Object("FlagsPanel"));
        Assert.Contains("FirstTime\tBoolean\tTrue", SaveFile);
        Assert.Contains("NoAds\tBoolean\tFalse", SaveFile);

        // These values are written by hand, and the Music slider change is saved. The next Start
        // has to read each one back from the file.
        Data.Gold = 1234; Data.Level = 2; Data.Flag = 3; Data.Upgrades[1] = 2; Data.Specials[0] = true;
        Data.NoAds = true; Data.InterstitialAdCounter = 4; Data.LastAd = new DateTime(2024, 5, 6, 7, 8, 9);
        Do("click FlagsClose", "click OpenSettings", "slide Music 0.3");
        Start();
        Assert.Equal(1234, Data.Gold);
        Assert.Equal(2, Data.Level);
        Assert.Equal(3, Data.Flag);
        Assert.Equal(new[] { 0, 2, 0, 0, 0, 0 }, Data.Upgrades);
        Assert.Equal(new[] { true, false }, Data.Specials);
        Assert.True(Data.NoAds && Data.NoFirstTime);
        Assert.Equal(4, Data.InterstitialAdCounter);
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), Data.LastAd);
        Assert.Equal(0.3f, Data.MusicVolume);
        Assert.Equal(0.8f, Data.SfxVolume);
        Assert.Null(Object("Tutorial"));
        Assert.Null(Object("FlagsPanel"));
        Assert.Equal("Flag Yellow", Shown("CurrentFlag").name);
        Do("click OpenSettings");
        Assert.Equal(0.3f, Object("Music").GetComponent<Slider>().value);

        // An older save with fewer units: Updates grows both arrays and keeps what was there.
        string file = Path.Combine(Application.persistentDataPath, "banana.dat");
        // Rewrites the Units and Upgrades lines to three-value lists, keeping the type column.
        // This mimics a save made before more units existed.
        File.WriteAllText(file, Regex.Replace(Regex.Replace(SaveFile, @"Units\t(.*)\t.*", "Units\t$1\tTrue,False,True"),
            @"Upgrades\t(.*)\t.*", "Upgrades\t$1\t3,1,0"));
        Start();
        // Loading grows both arrays to six entries, keeps the saved values first and fills the
        // rest with false or 0.
        Assert.Equal(new[] { true, false, true, false, false, false }, Data.Units);
        Assert.Equal(new[] { 3, 1, 0, 0, 0, 0 }, Data.Upgrades);
    }

    [Fact]
    public void PanelButtonsOpenGoBackAndHomeWithHistory()
    {
        Do("click FlagsClose", "click Level1");
        Assert.Null(Object("HomePanel"));
        Assert.NotNull(Object("LevelFormationPanel"));
        // Opening a panel pushes onto the history and Back pops it. Home empties it completely.
        Assert.Equal(1, History());
        Do("click FormationBack");
        Assert.Equal(0, History());
        Assert.NotNull(Object("HomePanel"));
        Assert.Null(Object("LevelFormationPanel"));
        Do("click Level1", "click FormationHome");
        Assert.Equal(0, History());
        Assert.NotNull(Object("HomePanel"));
        Assert.Null(Object("LevelFormationPanel"));
        // The settings panel opens through its PopupControl, which shows it in its end state.
        Any("SettingsPanel").transform.localScale = Vector3.zero;
        Do("click OpenSettings");
        Assert.Equal(Vector3.one, Object("SettingsPanel").transform.localScale);
        Assert.Null(Object("HomePanel"));
        Do("click SettingsBack");
        Assert.NotNull(Object("HomePanel"));
        Assert.Null(Object("SettingsPanel"));
    }

    [Fact]
    public void FlagButtonSetsCurrentFlagAndSavesIt()
    {
        // Flag#4 stores index 3, which is saved immediately.
        Do("click Flag#4");
        Assert.Equal("Flag Yellow", Shown("CurrentFlag").name);
        Assert.Equal(3, Data.Flag);
        Assert.Contains("Flag\tInt32\t3", SaveFile);
    }

    [Fact]
    public void LevelPressLoadsEnemiesTypesNamesAndSetsNameAndLimit()
    {
        Do("click FlagsClose", "click Level1");
        GridFormation enemy = GridUI.Instance.EnemyFormation;
        Assert.Equal(MainMenu.Instance.Database.Levels[0].GridFormation.Slots, enemy.Slots);
        Assert.Equal("Flag Red", enemy.Flag.name);
        string typed = Text("EnemyNames");
        // The enemy names are typed out over time. The full text "2 Swordsmen, 3 Archers" is 22
        // characters, so right after the press only a non-empty prefix is shown.
        Assert.True(typed.Length > 0 && typed.Length < 22 && "2 Swordsmen, 3 Archers".StartsWith(typed));
        Do("wait 2");
        Assert.Equal("2 Swordsmen, 3 Archers", Text("EnemyNames"));
        Assert.Equal("Level 1", Text("LevelName"));
        Assert.Equal("0/50", Text("CostText"));
    }

    [Fact]
    public void LevelStatesFollowSavedLevelAndEnemyNamesPluralize()
    {
        // Saving with level 1 beaten and restarting sets the icons: level 1 unlocked with its
        // beaten mark, level 2 next with its number, and level 3 locked with no number.
        Data.Level = 1;
        SaveManager.Instance.Save();
        Start();
        MainMenu m = MainMenu.Instance;
        Assert.Same(m.UnlockedLevelIcon, Shown("Level1"));
        Assert.NotNull(Object("Level1Beaten"));
        Assert.Null(Object("Level1Lock"));
        Assert.Same(m.NextLevelIcon, Shown("Level2"));
        Assert.Null(Object("Level2Beaten"));
        Assert.Null(Object("Level2Lock"));
        Assert.Equal("2", Text("Level2Number"));
        Assert.Same(m.LockedLevelIcon, Shown("Level3"));
        Assert.NotNull(Object("Level3Lock"));
        Assert.Null(Object("Level3Number"));
        // Pressing a locked level leaves the home panel open.
        Do("click Level3");
        Assert.NotNull(Object("HomePanel"));

        Do("click Level2", "wait 3");
        // The count drives plurals, so "1 Archer" stays singular.
        Assert.Equal("3 Swordsmen, 2 Riflemen, 1 Archer", Text("EnemyNames"));
        Assert.Equal("Level 2", Text("LevelName"));
        Assert.Equal("0/70", Text("CostText"));
        // A level pressed again replaces the enemies instead of adding to them.
        Do("click FormationBack", "click Level1", "wait 3");
        Assert.Equal("2 Swordsmen, 3 Archers", Text("EnemyNames"));
    }

    [Fact]
    public void SettingsSlidersSetMixerTextsSaveAndPlayTestEffect()
    {
        AudioSource test = Any("SfxTest").GetComponent<AudioSource>();
        // The clip is cleared so the check shows the Sfx slider assigns the Test clip.
        test.clip = null;
        Do("click FlagsClose", "click OpenSettings", "wait 1", "slide Music 0.5", "slide Sfx 0.2");
        // Volume maps linearly to -50..0 dB: 0.5 gives -25 and 0.2 gives -50 + 10 = -40. Value
        // texts show percentages, while the music slider text shows the raw 0.5.
        Assert.Equal(-25f, Mixer("Music"));
        Assert.Equal(-40f, Mixer("SFX"));
        Assert.Equal("50", Text("MusicValue"));
        Assert.Equal("20", Text("SfxValue"));
        Assert.Equal("0.5", Text("MusicSliderText"));
        Assert.Equal("Test", test.clip.name);
        Assert.Contains("Music\tSingle\t0.5", SaveFile);
        Assert.Contains("Sfx\tSingle\t0.2", SaveFile);
    }

    [Fact]
    public void MixerMapsSliderEndsToMinus50And0Decibels()
    {
        Do("click FlagsClose", "click OpenSettings", "slide Music 0", "slide Sfx 1");
        Assert.Equal(-50f, Mixer("Music"));
        Assert.Equal("0", Text("MusicValue"));
        Assert.Equal(0f, Mixer("SFX"));
        Assert.Equal("100", Text("SfxValue"));
        Do("slide Music 1", "slide Sfx 0");
        Assert.Equal(0f, Mixer("Music"));
        Assert.Equal(-50f, Mixer("SFX"));
        // After a restart the mixer and value texts come from the saved volumes, not from
        // defaults.
        Start(); // the saved volumes on the next start
        Do("click OpenSettings");
        Assert.Equal((0f, "100"), (Mixer("Music"), Text("MusicValue")));
        Assert.Equal((-50f, "0"), (Mixer("SFX"), Text("SfxValue")));
    }

    [Fact]
    public void GoldDisplayShowsGoldOnEverySave()
    {
        Assert.Equal("0", Text("Gold"));
        Data.Gold = 1234567;
        // Any save, here a flag click, refreshes the display, which groups thousands with commas.
        Do("click Flag#2");
        Assert.Equal("1,234,567", Text("Gold"));
        Data.Gold = 950;
        Do("click Flag#3");
        Assert.Equal("950", Text("Gold"));

        // An element shows its own data set.
        object element = ((Array)typeof(DataDisplayer).GetField("_elements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(Object("GoldDisplay").GetComponent<DataDisplayer>())).GetValue(0);
        // Switching the first element's data set to Level makes the same text show the level.
        Build.Set(element, "_data", SaveManager.DataSet.Level);
        Data.Level = 2;
        Do("click Flag#2");
        Assert.Equal("2", Text("Gold"));
    }

    [Fact]
    public void SmallBehaviours()
    {
        ScrollRect map = Object("LevelMap").GetComponent<ScrollRect>();
        Assert.Equal(Vector2.one * 0.5f, map.normalizedPosition);
        Assert.Equal(-1000000f, map.velocity.y);
        Assert.Null(Object("IOSOnly"));
        Assert.Equal((1728, 972), (Screen.width, Screen.height));

        // ShowMessage: buying without money.
        Do("click FlagsClose", "click OpenShop", "click Buy:Cannon");
        Assert.Equal("You don't have enough money to buy this unit.", Text("MessageText"));
        Do("click MessageOk", "click ShopBack", "click OpenSettings", "click Resolution0");
        Assert.Null(Object("Message"));
        // Resolution0 sets 1920x1080 and Resolution2 sets 960x540. Resolution1 sets 1728x972, the
        // starting size.
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Do("click Resolution2");
        Assert.Equal((960, 540), (Screen.width, Screen.height));
        Do("click Resolution1", "wait 10");
        Assert.Equal((1728, 972), (Screen.width, Screen.height));
        // A 50 ms frame shows as 1000 / 50 = 20 fps.
        Assert.Equal("50.0 ms (20 fps)", Text("FPS"));

        // Not in the example's scenes: made here and driven by frames.
        GameObject go = new GameObject("Parts");
        // The object is built inactive so that activating it runs each component's enable logic at
        // the same moment.
        go.SetActive(false);
        LineRenderer line = go.AddComponent<LineRenderer>();
        line.enabled = false;
        Build.Set(Build.Set(go.AddComponent<AutoDisable>(), "_lineRenderer", line), "_disableTime", 0.3f);
        go.AddComponent<destroyMe>().deathtimer = 0.6f;
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        Gradient gradient = new Gradient();
        go.AddComponent<particleColorChanger>().colorChangeList = new[] {
            new particleColorChanger.colorChange { colored_ParticleSystem = new[] { particles }, customer_Gradient = gradient } };
        go.SetActive(true);
        Assert.True(line.enabled);
        // The line stays enabled at 0.2 s, is off by 0.4 s after its 0.3 s delay, and the object
        // is gone by 0.7 s after its 0.6 s timer.
        Do("wait 0.2");
        Assert.True(line.enabled);
        Assert.Same(gradient, particles.colorOverLifetime.color.gradient);
        Do("wait 0.2");
        Assert.False(line.enabled);
        Assert.NotNull(Object("Parts"));
        Do("wait 0.3");
        Assert.Null(Object("Parts"));

        Single existing = new GameObject("S").AddComponent<Single>();
        // An existing instance is returned as it is. Once it is destroyed, GetInstance makes a new
        // object named "_" plus the type's full name and keeps returning that one.
        Assert.Same(existing, Single.GetInstance());
        UnityEngine.Object.Destroy(existing.gameObject);
        Do("wait 0.1");
        Single made = Single.GetInstance();
        Assert.Equal("_MenuTests+Single", made.name);
        Assert.Same(made, Single.GetInstance());
    }

    [Fact]
    public void FlagFollowsItsBearerWithTheChosenImage()
    {
        Sprite chosen = MainMenu.Instance.Database.Flags[2];
        // Recolours the chosen flag's texture, so a matching texture on the spawned flag shows it
        // uses the chosen image.
        chosen.texture.SetPixels(Enumerable.Repeat(Color.green, 48).ToArray());
        Do("click Flag#3", "click FlagsClose", "click Level1", "toggle Unit:Swordsman on", "click Slot2", "click StartBattle", "wait 3", "click Play", "wait 1");
        // Picks the flag sitting exactly on an ally's FlagHolder.
        Flag flag = UnityEngine.Object.FindObjectsOfType<Flag>().Single(f => Manager.Instance.Allies.Any(c => c.FlagHolder.position == f.transform.position));
        Assert.Equal(chosen.texture.GetPixels(), ((Texture2D)flag.GetComponentInChildren<MeshRenderer>().material.mainTexture).GetPixels());
        Character bearer = Manager.Instance.Allies.Single();
        Vector3 before = bearer.FlagHolder.position;
        // After another second the bearer has moved, and the flag must still sit exactly on its
        // holder.
        Do("wait 1");
        Assert.NotEqual(before, bearer.FlagHolder.position);
        Assert.Equal(bearer.FlagHolder.position, flag.transform.position);
    }
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The loading screen and the battle scenes (one builder for every LevelData.sceneNames name).
public static class BattleScene
{
    public static void Register()
    {
        SceneManager.Register("LoadingScreen", Loading);
        foreach (string scene in Enum.GetNames(typeof(LevelData.sceneNames))) SceneManager.Register(scene, Battle);
    }

    static void Loading()
    {
        Transform root = Build.UI("LoadingScreen").transform;
        LoadingScreen screen = root.gameObject.AddComponent<LoadingScreen>();
        Image background = Build.Image("Background", root);
        Slider slider = Build.Slider("LoadingSlider", root);
        Gradient colors = new Gradient();
        colors.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.yellow, 0.5f), new GradientColorKey(Color.green, 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        Build.Set(screen, "_loadingSlider", slider);
        Build.Set(screen, "_progressImage", Build.Image("Progress", slider.transform));
        Build.Set(screen, "_backgroundImage", background);
        Build.Set(screen, "_hitText", Build.Text("Hint", root));
        Build.Set(screen, "_loadingText", Build.Text("Loading", root, "LOADING"));
        Build.Set(screen, "_tapText", Build.Text("Tap", root, "TAP TO PLAY"));
        Build.Set(screen, "_progressColors", colors);
        Build.Set(screen, "_loadingTextDotsTime", 0.3f);
        Build.Set(screen, "_database", Assets.Database);
        Build.Button("Play", root, screen.Play);
    }

    static void Battle()
    {
        Manager manager = Build.Go("Manager").AddComponent<Manager>();

        GameObject camera = Build.Go("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 12, -24);
        camera.transform.eulerAngles = new Vector3(26.57f, 0, 0);
        camera.AddComponent<Camera>();
        FlyCamera fly = camera.AddComponent<FlyCamera>();
        fly.JoystickPrefab = Assets.Joystick;

        GameObject music = Build.Go("Audio");
        music.AddComponent<AudioSource>();
        AudioSource[] channels = new AudioSource[3];
        for (int i = 0; i < channels.Length; i++) channels[i] = Build.Go("Channel" + i, music.transform).AddComponent<AudioSource>();
        ManagerAudio audio = music.AddComponent<ManagerAudio>();
        Build.Set(audio, "_audios", channels);
        Build.Set(audio, "_songs", new[] { Build.Clip("Battle Song 1"), Build.Clip("Battle Song 2") });

        Transform ui = Build.UI("UI").transform;
        UIManager uiManager = ui.gameObject.AddComponent<UIManager>();
        Build.Button("FlyMode", ui, uiManager.FlyMode);
        Build.Button("ThirdMode", ui, uiManager.ThirdMode);
        Build.Button("ExitFpsMode", ui, uiManager.ExitFpsMode);
        Button control = Build.Button("ControlUnit", ui, uiManager.ControlUnit);
        Build.Toggle("Pause", ui, uiManager.Pause);
        Build.Button("PickSpecial1", ui, () => uiManager.PickSpecial(1));
        Build.Button("PickSpecial2", ui, () => uiManager.PickSpecial(2));

        Text winGold, loseGold;
        Transform win = EndPanel("WinPanel", "VICTORY", ui, uiManager, out winGold);
        Build.Button("NextLevelMenu", win, uiManager.NextLevelMenu);
        Transform lose = EndPanel("LosePanel", "DEFEAT", ui, uiManager, out loseGold);

        Build.Set(uiManager, "_gainedGoldTexts", new[] { winGold, loseGold });
        Build.Set(uiManager, "_controlUnitButton", control.gameObject);

        Build.Set(manager, "_gameSetup", Assets.Setup);
        Build.Set(manager, "_flyCamera", fly);
        Build.Set(manager, "_winPanel", win.gameObject);
        Build.Set(manager, "_losePanel", lose.gameObject);
        Build.Set(manager, "_winSound", Build.Clip("Win"));
        Build.Set(manager, "_loseSound", Build.Clip("Lose"));
        Build.Set(manager, "_interstitialFrequency", 3);

        Grid("PlayerGrid", BattleGrid.teamside.Player, -1);
        Grid("EnemyGrid", BattleGrid.teamside.Enemy, 1);
        Field();
    }

    // Both end-of-match panels hold the menu buttons; only one is ever active, so names repeat.
    static Transform EndPanel(string name, string title, Transform ui, UIManager uiManager, out Text gold)
    {
        Transform panel = Build.UI(name, ui, false).transform;
        Build.Text(name + "Title", panel, title);
        gold = Build.Text(name + "Gold", panel);
        Build.Button("LevelsMenu", panel, uiManager.LevelsMenu);
        Build.Button("RematchLevel", panel, uiManager.RematchLevel);
        Build.Button("RematchCustom", panel, uiManager.RematchCustom);
        Build.Button("RestartScene", panel, uiManager.RestartScene);
        Build.Button("OpenScene", panel, () => uiManager.OpenScene("MainMenu"));
        return panel;
    }

    // Slot i sits in row i / 3 (row 0 in front) and column i % 3; the fronts are 14 units apart.
    static void Grid(string name, BattleGrid.teamside team, int side)
    {
        GameObject grid = Build.Go(name);
        grid.transform.position = new Vector3(0, 0, 10 * side);
        Transform[] points = new Transform[9];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = Build.Go("Spawn" + i, grid.transform).transform;
            points[i].localPosition = new Vector3(3 * (i % 3 - 1) * side, 0, 3 * (i / 3 - 1) * side);
        }
        BattleGrid battleGrid = grid.AddComponent<BattleGrid>();
        Build.Set(battleGrid, "_team", team);
        Build.Set(battleGrid, "_spawnPoints", points);
    }

    // A 3 x 4 grid of 10 x 10 trigger areas over the field (x -15..15, z -20..20).
    static void Field()
    {
        FieldManager field = Build.Go("FieldManager").AddComponent<FieldManager>();
        FieldArea[] areas = new FieldArea[12];
        FieldManager.GridPair[] grid = new FieldManager.GridPair[3];
        for (int x = 0; x < 3; x++)
        {
            grid[x] = new FieldManager.GridPair();
            grid[x].Pairs = new FieldArea[4];
            for (int y = 0; y < 4; y++)
            {
                GameObject go = Build.Go("Area " + x + "," + y, field.transform);
                go.transform.position = new Vector3(10 * x - 10, 0, 10 * y - 15);
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(10, 10, 10);
                FieldArea area = go.AddComponent<FieldArea>();
                area.Id = new Vector2(x, y);
                area.FieldManager = field;
                areas[x * 4 + y] = grid[x].Pairs[y] = area;
            }
        }
        field.Areas = areas;
        field.AreaGrid = grid;
        foreach (FieldArea area in areas) area.CacheLevels();
    }
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: builds the assets and scenes, loads the menu, then plays the typed commands.
public static class Game
{
    public static void Start()
    {
        Engine.Reset();
        Assets.Create();
        MenuScene.Register();
        BattleScene.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame(); // the load happens at the end of this frame
        Engine.Frame(); // and its Start messages in this one
    }
}

public static class Program
{
    public static void Main()
    {
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null) Commands.Run(line, Console.Out);
    }
}

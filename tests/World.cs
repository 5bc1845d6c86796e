using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a fresh save folder and a fresh world, started the way the example starts the game.
public abstract class World : IDisposable
{
    readonly string _save = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();

    protected World() { Start(); }

    // Starts the game again on the same save folder, as a player's next session does.
    protected void Start()
    {
        Application.persistentDataPath = _save;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UnityEngine.Random.InitState(1);
        foreach (Type t in typeof(MainMenu).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.Contains('<')))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        Game.Start();
    }

    // Typed commands, as a player gives them to the start; returns everything printed so far.
    protected string Do(params string[] commands)
    {
        foreach (string c in commands) Commands.Run(c, Output);
        return Output.ToString();
    }

    // Runs the commands and returns what the game logged meanwhile, errors included.
    protected string Log(params string[] commands)
    {
        TextWriter console = Console.Out, errors = Console.Error, log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try { Do(commands); } finally { Console.SetOut(console); Console.SetError(errors); }
        return log.ToString();
    }

    protected static GameObject Object(string name) { return Engine.Objects.LastOrDefault(g => g.name == name && g.activeInHierarchy); }
    protected static string Text(string name) { return Object(name).GetComponent<Text>().text; }
    protected static SaveManager.SaveData Data { get { return SaveManager.Instance.Data; } }
    protected string SaveFile { get { return File.ReadAllText(Path.Combine(_save, "banana.dat")); } }

    // From the formation panel: starts the battle, waits on the loading screen, plays it to its end.
    protected void Fight(string start = "StartBattle")
    {
        Do("click " + start, "wait 3", "click Play");
        for (int i = 0; i < 4000 && !Manager.Instance.GameSet; i++) Engine.Frame();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(_save)) Directory.Delete(_save, true);
    }
}

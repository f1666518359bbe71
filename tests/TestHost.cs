using System.Collections.Generic;
using System.IO;
using UnityEngine;
using com.vector.NetworkData;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Puts the engine stand-in into a fresh state for a test and keeps what it prints.</summary>
static class TestHost
{
    public static readonly List<string> Lines = new List<string>();

    public static void Begin([System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        EngineHost.ResourcesPath = Path.Combine(Path.GetDirectoryName(here), "..", "Resources");
        System.Environment.SetEnvironmentVariable("MAZE_LAN_BROADCAST", "127.255.255.255");   // rooms announced on this machine only
        System.Environment.SetEnvironmentVariable("MAZE_VIDEO_READY", null);
        System.Environment.SetEnvironmentVariable("MAZE_REMOTE_CONFIG", null);
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "maze-tests-" + System.Environment.ProcessId);
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        Lines.Clear();
        EngineHost.Output = Lines.Add;
        InitScript.InitAll();
        NetWorkManager.IsGameGuide = NetWorkManager.IsGameBot = NetWorkManager.IsGameLocal = NetWorkManager.IsPlayerHost = false;
        // a returning player with the free role
        GameUser.Clear();
        GameUser.OriginFill();
        GameUser.Instance().newGuy = false;
    }

    /// <summary>Lines the loop logged for exceptions thrown in scripts.</summary>
    public static List<string> Exceptions()
    {
        return Lines.FindAll(l => l.StartsWith("[exception]") || l.StartsWith("[error]"));
    }
}

/// <summary>Plays typed commands as the start reads them, e.g. Play("swipe up", "wait 2").</summary>
static class Hands
{
    public static void Play(params string[] lines)
    {
        foreach (string line in lines)
            Program.Command(line.Split(' '));
    }

    /// <summary>The main panel's button: the panel shown instead of the main one.</summary>
    public static void Open(string panel)
    {
        Play("press mainPanel SetActive false", "press " + panel + " SetActive true");
    }

    /// <summary>The bot reaches the target: its WIN comes as LuckyEgg sends it.</summary>
    public static void BotWins(MazeGame game)
    {
        MazeBlock win = new MazeBlock(game.mazeWay.target.m_Pos.Copy(), MazeRoleEvent.WIN, game.timestamp);
        win.arrow = MazeArrow.Down;
        game.pvpManage.BotMessage(win.BuildMazeEvent());
    }

    /// <summary>Level 0 won by swiping from the spawn (0,4) to the target (15,4).</summary>
    public static readonly string[] WinLevel0 = { "swipe up", "wait 2.5", "swipe right", "wait 2", "swipe up", "wait 2",
        "swipe left", "wait 2.5", "swipe up", "wait 2.5", "swipe right", "wait 1.5", "swipe up", "wait 3" };

    /// <summary>Loads the single-player level of that index, in theme 0, as the start does.</summary>
    public static MazeGame Level(int index)
    {
        MazeGame.levelIndex = index;
        MazeGame.themeIndex = 0;
        Load("MazeGameSingle");
        return Object.FindObjectOfType<MazeGame>();
    }

    /// <summary>Registers the start's scenes and loads one, as the start does.</summary>
    public static void Load(string scene)
    {
        Scenes.RegisterAll();
        EngineHost.LoadScene(scene);
        EngineHost.Step();
    }
}

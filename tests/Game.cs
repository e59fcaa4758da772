using System;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// A fresh scene on a fresh server, and short ways to set up and read what the player has
internal static class Game
{
    /// <summary>
    /// Data directory of the current scene. It is null until the first Start, and Reopen keeps it
    /// so the saved files survive.
    /// </summary>
    private static string s_dir;

    public static void Start(bool online = false, int seed = 1)
    {
        // On the first call the whole merge-tests root is deleted, clearing runs left from earlier
        // processes. Later calls delete only the previous test's directory.
        string old = s_dir ?? Path.Combine(Path.GetTempPath(), "merge-tests");
        if (Directory.Exists(old))
        {
            Directory.Delete(old, true);
        }
        // The server is emptied before the host starts, so the new scene never sees players,
        // trades or statistics from another test.
        PlayFabAdmin.Reset();
        // A new Guid directory per Start gives each test empty save files.
        s_dir = Path.Combine(Path.GetTempPath(), "merge-tests", Guid.NewGuid().ToString("N"));
        Host.Start(s_dir, "device1", online, seed);
    }

    // The app opened again on the same device, the server kept
    public static void Reopen(bool online = false, int seed = 1)
    {
        Host.Start(s_dir, "device1", online, seed);
    }

    public static string Do(params string[] commands)
    {
        // Join enumerates the lazy Select, so the commands run one after another in the order
        // given. Their outputs come back one per line.
        return string.Join("\n", commands.Select(Host.Execute));
    }

    public static void Login()
    {
        Do("click PlayFabHandler.AutoAuthenticateAnonymously");
    }

    // The wheel's chest prize opened: its panel, three bobbles and the animation's end
    public static void OpenChest()
    {
        // The panel is switched on by hand because no wheel spin opens it here.
        Find("ChestPanel").SetActive(true);
        Do("click Chest.ChestBobble", "click Chest.ChestBobble", "click Chest.ChestBobble", "click Chest.Open");
    }

    // Play, the tutorial's first five stages passed, then its last: a figure dropped in the left slot's trial
    public static void PlayThroughTheTutorial()
    {
        Do("play");
        for (int i = 0; i < 5; i++)
        {
            TutorialController.Instance.AddToTutStage();
        }
        TutorialController.Instance.TutorialUpdate();
        // The left slot's trial takes a sheep, set as the next figure just before the drop.
        Next = "sheep";
        Do("drag spawn left");
    }

    public static GameManager Manager => GameManager.Instance;

    public static string Player => PlayFabAdmin.CurrentPlayerId;

    public static int Balloons => PlayFabAdmin.GetCurrency(Player, "BA");

    public static string Next
    {
        get { return SpawnFigure.Instance.ButtonFigureType; }
        set { SpawnFigure.Instance.ButtonFigureType = value; }
    }

    public static Tile Tile(int index)
    {
        return Manager.AllTiles[index];
    }

    // The figure on a tile, null when empty
    public static string At(int index)
    {
        // isOccupied decides, so a tile that isn't occupied reads as null whatever name it holds.
        return Tile(index).isOccupied ? Tile(index).tileFigureName : null;
    }

    public static void Put(string figure, params int[] tiles)
    {
        foreach (int index in tiles)
        {
            Tile tile = Tile(index);
            // Figures are placed directly, with no merge check, so merges happen only on the later
            // drag. isCitizen is true only for a soldier.
            Manager.RespawnApplyStyle(figure, tile.m_figure);
            tile.tileFigureName = figure;
            tile.isOccupied = true;
            tile.isCitizen = figure == "soldier";
        }
    }

    public static void Clear(params int[] tiles)
    {
        // With no tiles given, all 36 tiles, 0 to 35, are cleared.
        foreach (int index in tiles.Length == 0 ? Enumerable.Range(0, 36).ToArray() : tiles)
        {
            Tile(index).ClearTile();
        }
    }

    // An object of the scene by its path, e.g. "PlayPanel/TutorialPanel/Text"
    public static GameObject Find(string path)
    {
        // Returns the first match, or null when no object has that path; Text and Shown then throw
        // on the null.
        return Engine.Objects.FirstOrDefault(o => Host.PathOf(o.transform) == path);
    }

    public static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    public static bool Shown(string path)
    {
        return Find(path).activeInHierarchy;
    }

    public static Quests.ActiveQuestPanel Quest(int panel)
    {
        return Quests.Instance.QuestPanels[panel];
    }
}

using System;
using System.IO;
using System.Linq;
using Unity.Services.Lobbies;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host program once, with PlayerPrefs and lobby files of the tests' own, and drives it as a person would.
/// </summary>
public abstract class GameTest
{
    protected static readonly string Folder = Directory.CreateTempSubdirectory("game-tests").FullName;

    static GameTest()
    {
        PlayerPrefs.FilePath = Path.Combine(Folder, "PlayerPrefs.json");
        LobbyService.FilePath = Path.Combine(Folder, "Lobbies.json");
        Host.Start();
        Until(() => SceneManager.GetActiveScene().name == "Main Menu");
    }

    /// <summary>Types the commands into the host program, three frames apart.</summary>
    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Equal("", Host.Execute(command));
            Frames(3);
        }
    }

    protected static void Frames(int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Host.Run(0);
        }
    }

    protected static void Until(Func<bool> condition, double seconds = 10)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Host.Run(0))
        {
            Assert.True(DateTime.Now < end, "Timed out");
        }
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Frames(2);
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static bool Active(string name) => GameObject.Find(name) != null;
    protected static string Text(string name) => Find<TMPro.TextMeshProUGUI>(name).text;
}

/// <summary>A match in the Game scene, loaded anew for each test.</summary>
public abstract class MatchTest : GameTest
{
    protected readonly GameManager Game;

    protected MatchTest()
    {
        Load("Game");
        Game = Object.FindAnyObjectByType<GameManager>();
        Until(() => !Object.FindAnyObjectByType<TileGrid>().IsAnimating);
    }

    /// <summary>Presses the tiles in turn and waits for each turn to end.</summary>
    protected void Play(params int[] tiles)
    {
        foreach (int tile in tiles)
        {
            Player player = Game.WhoseTurnIsIt;
            Do("tile " + tile);
            Until(() => Game.WhoseTurnIsIt != player);
        }
    }

    /// <summary>The board as the host program shows it, one character a tile.</summary>
    protected string Board() => string.Concat(Game.Cells.Select(cell => Host.Symbol(cell.Counter)));
}

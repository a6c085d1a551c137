/*
 * Starts every test in the Main Menu scene and exercises it. It checks the singletons kept across
 * the scene change, the falling background counters and the sliding menu panels. It also covers
 * quitting, starting a local match and scrolling the lobby search results.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so every test begins with the menu just loaded.
    /// </summary>
    public MenuTests() => Load("Main Menu");

    [Fact]
    public void BootLeavesForTheMainMenuKeepingTheSingletons()
    {
        // The Main Menu sits at build index 1. The singletons live on, while no SingletonManager
        // is left in the scene.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(MatchmakingSystem.Singleton && GameLobby.Singleton && ErrorMessage.Singleton && NetworkManager.Singleton);
        Assert.Null(Object.FindAnyObjectByType<SingletonManager>());
    }

    [Fact]
    public void BackgroundCountersFallAndAreReusedOnceThereAre120()
    {
        Transform background = Find<Transform>("Background");
        // 800 steps of 0.1 s simulate 80 seconds, long enough for the pool to fill to 120 and
        // start reusing counters.
        for (int frame = 0; frame < 800; frame++)
        {
            PlayerLoop.Step(0.1f);
        }
        BackgroundCounter[] counters = background.GetComponentsInChildren<BackgroundCounter>();
        Assert.Equal(120, counters.Length);
        Assert.Contains(counters, counter => !counter.IsOnScreen);
        // The last new counter was spawned over ten seconds ago: only a reused one is still near the top.
        Assert.Contains(counters, counter => counter.transform.position.y > Screen.height - 200);
    }

    [Fact]
    public void MenusOpenSlidingTheirParentAndQuitEndsTheProgram()
    {
        Transform mainMenu = Find<Transform>("Main Menu");
        float x = mainMenu.position.x;
        // Opening a submenu slides the Main Menu 400 units left. Switching to another submenu
        // keeps it there, and only closing returns it.
        Do("click Play");
        Assert.True(Active("Play Menu"));
        Assert.Equal(x - 400, mainMenu.position.x);
        Do("click Back", "click Statistics");
        Assert.False(Active("Play Menu"));
        Assert.True(Active("Statistics Menu"));
        Assert.Equal(x - 400, mainMenu.position.x);
        Do("click Close Statistics");
        Assert.Equal(x, mainMenu.position.x);

        bool quit = false;
        Application.quitting += () => quit = true;
        Do("click Quit");
        Assert.True(quit);
    }

    [Fact]
    public void PlayLocalOpensTheGameForTwoPlayersOnThisMachine()
    {
        Do("click Play", "click Local");
        Until(() => SceneManager.GetActiveScene().name == "Game");
        Assert.False(MatchmakingSystem.IsOnline);
        Assert.Equal("Cross", Object.FindAnyObjectByType<GameManager>().WhoseTurnIsIt.Name);
    }

    [Fact]
    public void TheMouseWheelOverTheScrollZoneMovesTheList()
    {
        Do("click Play", "click Online", "type Lobby Name scroll", "click Search");
        Transform list = Find<Transform>("Results List");
        float top = list.localPosition.y;
        // At (0, 0) the pointer is outside the scroll zone, so the wheel leaves the list where it
        // is.
        Do("mouse 0 0", "scroll -1");
        Assert.Equal(top, list.localPosition.y);
        // Inside the zone each notch moves the list 50 units, and a downward notch raises it.
        Do("mouse 1500 500", "scroll -1");
        Assert.Equal(top + 50, list.localPosition.y);
        Do("scroll 1");
        Assert.Equal(top, list.localPosition.y);
    }
}

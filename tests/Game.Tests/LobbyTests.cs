/*
 * Drives the lobby menu through the host program's commands, as a person would. A second program's
 * player is imitated by calling LobbyService directly, so the menu has to notice joins, leaves and
 * readiness on its own. The host program runs once for every test, so each test uses its own lobby
 * name and leaves any lobby it joined.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using LobbyPlayer = Unity.Services.Lobbies.Models.Player;

public class LobbyTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts with a freshly loaded main
    /// menu and the online lobby menu open; opening it also signs in, as the first fact checks.
    /// </summary>
    public LobbyTests()
    {
        Load("Main Menu");
        Do("click Play", "click Online");
    }

    /// <summary>The player of another run of the program, as the lobby service holds it.</summary>
    private static LobbyPlayer OtherPlayer(string networkId, bool ready = false)
    {
        // These are the keys the game reads from a lobby player; Ready is stored as
        // bool.ToString(), for example "True".
        var data = new Dictionary<string, PlayerDataObject>();
        foreach (var (key, value) in new[] { ("Player Name", "Other"), ("Network ID", networkId), ("Ready", ready.ToString()) })
        {
            data[key] = new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, value);
        }
        // The player id is "other " plus the network id, for example "other 1", which
        // RemovePlayerAsync needs later to take this player out.
        return new LobbyPlayer("other " + networkId, data);
    }

    private static Task<Lobby> OtherPlayersLobby(string name, string password)
    {
        // Network id "0" makes the other player the lobby's host, so a test player who joins takes
        // the second slot as Circle.
        return LobbyService.Instance.CreateLobbyAsync(name, 2, new CreateLobbyOptions { Password = password, Player = OtherPlayer("0") });
    }

    [Fact]
    public void PlayOnlineSignsInAndOpensTheLobbyMenu()
    {
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Assert.True(Active("Lobby Menu"));
    }

    [Fact]
    public void HostingNeedsANameAndAPasswordOfEightCharactersAndShowsTheLobbyUntilLeft()
    {
        Do("click Create Lobby");
        Assert.Equal("Cannot create a lobby without a name.", Text("Message"));
        Assert.Contains("Message: Cannot create a lobby without a name.", Host.Execute("show"));
        // "seven77" is seven characters, one short of the minimum, so no lobby is created and
        // ConnectedLobby stays null.
        Do("type Lobby Name Alpha", "click Create Lobby", "type Host Password seven77", "click Confirm Host");
        Assert.Equal("The password is too short. The minimum length is: 8 characters.", Text("Message"));
        Assert.Null(GameLobby.Singleton.ConnectedLobby);

        Do("type Host Password eight888", "click Confirm Host");
        Assert.Equal("Name: Alpha", Text("Connected Lobby Name"));
        Assert.Equal("Password: \"eight888\"", Text("Connected Lobby Password"));
        Assert.Equal("Cross", Text("Player 1 Name"));
        Assert.True(MatchmakingSystem.IsHostClient);

        // The reference is taken while the details are shown, because Find returns nothing once
        // they are hidden; it lets the test check that leaving cleared the text.
        TextMeshProUGUI lobbyName = Find<TextMeshProUGUI>("Connected Lobby Name");
        Do("click Leave");
        Assert.False(Active("Lobby Details"));
        Assert.Equal("", lobbyName.text);
        Assert.False(MatchmakingSystem.IsOnline);
    }

    [Fact]
    public async Task SearchShowsTheLobbiesWhoseNameHoldsTheTextAfterACooldown()
    {
        Lobby lobby = await OtherPlayersLobby("Beta Lobby", null);
        // Lowercase "beta" still finds "Beta Lobby", and 1/2 counts only its creator.
        Do("type Lobby Name beta", "click Search");
        Assert.Equal("Beta Lobby", Text("Result 1 Name"));
        Assert.Equal("Unlocked", Find<Image>("Result 1 Lock").sprite.name);
        Assert.Equal("1/2", Text("Result 1 Players"));
        Assert.Equal(lobby.Id, Text("Result 1 ID"));

        // Typing does not search; the Search button stays disabled for a cooldown after the last
        // search, and Until waits up to ten seconds for it.
        Do("type Lobby Name nothing like it");
        Assert.False(Find<Button>("Search").interactable);
        Until(() => Find<Button>("Search").interactable);
        Do("click Search");
        Assert.Equal("No lobbies were found", Text("Results Message"));
        Assert.False(Active("Result 1"));
    }

    [Fact]
    public async Task JoiningNeedsTheLobbysPasswordAndThenShowsBothPlayers()
    {
        await OtherPlayersLobby("Gamma", "gammapass");
        Do("type Lobby Name gamma", "click Search", "click Result 1", "type Join Password short", "click Join");
        Assert.Equal("The password is too short. The minimum length is: 8 characters.", Text("Message"));
        Do("type Join Password wrongpass", "click Join");
        Assert.Equal("The password is incorrect.", Text("Message"));
        Assert.Null(GameLobby.Singleton.ConnectedLobby);

        // A failed join also starts a cooldown on the Join button.
        Until(() => Find<Button>("Join").interactable);
        Do("type Join Password gammapass", "click Join");
        Assert.Equal("Name: Gamma", Text("Connected Lobby Name"));
        Assert.Equal("Other", Text("Player 1 Name"));
        Assert.Equal("Circle", Text("Player 2 Name"));
        Do("click Leave");
    }

    [Fact]
    public async Task TheOtherPlayerComesAndGoesAndWhenBothAreReadyTheHostStartsTheMatch()
    {
        Do("type Lobby Name Delta", "click Create Lobby", "click Confirm Host");
        string lobbyId = GameLobby.Singleton.ConnectedLobby.Id;
        // The lobby service is called directly, as a second program would; the menu only shows
        // Player 2 once it picks up the change, hence Until.
        await LobbyService.Instance.JoinLobbyByIdAsync(lobbyId, new JoinLobbyByIdOptions { Player = OtherPlayer("1") });
        Until(() => Active("Player 2"));
        TextMeshProUGUI playerName = Find<TextMeshProUGUI>("Player 2 Name");
        Assert.Equal("Other", playerName.text);

        await LobbyService.Instance.RemovePlayerAsync(lobbyId, "other 1");
        Until(() => !Active("Player 2"));
        Assert.Equal("Player", playerName.text);

        // The other player rejoins already ready, so clicking Ready makes both ready and the host
        // loads the Game scene.
        await LobbyService.Instance.JoinLobbyByIdAsync(lobbyId, new JoinLobbyByIdOptions { Player = OtherPlayer("1", true) });
        Toggle ready = Find<Toggle>("Player 1 Ready");
        Do("click Ready");
        Assert.True(ready.isOn);
        Until(() => SceneManager.GetActiveScene().name == "Game");

        // Leaving the match from the game disconnects, which clears both the online flags and the
        // connected lobby.
        Do("click Main Menu");
        Assert.False(MatchmakingSystem.IsOnline);
        Assert.Null(GameLobby.Singleton.ConnectedLobby);
    }
}

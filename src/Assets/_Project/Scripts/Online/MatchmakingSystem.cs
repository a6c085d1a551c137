using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MatchmakingSystem : MonoBehaviour
{
    public static MatchmakingSystem Singleton { get; private set; }

    public static bool IsOnline { get { return IsHostClient || IsJoiningClient; } }
    public static bool IsHostClient { get; set; } = false;
    public static bool IsJoiningClient { get; set; } = false;

    //Leaves the lobby and ends the network session of the client with the given network id.
    public UnityAction<ulong> DisconnectClient { get { return Disconnect; } }
    public ulong PlayerNetworkId { get { return NetworkManager.Singleton.LocalClientId; } }
    public int PlayerIndex { get { return IsJoiningClient ? 1 : 0; } }

    bool displayConnectedLobby = false;

    //Functions.
    #region Interface Functions.
    public void PlayLocalMatch()
    {
        SceneManager.LoadScene("Game", LoadSceneMode.Single);
    }

    public async Task Authenticate()
    {
        if (!AuthenticationService.Instance.IsSignedIn) { await AuthenticationService.Instance.SignInAnonymouslyAsync(); }
    }

    public async Task<List<Lobby>> SearchForLobby(string lobbyName, QueryFilter.OpOptions filterOperation)
    {
        QueryLobbiesOptions options = new QueryLobbiesOptions { Filters = new List<QueryFilter> { new QueryFilter(QueryFilter.FieldOptions.Name, lobbyName, filterOperation) } };
        return (await LobbyService.Instance.QueryLobbiesAsync(options)).Results;
    }

    /// <summary>
    /// Leaves a match for the main menu.
    /// </summary>
    /// <param name="disconnect">True to leave the lobby and end the network session of an online match.</param>
    /// <param name="loadSceneMode">How the main menu scene is loaded.</param>
    /// <param name="displayConnectedLobby">True to show the lobby that is still connected to once the main menu has loaded.</param>
    public void LoadMainMenu(bool disconnect, LoadSceneMode loadSceneMode, bool displayConnectedLobby)
    {
        if (disconnect && IsOnline) { Disconnect(PlayerNetworkId); }

        this.displayConnectedLobby = displayConnectedLobby;
        SceneManager.LoadScene("Main Menu", loadSceneMode);
    }
    #endregion

    #region Unity Functions.
    private void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (!displayConnectedLobby || SceneManager.GetActiveScene().name != "Main Menu") { return; }

        displayConnectedLobby = false;
        FindAnyObjectByType<LobbyMenu>(FindObjectsInactive.Include).DisplayConnectedLobby();
    }
    #endregion

    #region Local Functions.
    private async void Disconnect(ulong playerNetworkId)
    {
        IsHostClient = false;
        IsJoiningClient = false;
        await GameLobby.Singleton.LeaveLobby();
        NetworkManager.Singleton.Shutdown();//Runs the client disconnected callbacks.
    }
    #endregion
}

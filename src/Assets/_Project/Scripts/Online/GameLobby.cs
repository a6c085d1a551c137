/*
 * Keeps this machine's place in a two-player online lobby. Hosting or joining starts the network
 * session, then creates or joins the lobby with the local player's name, network id and ready flag
 * as member data. While connected, Update re-reads the lobby every refreshInterval seconds. Each
 * result passes through RefreshConnectedLobby, which reports players who left, maps network ids to
 * player indexes, updates the lobby menu and, on the host, loads the game scene once both players
 * are ready. A refusal from the lobby service ends the session and shows the error message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LobbyPlayer = Unity.Services.Lobbies.Models.Player;

public class GameLobby : MonoBehaviour
{
    public static GameLobby Singleton { get; private set; }

    public Lobby ConnectedLobby { get; private set; } = null;

    //The network ids of the players in the connected lobby, with their player indexes (0 for the host).
    public Dictionary<ulong, int> ConnectedPlayers { get; } = new Dictionary<ulong, int>();

    public string PlayerNameKey { get { return "Player Name"; } }
    public string PlayersNetworkIdKey { get { return "Network ID"; } }
    const string readyStateKey = "Ready";

    [Tooltip("The seconds between refreshes of the connected lobby.")]
    [SerializeField] float refreshInterval = 1;
    /// <summary>
    /// The timer starts at 0, so the first Update after connecting reads the lobby at once.
    /// </summary>
    float refreshTimer = 0;
    /// <summary>
    /// Sent as the ready flag by LocalPlayer; ReadyUp flips it and LeaveLobby clears it.
    /// </summary>
    bool isReady = false;
    UnityEvent<ulong> anotherClientDisconnected = new UnityEvent<ulong>();
    LobbyMenu lobbyMenu = null;
    MatchmakingSystem matchmakingSystem = null;

    //Functions.
    #region Interface Functions.
    public void SubscribeToClientDisconnected(UnityAction<ulong> callback) { NetworkManager.Singleton.OnClientDisconnectCallback += callback.Invoke; }

    public void SubscribeToAnotherClientDisconnected(UnityAction<ulong> callback) { anotherClientDisconnected.AddListener(callback); }

    public async Task HostGame(string lobbyName, string password)
    {
        // The host flag and the network host are set before the lobby request; if the request is
        // refused, Refused undoes them through the disconnect.
        MatchmakingSystem.IsHostClient = true;
        NetworkManager.Singleton.StartHost();

        try
        {
            // An empty password is sent as null, making a lobby without one; the limit of 2
            // players is what the everyoneReady check counts against.
            CreateLobbyOptions options = new CreateLobbyOptions { Password = string.IsNullOrEmpty(password) ? null : password, Player = LocalPlayer() };
            ConnectedLobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, 2, options);
        }
        catch (LobbyServiceException exception) { Refused(exception); return; }

        RefreshConnectedLobby(ConnectedLobby);
    }

    public async Task JoinGame(string lobbyId, string lobbyName, string password)
    {
        MatchmakingSystem.IsJoiningClient = true;
        NetworkManager.Singleton.StartClient();

        try
        {
            JoinLobbyByIdOptions options = new JoinLobbyByIdOptions { Password = password, Player = LocalPlayer() };
            ConnectedLobby = await LobbyService.Instance.JoinLobbyByIdAsync(lobbyId, options);
        }
        catch (LobbyServiceException exception) { Refused(exception); return; }

        RefreshConnectedLobby(ConnectedLobby);
    }

    public async void ReadyUp()
    {
        if (ConnectedLobby == null) { return; }

        // The flag flips before LocalPlayer reads it, so the update sends the new state; calling
        // this twice makes the player unready again.
        isReady = !isReady;
        UpdatePlayerOptions options = new UpdatePlayerOptions { Data = LocalPlayer().Data };
        RefreshConnectedLobby(await LobbyService.Instance.UpdatePlayerAsync(ConnectedLobby.Id, AuthenticationService.Instance.PlayerId, options));
    }

    public async Task LeaveLobby()
    {
        if (ConnectedLobby == null) { return; }

        string lobbyId = ConnectedLobby.Id;
        // Cleared before the await, so lobby reads still in flight are dropped by the null check
        // in RefreshConnectedLobby, and Update stops polling.
        ConnectedLobby = null;
        ConnectedPlayers.Clear();
        isReady = false;
        await LobbyService.Instance.RemovePlayerAsync(lobbyId, AuthenticationService.Instance.PlayerId);
    }
    #endregion

    #region Unity Functions.
    private void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start() { matchmakingSystem = MatchmakingSystem.Singleton; }

    private async void Update()
    {
        // The timer counts down each frame, and a lobby read is issued only when it reaches zero.
        if (ConnectedLobby == null || (refreshTimer -= Time.deltaTime) > 0) { return; }

        // The timer is reset before the await, so frames that run during the request don't start
        // another read.
        refreshTimer = refreshInterval;
        RefreshConnectedLobby(await LobbyService.Instance.GetLobbyAsync(ConnectedLobby.Id));
    }
    #endregion

    #region Local Functions.
    /// <summary>
    /// Every value is a string: "Cross" or "Circle" by player index, the network id, and the ready
    /// flag written with bool.ToString, which IsReady compares with bool.TrueString.
    /// </summary>
    LobbyPlayer LocalPlayer()
    {
        return new LobbyPlayer(AuthenticationService.Instance.PlayerId, new Dictionary<string, PlayerDataObject>
        {
            { PlayerNameKey, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, matchmakingSystem.PlayerIndex == 0 ? "Cross" : "Circle") },
            { PlayersNetworkIdKey, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, matchmakingSystem.PlayerNetworkId.ToString()) },
            { readyStateKey, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, isReady.ToString()) }
        });
    }

    void Refused(LobbyServiceException exception)
    {
        matchmakingSystem.DisconnectClient(matchmakingSystem.PlayerNetworkId);
        ErrorMessage.Singleton.SetMessage(exception.Message);
    }

    /// <summary>
    /// Takes in the lobby's latest state: players who left are reported, the lobby menu shows the players and their ready
    /// states, and the host starts the match once every player is ready.
    /// </summary>
    void RefreshConnectedLobby(Lobby lobby)
    {
        if (ConnectedLobby == null) { return; }//Left while the lobby was being read.

        // ToList copies the departed ids first, because removing from ConnectedPlayers while
        // enumerating its keys would throw.
        foreach (ulong networkId in ConnectedPlayers.Keys.Where(id => !lobby.Players.Exists(player => NetworkId(player) == id)).ToList())
        {
            anotherClientDisconnected.Invoke(networkId);
            ConnectedPlayers.Remove(networkId);
        }

        ConnectedLobby = lobby;
        // The menu may be inactive or replaced by a scene load, so the leave callback is
        // subscribed once per menu instance.
        LobbyMenu menu = FindAnyObjectByType<LobbyMenu>(FindObjectsInactive.Include);
        if (menu && menu != lobbyMenu)
        {
            lobbyMenu = menu;
            lobbyMenu.SubscribeToOnLeave(() => matchmakingSystem.DisconnectClient(matchmakingSystem.PlayerNetworkId));
        }

        foreach (LobbyPlayer player in lobby.Players)
        {
            // The lobby's host is index 0 and the other player is index 1.
            int playerIndex = player.Id == lobby.HostId ? 0 : 1;
            ConnectedPlayers[NetworkId(player)] = playerIndex;
            if (lobbyMenu) { lobbyMenu.ReadyStateChanged(playerIndex, IsReady(player)); }
        }
        if (lobbyMenu) { lobbyMenu.RefreshLobbyDetails(); }

        // Both seats must be filled and ready. Only the host loads the game, and only from the
        // main menu, so later refreshes don't reload it.
        bool everyoneReady = lobby.Players.Count == lobby.MaxPlayers && lobby.Players.All(IsReady);
        if (MatchmakingSystem.IsHostClient && everyoneReady && SceneManager.GetActiveScene().name == "Main Menu") { SceneManager.LoadScene("Game", LoadSceneMode.Single); }
    }

    ulong NetworkId(LobbyPlayer player) { return ulong.Parse(player.Data[PlayersNetworkIdKey].Value); }

    bool IsReady(LobbyPlayer player) { return player.Data[readyStateKey].Value == bool.TrueString; }
    #endregion
}

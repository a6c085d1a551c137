// Stand-in for Unity Gaming Services' Authentication and Lobby, a sign-in service and a game's server, which are not
// rebuilt. Sign-in is anonymous and gives this run a player id; the lobbies are kept in one JSON file on this machine
// (LobbyService.FilePath), so that two runs of the program see each other's lobbies. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();
        public bool IsSignedIn => PlayerId != null;
        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            // Unity's sign-in calls the authentication service, while this stub makes a random
            // local id and completes at once; a repeated call keeps the first id.
            PlayerId ??= Guid.NewGuid().ToString("N");
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string HostId { get; set; }
        public int MaxPlayers { get; set; }
        public bool HasPassword => Password != null;
        public List<Player> Players { get; set; } = new List<Player>();
        [JsonInclude]
        internal string Password { get; set; }
    }

    public class Player
    {
        public string Id { get; set; }
        public Dictionary<string, PlayerDataObject> Data { get; set; }
        public Player(string id = null, Dictionary<string, PlayerDataObject> data = null) { Id = id; Data = data; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions { Public, Member, Private }
        /// <summary>
        /// Visibility is stored but never checked, so every reader of the lobby file gets all
        /// players' data. Unity's Lobby service hides Member data from players outside the lobby
        /// and Private data from everyone but its owner.
        /// </summary>
        public VisibilityOptions Visibility { get; }
        public string Value { get; }
        public PlayerDataObject(VisibilityOptions visibility, string value = null) { Visibility = visibility; Value = value; }
    }

    public class QueryFilter
    {
        public enum FieldOptions { Name }
        public enum OpOptions { CONTAINS }
        public FieldOptions Field { get; }
        public string Value { get; }
        public OpOptions Op { get; }
        public QueryFilter(FieldOptions field, string value, OpOptions op) { Field = field; Value = value; Op = op; }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; set; }
    }
}

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        /// <summary>
        /// This exception carries only a message, whereas Unity's LobbyServiceException also
        /// carries a Reason code.
        /// </summary>
        public LobbyServiceException(string message) : base(message) { }
    }

    public class CreateLobbyOptions
    {
        public string Password { get; set; }
        public Player Player { get; set; }
    }

    public class JoinLobbyByIdOptions
    {
        public string Password { get; set; }
        public Player Player { get; set; }
    }

    public class UpdatePlayerOptions
    {
        public Dictionary<string, PlayerDataObject> Data { get; set; }
    }

    public class QueryLobbiesOptions
    {
        public List<QueryFilter> Filters { get; set; }
    }

    public class LobbyService
    {
        public static string FilePath = Path.Combine(Path.GetTempPath(), "CrossAndCircle.Lobbies.json");
        public static LobbyService Instance { get; } = new LobbyService();

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            var lobby = new Lobby { Id = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant(), Name = lobbyName, HostId = options.Player.Id, MaxPlayers = maxPlayers, Password = options.Password, Players = { options.Player } };
            return Change(lobbies => { lobbies.Add(lobby); return lobby; });
        }

        /// <summary>Lobbies whose name holds the filter's value, whatever the case.</summary>
        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options)
        {
            return Change(lobbies => new QueryResponse { Results = lobbies.Where(l => options.Filters.All(f => l.Name.Contains(f.Value, StringComparison.OrdinalIgnoreCase))).ToList() });
        }

        public Task<Lobby> GetLobbyAsync(string lobbyId) => Change(lobbies => Find(lobbies, lobbyId));

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options)
        {
            return Change(lobbies =>
            {
                Lobby lobby = Find(lobbies, lobbyId);
                if (lobby.Password != null && lobby.Password != options.Password)
                {
                    throw new LobbyServiceException("The password is incorrect.");
                }
                if (lobby.Players.Count >= lobby.MaxPlayers)
                {
                    throw new LobbyServiceException("The lobby is full.");
                }
                lobby.Players.Add(options.Player);
                return lobby;
            });
        }

        public Task<Lobby> UpdatePlayerAsync(string lobbyId, string playerId, UpdatePlayerOptions options)
        {
            return Change(lobbies =>
            {
                Lobby lobby = Find(lobbies, lobbyId);
                lobby.Players.First(p => p.Id == playerId).Data = options.Data;
                return lobby;
            });
        }

        /// <summary>Takes the player out; a lobby that no one is left in is deleted.</summary>
        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            return Change(lobbies =>
            {
                Lobby lobby = Find(lobbies, lobbyId);
                // HostId is kept as it is when the host leaves a lobby that still has players,
                // whereas Unity's Lobby service passes the host role to another player.
                lobby.Players.RemoveAll(p => p.Id == playerId);
                return lobby.Players.Count == 0 && lobbies.Remove(lobby);
            });
        }

        private static Lobby Find(List<Lobby> lobbies, string lobbyId)
        {
            return lobbies.FirstOrDefault(l => l.Id == lobbyId) ?? throw new LobbyServiceException("The lobby was not found.");
        }

        /// <summary>Reads the file, applies the change and writes it back while no other run can open it.</summary>
        private static Task<T> Change<T>(Func<List<Lobby>, T> change)
        {
            while (true)
            {
                try
                {
                    using var file = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    List<Lobby> lobbies = file.Length == 0 ? new List<Lobby>() : JsonSerializer.Deserialize<List<Lobby>>(file);
                    T result = change(lobbies);
                    file.SetLength(0);
                    JsonSerializer.Serialize(file, lobbies);
                    return Task.FromResult(result);
                }
                catch (IOException)
                {
                    Thread.Sleep(10);
                }
            }
        }
    }
}

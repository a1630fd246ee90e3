// Stand-ins for Unity Gaming Services (Core, Authentication, Lobbies): each world signs in its own player;
// lobbies are kept in memory, shared by the worlds of the process. Every call completes at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        static int players;

        public static AuthenticationService Instance => World.Current.Service<AuthenticationService>();

        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            PlayerId ??= $"Player{++players}";
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id;
        public string LobbyCode;
        public int MaxPlayers;
        public List<Player> Players = new List<Player>();
    }

    public class Player
    {
        public string Id;
    }
}

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message) { }
    }

    public class LobbyService
    {
        readonly List<Lobby> lobbies = new List<Lobby>();

        public static LobbyService Instance { get; } = new LobbyService();

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers)
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var random = new System.Random(lobbies.Count);  // the same codes in each run of the process
            var lobby = new Lobby { Id = Guid.NewGuid().ToString(), MaxPlayers = maxPlayers };
            while (lobby.LobbyCode == null || lobbies.Exists(l => l.LobbyCode == lobby.LobbyCode))
                lobby.LobbyCode = new string(Enumerable.Range(0, 6).Select(_ => letters[random.Next(letters.Length)]).ToArray());
            lobbies.Add(lobby);
            return Join(lobby);
        }

        public Task<Lobby> JoinLobbyByCodeAsync(string lobbyCode) =>
            Join(lobbies.Find(l => l.LobbyCode == lobbyCode) ?? throw new LobbyServiceException($"No lobby has the code '{lobbyCode}'"));

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            Lobby lobby = lobbies.Find(l => l.Id == lobbyId) ?? throw new LobbyServiceException($"No lobby {lobbyId}");
            if (lobby.Players.RemoveAll(p => p.Id == playerId) == 0) throw new LobbyServiceException($"{playerId} is not in lobby {lobbyId}");
            return Task.CompletedTask;
        }

        Task<Lobby> Join(Lobby lobby)
        {
            if (lobby.Players.Count >= lobby.MaxPlayers) throw new LobbyServiceException("The lobby is full");
            lobby.Players.Add(new Player { Id = AuthenticationService.Instance.PlayerId });
            return Task.FromResult(lobby);
        }
    }
}

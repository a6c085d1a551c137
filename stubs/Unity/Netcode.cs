// Stand-in for Netcode for GameObjects (Unity.Netcode), the game's network, which is not rebuilt: one process only.
// The host is client 0 and a joining client takes the first client id, 1; an RPC call runs here, on this machine;
// Shutdown ends the session and tells the disconnect callbacks.
using System;
using UnityEngine;

namespace Unity.Netcode
{
    public enum RpcDelivery { Reliable, Unreliable }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
        public RpcDelivery Delivery { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
    }

    public class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public void Spawn(bool destroyWithScene = false) => IsSpawned = true;
    }

    public class NetworkVariable<T>
    {
        public T Value { get; set; }
        public NetworkVariable(T value = default) => Value = value;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public ulong LocalClientId { get; private set; }
        public bool IsListening { get; private set; }
        public event Action<ulong> OnClientDisconnectCallback;

        public bool StartHost() => Start(0);
        public bool StartClient() => Start(1);

        public void Shutdown()
        {
            if (IsListening)
            {
                IsListening = false;
                OnClientDisconnectCallback?.Invoke(LocalClientId);
            }
        }

        private bool Start(ulong clientId)
        {
            LocalClientId = clientId;
            return IsListening = true;
        }

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}

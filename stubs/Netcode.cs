// Stand-in for Netcode for GameObjects (Unity.Netcode and its UnityTransport): the worlds of one process are its
// host and clients. RPC methods are handed over by HandOffRpc, which the build step (Weaver/) puts at their top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcParams { }

    public class NetworkManager : MonoBehaviour
    {
        static NetworkManager host;
        internal NetworkManager server;
        internal readonly List<NetworkManager> clients = new List<NetworkManager>();

        public static NetworkManager Singleton => FindObjectOfType<NetworkManager>();
        public bool IsHost => ReferenceEquals(server, this);
        public bool IsServer => IsHost;
        public ulong LocalClientId { get; private set; }
        public NetworkSceneManager SceneManager { get; private set; }

        public bool StartHost()
        {
            host = this;
            return Join(this);
        }

        // Joins the host started last in this process.
        public bool StartClient() => host is not null && Join(host);

        bool Join(NetworkManager server)
        {
            this.server = server;
            LocalClientId = (ulong)server.clients.Count;
            server.clients.Add(this);
            SceneManager = new NetworkSceneManager { manager = this };
            DontDestroyOnLoad(gameObject);
            return true;
        }
    }

    public class NetworkSceneManager
    {
        internal NetworkManager manager;

        public event Action<ulong, string, LoadSceneMode> OnLoadComplete;

        // At the server's next frame, as a load takes time: loads the scene in every connected world, server first,
        // spawns its NetworkBehaviours, then raises OnLoadComplete in each.
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode) => manager.gameObject.world.rpcs.Add(() =>
        {
            World saved = World.Current;
            foreach (NetworkManager client in manager.clients)
            {
                World.Current = client.gameObject.world;
                foreach (GameObject g in World.Current.Load(sceneName).Where(g => g.activeInHierarchy))
                    g.components.OfType<NetworkBehaviour>().ToList().ForEach(b => b.Spawn(manager));
            }
            foreach (NetworkManager client in manager.clients)
            {
                World.Current = client.gameObject.world;
                World.Safe(() => client.SceneManager.OnLoadComplete?.Invoke(client.LocalClientId, sceneName, loadSceneMode));
            }
            World.Current = saved;
        });
    }

    public abstract class NetworkVariableBase
    {
        internal NetworkVariableBase server;
    }

    // A client's reads what the server's counterpart holds.
    public class NetworkVariable<T> : NetworkVariableBase
    {
        T value;

        public T Value
        {
            get => server is NetworkVariable<T> counterpart ? counterpart.Value : value;
            set => this.value = value;
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Component delivering;
        static string deliveredMethod;

        public bool IsServer => NetworkManager.Singleton.IsServer;
        public bool IsHost => NetworkManager.Singleton.IsHost;

        public virtual void OnNetworkSpawn() { }

        internal void Spawn(NetworkManager server)
        {
            if (!IsServer)
            {
                Component counterpart = server.gameObject.world.objects.First(g => g.name == gameObject.name).GetComponent(GetType());
                foreach (FieldInfo field in GetType().GetFields(Members))
                    if (field.GetValue(this) is NetworkVariableBase variable) variable.server = (NetworkVariableBase)field.GetValue(counterpart);
            }
            World.Safe(OnNetworkSpawn);
        }

        // Sends the call to the server ([ServerRpc]) or to every client ([ClientRpc]), to the component of this type on the
        // object of this name, at the receiver's next frame; returns false only when the call is that delivery.
        public bool HandOffRpc(string method, object[] args)
        {
            if (ReferenceEquals(delivering, this) && deliveredMethod == method)
            {
                delivering = null;
                return false;
            }
            NetworkManager server = NetworkManager.Singleton.server;
            if (server is null)
            {
                Debug.Log($"{method}: the network is not started");
                return true;
            }
            MethodInfo info = GetType().GetMethod(method, Members);
            string name = gameObject.name;
            foreach (NetworkManager receiver in info.IsDefined(typeof(ServerRpcAttribute)) ? new List<NetworkManager> { server } : server.clients)
                receiver.gameObject.world.rpcs.Add(() =>
                {
                    delivering = GameObject.Find(name)?.GetComponent(info.DeclaringType);
                    deliveredMethod = method;
                    if (delivering is not null) info.Invoke(delivering, args);
                });
            return true;
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour { }
}

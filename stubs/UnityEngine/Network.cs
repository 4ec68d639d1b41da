// A stand-in for the Unity engine (see the README): the legacy network with one player per
// process and no socket. The other player is played through the host calls at the bottom; what
// this player sends it is kept in Network.sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }
    public enum NetworkDisconnection { LostConnection, Disconnected }
    public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, EmptyConnectTarget = -4, InvalidPassword = 23 }

    public struct NetworkPlayer
    {
        public string ipAddress => "127.0.0.1";
        public string externalIP => "127.0.0.1";
    }

    public class HostData
    {
        public string gameType, gameName;
        public string[] ip;
    }

    public class NetworkView : Behaviour
    {
        public bool isMine = true;

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode != RPCMode.Server || !Network.isServer) Network.sent.Add((this, name, mode, args));
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer))
                Host.Rpc(gameObject, name, args);
        }
    }

    public static class Network
    {
        public static bool isServer, isClient;
        static List<NetworkPlayer> peers = new List<NetworkPlayer>();
        /// <summary>The RPCs that reached the other player, in order.</summary>
        public static readonly List<(NetworkView view, string name, RPCMode mode, object[] args)> sent = new List<(NetworkView, string, RPCMode, object[])>();

        public static NetworkPlayer[] connections => peers.ToArray();
        public static NetworkPlayer player => new NetworkPlayer();
        /// <summary>Host: ports that another program on this machine holds.</summary>
        public static readonly HashSet<int> portsInUse = new HashSet<int>();

        internal static void Reset() { isServer = isClient = false; peers.Clear(); sent.Clear(); portsInUse.Clear(); MasterServer.Reset(); }

        public static NetworkConnectionError InitializeServer(int connections, int port, bool useNat)
        {
            if (portsInUse.Contains(port)) return NetworkConnectionError.CreateSocketOrThreadFailure;
            isServer = true;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string ip, int port)
        {
            if (string.IsNullOrEmpty(ip)) return NetworkConnectionError.EmptyConnectTarget;
            isClient = true;
            peers.Add(new NetworkPlayer());
            Host.networkEvents.Add(() => Host.Broadcast("OnConnectedToServer"));
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            if (isClient) Host.networkEvents.Add(() => Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
            isServer = isClient = false;
            peers.Clear();
        }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) =>
            Object.Instantiate(prefab, position, rotation);

        /// <summary>Host: the other player joins this server.</summary>
        public static void PeerJoins()
        {
            peers.Add(new NetworkPlayer());
            Host.Broadcast("OnPlayerConnected", new NetworkPlayer());
        }

        /// <summary>Host: the other player leaves, or, on a client, the server goes away.</summary>
        public static void PeerLeaves()
        {
            peers.Clear();
            if (isServer) Host.Broadcast("OnPlayerDisconnected", new NetworkPlayer());
            else if (isClient)
            {
                isClient = false;
                Host.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
            }
        }

        /// <summary>Host: the other player's Network.Instantiate; its NetworkView is not isMine.</summary>
        public static GameObject PeerInstantiate(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject g = Object.Instantiate(prefab, position, rotation);
            g.GetComponent<NetworkView>().isMine = false;
            return g;
        }

        /// <summary>Host: an RPC from the other player arrives on a NetworkView.</summary>
        public static void PeerRPC(NetworkView view, string name, params object[] args) => Host.Rpc(view.gameObject, name, args);
    }

    public static class MasterServer
    {
        internal static Dictionary<string, List<HostData>> lobbies = new Dictionary<string, List<HostData>>();
        static List<HostData> received = new List<HostData>();
        static int answerFrame = int.MaxValue;
        static string requested;
        public static bool dedicatedServer;
        public static string ipAddress;
        public static int port;
        public static int updateRate;

        internal static void Reset() { lobbies.Clear(); received.Clear(); answerFrame = int.MaxValue; }

        static List<HostData> Lobby(string ip, int p)
        {
            string key = ip + ":" + p;
            if (!lobbies.ContainsKey(key)) lobbies[key] = new List<HostData>();
            return lobbies[key];
        }

        public static void RegisterHost(string gameType, string gameName) =>
            Lobby(ipAddress, port).Add(new HostData { gameType = gameType, gameName = gameName, ip = new[] { Network.player.ipAddress } });

        /// <summary>Host: the other player registers its game with the lobby server at ip:port.</summary>
        public static void PeerRegistersHost(string ip, int p, string gameType, string gameName) =>
            Lobby(ip, p).Add(new HostData { gameType = gameType, gameName = gameName, ip = new[] { "127.0.0.1" } });

        public static void ClearHostList() => received.Clear();

        /// <summary>The answer comes back after a frame's round trip.</summary>
        public static void RequestHostList(string gameType)
        {
            requested = gameType;
            answerFrame = Host.frameCount + 2;
        }

        public static HostData[] PollHostList()
        {
            if (Host.frameCount >= answerFrame)
            {
                received = Lobby(ipAddress, port).Where(h => h.gameType == requested).ToList();
                answerFrame = int.MaxValue;
            }
            return received.ToArray();
        }
    }
}

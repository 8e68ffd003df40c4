// Stand-in for Unity's legacy networking (Network, MasterServer, HostData, NetworkPlayer and their
// enums), whose master server and peers cannot be had here. The network is in memory: a server
// started here is registered with an in-memory master server; servers on other machines are the
// ones a test lists in MasterServer.OtherServers (listed by the master server when they have a game
// type). A connect reaches only those. Events reach every script the way Unity's messages do
// (OnServerInitialized, OnMasterServerEvent, OnConnectedToServer, OnFailedToConnect), on the next
// frame. (The native "adhoc" plug-in is stubs/adhoc/.)
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkConnectionError
    {
        NoError, ConnectionFailed, TooManyConnectedPlayers, AlreadyConnectedToAnotherServer, IncorrectParameters, EmptyConnectTarget
    }

    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }

    public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

    public struct NetworkPlayer
    {
        public NetworkPlayer(string ipAddress, int port) { this.ipAddress = ipAddress; this.port = port; }
        public string ipAddress { get; }
        public int port { get; }
    }

    public class HostData
    {
        public string gameType;
        public string gameName;
        public string comment;
        public string[] ip;
        public int port;
        public int connectedPlayers;
        public int playerLimit;
    }

    public static class Network
    {
        const string LocalAddress = "127.0.0.1";
        static readonly List<NetworkPlayer> connected = new List<NetworkPlayer>();
        internal static int serverPort, serverLimit;

        public static NetworkPeerType peerType { get; private set; } = NetworkPeerType.Disconnected;
        public static bool isServer => peerType == NetworkPeerType.Server;
        public static bool isClient => peerType == NetworkPeerType.Client;
        public static NetworkPlayer[] connections => connected.ToArray();

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (connections < 0 || listenPort <= 0 || listenPort > 65535) return NetworkConnectionError.IncorrectParameters;
            peerType = NetworkPeerType.Server;
            serverPort = listenPort;
            serverLimit = connections;
            var self = new NetworkPlayer(LocalAddress, listenPort);
            Broadcast("OnServerInitialized", self);
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(HostData hostData)
        {
            if (hostData == null || hostData.ip == null || hostData.ip.Length == 0) return NetworkConnectionError.EmptyConnectTarget;
            return Connect(hostData.ip[0], hostData.port);
        }

        public static NetworkConnectionError Connect(string ip, int remotePort)
        {
            if (string.IsNullOrEmpty(ip)) return NetworkConnectionError.EmptyConnectTarget;
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            peerType = NetworkPeerType.Connecting;
            EngineLoop.Post(() =>
            {
                HostData host = MasterServer.Registered.Concat(MasterServer.OtherServers).FirstOrDefault(h => h.port == remotePort && h.ip.Contains(ip));
                if (host == null || host.connectedPlayers >= host.playerLimit)
                {
                    peerType = NetworkPeerType.Disconnected;
                    Broadcast("OnFailedToConnect", host == null ? NetworkConnectionError.ConnectionFailed : NetworkConnectionError.TooManyConnectedPlayers);
                    return;
                }
                host.connectedPlayers++;
                connected.Add(new NetworkPlayer(ip, remotePort));
                peerType = NetworkPeerType.Client;
                Broadcast("OnConnectedToServer", null);
            });
            return NetworkConnectionError.NoError;
        }

        /// <summary>Makes the object here; with no peers there is no one else to make it for.</summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
            => Object.Instantiate(prefab, position, rotation);

        // A network message goes to every script of every active object, as Unity sends it.
        internal static void Broadcast(string message, object arg)
        {
            EngineLoop.Post(() =>
            {
                foreach (GameObject go in Object.FindObjectsOfType<MonoBehaviour>().Select(m => m.gameObject).Distinct().ToArray())
                    if (go) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            });
        }
    }

    public static class MasterServer
    {
        internal static readonly List<HostData> Registered = new List<HostData>();
        /// <summary>Servers running on other machines of the network.</summary>
        public static readonly List<HostData> OtherServers = new List<HostData>();
        static HostData[] received = new HostData[0];

        /// <summary>Registers the server running here; OnMasterServerEvent tells the outcome.</summary>
        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer) { Network.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer); return; }
            if (string.IsNullOrEmpty(gameTypeName)) { Network.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationFailedGameType); return; }
            if (string.IsNullOrEmpty(gameName)) { Network.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationFailedGameName); return; }
            Registered.RemoveAll(h => h.port == Network.serverPort);
            Registered.Add(new HostData
            {
                gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { "127.0.0.1" },
                port = Network.serverPort, playerLimit = Network.serverLimit
            });
            Network.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
        }

        /// <summary>Asks for the servers of a game type; the list arrives next frame (PollHostList).</summary>
        public static void RequestHostList(string gameTypeName)
        {
            EngineLoop.Post(() =>
            {
                received = Registered.Concat(OtherServers).Where(h => h.gameType == gameTypeName).ToArray();
                Network.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
            });
        }

        public static HostData[] PollHostList() => received.ToArray();
    }
}

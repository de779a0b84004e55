// Plain stand-in of the Mirror networking library, written from the calls in src/: it connects processes over TCP
// (port 7777) and starts the game's callbacks; it replicates nothing, so commands and RPCs run where they are called.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace Mirror;

public class CommandAttribute : System.Attribute { }
public class ClientRpcAttribute : System.Attribute { }
public class SceneAttribute : System.Attribute { }

public class NetworkIdentity : Component { }

public class NetworkBehaviour : MonoBehaviour
{
    public bool isServer => NetworkServer.active;
    public bool isLocalPlayer => ReferenceEquals(NetworkServer.localConnection?.player, gameObject);
    public bool hasAuthority => isLocalPlayer;
}

// A client's link to the server; the host's own connection has no socket.
public class NetworkConnection
{
    internal Socket socket;
    internal GameObject player;
    internal bool closed;

    public void Disconnect()
    {
        closed = true;
        socket?.Close();
    }

    internal bool Lost => closed || socket != null && socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0;
}

public static class NetworkServer
{
    internal static TcpListener listener;
    internal static NetworkConnection localConnection;
    internal static List<NetworkConnection> connections = new List<NetworkConnection>();
    static readonly List<GameObject> spawned = new List<GameObject>();

    public static bool active => listener != null;

    public static void Spawn(GameObject obj) => spawned.Add(obj);

    public static void Destroy(GameObject obj) => Object.Destroy(obj);

    public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
    {
        conn.player = player;
        Spawn(player);
    }

    internal static void Stop()
    {
        listener.Stop();
        listener = null;
        localConnection = null;
        connections.ForEach(c => c.Disconnect());
        connections.Clear();
        spawned.ForEach(Object.Destroy);
        spawned.Clear();
    }
}

public static class ClientScene
{
    // Nothing is replicated, so there is nothing to spawn from a registered prefab.
    public static void RegisterPrefab(GameObject prefab) { }
}

public class NetworkManager : MonoBehaviour
{
    public string networkAddress = "localhost";
    public int maxConnections = 4;
    public GameObject playerPrefab;
    public List<GameObject> spawnPrefabs = new List<GameObject>();

    NetworkConnection client;
    Task connecting;

    public int numPlayers => NetworkServer.connections.Count(c => c.player);

    public virtual void OnStartServer() { }
    public virtual void OnStartClient() { }
    public virtual void OnServerConnect(NetworkConnection conn) { }
    public virtual void OnServerAddPlayer(NetworkConnection conn) { }
    public virtual void OnClientConnect(NetworkConnection conn) { }
    public virtual void OnClientDisconnect(NetworkConnection conn) { }

    public void StartServer()
    {
        OnStartServer();
        NetworkServer.listener = new TcpListener(IPAddress.Any, 7777);
        NetworkServer.listener.Start();
    }

    public void StartHost()
    {
        StartServer();
        OnStartClient();
        client = NetworkServer.localConnection = new NetworkConnection();
        Accept(client);
        OnClientConnect(client);
    }

    public void StartClient()
    {
        OnStartClient();
        client = new NetworkConnection { socket = new Socket(SocketType.Stream, ProtocolType.Tcp) };
        connecting = client.socket.ConnectAsync(networkAddress, 7777);
    }

    public void StopHost()
    {
        StopClient();
        StopServer();
    }

    public void StopServer()
    {
        if (NetworkServer.active) NetworkServer.Stop();
    }

    public void StopClient()
    {
        if (client == null) return;
        var conn = client;
        client = null;
        connecting = null;
        conn.Disconnect();
        OnClientDisconnect(conn);
    }

    void Accept(NetworkConnection conn)
    {
        NetworkServer.connections.Add(conn);
        OnServerConnect(conn);
        if (!conn.closed) OnServerAddPlayer(conn);
    }

    void Update()
    {
        while (NetworkServer.active && NetworkServer.listener.Pending())
            Accept(new NetworkConnection { socket = NetworkServer.listener.AcceptSocket() });
        foreach (var conn in NetworkServer.connections.Where(c => c.Lost).ToList())
        {
            conn.Disconnect();
            NetworkServer.connections.Remove(conn);
            if (conn.player) NetworkServer.Destroy(conn.player);
        }
        if (connecting != null && connecting.IsCompleted)
        {
            bool connected = connecting.IsCompletedSuccessfully;
            connecting = null;
            if (connected) OnClientConnect(client);
            else StopClient();
        }
        else if (connecting == null && client?.socket != null && client.Lost) StopClient();
    }
}

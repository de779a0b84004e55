/*
 * Extends Mirror's NetworkManager. On both server and client it loads the networked prefabs from
 * Resources, turns away connections once the player limit is reached, and places each new player
 * at a random object tagged Spawnpoint. It also raises static events that the menus use to react
 * to clients connecting and disconnecting. A running batch-mode build starts a server
 * automatically.
 */
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using System.Linq;

public class NetworkHandler : NetworkManager
{

    [Scene] [SerializeField] private string menuScene = string.Empty;

    public NetworkIdentity Scoreboard;

    public GameObject[] Spawnpoints;

    public static NetworkHandler inst;

    public static event System.Action OnClientConnected;
    public static event System.Action OnClientDisconnected;

    /// <summary>
    /// The server and the client load the same Resources folder, so both sides know the same set of
    /// spawnable prefabs.
    /// </summary>
    public override void OnStartServer() => spawnPrefabs = Resources.LoadAll<GameObject>("SpawnablePrefabs").ToList();

    public override void OnStartClient()
    {
        var spawnablePrefabs = Resources.LoadAll<GameObject>("SpawnablePrefabs");

        foreach (var prefab in spawnablePrefabs)
            ClientScene.RegisterPrefab(prefab);
    }
    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);

        OnClientConnected?.Invoke();
    }
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);

        OnClientDisconnected?.Invoke();
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        // A connection is dropped when numPlayers has already reached maxConnections, for example
        // the fifth connection when the limit is 4.
        if (numPlayers >= maxConnections)
        {
            Debug.Log("Too many Players Disconnecting Player ...");
            conn.Disconnect();
            return;
        }

    }
    public override void OnServerAddPlayer(NetworkConnection conn)
    {

        // The spawn points are looked up again on every add, so they come from the scene that is
        // currently loaded.
        LoadSpawnPoints();
        GameObject spawnobj = Instantiate(playerPrefab);
        // This picks a random spawn point and expects at least one object tagged Spawnpoint to
        // exist.
        spawnobj.transform.position = Spawnpoints[Random.Range(0, Spawnpoints.Length)].transform.position;
        NetworkServer.AddPlayerForConnection(conn, spawnobj);
    }

    public void LoadSpawnPoints()
    {
        Spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
    }

    void Start()
    {
        if (inst == null)
        {
            inst = this;
            inst.Spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
        }
        else if (inst != this)
        {
            // A second instance passes a fresh spawn point list to the first one and then removes
            // only its own component.
            inst.Spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
            Destroy(this);
        }


        // Batch mode runs without graphics, so in that case the build acts as a dedicated server.
        if (Application.isBatchMode)
        {
            Debug.Log("Running Server");
            StartServer();
        }
    }



}

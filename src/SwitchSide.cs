/*
 * Runs the scene before the game, where players connect. Awake drops any old connection, names
 * this machine and asks the master server for hosts registered as "Game". FixedUpdate polls that
 * list until it is non-empty. It then either starts a server and registers it (host) or connects
 * to Menu.IPAddress (client), and swaps the thief/guard side once. When a player reaches the host,
 * a buffered StartLevel RPC loads scene index 2 on every peer, and a joining client asks the
 * server through RetrieveInfo to send back its machine name in SendInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SwitchSide : MonoBehaviour {
    /// <summary>
    /// Fetched from this object in Awake; every RPC in this class goes through it.
    /// </summary>
    private NetworkView nView;
    public string YourIP = string.Empty;
    public string LobbyServerIP = "192.168.173.1";
    /// <summary>
    /// Text of the last failed connect or server start.
    /// </summary>
    string networkError = string.Empty;
    private bool LobbyClicked = false;
    private bool hostClicked = false;

    private GameObject LobbyIPButton;
    public bool Ready = false;
    string compName;
    /// <summary>
    /// Limits the side swap in FixedUpdate to once per scene load.
    /// </summary>
    private bool switched = false;
    private bool connecting = false;
    public bool useDevMenu = true;
    /// <summary>
    /// Static, so it keeps its value across scene loads; it picks both the name suffix in Awake and
    /// whether FixedUpdate hosts or connects.
    /// </summary>
    public static bool isHost = false;
    /// <summary>
    /// Set by OpenLobby and cleared in FixedUpdate once a poll has returned hosts.
    /// </summary>
    private bool checkingLobby = false;
    private HostData[] lobbydata;
    private bool gotLobbyData = false;
    private float LobbyButtonYOffset = 10.0f;

    public bool useLobbyScene = true;

    //in the awake function disconnect, print if the client is a host and get some data (ip and computer name)
    void Awake()
    {
        // Closes any connection left from an earlier scene before this one hosts or connects.
        Network.Disconnect();
        Debug.Log("is hosting: " + isHost);
        nView = GetComponent<NetworkView>();
        YourIP = Network.player.ipAddress;
        if (isHost)
        {
            // For a device named X this gives "X Server"; the server sends this string to clients
            // through SendInfo.
            compName = SystemInfo.deviceName + " Server";
         }
        else
        {
            compName = SystemInfo.deviceName + " Client";
        }
        OpenLobby();
    }
    void FixedUpdate()
    {
        // Polling stops once a poll has returned at least one host; an empty array keeps it going.
        if(lobbydata != null)
        {
            if(lobbydata.Length > 0)
            {
                checkingLobby = false;
            }

        }
        if(checkingLobby)
        {
            lobbydata = MasterServer.PollHostList();
        }
        // Host() and DirectConnect() set their flags on first call, so each runs only once per
        // scene load, unless the connect call fails at once.
        if (isHost == true)
        {
            if (!hostClicked)
            {
                Debug.Log("Started hosting!");
                Host();
            }
        }
        else
        {
            Debug.Log("Is Client");
            if(!connecting)
            {
                Debug.Log("Trying to connect to server");
                DirectConnect();
            }

        }

        // Runs after Host() in the same step, so on a host whose server started, Network.isServer
        // is true and the setters take their server branch. Example: a host that arrived as thief
        // becomes guard with ServerIsThief false.
        if (!switched)
        {
            if (NetworkManager.isThief == true)
            {
                SetPlayerGuard();
            }
            else
            {
                SetPlayerThief();
            }
            switched = true;
        }

        // Ready is cleared once StartLevel is sent, so it goes out once per join.
        if (Ready == true)
        {
            Ready = false;
            Debug.Log("Server is thief: " + NetworkManager.ServerIsThief + ", Networkmanager is RTS: " + NetworkManager.isRTS + ", isThief: " + NetworkManager.isThief);
            nView.RPC("StartLevel", RPCMode.AllBuffered);
        }
    }
    /// <summary>
    /// Sets isRTS false and isThief true on both ends; ServerIsThief records the server's side, so
    /// it is true only when the server itself takes thief.
    /// </summary>
    public void SetPlayerThief()
    {
        if (Network.isServer)
        {
            NetworkManager.ServerIsThief = true;
            NetworkManager.isRTS = false;
            NetworkManager.isThief = true;
        }
        else
        {
            NetworkManager.ServerIsThief = false;
            NetworkManager.isRTS = false;
            NetworkManager.isThief = true;
        }
    }
    /// <summary>
    /// Mirror of SetPlayerThief: ServerIsThief ends up true only when a client takes guard, since
    /// the server is then the thief.
    /// </summary>
    public void SetPlayerGuard()
    {
        if (Network.isServer)
        {
            NetworkManager.ServerIsThief = false;
            NetworkManager.isRTS = true;
            NetworkManager.isThief = false;
        }
        else
        {
            NetworkManager.ServerIsThief = true;
            NetworkManager.isRTS = true;
            NetworkManager.isThief = false;
        }
    }

    public void DirectConnect()
    {
        connecting = true;
        Debug.Log("Connecting to server at " + Menu.IPAddress);
        // Port 25565 must match the port the host passes to Network.InitializeServer in
        // AddToMaster.
        var error = Network.Connect(Menu.IPAddress, 25565);

        if (error != NetworkConnectionError.NoError)
        {
            networkError = "Connection Error: " + error.ToString();
            // FixedUpdate tries again on the next step.
            connecting = false;
        }
    }

    IEnumerator DirectConnectWait()
    {
        Debug.Log("Connecting to server at " + Menu.IPAddress);
        var error = Network.Connect(Menu.IPAddress, 25565);
        while (error == NetworkConnectionError.InvalidPassword)
        {
            yield return new WaitForEndOfFrame();
        }

        if (error != NetworkConnectionError.NoError)
        {
            networkError = "Connection Error: " + error.ToString();
        }
    }

    public void Host()
    {
        AddToMaster();
        // Marks hosting as started whatever AddToMaster's outcome, so FixedUpdate calls Host once
        // per scene load.
        hostClicked = true;
    }
    
    /// <summary>
    /// Unity calls this on the server when a client connects; setting Ready makes the next
    /// FixedUpdate broadcast StartLevel.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player)
    {
        Ready = true;
        Debug.Log("Player Connected");
    }

    /// <summary>
    /// Unity calls this on the client once the connection succeeds; the server answers RetrieveInfo
    /// by sending back its compName.
    /// </summary>
    void OnConnectedToServer()
    {
        Debug.Log("Connected to server: " + Menu.IPAddress);
        nView.RPC("RetrieveInfo", RPCMode.Server);
    }

    [RPC]
    void RetrieveInfo()
    {
        // Runs on the server; OthersBuffered sends compName to every other peer and keeps it
        // buffered for peers that join later.
        nView.RPC("SendInfo", RPCMode.OthersBuffered, compName);
    }

    [RPC]
    void SendInfo(string name)
    {
        Debug.Log("Server name was: " + name);
    }

    [RPC]
    void StartLevel()
    {
        Debug.Log("Starting the level on all players");
        Application.LoadLevel(2);
    }

    /// <summary>
    /// The "Game" type and port 25564 must match what AddToMaster registers with. The poll right
    /// after the request may return no hosts yet, so checkingLobby keeps FixedUpdate polling.
    /// </summary>
    public void OpenLobby()
    { 
        Debug.Log("OpeningLobby");
        MasterServer.dedicatedServer = false;
        MasterServer.ipAddress = LobbyServerIP;
        MasterServer.port = 25564;
        MasterServer.updateRate = 10;
        MasterServer.ClearHostList();
        MasterServer.RequestHostList("Game");
        checkingLobby = true;
        lobbydata = MasterServer.PollHostList();
        Debug.Log("Number of Games = " + lobbydata.Length);
    }

    void AddToMaster()
    {
        Debug.Log("Adding to master");
        // Accepts up to two connections on port 25565 without NAT punch-through; the host is
        // registered with the master server only when this start succeeds.
        NetworkConnectionError error = Network.InitializeServer(2, 25565, false);
        MasterServer.dedicatedServer = true;
        MasterServer.ipAddress = LobbyServerIP;
        MasterServer.port = 25564;
        MasterServer.updateRate = 10;
        
        if (error != NetworkConnectionError.NoError)
        {
            networkError = error.ToString();
        }
        else
        {
            MasterServer.RegisterHost("Game", SystemInfo.deviceName);
        }
        Debug.Log("Error? " + error);
    }

    
}

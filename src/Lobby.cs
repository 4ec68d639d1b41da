using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(NetworkView))]
public class Lobby : MonoBehaviour
{
    public bool Ready = false;
    public GameObject btnStart;
    public GameObject textWaiting;
    public GameObject textJoined;
    public GameObject textLbl;
    NetworkView nView;
    string compName;
    public GameObject loadingScreen;

    public bool useLobbyScene = true;
    
    public string levelToLoad = "prototype_model";

	// Use this for initialization
	void Start ()
	{
	    // compName is sent to the client in RetrieveInfo, so it must be set before a client
	    // connects.
	    nView = transform.GetComponent<NetworkView>();
        if (Network.isServer)
        {
            compName = SystemInfo.deviceName + " Server";
        }
	    else
        {
            compName = SystemInfo.deviceName + " Client";
        } 
	}

    //is ran every frame the lobby is up, used for updating UI interface
	void Update()
	{
	    // Only the hosting screen wires btnStart; the other two objects are assumed set whenever
	    // it is.
	    if (btnStart != null)
	    {
	        btnStart.SetActive(Ready);
	        textWaiting.SetActive(!Ready);
	        textJoined.SetActive(Ready);
	    }
	}

    //Stops server hosting
	public void OnStopHosting()
	{
	    // Sent before Disconnect, because after disconnecting the RPC cannot reach the client.
	    nView.RPC("StopHosting", RPCMode.AllBuffered);
	    Network.Disconnect();

	}

    //sends to all other clients that the server stopped hosting, used for UI
	[RPC]
	void StopHosting()
	{
	    if (Network.isClient)
	    {
	        textLbl.GetComponent<Text>().text = "Server stopped hosting";
        }
		Ready = false;
	}

    //Stops the client
	public void OnStopConnecting()
	{
		Network.Disconnect();
	}

    //is called when a player connected (only called on server)
	void OnPlayerConnected(NetworkPlayer player)
	{
	    // Start is shown as soon as one client joins; this lobby expects exactly two players.
	    Ready = true; //sets server ready to start game
		Debug.Log("Player Connected");
	}

    //is called when a player disconnected (only called on server)
    void OnPlayerDisconnected(NetworkPlayer player)
	{
	    Ready = false;

	    Debug.Log("Player Disconnected");
	}

    //is called when the client is disconnected from server (only called on clients)
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		Debug.Log("SERVER DISCONNECTED");
	    if (Application.loadedLevelName == "MPLobby")
	    {
	        Application.LoadLevel("Menu");
	    }
	}

	/// <summary>
	/// Both peers run this, so serverIsThief must be sent with the same meaning from either
	/// side.
	/// </summary>
	[RPC]
	void SetThiefPlayer(bool serverIsThief)
	{
	    NetworkManager.ServerIsThief = serverIsThief;
	    if (serverIsThief != Network.isServer)
	    {
	        // The wording follows this player's own role: serverIsThief on the client, the
	        // opposite on the server.
	        textLbl.GetComponent<Text>().text = "Connected, you will play as the Guard";
        }
		else
	    {
	        textLbl.GetComponent<Text>().text = "Connected, you will play as the Thief";
        }
	    if (Network.isServer)
	    {
	        NetworkManager.isRTS = !serverIsThief;
	        NetworkManager.isThief = serverIsThief;
	    }
	    else
	    {
            NetworkManager.ServerIsThief = serverIsThief;
	        NetworkManager.isThief = !serverIsThief;
	        NetworkManager.isRTS = serverIsThief;
	    }
	}

	public void SetPlayerThief()
	{
	    if (Network.isServer)
	    {
	        Debug.Log("Set yourself the thief");
	        // The client sends the inverse value because the argument always means whether the
	        // server is the thief.
	        nView.RPC("SetThiefPlayer", RPCMode.AllBuffered, true);
	    } else
	    {
	        nView.RPC("SetThiefPlayer", RPCMode.AllBuffered, false);
	    }
	}
	public void SetPlayerGuard()
	{
	    if (Network.isServer)
	    {
	        Debug.Log("Set yourself the Guard");
	        nView.RPC("SetThiefPlayer", RPCMode.AllBuffered, false);
	    }
	    else
	    {
	        nView.RPC("SetThiefPlayer", RPCMode.AllBuffered, true);
	    }
	}

    //runs when connected (called on clients only)
	void OnConnectedToServer()
	{
		// The label matches the default ServerIsThief of false, meaning the client plays the thief
		// until a role is picked.
		nView.RPC("RetrieveInfo", RPCMode.Server);
        textLbl.GetComponent<Text>().text = "Connected, you will play as the Thief";
	}
	
    //starts the game on all players
	public void StartTheGame()
	{
        nView.RPC("StartLevel", RPCMode.AllBuffered);
	}

	[RPC]
	void RetrieveInfo()
	{
		// Buffered so the server name is still delivered to a client that registers the handler
		// late.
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
	    loadingScreen.SetActive(true);
        // Level index 2 in the build settings, not levelToLoad.
        Application.LoadLevel(2);
	}
}

/*
 * Creates this peer's side of the match when the game scene loads, using static role flags that
 * the lobby sets before loading. Awake chooses by server or client and ServerIsThief: the thief
 * side network-instantiates the FPS player at a random spawn point and adds the thief UI, while
 * the other side creates the RTS camera and spawns every guard and camera guard. Start then sends
 * a buffered RPC to the other peer, and the handler looks up both player objects by tag to fill
 * the static Thief and RTS references.
 */
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Record which roles this peer has seen created, either locally or through the other peer's
	/// RPC.
	/// </summary>
	private bool RTSExists;
	private bool FPSExists;
	public static GameObject Thief = null; //Enables access from AI;
	public static GameObject RTS;

    /// <summary>
    /// Set before this scene loads and read in Awake and Start to choose this peer's role; being
    /// static, the values carry over between scenes.
    /// </summary>
    public static bool ServerIsThief;
    public static bool isRTS;
    public static bool isThief;
    

    private void Awake()
	    {
	        // The server is the thief when ServerIsThief is true, and the client is the thief when
	        // it is false.
	        if (Network.isServer) { //Server
	            if (ServerIsThief == true) //Server is thief
	            {
	                GameObject thePlayer = Network.Instantiate(AssetPool.FPSPlayer, Vector3.zero, Quaternion.identity, 0) as GameObject;
	                // Gives this peer its AudioListener on an object found by the FPSPlayer tag,
	                // not through thePlayer.
	                GameObject.FindGameObjectWithTag("FPSPlayer").AddComponent<AudioListener>();
	                Instantiate(AssetPool.ThiefUI);
	                isThief = true;
	                Debug.Log("Server Instantiated as FPS PLAYER");
	                Thief = thePlayer;
	                GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
	                if (spawnPoints.Length > 0)
	                {
	                    Debug.Log("there are" + spawnPoints.Length + " spawnpoints");
	                    // The integer overload of Random.Range excludes its upper bound, so with 3
	                    // spawn points the index is 0, 1 or 2.
	                    thePlayer.transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].transform.position;
	                } else
	                {
	                    Debug.LogError("no spawnpoints found");
	                    // With no tagged spawn points the player starts at (0, 2, 0).
	                    thePlayer.transform.position = new Vector3(0, 2, 0);
	                }
	                FPSExists = true;
	            }
	            else //client is guard
	            {
	                GameObject RTSPlayer = Network.Instantiate(AssetPool.RTSPlayer, Vector3.zero, Quaternion.identity, 0) as GameObject;
	                GameObject.FindGameObjectWithTag("RTSPlayer").AddComponent<AudioListener>();
                    RTS = RTSPlayer;
	                Debug.Log("Server Instantiated as  RTS PLAYER");
	                // Places the RTS camera 10 units up and pitches it 75 degrees down toward the
	                // level.
	                RTSPlayer.transform.position = new Vector3(0, 10, 0);
	                RTSPlayer.transform.eulerAngles = new Vector3(75, 0, 0);
	                RTSExists = true;
	                // Guards are spawned only by the peer that takes the RTS role.
	                SpawnGuards();
	            }
	        }
	        else if (Network.isClient)
	        {
	            if (!ServerIsThief) //Client is thief
	            {
	                // The client's player objects are instantiated in group 1, and the server's in
	                // group 0.
	                GameObject thePlayer = Network.Instantiate(AssetPool.FPSPlayer, Vector3.zero, Quaternion.identity, 1) as GameObject;
	                GameObject.FindGameObjectWithTag("FPSPlayer").AddComponent<AudioListener>();
	                Instantiate(AssetPool.ThiefUI);
	                isThief = true;
	                Thief = thePlayer;
	                Debug.Log("Client Instantiated as FPS PLAYER");
	                GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
	                if (spawnPoints.Length > 0)
	                {
	                    Debug.Log("there are" + spawnPoints.Length + " spawnpoints");
	                    thePlayer.transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].transform.position;
	                }
	                else
	                {
	                    Debug.LogError("no spawnpoints found");
	                    thePlayer.transform.position = new Vector3(0, 2, 0);
	                }
	                FPSExists = true;
	            } else //client is RTS
	            {
	                GameObject RTSPlayer = Network.Instantiate(AssetPool.RTSPlayer, Vector3.zero, Quaternion.identity, 1) as GameObject;
	                GameObject.FindGameObjectWithTag("RTSPlayer").AddComponent<AudioListener>();
                    RTS = RTSPlayer;
	                Debug.Log("Client Instantiated as RTS PLAYER");
	                RTSPlayer.transform.position = new Vector3(0, 10, 0);
	                RTSPlayer.transform.eulerAngles = new Vector3(75, 0, 0);
	                RTSExists = true;
	                SpawnGuards();
	            }
	        }
	    }

	void Start () {
        // Each connected peer sends exactly one of the four RPCs, naming the role it just created;
        // OthersBuffered delivers it to the other peer and also stores it for peers that connect
        // later.
        if (Network.isClient && ServerIsThief) { GetComponent<NetworkView>().RPC("RTSPlayerMade", RPCMode.OthersBuffered); }
		else if (Network.isClient && !ServerIsThief) { GetComponent<NetworkView>().RPC("FPSPlayerMade", RPCMode.OthersBuffered); }
		else if (Network.isServer && ServerIsThief) { GetComponent<NetworkView>().RPC("FPSPlayerMade", RPCMode.OthersBuffered); }
		else if (Network.isServer && !ServerIsThief) { GetComponent<NetworkView>().RPC("RTSPlayerMade", RPCMode.OthersBuffered); }	
	}

	[RPC]
	void FPSPlayerMade()
	{
	    // Runs on the receiving peer, where the other player's object exists through
	    // Network.Instantiate, so both static references are refreshed by tag.
	    FPSExists = true;
	    Thief = GameObject.FindGameObjectWithTag("FPSPlayer");
		RTS = GameObject.FindGameObjectWithTag("RTSPlayer");
	}
	[RPC]
	void RTSPlayerMade()
	{
	    RTSExists = true;
	    RTS = GameObject.FindGameObjectWithTag("RTSPlayer");
	    Thief = GameObject.FindGameObjectWithTag("FPSPlayer");
	}

	/// <summary>
	/// Creates one Guard for each GuardSpawn object and one CameraGuard for each CameraSpawn
	/// object, at their positions and rotations and in group 0. Finding no tagged objects spawns
	/// nothing.
	/// </summary>
	void SpawnGuards()
	{
	    GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("GuardSpawn");
	    foreach (var element in spawnPoints)
	    {
	        Network.Instantiate(AssetPool.Guard,element.transform.position,element.transform.rotation,0);
	    }
	    //spawn camera guards

	    spawnPoints = GameObject.FindGameObjectsWithTag("CameraSpawn");
	    foreach (var element in spawnPoints)
	    {
	        Network.Instantiate(AssetPool.CameraGuard, element.transform.position, element.transform.rotation, 0);
	        Debug.Log("creating camera");
	    }
	}
}

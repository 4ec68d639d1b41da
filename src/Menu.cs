/*
 * Main menu networking, built on Unity's legacy Network and MasterServer APIs, with games on port
 * 25565 and the lobby server on 25564. Hosting starts a server and registers it with the lobby
 * server. Opening the lobby requests the host list, and FixedUpdate keeps polling for it. OnGUI
 * then draws a connect button per host, and a successful Connect call loads the MPLobby scene. The
 * public Host, Lobby, Refresh, Back and DirectConnect methods repeat what the dev-menu buttons do,
 * for UI events to call. Any error is held in networkError and shown until it is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// While this is non-empty, OnGUI shows only the error and an OK button, which clears it.
    /// </summary>
    private string networkError = string.Empty;
    private NetworkView nView;
    /// <summary>
    /// LobbyClicked and hostClicked pick which OnGUI branch draws. Neither is ever reset after
    /// hosting, so a successful host stays on the waiting text.
    /// </summary>
    private bool LobbyClicked = false;
    private bool hostClicked = false;
    public string YourIP = string.Empty;
    private GameObject LobbyIPButton;
    public GameObject connectingText;
    /// <summary>
    /// While true, FixedUpdate polls the lobby server's host list each fixed step.
    /// </summary>
    private bool checkingLobby = false;
    private HostData[] lobbydata = null;
    private bool gotLobbyData = false;
    private List<GameObject> lobbyButtons;
    public string LobbyServerIP = "192.168.173.1";
    private float LobbyButtonYOffset = 10f;
    public bool useDevMenu = true;
    /// <summary>
    /// Static so that the value is shared across scripts. TextChange and the dev text field write
    /// it, and a lobby connect copies the chosen host's address into it.
    /// </summary>
    public static string IPAddress = "127.0.0.1";

    public void TextChange(string text)
    {
        // Ignores its argument and reads the input field's current text by child path.
        IPAddress = transform.FindChild("Lobby").FindChild("Server Address").GetComponent<InputField>().text;
    }

    // Use this for initialization
    void Start()
    {
        nView = GetComponent<NetworkView>();
        YourIP = Network.player.ipAddress;
    }

    //Used for finding the GUI rect wrt the screen dimensions
    public static Rect GetRect(float xPercentage, float yPercentage, float wPercentage, float hPercentage)
    {
        float xCoordLeft = Screen.width * xPercentage / 100;
        float yCoordTop = Screen.height * yPercentage / 100;
        float width = Screen.width * wPercentage / 100;
        float height = Screen.height * hPercentage / 100;

        return new Rect(xCoordLeft - width / 2, yCoordTop - height / 2, width, height);
    }

    void FixedUpdate()
    {
        // Polling stops once the list holds at least one host. An empty list keeps checkingLobby
        // true, so polling goes on every fixed step.
        if (lobbydata != null && lobbydata.Length > 0)
        {
            checkingLobby = false;
        }

        if (checkingLobby)
        {
            lobbydata = MasterServer.PollHostList();
        }
    }

    public void DirectConnect()
    {
        // Only an error returned straight away by Connect is recorded. Unlike the dev button, this
        // loads no scene.
        connectingText.GetComponent<Text>().text = "Attempting to connect to the server";
        Debug.Log("Connecting to server at " + IPAddress);
        NetworkConnectionError netConErr = Network.Connect(IPAddress, 25565);
        if (netConErr != NetworkConnectionError.NoError)
        {
            networkError = "Connection Error: " + netConErr.ToString();
        }
    }

    IEnumerator DirectConnectWait()
    {
        connectingText.GetComponent<Text>().text = "Attempting to connect to the server";
        Debug.Log("Connecting to server at " + IPAddress);
        NetworkConnectionError netConErr = Network.Connect(IPAddress, 25565);
        
        while(netConErr == NetworkConnectionError.InvalidPassword)
        {
            yield return new WaitForEndOfFrame();
        }

        if (netConErr != NetworkConnectionError.NoError)
        {
            networkError = "Connection Error: " + netConErr.ToString();
        }
    }

    public void Host()
    {
        AddToMaster();
        // hostClicked reads Network.isServer after AddToMaster, so a failed InitializeServer
        // leaves the main menu up with the error shown.
        hostClicked = Network.isServer;
    }

    public void Lobby()
    {
        OpenLobby();
        LobbyClicked = true;
    }

    /// <summary>
    /// Asks the lobby server again; OpenLobby clears the old list, so FixedUpdate polls until the
    /// new one arrives.
    /// </summary>
    public void Refresh()
    {
        OpenLobby();
    }

    public void Back()
    {
        LobbyClicked = false;
    }

    /// <summary>
    /// Branches are checked in order: the error screen, then the main menu, then the lobby list,
    /// then the waiting text shown after a successful host.
    /// </summary>
    void OnGUI()
    {

        //If we have lobbydata and we haven't got it already
        if (lobbydata != null && !gotLobbyData)
        {
            gotLobbyData = true;
            for (int i = 0; i < lobbydata.Length; i++)
            {
                GameObject button = Instantiate(LobbyIPButton, Vector3.zero, Quaternion.identity);
                button.name = (i).ToString();
                lobbyButtons.Add(button);
            }
        }


        GUI.Label(GetRect(15, 5, 25, 5), "Your IP: " + YourIP);

        if (networkError != string.Empty)
        {
            GUI.Label(new Rect(GetScreenPercentageWidth(42.5f), GetScreenPercentageHeight(70f), GetScreenPercentageWidth(10f), GetScreenPercentageHeight(15f)), networkError);

            if (GUI.Button(new Rect(GetScreenPercentageWidth(45f), GetScreenPercentageHeight(80f), GetScreenPercentageWidth(10f), GetScreenPercentageHeight(5f)), "OK"))
            {
                networkError = string.Empty;
            }
        }
        else if (!LobbyClicked && !hostClicked)
        {


            if (useDevMenu)
            {
                GUI.Label(GetRect(52f, 25f, 15f, 10f), "Your Local IP: " + Network.player.ipAddress);
                GUI.Label(GetRect(50, 25, 20f, 10f), "Your External IP: " + Network.player.externalIP);
                if (GUI.Button(GetRect(45f, 30f, 10f, 5f), "Host"))
                {
                    AddToMaster();
                    hostClicked = Network.isServer;
                }

                if (GUI.Button(GetRect(45f, 40f, 10f, 5f), "Lobby"))
                {
                    OpenLobby();
                    LobbyClicked = true;
                }

                if (GUI.Button(GetRect(45f, 50f, 15f, 5f), "Direct Connect(IP)"))
                {
                    Debug.Log("Connecting to server at " + IPAddress);
                    // MPLobby loads as soon as Connect returns NoError.
                    NetworkConnectionError netConErr = Network.Connect(IPAddress, 25565);
                    if (netConErr != NetworkConnectionError.NoError)
                    {
                        networkError = netConErr.ToString();
                    }
                    else
                    {
                        Application.LoadLevel("MPLobby");
                    }
                }
            }
            if (useDevMenu)
                IPAddress = GUI.TextField(GetRect(57.5f, 50, 10f, 5f), IPAddress);
        }
        else if (LobbyClicked)
        {
            if (lobbydata != null)
            {
                for (int i = 0; i < lobbydata.Length; i++)
                {
                    // Buttons start with their centres at 30% of screen height and are spaced
                    // LobbyButtonYOffset (10%) apart, so the third host (i = 2) is centred at 50%.
                    // Each button uses the host's first listed address.
                    if (GUI.Button(GetRect(45f, 30f + i * LobbyButtonYOffset, 35, 5), "Connect  to:" + lobbydata[i].ip[0] + " " + lobbydata[i].gameName))
                    {
                        Debug.Log("Connecting to server at " + lobbydata[i].ip[0]);
                        NetworkConnectionError netConErr = Network.Connect(lobbydata[i].ip[0], 25565);
                        if (netConErr != NetworkConnectionError.NoError)
                        {
                            networkError = netConErr.ToString();
                        }
                        else
                        {
                            // SwitchSide reconnects to IPAddress.
                            IPAddress = lobbydata[i].ip[0];
                            Application.LoadLevel("MPLobby");
                        }
                    }
                }
            }

            if (useDevMenu)
            {
                if (GUI.Button(GetRect(45f, 80f, 10f, 5f), "Refresh"))
                {
                    OpenLobby();
                }
                if (GUI.Button(GetRect(45f, 90f, 10f, 5f), "Back"))
                {
                    LobbyClicked = false;
                }
            }
        }
        else
        {
            if (useDevMenu)
                GUI.Label(GetRect(52f, 25f, 15f, 10f), "Please wait...");
        }
    }

    /// <summary>
    /// Points MasterServer at the lobby server, drops any cached list and asks for hosts of game
    /// type "Game". The immediate poll fills lobbydata with whatever is cached so far, and
    /// FixedUpdate keeps polling while the list is empty.
    /// </summary>
    public void OpenLobby()
    {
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

    private void AddToMaster()
    {
        // Allows up to 2 connections on port 25565, with NAT punchthrough off.
        NetworkConnectionError netConErr = Network.InitializeServer(2, 25565, false);
        MasterServer.dedicatedServer = true;
        MasterServer.ipAddress = LobbyServerIP;
        MasterServer.port = 25564;
        MasterServer.updateRate = 10;

        if (netConErr != NetworkConnectionError.NoError)
        {
            networkError = netConErr.ToString();
        }
        else
        {
            // Once the server is up, registers under game type "Game", with the device name as the
            // game name shown in lobby buttons.
            MasterServer.RegisterHost("Game", SystemInfo.deviceName);
        }
    }

    //Shorthand for percentage to width
    float GetScreenPercentageWidth(float percentage)
    {
        // Unlike GetRect, there is no centring here: 42.5 on a 1920-pixel-wide screen gives 816.
        return Screen.width * percentage / 100f;
    }

    //Shorthand for percentage to height
    float GetScreenPercentageHeight(float percentage)
    {
        return Screen.height * percentage / 100f;
    }

    void OnConnectedToServer()
    {

    }

}

using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game from the example's scenes as a fresh process would, and plays the usual ways
/// into the level.
/// </summary>
static class Play
{
    public static void Fresh()
    {
        Scenes.Setup();
        NetworkManager.ServerIsThief = NetworkManager.isRTS = NetworkManager.isThief = false;
        NetworkManager.Thief = NetworkManager.RTS = null;
        PauseScript.gameOver = PauseScript.Paused = PauseScript.quiting = PauseScript.restarting = PauseScript.switchingSides = false;
        FPSController.CurrentZone = "Green";
        MusicScript.isStolen = SwitchSide.isHost = false;
        Menu.IPAddress = "127.0.0.1";
    }

    /// <summary>The menu, hosted, with the second player joined.</summary>
    public static Lobby Hosted()
    {
        Fresh();
        Host.Load("MainMenu");
        Host.Frame();
        return HostFromMenu();
    }

    /// <summary>Hosts from the menu on screen, with the second player joined.</summary>
    public static Lobby HostFromMenu()
    {
        GUI.ClickButton("Host");
        Host.Frame();
        Network.PeerJoins();
        Host.Frame();
        return GameObject.Find("Lobby").GetComponent<Lobby>();
    }

    /// <summary>The level with this player as the thief and the other as the commander.</summary>
    public static FPSController AsThief()
    {
        Lobby lobby = Hosted();
        lobby.SetPlayerThief();
        lobby.StartTheGame();
        Host.Frame();
        Network.PeerInstantiate(AssetPool.RTSPlayer, new Vector3(0, 10, 0), Quaternion.Euler(75, 0, 0));
        Network.PeerRPC(View("NetworkManager"), "RTSPlayerMade");
        Host.Frame();
        return NetworkManager.Thief.GetComponent<FPSController>();
    }

    /// <summary>The level with this player as the commander and the other as the thief at the spawn.</summary>
    public static RTSController AsCommander()
    {
        Lobby lobby = Hosted();
        lobby.SetPlayerGuard();
        lobby.StartTheGame();
        Host.Frame();
        Network.PeerInstantiate(AssetPool.FPSPlayer, new Vector3(0, 1, 0), Quaternion.identity);
        Network.PeerRPC(View("NetworkManager"), "FPSPlayerMade");
        Host.Frame();
        return NetworkManager.RTS.GetComponent<RTSController>();
    }

    public static NetworkView View(string name) => GameObject.Find(name).GetComponent<NetworkView>();

    public static bool Sent(string rpc) => Network.sent.Any(s => s.name == rpc);

    public static string Text(string tag) => GameObject.FindWithTag(tag).GetComponent<UnityEngine.UI.Text>().text;

    public static void Tap(KeyCode key)
    {
        Input.Press(key);
        Input.Release(key);
        Host.Frame();
    }
}

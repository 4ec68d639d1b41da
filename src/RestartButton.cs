/*
 * Turns PauseScript's static flags into buffered RPCs, so that a restart, quit or side switch
 * happens on every connected player. Update acts on at most one flag per frame, checking restart
 * first, then quit, then switching sides.
 */
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class RestartButton : MonoBehaviour
{
    private NetworkView nView;

    private void Start()
    {
        nView = transform.GetComponent<NetworkView>();
        // A quit from the last game must not quit this one.
        PauseScript.quiting = false;
    }

    private void Update()
    {
        if (PauseScript.restarting)
        {
            // The flag is cleared before sending, so the RPC goes out only once.
            PauseScript.restarting = false;
            // AllBuffered runs the call on this player too, and the server keeps it for players
            // who join later.
            nView.RPC("RestartLevel", RPCMode.AllBuffered);
        }
        else if (PauseScript.quiting || Network.connections.Length == 0)
        {
            PauseScript.quiting = true;
            nView.RPC("QuitLevel", RPCMode.AllBuffered);
            Application.LoadLevel("MainMenu");
        }
        else if (PauseScript.switchingSides)
        {
            PauseScript.switchingSides = false;
            nView.RPC("SwitchSides", RPCMode.AllBuffered);
        }
    }

    [RPC]
    private void RestartLevel()
    {
        Debug.Log("Restarting the level on all players");
        Application.LoadLevel(Application.loadedLevel);
    }

    [RPC]
    private void QuitLevel()
    {
        PauseScript.quiting = true;
        Debug.Log("Quiting the level on all players");
        Application.LoadLevel("MainMenu");
    }

    [RPC]
    private void SwitchSides()
    {
        // Records whether this peer was the server before the level changes, for the SwitchSide
        // scene.
        SwitchSide.isHost = Network.isServer;
        PauseScript.switchingSides = false;
        Debug.Log("Switching Sides");
        Application.LoadLevel("SwitchSide");
    }
}

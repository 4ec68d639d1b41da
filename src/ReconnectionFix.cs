/*
 * Swaps the local player's side at start when the shared NetworkManager flags show both the local
 * player and the server on the thief side. Each setter writes all three flags and keeps isRTS and
 * isThief opposite.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReconnectionFix : MonoBehaviour
{
    // Use this for initialization
    void Start() 
    {
        // Example: a client with isThief and ServerIsThief both true becomes guard, and on a
        // client SetPlayerGuard then sets ServerIsThief true.
        if ((NetworkManager.isThief == true) && (NetworkManager.ServerIsThief == true)) 
        {
            SetPlayerGuard();
        }
        else if ((NetworkManager.isRTS == true) && (NetworkManager.ServerIsThief == true)) 
        {
            SetPlayerThief();
        }
    }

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
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays one session as the host, who takes the thief; the second player is played by the host
/// calls and takes the guard commander.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Setup();
        Host.Load("MainMenu");
        Host.Frame();
        GUI.ClickButton("Host");
        Host.Frame(2);
        Console.WriteLine("Menu shows: " + string.Join(" | ", GUI.Texts()));

        Network.PeerJoins();
        Host.Frame();
        Lobby lobby = GameObject.Find("Lobby").GetComponent<Lobby>();
        Console.WriteLine("Start button shown: " + lobby.btnStart.activeSelf);
        lobby.SetPlayerThief();
        Console.WriteLine(lobby.textLbl.GetComponent<Text>().text);
        lobby.StartTheGame();
        Host.Frame();

        // The peer's commander camera starts 10 above the origin, pitched 75 degrees down.
        Network.PeerInstantiate(AssetPool.RTSPlayer, new Vector3(0, 10, 0), Quaternion.Euler(75, 0, 0));
        Network.PeerRPC(GameObject.Find("NetworkManager").GetComponent<NetworkView>(), "RTSPlayerMade");
        Host.Frame();

        FPSController thief = NetworkManager.Thief.GetComponent<FPSController>();
        Text objective = GameObject.FindWithTag("ThiefUI").transform.FindChild("Objective").GetComponent<Text>();
        Console.WriteLine("Objective: " + objective.text);
        Transform treasure = thief.targetToSteal.transform;
        WalkTo(thief.transform, treasure.position, 1.2f);
        Input.Click(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Host.Frame();
        Console.WriteLine("Objective: " + objective.text);

        Text gameOver = GameObject.FindWithTag("GameOverText").GetComponent<Text>();
        // With reach 0 the distance test can never pass, so only the game over text, or the frame
        // cap, ends this walk.
        WalkTo(thief.transform, thief.doorToEscape.transform.position, 0, () => gameOver.text == "Mission Successful");
        Console.WriteLine(gameOver.text);
    }

    /// <summary>
    /// Holds W and turns the mouse toward the target until within reach or until done says so.
    /// </summary>
    public static void WalkTo(Transform walker, Vector3 target, float reach, Func<bool> done = null)
    {
        Input.Press(KeyCode.W);
        // At most 2000 frames, which is 40 seconds at Host.Frame's default 0.02 s step.
        for (int i = 0; i < 2000; i++)
        {
            Vector3 to = target - walker.position;
            to.y = 0;
            if (to.magnitude < reach || (done != null && done())) break;
            float yaw = walker.FindChild("Camera").eulerAngles.y;
            // LerpAngle with t = 1 gives the target heading wrapped to within 180 of yaw, so turn
            // is the shortest signed turn: yaw 350 and heading 10 give 370 - 350 = 20.
            float turn = Mathf.LerpAngle(yaw, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, 1) - yaw;
            // A fifth of the turn, capped at 2 either way: a 20 degree turn gives 4, which is
            // clamped to 2.
            Input.SetAxis("Mouse X", Mathf.Clamp(turn / 5, -2, 2));
            Host.Frame();
        }
        // The axis and key are cleared and one more frame runs, so scripts see the release before
        // the caller goes on.
        Input.SetAxis("Mouse X", 0);
        Input.Release(KeyCode.W);
        Host.Frame();
    }
}

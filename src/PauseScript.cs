/*
 * Drives the pause and game-over menu. Update opens the pause canvas on game over, or toggles it
 * with Escape, and sets the cursor and the thief's HUD to match. Button handlers switch between
 * the main pause screen, the confirmation pop-ups and the options animation. Restart, switch side
 * and quit only set static flags, which RestartButton reads and turns into network calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScript : MonoBehaviour
{
    private Animator anim;

    /// <summary>
    /// Static flags that RestartButton reads each frame.
    /// </summary>
    public static bool quiting;
    public GameObject PauseScreen;
    public GameObject PopUp_Restart;
    public GameObject MainScreen;
    public GameObject thiefUI;

    public GameObject PopUp;
    public GameObject PopUpSwitchSide;

    public static bool gameOver;
    /// <summary>
    /// Tracks whether the pause canvas is open. Update clears it if the canvas was turned off
    /// anywhere else.
    /// </summary>
    public static bool Paused;

    public static bool restarting = false;
    public static bool switchingSides;

    public void Start()
    {
        anim = GetComponent<Animator>();
        // A restarted level starts un-paused, whatever the last one ended with.
        gameOver = false;

        thiefUI = GameObject.FindGameObjectWithTag("ThiefUI");
    }

    public void Update()
    {
        // The canvas check makes the game-over setup run once. After that, Escape reaches the
        // branch below but can only reopen the canvas, because closing it needs gameOver to be
        // false.
        if (gameOver && !PauseScreen.GetComponent<Canvas>().enabled)
        {
            Paused = true;
            PauseScreen.GetComponent<Canvas>().enabled = true;
            Screen.lockCursor = false;
            Cursor.visible = true;

            if (NetworkManager.isThief)
                thiefUI.GetComponent<Canvas>().enabled = false;

            MainScreen.transform.GetChild(0).gameObject.SetActive(false);
        }
        else if(Input.GetKeyUp(KeyCode.Escape))
        {

            if (PauseScreen.GetComponent<Canvas>().enabled && !gameOver)
            {
                Paused = false;
                PauseScreen.GetComponent<Canvas>().enabled = false;

                if (NetworkManager.isThief)
                {
                    // Only the thief, who plays first-person, gets the cursor locked and hidden
                    // again, along with its HUD.
                    Cursor.lockState = CursorLockMode.Locked;
                    thiefUI.GetComponent<Canvas>().enabled = true;
                    Cursor.visible = false;
                }
            }
            else
            {
                Paused = true;
                PauseScreen.GetComponent<Canvas>().enabled = true;
                Screen.lockCursor = false;
                Cursor.visible = true;

                if (NetworkManager.isThief)
                    thiefUI.GetComponent<Canvas>().enabled = false;
            }
        }

        if (Paused == true && !PauseScreen.GetComponent<Canvas>().enabled)
        {
            Paused = false;
        }
    }

    public void btnResume()
    {
        // Resume does nothing after game over, so the menu stays open.
        if (!gameOver)
        {
            Paused = false;
            PauseScreen.GetComponent<Canvas>().enabled = false;

            if (NetworkManager.isThief)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                thiefUI.GetComponent<Canvas>().enabled = true;
            }
        }
    }

    public void MainToOptions()
    {
        anim.SetTrigger("MaintoOptions");
    }

    public void btnQuitToMenu()
    {
        Application.LoadLevel("MainMenu");
    }

    public void GoBack()
    {
        Debug.Log("Back");
        anim.SetTrigger("GoBack");
    }

    public void AreYouSure()
    {
        Debug.Log("Hello");
        PopUp.SetActive(true);
        MainScreen.SetActive(false);
    }

    /// <summary>
    /// After game over the confirmation is skipped and the restart starts straight away;
    /// AreYouSureSwitchSide works the same way.
    /// </summary>
    public void AreYouSureRestart()
    {
        if (!gameOver)
        {
            PopUp_Restart.SetActive(true);
            MainScreen.SetActive(false);
        }
        else
            RestartLevel();
    }

    public void AreYouSureSwitchSide()
    {
        if (!gameOver)
        {
            PopUpSwitchSide.SetActive(true);
            MainScreen.SetActive(false);
        }
        else
            SwitchSide();
    }

    /// <summary>
    /// Hides all three pop-ups, so one handler serves whichever was open.
    /// </summary>
    public void NotSure()
    {
        PopUp.SetActive(false);
        PopUp_Restart.SetActive(false);
        PopUpSwitchSide.SetActive(false);
        MainScreen.SetActive(true);
    }

    public void Exit()
    {
        quiting = true;
    }

    public void RestartLevel()
    {
        Paused = false;
        // The reload itself happens in RestartButton, which clears this flag and sends the restart
        // call to every player.
        restarting = true;
    }

    public void SwitchSide()
    {
        switchingSides = true;
    }
}

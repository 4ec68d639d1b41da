/*
 * Tests the flow around a level for the thief, the commander and the main menu: pausing, game
 * over, restart, quitting, switching sides, reconnection, fades and two small scene scripts.
 * Pause-menu buttons are exercised by calling PauseScript handlers directly. Keys go through
 * Play.Tap, and the other player's messages and arrival or departure are injected through the
 * Network test methods. Outcomes are read after Host.Frame from Application.loadedLevelName,
 * Network.sent, canvas and object activity, and static flags on PauseScript, NetworkManager and
 * SwitchSide.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    /// <summary>
    /// Looked up anew on each call because a level load replaces the scene's objects. In J17 the
    /// thief held from before a reload tests false afterwards.
    /// </summary>
    static PauseScript Pause() => GameObject.Find("PauseMenu").GetComponent<PauseScript>();

    [Fact]
    public void J16_PauseAndGameOver()
    {
        FPSController thief = Play.AsThief();
        PauseScript pause = Pause();
        Canvas screen = pause.PauseScreen.GetComponent<Canvas>();
        Canvas hud = GameObject.FindWithTag("ThiefUI").GetComponent<Canvas>();
        // Escape toggles. The first tap pauses, shows the cursor and hides the HUD; the second
        // resumes and locks the cursor again. A third tap unlocks it, and btnResume then closes
        // the screen the same way.
        Play.Tap(KeyCode.Escape);
        Assert.True(screen.enabled && PauseScript.Paused && Cursor.visible);
        Assert.False(hud.enabled);
        Play.Tap(KeyCode.Escape);
        Assert.False(screen.enabled || PauseScript.Paused || Cursor.visible);
        Assert.True(hud.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Play.Tap(KeyCode.Escape);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        pause.btnResume();
        Assert.False(screen.enabled);
        Assert.True(hud.enabled);

        pause.MainToOptions();
        // The trigger string must match exactly what PauseScript sets, including its letter case.
        Assert.Equal("MaintoOptions", pause.GetComponent<Animator>().lastTrigger);
        pause.GoBack();
        Assert.Equal("GoBack", pause.GetComponent<Animator>().lastTrigger);
        pause.AreYouSure();
        Assert.True(pause.PopUp.activeSelf);
        Assert.False(pause.MainScreen.activeSelf);
        // NotSure runs after each prompt so that every popup is checked on its own. After the last
        // one, all three are hidden and the main screen is back.
        pause.NotSure();
        pause.AreYouSureRestart();
        Assert.True(pause.PopUp_Restart.activeSelf);
        pause.NotSure();
        pause.AreYouSureSwitchSide();
        Assert.True(pause.PopUpSwitchSide.activeSelf);
        pause.NotSure();
        Assert.False(pause.PopUp.activeSelf || pause.PopUp_Restart.activeSelf || pause.PopUpSwitchSide.activeSelf);
        Assert.True(pause.MainScreen.activeSelf);

        // Game over opens the pause screen and hides the HUD. It also deactivates Resume, so this
        // screen cannot be left by resuming.
        Network.PeerRPC(thief.GetComponent<NetworkView>(), "ThiefLost");
        Host.Frame();
        Assert.True(screen.enabled && Cursor.visible);
        Assert.False(hud.enabled);
        Assert.False(pause.MainScreen.transform.FindChild("Resume").gameObject.activeSelf);

        pause.btnQuitToMenu();
        Host.Frame();
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J17_RestartQuitSwitchForBoth()
    {
        FPSController thief = Play.AsThief();
        // Restarting sends RestartLevel and reloads prototype_model. The old thief object is
        // destroyed and the level spawns a new one.
        Pause().RestartLevel();
        Host.Frame();
        Assert.True(Play.Sent("RestartLevel"));
        Assert.Equal("prototype_model", Application.loadedLevelName);
        Assert.False(thief);
        Assert.True(NetworkManager.Thief);

        Pause().SwitchSide();
        Host.Frame();
        Assert.True(Play.Sent("SwitchSides"));
        Assert.Equal("SwitchSide", Application.loadedLevelName);

        Play.AsCommander();
        Network.PeerRPC(NetworkManager.Thief.GetComponent<NetworkView>(), "ThiefLost");
        Host.Frame();
        // With game over already set on the commander side, two frames after AreYouSureRestart
        // leave gameOver cleared and the pause screen closed.
        Pause().AreYouSureRestart();
        Host.Frame(2);
        Assert.False(PauseScript.gameOver || Pause().PauseScreen.GetComponent<Canvas>().enabled);
        Pause().Exit();
        Host.Frame();
        Assert.True(Play.Sent("QuitLevel"));
        Assert.Equal("MainMenu", Application.loadedLevelName);

        // The log is cleared so that the QuitLevel check covers only the new start from the menu,
        // not the earlier quit.
        Network.sent.Clear();
        Play.HostFromMenu().StartTheGame();
        Host.Frame(2);
        Assert.Equal("prototype_model", Application.loadedLevelName);
        Assert.False(Play.Sent("QuitLevel"));

        Play.AsThief();
        // When the other peer leaves, the thief side sends QuitLevel itself and returns to
        // MainMenu.
        Network.PeerLeaves();
        Host.Frame();
        Assert.True(Play.Sent("QuitLevel"));
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J18_SwitchSides()
    {
        Play.AsThief();
        Pause().SwitchSide();
        Host.Frame(2);
        // The thief, hosting, becomes the server again but now plays the commander.
        Assert.True(SwitchSide.isHost && Network.isServer);
        Assert.True(NetworkManager.isRTS);
        Assert.False(NetworkManager.isThief || NetworkManager.ServerIsThief);
        Network.sent.Clear();
        Network.PeerJoins();
        // Assert.Single requires StartLevel to be sent once, even with a FixedUpdate broadcast and
        // a frame after the peer joins.
        Host.Broadcast("FixedUpdate");
        Host.Frame();
        Assert.Single(Network.sent, s => s.name == "StartLevel");
        Assert.Equal("prototype_model", Application.loadedLevelName);
        Assert.True(NetworkManager.RTS.GetComponent<NetworkView>().isMine);

        Play.Fresh();
        Host.Load("MainMenu");
        Host.Frame();
        GUI.ClickButton("Direct Connect(IP)");
        Host.Frame();
        Network.PeerRPC(Play.View("Lobby"), "SetThiefPlayer", true);
        Network.PeerRPC(Play.View("Lobby"), "StartLevel");
        Host.Frame();
        Assert.True(NetworkManager.isRTS);
        // With an empty address, SwitchSides leaves the client disconnected. Once a non-empty
        // address is set, the next frame connects and loads SwitchSide on the thief's side.
        Menu.IPAddress = "";
        Network.PeerRPC(Play.View("Restart"), "SwitchSides");
        Host.Frame(2);
        Assert.False(Network.isClient);
        Menu.IPAddress = "127.0.0.1";
        Host.Frame();
        Assert.Equal("SwitchSide", Application.loadedLevelName);
        Assert.True(Network.isClient);
        Assert.True(NetworkManager.isThief);
        Assert.False(NetworkManager.isRTS || NetworkManager.ServerIsThief);

        // The flags are set opposite to the expected result before the fix scene loads. As a
        // client, ReconnectionFix ends as the thief. As the server with ServerIsThief set, it ends
        // as the commander, with ServerIsThief cleared both times.
        NetworkManager.ServerIsThief = NetworkManager.isRTS = true;
        NetworkManager.isThief = false;
        Host.AddScene("fix", () => Scenes.Obj("Fix", null, "Untagged", typeof(ReconnectionFix)));
        Host.Load("fix");
        Host.Frame();
        Assert.True(NetworkManager.isThief);
        Assert.False(NetworkManager.isRTS || NetworkManager.ServerIsThief);
        Network.Disconnect();
        Network.InitializeServer(2, 25565, false);
        NetworkManager.ServerIsThief = true;
        Host.Load("fix");
        Host.Frame();
        Assert.True(NetworkManager.isRTS);
        Assert.False(NetworkManager.isThief || NetworkManager.ServerIsThief);
        Assert.Empty(Host.errors);

        Play.Fresh();
        SwitchSide.isHost = true;
        // With port 25565 taken, the host on SwitchSide registers nothing, so the master server's
        // host list stays empty.
        Network.portsInUse.Add(25565);
        Host.Load("SwitchSide");
        Host.Frame();
        MasterServer.RequestHostList("Game");
        Host.Frame(2);
        Assert.Empty(MasterServer.PollHostList());
    }

    [Fact]
    public void J23_Fades()
    {
        Play.Fresh();
        Host.Load("MainMenu");
        Host.Frame(100);
        GameObject white = GameObject.Find("White");
        Image image = white.GetComponent<Image>();
        // After 100 frames the white overlay is partly faded, with alpha between 0.55 and 0.65. By
        // frame 260 it has switched itself off.
        Assert.InRange(image.color.a, 0.55f, 0.65f);
        Host.Frame(160);
        Assert.False(white.activeSelf);
        white.SetActive(true);
        image.color = Color.white;
        // Escape skips a running fade, turning the overlay off at once even at full opacity.
        Play.Tap(KeyCode.Escape);
        Assert.False(white.activeSelf);

        Play.AsThief();
        Texture texture = GameObject.Find("Fade").GetComponent<Fading>().fadeOutTexture;
        // Single throws unless the fade texture was drawn exactly once in the last frame.
        float Alpha() => GUI.drawn.Single(d => d.image == texture).color.a;
        float first = Alpha();
        Assert.InRange(first, 0.9f, 0.999f);
        Host.Frame(100);
        Assert.Equal(0, Alpha());
        // BeginFade(1) fades back toward opaque: ten frames bring alpha to between 0.1 and 0.2.
        GameObject.Find("Fade").GetComponent<Fading>().BeginFade(1);
        Host.Frame(10);
        Assert.InRange(Alpha(), 0.1f, 0.2f);
    }

    [Fact]
    public void J24_SmallSceneScripts()
    {
        Play.Fresh();
        Host.Load("MainMenu");
        Camera plain = new GameObject("Plain").AddComponent<EnableCameraDepthInForward>().GetComponent<Camera>();
        Camera normals = new GameObject("Normals").AddComponent<Camera>();
        normals.depthTextureMode = DepthTextureMode.DepthNormals;
        normals.gameObject.AddComponent<EnableCameraDepthInForward>();
        Transform light = new GameObject("Light").AddComponent<test_lights>().transform;
        Host.Frame();
        // The script adds Depth to a plain camera but leaves a camera already set to DepthNormals
        // unchanged.
        Assert.Equal(DepthTextureMode.Depth, plain.depthTextureMode);
        Assert.Equal(DepthTextureMode.DepthNormals, normals.depthTextureMode);
        // test_lights tilts its light 5 degrees on x each frame: 5 after one frame, 10 after two,
        // checked to two decimals.
        Assert.Equal(5, light.eulerAngles.x, 2);
        Host.Frame();
        Assert.Equal(10, light.eulerAngles.x, 2);
    }

    [Fact]
    public void Game_over_keeps_the_pause_screen_open()
    {
        FPSController thief = Play.AsThief();
        PauseScript pause = Pause();
        Network.PeerRPC(thief.GetComponent<NetworkView>(), "ThiefLost");
        Host.Frame();
        Canvas screen = pause.PauseScreen.GetComponent<Canvas>();
        Play.Tap(KeyCode.Escape);
        // Once the game is over, neither Escape nor btnResume closes the pause screen or brings
        // back the HUD.
        Assert.True(screen.enabled && PauseScript.Paused);
        pause.btnResume();
        Assert.True(screen.enabled && PauseScript.Paused);
        Assert.False(GameObject.FindWithTag("ThiefUI").GetComponent<Canvas>().enabled);
    }
}

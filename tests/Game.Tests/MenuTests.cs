/*
 * Drives the main menu scene through the fake engine host by clicking GUI buttons, running frames
 * and reading scene objects, static network state and the log of sent RPCs. The tests cover
 * hosting, browsing the lobby, direct connect, role choice, screen changes and options. Every test
 * begins with Play.Fresh or a helper that calls it, so the static state left by earlier tests is
 * reset first. Several tests call a helper a second time partway through to start another scenario
 * from a clean menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Resets static state, loads MainMenu and runs one frame before looking up the root object
    /// named Menu, which the tests then inspect or drive directly.
    /// </summary>
    static GameObject Menu()
    {
        Play.Fresh();
        Host.Load("MainMenu");
        Host.Frame();
        return GameObject.Find("Menu");
    }

    /// <summary>
    /// Reaches the lobby as a client by pressing Direct Connect with the address Play.Fresh leaves
    /// set, then runs two frames before the Lobby component is looked up.
    /// </summary>
    static Lobby Client()
    {
        Menu();
        GUI.ClickButton("Direct Connect(IP)");
        Host.Frame(2);
        return GameObject.Find("Lobby").GetComponent<Lobby>();
    }

    /// <summary>
    /// Reads the lobby's status label, which is how the tests see the role this player was told it
    /// has.
    /// </summary>
    static string Label(Lobby lobby) => lobby.textLbl.GetComponent<Text>().text;

    /// <summary>
    /// Takes the first argument of the most recent sent RPC with this name; Last throws if no such
    /// RPC was sent, which fails the test.
    /// </summary>
    static object SentArg(string rpc) => Network.sent.Last(s => s.name == rpc).args[0];

    [Fact]
    public void J1_HostAGame()
    {
        Menu();
        GUI.ClickButton("Host");
        Host.Frame(2);
        Assert.True(Network.isServer);
        Assert.Contains("Please wait...", GUI.Texts());
        // Queries the master server directly, as another player would, to show the host registered
        // itself under the device name.
        MasterServer.ipAddress = Scenes.LobbyServer;
        MasterServer.port = 25564;
        MasterServer.RequestHostList("Game");
        Host.Frame(2);
        Assert.Equal(SystemInfo.deviceName, Assert.Single(MasterServer.PollHostList()).gameName);

        Lobby lobby = GameObject.Find("Lobby").GetComponent<Lobby>();
        Assert.True(lobby.textWaiting.activeSelf);
        Assert.False(lobby.btnStart.activeSelf);
        // Before a peer joins, only the waiting text shows; once one joins and a frame runs, Start
        // and the joined text replace it.
        Network.PeerJoins();
        Host.Frame();
        Assert.True(lobby.btnStart.activeSelf);
        Assert.True(lobby.textJoined.activeSelf);
        Assert.False(lobby.textWaiting.activeSelf);
        Assert.Empty(Host.errors);

        // Second scenario: with port 25565 busy, hosting fails and shows the error until OK
        // returns to the main screen, and no host entry remains registered.
        Menu();
        Network.portsInUse.Add(25565);
        GUI.ClickButton("Host");
        Host.Frame(2);
        Assert.Contains("CreateSocketOrThreadFailure", GUI.Texts());
        GUI.ClickButton("OK");
        Host.Frame(2);
        Assert.Contains("Host", GUI.Texts());
        MasterServer.RequestHostList("Game");
        Host.Frame(2);
        Assert.Empty(MasterServer.PollHostList());
    }

    [Fact]
    public void J2_BrowseTheLobby()
    {
        Menu();
        // A host registered before the Lobby screen opens is absent after one frame and present
        // after four in total, so the list does not fill on the click itself.
        MasterServer.PeerRegistersHost(Scenes.LobbyServer, 25564, "Game", "Rival");
        GUI.ClickButton("Lobby");
        Host.Frame();
        Assert.DoesNotContain("Connect  to:127.0.0.1 Rival", GUI.Texts());
        Host.Frame(3);
        Assert.Contains("Connect  to:127.0.0.1 Rival", GUI.Texts());

        MasterServer.PeerRegistersHost(Scenes.LobbyServer, 25564, "Game", "Second");
        GUI.ClickButton("Refresh");
        Host.Frame(4);
        Assert.Contains("Connect  to:127.0.0.1 Second", GUI.Texts());
        // Going Back leaves the list screen, so its entries are no longer among the visible texts.
        GUI.ClickButton("Back");
        Host.Frame(2);
        Assert.Contains("Host", GUI.Texts());
        Assert.DoesNotContain("Connect  to:127.0.0.1 Rival", GUI.Texts());

        GUI.Type("elsewhere");
        Host.Frame();
        GUI.ClickButton("Lobby");
        Host.Frame(4);
        GUI.ClickButton("Connect  to:127.0.0.1 Rival");
        Host.Frame();
        Assert.True(Network.isClient);
        Assert.Equal("MPLobby", Application.loadedLevelName);
        Assert.Equal("127.0.0.1", global::Menu.IPAddress);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J3_DirectConnect()
    {
        Menu();
        GUI.Type("localhost");
        Host.Frame();
        Assert.Equal("localhost", global::Menu.IPAddress);
        GUI.ClickButton("Direct Connect(IP)");
        Host.Frame();
        Assert.True(Network.isClient);
        Assert.Equal("MPLobby", Application.loadedLevelName);

        // Second path: drives the Menu component directly instead of through clicks; DirectConnect
        // connects without a frame and shows the connecting message at once.
        GameObject root = Menu();
        root.transform.FindChild("Lobby").FindChild("Server Address").GetComponent<InputField>().text = "127.0.0.1";
        global::Menu menu = root.GetComponent<global::Menu>();
        menu.TextChange("");
        Assert.Equal("127.0.0.1", global::Menu.IPAddress);
        menu.DirectConnect();
        Assert.True(Network.isClient);
        Assert.Equal("Attempting to connect to the server", menu.connectingText.GetComponent<Text>().text);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J4_LobbyRolesAndStart()
    {
        // A client is told it plays the Thief by default; choosing Guard sets ServerIsThief and
        // isRTS and sends SetThiefPlayer with true, meaning the server side becomes the thief.
        Lobby client = Client();
        Assert.Equal("Connected, you will play as the Thief", Label(client));
        Assert.True(Play.Sent("RetrieveInfo"));
        client.SetPlayerGuard();
        Assert.True(NetworkManager.ServerIsThief && NetworkManager.isRTS && !NetworkManager.isThief);
        Assert.Equal("Connected, you will play as the Guard", Label(client));
        Assert.Equal(true, SentArg("SetThiefPlayer"));
        // OnStopConnecting disconnects the client immediately, with no frame needed.
        client.OnStopConnecting();
        Assert.False(Network.isClient);

        Lobby host = Play.Hosted();
        host.SetPlayerThief();
        Assert.True(NetworkManager.ServerIsThief && !NetworkManager.isRTS && NetworkManager.isThief);
        Assert.Equal("Connected, you will play as the Thief", Label(host));
        Assert.Equal(true, SentArg("SetThiefPlayer"));
        // StartTheGame shows the loading screen and sends StartLevel at once; the level with index
        // 2 is loaded only after the next frame.
        host.StartTheGame();
        Assert.True(host.loadingScreen.activeSelf);
        Assert.True(Play.Sent("StartLevel"));
        Host.Frame();
        Assert.Equal(2, Application.loadedLevel);

        // Stopping hosting both shuts the server down and tells the peer through the StopHosting
        // RPC.
        Play.Hosted().OnStopHosting();
        Assert.False(Network.isServer);
        Assert.True(Play.Sent("StopHosting"));
    }

    [Fact]
    public void J5_MenuScreensAndOptions()
    {
        GameObject root = Menu();
        // Setting quiting before a frame makes the menu show the disconnected notice, whose text
        // fades: below full alpha after one frame and at zero after 170 more.
        PauseScript.quiting = true;
        Host.Frame();
        menuScript screens = root.GetComponent<menuScript>();
        Animator anim = root.GetComponent<Animator>();
        Text disconnected = screens.disconnected.GetComponent<Text>();
        Assert.True(screens.disconnected.activeSelf);
        Assert.True(disconnected.color.a < 1);
        Host.Frame(170);
        Assert.True(disconnected.color.a <= 0);

        // Each screen change fires an Animator trigger named after the method; MenuToLobby also
        // clears the quiting flag.
        screens.MenuToLobby();
        Assert.Equal("MainToLobby", anim.lastTrigger);
        Assert.False(PauseScript.quiting);
        screens.LobbyToHost();
        Assert.Equal("LobbyToHost", anim.lastTrigger);
        screens.MainToCredits();
        Assert.Equal("MainToCredits", anim.lastTrigger);
        screens.MainToTutorial();
        Assert.Equal("MainToTutorial", anim.lastTrigger);
        screens.GoBack();
        Assert.Equal("GoBack", anim.lastTrigger);
        screens.MainToOptions();
        Assert.Equal("MainToOptions", anim.lastTrigger);

        // Options start at 1280 x 720 and Good; one step up gives 1920 x 1080 and Beautiful.
        Text resolution = screens.resolutionText.GetComponent<Text>();
        Assert.Equal("1280 x 720", resolution.text);
        screens.resolutionPlus();
        Assert.Equal("1920 x 1080", resolution.text);
        Assert.Equal("Good", screens.qualityText.GetComponent<Text>().text);
        screens.qualityPlus();
        Assert.Equal("Beautiful", screens.qualityText.GetComponent<Text>().text);
        // Settings reach Screen and QualitySettings only through SaveOptions: one toggle saves
        // windowed 1920 x 1080, two more toggles land on the same mode again, and Beautiful saves
        // as quality level 4.
        screens.ScreenModeToggle();
        screens.SaveOptions();
        Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
        screens.ScreenModeToggle();
        screens.ScreenModeToggle();
        screens.SaveOptions();
        Assert.False(Screen.fullScreen);
        Assert.Equal(4, QualitySettings.GetQualityLevel());

        // AreYouSure swaps the main screen for the popup and NotSure swaps them back; ExitGame
        // asks the host to quit.
        screens.AreYouSure();
        Assert.True(screens.PopUp.activeSelf);
        Assert.False(screens.MainScreen.activeSelf);
        screens.NotSure();
        Assert.False(screens.PopUp.activeSelf);
        Assert.True(screens.MainScreen.activeSelf);
        screens.ExitGame();
        Assert.True(Host.quit);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J6_VolumeOptions()
    {
        // Saved volumes are written before the scene loads so MixLevels reads them at start into
        // both its sliders and the mixer parameters.
        Play.Fresh();
        PlayerPrefs.SetFloat("pp_masterVol", -10);
        PlayerPrefs.SetFloat("pp_sfxVol", -20);
        PlayerPrefs.SetFloat("pp_musicVol", -30);
        Host.Load("MainMenu");
        Host.Frame();
        MixLevels mix = GameObject.Find("Menu").GetComponent<MixLevels>();
        Assert.Equal((-10f, -20f, -30f), (mix.sliderMaster.value, mix.sliderSFX.value, mix.sliderMusic.value));
        Assert.Equal((-10f, -20f, -30f), (mix.masterMixer.values["masterVol"], mix.masterMixer.values["sfxVol"], mix.masterMixer.values["musicVol"]));

        // The Set methods write mixer parameters directly, while SaveOptions stores the slider
        // values, not the mixer values, under the pp_ keys: mixer at -1, -2, -3 and sliders at -4,
        // -5, -6 save as -4, -5, -6.
        mix.SetMasterLvl(-1);
        mix.SetSfxLvl(-2);
        mix.SetMusicLvl(-3);
        Assert.Equal((-1f, -2f, -3f), (mix.masterMixer.values["masterVol"], mix.masterMixer.values["sfxVol"], mix.masterMixer.values["musicVol"]));
        mix.sliderMaster.value = -4;
        mix.sliderSFX.value = -5;
        mix.sliderMusic.value = -6;
        mix.SaveOptions();
        Assert.Equal((-4f, -5f, -6f), (PlayerPrefs.GetFloat("pp_masterVol"), PlayerPrefs.GetFloat("pp_sfxVol"), PlayerPrefs.GetFloat("pp_musicVol")));
    }

    [Fact]
    public void An_empty_address_shows_the_connection_error_until_OK()
    {
        GameObject root = Menu();
        // An empty address is accepted on typing and fails only when Direct Connect is pressed,
        // replacing the main screen with EmptyConnectTarget until OK is clicked.
        GUI.Type("");
        Host.Frame();
        GUI.ClickButton("Direct Connect(IP)");
        Host.Frame(2);
        Assert.Contains("EmptyConnectTarget", GUI.Texts());
        Assert.DoesNotContain("Host", GUI.Texts());
        GUI.ClickButton("OK");
        Host.Frame(2);
        Assert.DoesNotContain("EmptyConnectTarget", GUI.Texts());
        Assert.Contains("Host", GUI.Texts());
        Assert.False(Network.isClient);

        // Calling the component directly gives the same failure, shown with the Connection Error
        // prefix, and OK again returns to the main screen.
        root.GetComponent<global::Menu>().TextChange("");
        root.GetComponent<global::Menu>().DirectConnect();
        Host.Frame();
        Assert.Contains("Connection Error: EmptyConnectTarget", GUI.Texts());
        GUI.ClickButton("OK");
        Host.Frame(2);
        Assert.Contains("Host", GUI.Texts());
    }

    [Fact]
    public void The_lobby_label_tells_each_player_its_own_role()
    {
        // On the host the label follows its own choice, and choosing Guard sends SetThiefPlayer
        // with false.
        Lobby host = Play.Hosted();
        host.SetPlayerThief();
        Assert.Equal("Connected, you will play as the Thief", Label(host));
        host.SetPlayerGuard();
        Assert.Equal("Connected, you will play as the Guard", Label(host));
        Assert.Equal(false, SentArg("SetThiefPlayer"));

        Lobby client = Client();
        // SetThiefPlayer from the server states the server's role, so the client label shows the
        // opposite: true makes it Guard, false makes it Thief and sets isThief.
        Network.PeerRPC(client.GetComponent<NetworkView>(), "SetThiefPlayer", true);
        Assert.Equal("Connected, you will play as the Guard", Label(client));
        Network.PeerRPC(client.GetComponent<NetworkView>(), "SetThiefPlayer", false);
        Assert.Equal("Connected, you will play as the Thief", Label(client));
        Assert.True(NetworkManager.isThief && !NetworkManager.isRTS);
    }

    [Fact]
    public void Resolution_and_quality_wrap_both_ways()
    {
        menuScript screens = Menu().GetComponent<menuScript>();
        Text resolution = screens.resolutionText.GetComponent<Text>();
        Text quality = screens.qualityText.GetComponent<Text>();
        // From 1280 x 720, two steps up pass 1920 x 1080 and wrap to 800 x 600; one step down from
        // there wraps back to 1920 x 1080.
        screens.resolutionPlus();
        screens.resolutionPlus();
        Assert.Equal("800 x 600", resolution.text);
        screens.resolutionMinus();
        Assert.Equal("1920 x 1080", resolution.text);
        // From Good, three steps up pass Beautiful and Fantastic and wrap to Fastest; one step
        // down wraps back to Fantastic.
        screens.qualityPlus();
        screens.qualityPlus();
        screens.qualityPlus();
        Assert.Equal("Fastest", quality.text);
        screens.qualityMinus();
        Assert.Equal("Fantastic", quality.text);
    }

    [Fact]
    public void A_client_losing_the_server_in_the_lobby_goes_back_to_the_menu()
    {
        Client();
        // When the server leaves, the client falls back to the Menu level after one frame without
        // raising errors.
        Network.PeerLeaves();
        Host.Frame();
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_player_leaving_hides_Start_again()
    {
        Lobby lobby = Play.Hosted();
        // When the joined peer leaves the host, the lobby goes back to waiting and hides Start.
        Network.PeerLeaves();
        Host.Frame();
        Assert.False(lobby.btnStart.activeSelf);
        Assert.True(lobby.textWaiting.activeSelf);
        Assert.False(lobby.textJoined.activeSelf);
    }
}

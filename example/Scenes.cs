using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the game: the scenes in build order, the prefabs and the placeholder art
/// (blank textures and silent clips) under the Resources paths the scripts load.
/// </summary>
public static class Scenes
{
    /// <summary>The lobby server is on this machine.</summary>
    public const string LobbyServer = "127.0.0.1";

    public static void Setup()
    {
        // Reset clears the scenes and Resources, so it has to come before the registrations below.
        Host.Reset();
        Host.Assets(MakeAssets);
        Host.AddScene("MainMenu", MainMenu);
        Host.AddScene("MPLobby", MPLobby);
        Host.AddScene("prototype_model", Level);
        Host.AddScene("SwitchSide", SwitchSideScene);
        Host.AddScene("Menu", MainMenu);
    }

    /// <summary>
    /// Components are added in the order given, after the tag is set; a null parent leaves the
    /// object at the root.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", params Type[] components)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent);
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    /// <summary>
    /// For a root object the local position is also the world position. Returning g lets calls
    /// chain.
    /// </summary>
    public static GameObject At(this GameObject g, float x, float y, float z)
    {
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Label(string name, Transform parent, string tag = "Untagged") => Obj(name, parent, tag, typeof(Text));

    /// <summary>
    /// Host.AwakeAll skips objects that are not active in the hierarchy, so a scene object hidden
    /// here is not awakened when its scene loads.
    /// </summary>
    static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    static BoxCollider Box(GameObject g, float x, float y, float z)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        return box;
    }

    static void MakeAssets()
    {
        foreach (string path in new[] { "Thief", "Guard", "guardCircle", "guardCircleInActive", "guardPointer", "warning_TreasureStolen",
            "MiscTextures/ui/Painting", "guardNumber01", "guardNumber02", "guardNumber03" })
            Host.Asset("Textures/" + path, new Texture2D());
        // Three colours of 60 frames each make 180 textures, each with a two digit index such as
        // guardRadarRed_07. Host.Asset names each one after the last part of its path.
        foreach (string colour in new[] { "Blue", "White", "Red" })
            for (int i = 0; i < 60; i++)
                Host.Asset("Textures/RadarAnimations/guardRadar" + colour + "/guardRadar" + colour + "_" + i.ToString("00"), new Texture2D());
        foreach (string clip in new[] { "Heist_Night_Sneaking", "Heist_Night_Sneaking_Escape", "Heist_Night_Sneaking_Suspense",
            "Heist_Night_Suspense", "footstep1", "footstep2", "footstep3", "GameoverBassline", "SendingGuardToSpot1", "SendingGuardToSpot2" })
            Host.Asset("Audio/" + clip, new AudioClip());

        GameObject fps = Obj("FPSPlayer", null, "FPSPlayer", typeof(CharacterController), typeof(AudioSource), typeof(FPSController));
        fps.GetComponent<FPSController>().ui_thief_mouse_lmb = new Texture2D();
        GameObject body = Obj("thief_ani", fps.transform, "Untagged", typeof(Animation));
        Obj("pPlane10", body.transform, "Untagged", typeof(SkinnedMeshRenderer));
        // WalkTo in Program finds this child by the name Camera and reads the thief's heading from
        // it.
        Obj("Camera", fps.transform, "Untagged", typeof(Camera)).At(0, 0.23f, 0);
        Host.Asset("Prefabs/FPSPlayer", fps);

        GameObject rts = Obj("RTSPlayer", null, "RTSPlayer", typeof(Camera), typeof(AudioSource), typeof(NetworkView), typeof(RTSController), typeof(PathRenderer));
        rts.GetComponent<PathRenderer>().lineMaterial = new Material(Shader.Find("Lines"));
        Host.Asset("Prefabs/RTSPlayer", rts);

        GameObject guard = Obj("Guard", null, "Guard", typeof(NetworkView), typeof(NavMeshAgent), typeof(SecurityGuard));
        Box(guard, 1, 2, 1);
        Host.Asset("Prefabs/Guard", guard);

        GameObject cam = Obj("Camera", null, "Untagged", typeof(CameraGuard), typeof(AudioSource));
        foreach (string light in new[] { "SpotLight", "SourceLight", "BleepingLight" }) Obj(light, cam.transform, "Untagged", typeof(Light));
        Host.Asset("Prefabs/Camera", cam);

        Host.Asset("Prefabs/OrthoCam", Obj("OrthoCam", null, "Untagged", typeof(Camera), typeof(OrthoCam)));

        // Program finds this canvas by its ThiefUI tag and reads its direct child Objective.
        GameObject ui = Obj("ThiefUI", null, "ThiefUI", typeof(Canvas));
        GameObject stamina = Obj("Stamina", ui.transform);
        Obj("StaminaBar", stamina.transform, "Untagged", typeof(RectTransform), typeof(Image));
        Label("StaminaText", stamina.transform);
        Label("Objective", ui.transform);
        Host.Asset("Prefabs/ThiefUI", ui);
    }

    static void MainMenu()
    {
        GameObject root = Obj("Menu", null, "Untagged", typeof(Animator), typeof(menuScript), typeof(Menu), typeof(MixLevels));
        GameObject lobbyScreen = Obj("Lobby", root.transform, "Untagged", typeof(Lobby));
        Obj("Server Address", lobbyScreen.transform, "Untagged", typeof(InputField));

        menuScript screens = root.GetComponent<menuScript>();
        screens.MainScreen = Obj("MainScreen", root.transform);
        // The pop-ups, the disconnect notice and the loading screen below all start inactive.
        screens.PopUp = Hidden(Obj("PopUp", root.transform));
        screens.PopUp_Restart = Hidden(Obj("PopUp_Restart", root.transform));
        screens.disconnected = Hidden(Label("Disconnected", root.transform));
        screens.resolutionText = Label("Resolution", root.transform);
        screens.qualityText = Label("Quality", root.transform);
        screens.screenModeToggle = Obj("Windowed", root.transform, "Untagged", typeof(Toggle));
        screens.textLbl = Label("Label", lobbyScreen.transform);

        Menu menu = root.GetComponent<Menu>();
        menu.LobbyServerIP = LobbyServer;
        menu.connectingText = Label("Connecting", lobbyScreen.transform);

        MixLevels mix = root.GetComponent<MixLevels>();
        mix.masterMixer = new AudioMixer();
        mix.sliderMaster = Obj("Master Volume", root.transform, "Untagged", typeof(Slider)).GetComponent<Slider>();
        mix.sliderSFX = Obj("SFX Volume", root.transform, "Untagged", typeof(Slider)).GetComponent<Slider>();
        mix.sliderMusic = Obj("Music Volume", root.transform, "Untagged", typeof(Slider)).GetComponent<Slider>();

        Lobby lobby = lobbyScreen.GetComponent<Lobby>();
        lobby.btnStart = Obj("Start", lobbyScreen.transform);
        lobby.textWaiting = Label("Waiting", lobbyScreen.transform);
        lobby.textJoined = Label("Joined", lobbyScreen.transform);
        // The lobby's label is the same Text as the menu's textLbl, so text written by either
        // script shows in one place; Program prints it from the lobby.
        lobby.textLbl = screens.textLbl;
        lobby.loadingScreen = Hidden(Obj("Loading", root.transform));

        Obj("White", Obj("Splash", null, "Untagged", typeof(Canvas)).transform, "Untagged", typeof(Image), typeof(FadeOut));
    }

    static void MPLobby()
    {
        GameObject root = Obj("Lobby", null, "Untagged", typeof(Lobby));
        Lobby lobby = root.GetComponent<Lobby>();
        // Only the label and the hidden loading screen are set here; the other Lobby fields keep
        // their defaults.
        lobby.textLbl = Label("Label", root.transform);
        lobby.loadingScreen = Hidden(Obj("Loading", root.transform));
    }

    /// <summary>
    /// The level: the spawn at the origin, the far treasure 45 ahead through the red zone, the
    /// doors 6 behind.
    /// </summary>
    public static void Level()
    {
        // A 100 by 1 by 120 box centred at y -0.5 and z 20. Its top is at y 0, and it spans x -50
        // to 50 and z -40 to 80, which covers the doors and the far treasure.
        Box(Obj("Floor").At(0, -0.5f, 20), 100, 1, 120);
        Obj("SpawnPoint", null, "SpawnPoint").At(0, 1, 0);
        Obj("Golden Vase", null, "Treasure").At(0, 1, 45);
        Obj("Silver Cup", null, "Treasure").At(6, 1, 3);
        // The two doors sit side by side at x -4 and 4, 6 behind the spawn, each with a 2 by 2 by
        // 0.5 box.
        Box(Obj("Front Door", null, "Door").At(-4, 1, -6), 2, 2, 0.5f);
        Box(Obj("Back Door", null, "Door").At(4, 1, -6), 2, 2, 0.5f);

        GameObject zone = Obj("Hall", null, "Zone", typeof(Zones)).At(0, 1, 20);
        // Layer 2 is Unity's Ignore Raycast layer.
        zone.layer = 2;
        // The trigger spans x -10 to 10, y -1 to 3 and z 15 to 25, so a walk along x 0 from the
        // spawn to the treasure at z 45 crosses it.
        Box(zone, 20, 4, 10).isTrigger = true;
        zone.GetComponent<Zones>().message = "The thief is in the hall";
        // The colour tag Red matches the tags of the Red Zone sprite and the Hall Floor below.
        zone.GetComponent<Zones>().colorTag = "Red";

        Obj("OuterWall", null, "OuterWall");
        Obj("Roof", null, "Roof", typeof(MeshRenderer)).At(0, 5, 20);
        // A yaw of -90 turns this guard spawn to face -x, toward x 0. The second spawn keeps the
        // default +z facing, and the camera spawn faces +x.
        Obj("GuardSpawn", null, "GuardSpawn").At(15, 1, 20).transform.eulerAngles = new Vector3(0, -90, 0);
        Obj("GuardSpawn", null, "GuardSpawn").At(-15, 1, 40);
        Obj("CameraSpawn", null, "CameraSpawn").At(0, 4, 30).transform.eulerAngles = new Vector3(0, 90, 0);

        GameObject painting = Obj("Painting", null, "Untagged", typeof(Painting)).At(3, 1.5f, 10);
        painting.transform.eulerAngles = new Vector3(10, 0, 0);
        painting.layer = 2;
        // The 3 by 3 by 3 trigger is centred at x 3 and the tilt is about the x axis, so it
        // reaches from x 1.5 to 4.5 and a walk straight along x 0 does not touch it.
        Box(painting, 3, 3, 3).isTrigger = true;

        // The red zone sprite starts fully transparent.
        Obj("Red Zone", null, "Red", typeof(SpriteRenderer), typeof(ZoneTags)).At(0, 0.1f, 20).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        GameObject building = Obj("Building", null, "Untagged", typeof(PrepareSaturation));
        // The hall floor carries the same Red tag and a desaturation material, under a Building
        // that has PrepareSaturation.
        Obj("Hall Floor", building.transform, "Red", typeof(MeshRenderer)).GetComponent<MeshRenderer>().materials =
            new[] { new Material(Shader.Find("Transparent/DeSatShader")) };

        Obj("NetworkManager", null, "Untagged", typeof(AssetPool), typeof(NetworkManager));
        Obj("Music", null, "Untagged", typeof(AudioSource), typeof(NetworkView), typeof(MusicScript));

        // The pause canvas starts disabled with its pop-ups hidden. Program and RTSController find
        // its GameOverText label by tag.
        GameObject pause = Obj("PauseMenu", null, "Untagged", typeof(Animator), typeof(PauseScript));
        PauseScript ps = pause.GetComponent<PauseScript>();
        GameObject screen = Obj("PauseScreen", pause.transform, "Untagged", typeof(Canvas));
        screen.GetComponent<Canvas>().enabled = false;
        ps.PauseScreen = screen;
        ps.MainScreen = Obj("MainScreen", screen.transform);
        Obj("Resume", ps.MainScreen.transform);
        ps.PopUp = Hidden(Obj("PopUp", screen.transform));
        ps.PopUp_Restart = Hidden(Obj("PopUp_Restart", screen.transform));
        ps.PopUpSwitchSide = Hidden(Obj("PopUpSwitchSide", screen.transform));
        Label("GameOverText", screen.transform, "GameOverText");

        Obj("Restart", null, "Untagged", typeof(RestartButton));
        Obj("Fade", null, "Untagged", typeof(Fading)).GetComponent<Fading>().fadeOutTexture = new Texture2D();
    }

    static void SwitchSideScene()
    {
        // The switch-side scene uses the same lobby server address as the menu.
        Obj("SwitchSide", null, "Untagged", typeof(NetworkView), typeof(SwitchSide)).GetComponent<SwitchSide>().LobbyServerIP = LobbyServer;
    }
}

/*
 * Checks behaviour inside the level for both roles: spawn positions, thief movement, stamina and
 * camera limits, zones, being caught, the camera transition, the loot preview and paintings. Each
 * test enters the level with Play.AsThief or Play.AsCommander, which J7 shows placing each side at
 * its spawn. Input comes from Input and Program.WalkTo on the thief, or from messages injected
 * with Network.PeerRPC and Network.PeerInstantiate. Results are read from transforms, animation
 * state, UI text, Network.sent and GUI.drawn after Host.Frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Returns the whole label, so assertions compare strings such as "Stamina: 95", not numbers.
    /// </summary>
    static string Stamina() => GameObject.FindWithTag("ThiefUI").transform.FindChild("Stamina").FindChild("StaminaText").GetComponent<Text>().text;

    [Fact]
    public void J7_LevelSetup()
    {
        FPSController thief = Play.AsThief();
        Assert.Equal(new Vector3(0, 1, 0), thief.transform.position);
        Assert.NotNull(GameObject.FindWithTag("ThiefUI"));
        Assert.NotNull(thief.GetComponent<AudioListener>());
        Assert.True(Play.Sent("FPSPlayerMade"));

        RTSController rts = Play.AsCommander();
        Assert.Equal(new Vector3(0, 10, 0), rts.transform.position);
        // The commander's camera starts pitched 75 degrees down, checked to three decimals.
        Assert.Equal(75, rts.transform.eulerAngles.x, 3);
        Assert.Equal(new[] { new Vector3(15, 1, 20), new Vector3(-15, 1, 40) },
            GameObject.FindGameObjectsWithTag("Guard").Select(g => g.transform.position));
        // Exactly one untagged object in the level carries a CameraGuard.
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.GetComponent<CameraGuard>() != null);
        Assert.True(Play.Sent("RTSPlayerMade"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J8_ThiefMovement()
    {
        FPSController thief = Play.AsThief();
        Transform cam = thief.transform.FindChild("Camera");
        // One frame at 18 turns the thief's model to yaw 90, 5 degrees per unit. The axis is reset
        // at once so the turning stops.
        Input.SetAxis("Mouse X", 18);
        Host.Frame();
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(90, thief.anim.transform.eulerAngles.y, 3);
        Input.Press(KeyCode.W);
        // Facing yaw 90, W walks along +x: after 50 frames x is about 5, to one decimal, and z is
        // still 0.
        Host.Frame(50);
        Assert.Equal(5, thief.transform.position.x, 1);
        Assert.Equal(0, thief.transform.position.z, 3);
        Assert.Equal("Walk", thief.anim.playing);
        Assert.Contains(thief.GetComponent<AudioSource>().played, c => c == AssetPool.FootStep1 || c == AssetPool.FootStep2 || c == AssetPool.FootStep3);

        Input.Press(KeyCode.LeftShift);
        Host.Frame(50);
        // MoveState 2 is running. In this run, 50 frames of running cost 5 stamina, and 100 frames
        // standing still afterwards regain 2.
        Assert.Equal(2, thief.MoveState);
        Assert.Equal(65, cam.GetComponent<Camera>().fieldOfView);
        Assert.Equal("Run", thief.anim.playing);
        // Both flags of the MoveStateChanged message sent to the other side must be true while
        // running.
        Assert.Contains(Network.sent, s => s.name == "MoveStateChanged" && (bool)s.args[0] && (bool)s.args[1]);
        Assert.Equal("Stamina: 95", Stamina());

        Input.Release(KeyCode.LeftShift);
        Input.Release(KeyCode.W);
        Host.Frame(100);
        Assert.Equal("Stamina: 97", Stamina());
        Assert.Equal("Idle", thief.anim.playing);
    }

    [Fact]
    public void J10_Zones()
    {
        FPSController thief = Play.AsThief();
        RTSController remote = GameObject.FindWithTag("RTSPlayer").GetComponent<RTSController>();
        // Entering the hall sends SendZoneMessage with AllBuffered. The thief's copy of the
        // commander gets the text too, and walking back to the origin resets the zone to
        // "Untagged" and the message to empty.
        Program.WalkTo(thief.transform, new Vector3(0, 1, 20), 0.5f);
        Assert.Contains(Network.sent, s => s.name == "SendZoneMessage" && s.mode == RPCMode.AllBuffered
            && (string)s.args[0] == "The thief is in the hall" && (string)s.args[1] == "Red");
        Assert.Equal("Red", FPSController.CurrentZone);
        Assert.Equal("The thief is in the hall", remote.zoneMessage);
        Program.WalkTo(thief.transform, Vector3.zero, 0.5f);
        Assert.Equal("Untagged", FPSController.CurrentZone);
        Assert.Equal("", remote.zoneMessage);

        RTSController rts = Play.AsCommander();
        Material floor = GameObject.Find("Hall Floor").GetComponent<MeshRenderer>().materials[0];
        SpriteRenderer sprite = GameObject.Find("Red Zone").GetComponent<SpriteRenderer>();
        Host.Frame(60);
        // With no zone message, the hall floor is fully desaturated after 60 frames. After the
        // message plus 60 frames it is back to 0, while the red zone sprite grows more opaque
        // frame by frame.
        Assert.Equal(1, floor.GetFloat("_Desaturation"));
        Network.PeerRPC(NetworkManager.Thief.GetComponent<NetworkView>(), "SendZoneMessage", "The thief is in the hall", "Red");
        Assert.Equal("The thief is in the hall", rts.zoneMessage);
        Host.Frame();
        float alpha = sprite.color.a;
        Host.Frame();
        Assert.True(sprite.color.a > alpha);
        Host.Frame(60);
        Assert.Equal(0, floor.GetFloat("_Desaturation"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J11_Caught()
    {
        FPSController thief = Play.AsThief();
        // The guard appears next to the thief at (1, 1, 0), tilted on every axis. One frame is
        // enough for the capture.
        GameObject guard = Network.PeerInstantiate(AssetPool.Guard, new Vector3(1, 1, 0), Quaternion.Euler(30, 45, 20));
        Host.Frame();
        Assert.Equal("Busted", Play.Text("GameOverText"));
        AudioSource audio = thief.GetComponent<AudioSource>();
        Assert.Equal(AssetPool.GameLost, audio.clip);
        Assert.True(audio.isPlaying);
        Assert.True(Play.Sent("ThiefLost"));
        // Layer 2 is the one Physics.Raycast skips, so the caught guard no longer blocks rays.
        Assert.Equal(2, guard.layer);
        Vector3 pose = guard.transform.eulerAngles;
        Assert.Equal(45, pose.y, 3);
        // The guard is stood upright: yaw 45 stays, and the x and z tilts are removed, checked
        // together as their sum.
        Assert.Equal(0, pose.x + pose.z, 3);

        RTSController rts = Play.AsCommander();
        Network.PeerRPC(NetworkManager.Thief.GetComponent<NetworkView>(), "ThiefLost");
        // No frame is run here, so the commander must handle ThiefLost as soon as the message
        // arrives.
        Assert.True(rts.thiefGotCaught);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J19_CameraTransition()
    {
        FPSController thief = Play.AsThief();
        GameObject ui = GameObject.FindWithTag("ThiefUI");
        // Adding CamTrans to a camera starts the transition toward the end point (-10, 30, -12).
        // While it moves, the roof, the thief UI and the thief's own camera are hidden. It arrives
        // within 350 frames and then disables itself.
        GameObject trans = Scenes.Obj("TransCam", null, "Untagged", typeof(Camera), typeof(CamTrans));
        Vector3 end = new Vector3(-10, 30, -12);
        Host.Frame();
        float before = Vector3.Distance(trans.transform.position, end);
        Host.Frame(50);
        Assert.True(Vector3.Distance(trans.transform.position, end) < before);
        Assert.False(GameObject.Find("Roof").GetComponent<MeshRenderer>().enabled);
        Assert.False(ui.activeSelf);
        Assert.False(thief.transform.FindChild("Camera").gameObject.activeSelf);
        Host.Frame(300);
        Assert.Equal(end.ToString(), trans.transform.position.ToString());
        Assert.False(trans.GetComponent<CamTrans>().enabled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J20_LootPreview()
    {
        FPSController thief = Play.AsThief();
        Host.Frame(41);
        // The preview is a second Golden Vase, not the one to steal. Its rotation changes every
        // frame while the thief's preview camera draws it into a 0.2-by-0.2 corner of the screen.
        GameObject copy = GameObject.FindGameObjectsWithTag("Treasure").Single(g => g.name.StartsWith("Golden Vase") && g != thief.targetToSteal);
        Quaternion turn = copy.transform.rotation;
        Host.Frame();
        Assert.NotEqual(turn, copy.transform.rotation);
        Rect rect = thief.orthoCam.GetComponent<Camera>().rect;
        Assert.Equal((0.4f, 0.7f, 0.2f, 0.2f), (rect.x, rect.y, rect.width, rect.height));
        Program.WalkTo(thief.transform, thief.targetToSteal.transform.position, 1.2f);
        // Clicking at the screen centre within reach of the target closes the preview.
        Input.Click(new Vector3(640, 360, 0));
        Host.Frame();
        Assert.False(thief.orthoCam.activeSelf);

        Play.AsCommander();
        GameObject other = Object.Instantiate(AssetPool.OrthoCam);
        Host.Frame();
        // An OrthoCam created on the commander's side turns off both itself and its camera.
        Assert.False(other.GetComponent<OrthoCam>().enabled);
        Assert.False(other.GetComponent<Camera>().enabled);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J21_Paintings()
    {
        FPSController thief = Play.AsThief();
        GameObject painting = GameObject.Find("Painting");
        Program.WalkTo(thief.transform, new Vector3(3, 1, 9), 0.2f);
        Assert.Contains(GUI.drawn, d => d.image == AssetPool.StraightenPainting);
        // A guard's CharacterController right next to the painting must neither hide the
        // straighten prompt nor log an error.
        Scenes.Obj("Guard").At(3, 1, 10).AddComponent<CharacterController>();
        Host.Frame(2);
        Assert.Contains(GUI.drawn, d => d.image == AssetPool.StraightenPainting);
        Assert.Empty(Host.errors);
        Input.Click(new Vector3(640, 360, 0));
        Host.Frame();
        // Straightening zeroes the painting's x tilt and disables its collider, so the prompt
        // stays gone.
        Assert.Equal(0, painting.transform.eulerAngles.x, 3);
        Assert.False(painting.GetComponent<BoxCollider>().enabled);
        Assert.DoesNotContain(GUI.drawn, d => d.image == AssetPool.StraightenPainting);
    }

    [Fact]
    public void Without_a_SpawnPoint_the_thief_starts_at_0_2_0_with_an_error()
    {
        Play.Fresh();
        // The level is built without its SpawnPoint. Hosting as the thief then spawns it at (0, 2,
        // 0) and records the error message checked below.
        Host.AddScene("x", () => { Scenes.Level(); Object.Destroy(GameObject.FindWithTag("SpawnPoint")); });
        Network.InitializeServer(2, 25565, false);
        NetworkManager.ServerIsThief = true;
        Host.Load("x");
        Assert.Equal(new Vector3(0, 2, 0), NetworkManager.Thief.transform.position);
        Assert.Contains("no spawnpoints found", Host.errors);
    }

    [Fact]
    public void Running_needs_over_20_stamina_and_stops_at_0()
    {
        FPSController thief = Play.AsThief();
        Input.SetAxis("Mouse X", 1);
        Input.Press(KeyCode.W);
        Input.Press(KeyCode.LeftShift);
        Host.Frame(150, 0.1f);
        // After 150 frames the thief is still running. Within 60 more, stamina reaches 0 and it
        // drops to walking.
        Assert.Equal(2, thief.MoveState);
        Host.Frame(60, 0.1f);
        Assert.Equal(1, thief.MoveState);
        Assert.Equal("Stamina: 0", Stamina());
        Host.Frame(185, 0.1f);
        // Walking continues 185 frames after stamina ran out and turns back to running within 10
        // more, once stamina is over 20 as the test name states.
        Assert.Equal(1, thief.MoveState);
        Host.Frame(10, 0.1f);
        Assert.Equal(2, thief.MoveState);
    }

    [Fact]
    public void The_camera_pitch_stays_within_50_up_and_60_down()
    {
        FPSController thief = Play.AsThief();
        Transform cam = thief.transform.FindChild("Camera");
        Input.SetAxis("Mouse Y", -4);
        Host.Frame(5);
        // Looking down stops at pitch 60. Looking up stops at 50 degrees, which eulerAngles
        // reports as 360 - 50 = 310.
        Assert.Equal(60, cam.eulerAngles.x, 3);
        Input.SetAxis("Mouse Y", 4);
        Host.Frame(10);
        Assert.Equal(310, cam.eulerAngles.x, 3);
    }
}

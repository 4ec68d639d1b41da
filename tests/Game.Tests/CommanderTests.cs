/*
 * Exercises the commander's side of the level, and the guard, camera and music scripts both sides
 * share. Each test starts a session with Play.AsCommander, or Play.AsThief for the other side.
 * Some tests teleport the thief or give guards orders directly, and some inject the thief peer's
 * messages with Network.PeerRPC. Host.Frame then advances the game by whole frames. Results are
 * read from what the frames record: GUI.drawn images, GL and debug lines, Network.sent messages,
 * audio clips and transforms. Most tests also require Host.errors to stay empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CommanderTests
{
    static SecurityGuard[] Guards() => GameObject.FindGameObjectsWithTag("Guard").Select(g => g.GetComponent<SecurityGuard>()).ToArray();

    /// <summary>
    /// Keeps every drawn image whose name begins with "guard", in draw order, cut at its first
    /// underscore, so assertions compare base names. A name without an underscore comes through
    /// whole.
    /// </summary>
    static string[] Markers() => GUI.drawn.Where(d => d.image != null && d.image.name.StartsWith("guard")).Select(d => d.image.name.Split('_')[0]).ToArray();

    /// <summary>
    /// Sets the position directly rather than walking, so no collision or trigger stands in the
    /// way. The frames that follow give the sight and music scripts time to react.
    /// </summary>
    static void MoveThief(float x, float y, float z, int frames)
    {
        NetworkManager.Thief.transform.position = new Vector3(x, y, z);
        Host.Frame(frames);
    }

    /// <summary>
    /// Distance is measured on x and z only, so a guard standing at any height still counts. It
    /// succeeds on the first frame within 0.5 units and gives up with false after 500 frames.
    /// </summary>
    static bool Reaches(SecurityGuard guard, Vector3 p)
    {
        for (int i = 0; i < 500; i++)
        {
            Host.Frame();
            if (Vector3.Distance(new Vector3(p.x, 0, p.z), new Vector3(guard.transform.position.x, 0, guard.transform.position.z)) < 0.5f) return true;
        }
        return false;
    }

    [Fact]
    public void J12_GuardCommander()
    {
        RTSController rts = Play.AsCommander();
        SecurityGuard[] guards = Guards();
        NetworkView thief = NetworkManager.Thief.GetComponent<NetworkView>();
        // Two guards, three markers each, always in the order radar, inactive circle, number.
        Assert.Equal(new[] { "guardRadarWhite", "guardCircleInActive", "guardNumber01", "guardRadarWhite", "guardCircleInActive", "guardNumber02" }, Markers());

        Rect marker = GUI.drawn.First(d => d.image != null && d.image.name.StartsWith("guardRadar")).rect;
        // GUI rects count y from the top of the screen, while mouse positions count it from the
        // bottom, hence Screen.height - y. The 32-pixel offsets aim inside the marker rather than
        // at its corner.
        Input.Click(new Vector3(marker.x + 32, Screen.height - marker.y - 32, 0));
        Host.Frame();
        Assert.True(guards[0].isSelected);
        Assert.False(guards[1].isSelected);
        Assert.Equal("guardCircle", Markers()[1]);

        // The second argument 1 clicks the right mouse button, which sends the selected guard to
        // the clicked spot, here the screen centre.
        Input.Click(new Vector3(640, 360, 0), 1);
        Host.Frame();
        Assert.Equal("guardRadarBlue", Markers()[0]);
        Host.Frame(400);
        // Comparing the ToString forms rounds both vectors to the same printed precision, so tiny
        // float drift after 400 frames of walking does not fail the check.
        Assert.Equal(new Vector3(0, 1, 2.68f).ToString(), guards[0].transform.position.ToString());
        Assert.Equal("guardRadarRed", Markers()[0]);

        // With LeftShift held, right clicks queue patrol points instead of replacing the order:
        // two clicks give two entries. The three send-guard sounds are one per order click, this
        // move included.
        Input.Press(KeyCode.LeftShift);
        Input.Click(new Vector3(640, 500, 0), 1);
        Host.Frame();
        Input.Click(new Vector3(900, 500, 0), 1);
        Host.Frame();
        Input.Release(KeyCode.LeftShift);
        Assert.Equal(2, guards[0].patrolPaths.Count);
        Assert.Equal(3, rts.GetComponent<AudioSource>().played.Count(c => c == AssetPool.SendGuard1 || c == AssetPool.SendGuard2));

        Network.PeerRPC(thief, "SendZoneMessage", "The thief is in the hall", "Red");
        GameObject vase = GameObject.Find("Golden Vase");
        Network.PeerRPC(thief, "StoleTreasure", "Golden Vase");
        Host.Frame();
        Assert.Contains("The thief is in the hall", GUI.Texts());
        // A destroyed UnityEngine.Object converts to false, so this checks that the stolen vase
        // was removed.
        Assert.False(vase);
        Assert.Contains(GUI.drawn, d => d.image == AssetPool.warning_TreasureStolen);

        Vector3 start = rts.transform.position;
        Input.Press(KeyCode.D);
        Input.Press(KeyCode.W);
        Input.SetAxis("Mouse ScrollWheel", 0.1f);
        Host.Frame(10);
        // Ten frames with D, W and a 0.1 scroll move the camera 4 along x and z and 10 down in y.
        Assert.Equal((start + new Vector3(4, -10, 4)).ToString(), rts.transform.position.ToString());

        Network.PeerRPC(thief, "ThiefLost");
        Host.Frame();
        Assert.Equal("Thief caught", Play.Text("GameOverText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J13_SecurityGuards()
    {
        Play.AsCommander();
        SecurityGuard guard = Guards()[0];
        // The first guard stands at (15, 1, 20), so a thief at (5, 1, 20) is ten units in front of
        // it. At (0, 1, 0) the thief is out of its sight.
        MoveThief(5, 1, 20, 1);
        Assert.True(guard.SeeingPlayer);
        MoveThief(0, 1, 0, 1);
        Assert.False(guard.SeeingPlayer);

        Vector3 a = new Vector3(15, 0, 10), b = new Vector3(5, 0, 10), c = new Vector3(5, 0, 5);
        guard.GoTo(a);
        Assert.True(Reaches(guard, a));
        // After reaching b, then c, the guard returns to b, so the patrol loops instead of
        // stopping at the last point.
        guard.AddPatrolPoint(b);
        guard.AddPatrolPoint(c);
        Assert.True(Reaches(guard, b));
        Assert.True(Reaches(guard, c));
        Assert.True(Reaches(guard, b));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J14_SecurityCameras()
    {
        Play.AsCommander();
        Transform cam = GameObject.Find("Camera(Clone)").transform;
        Light spot = cam.GetChild(0).GetComponent<Light>();
        AudioSource sound = cam.GetComponent<AudioSource>();
        Network.sent.Clear();

        // The spotlight escalates while the thief stays seen. It is green after 20 frames, orange
        // ten frames later, and red after 80 more, with a message sent at each of the last two
        // steps.
        MoveThief(6, 1, 30, 20);
        Assert.Equal(Color.green, spot.color);
        Host.Frame(10);
        Assert.Equal(new Color(1, 0.5f, 0), spot.color);
        Assert.Equal(1f, sound.pitch);
        Assert.True(Play.Sent("SawPlayer"));
        Host.Frame(80);
        Assert.Equal(Color.red, spot.color);
        Assert.Equal(1.1f, sound.pitch);
        Assert.True(Play.Sent("AlertPlayer"));
        MoveThief(0, 1, 0, 1);
        Assert.Equal(Color.green, spot.color);
        Assert.Equal(0.8f, sound.pitch);
        Assert.True(Play.Sent("UnSawPlayer"));

        // The extra camera starts at yaw 10. DeltaAngle keeps its sweep continuous across 0: a yaw
        // of 350 reads as -20, not 340. northMin and northMax start at 0, so they only reach ±30
        // if the sweep goes that far to both sides.
        Transform north = Object.Instantiate(AssetPool.CameraGuard, new Vector3(0, 4, -30), Quaternion.Euler(0, 10, 0)).transform;
        float min = 360, max = 0, northMin = 0, northMax = 0;
        for (int i = 0; i < 600; i++)
        {
            Host.Frame();
            min = System.Math.Min(min, cam.eulerAngles.y);
            max = System.Math.Max(max, cam.eulerAngles.y);
            northMin = System.Math.Min(northMin, Mathf.DeltaAngle(10, north.eulerAngles.y));
            northMax = System.Math.Max(northMax, Mathf.DeltaAngle(10, north.eulerAngles.y));
        }
        Assert.InRange(min, 59.5f, 60.5f);
        Assert.InRange(max, 119.5f, 120.5f);
        Assert.InRange(northMin, -30.5f, -29.5f);
        Assert.InRange(northMax, 29.5f, 30.5f);
    }

    [Fact]
    public void J15_Music()
    {
        Play.AsCommander();
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        Assert.Equal(AssetPool.sneaking, music.clip);
        Assert.True(music.isPlaying);

        // Losing sight for 30 frames does not end the suspense. After 70 unseen frames the
        // suspense clip still plays, and within 10 more it changes to sneaking_suspense and
        // gotUnSpotted is sent.
        MoveThief(5, 1, 20, 2);
        Assert.Equal(AssetPool.suspense, music.clip);
        Assert.True(Play.Sent("gotSpotted"));
        MoveThief(17, 1, 20, 30);
        MoveThief(5, 1, 20, 60);
        Assert.Equal(AssetPool.suspense, music.clip);
        Assert.False(Play.Sent("gotUnSpotted"));
        MoveThief(17, 1, 20, 70);
        Assert.Equal(AssetPool.suspense, music.clip);
        Host.Frame(10);
        Assert.Equal(AssetPool.sneaking_suspense, music.clip);
        Assert.True(Play.Sent("gotUnSpotted"));
        Host.Frame(185, 0.2f);
        Assert.Equal(AssetPool.sneaking_suspense, music.clip);
        Host.Frame(10, 0.2f);
        Assert.Equal(AssetPool.sneaking, music.clip);

        Network.PeerRPC(NetworkManager.Thief.GetComponent<NetworkView>(), "StoleTreasure", "Golden Vase");
        Host.Frame();
        Assert.Equal(AssetPool.sneaking_escape, music.clip);

        // On the thief's side, the same clip change is driven only by the gotSpotted message to
        // the Music view.
        Play.AsThief();
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        Network.PeerRPC(Play.View("Music"), "gotSpotted");
        Host.Frame();
        Assert.Equal(AssetPool.suspense, music.clip);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void J22_GuardRoutes()
    {
        Play.AsCommander();
        SecurityGuard[] guards = Guards();
        guards[0].GoTo(new Vector3(5, 0, 20));
        guards[1].AddPatrolPoint(new Vector3(-15, 0, 30));
        guards[1].AddPatrolPoint(new Vector3(-5, 0, 30));
        Host.Frame();
        // Counts are after one frame with one guard moving and one holding two patrol points.
        // Route vertices sit at y 0.2, as the check for (-5, 0, 30) shows.
        Assert.Equal(4, GL.lines.Count(l => l.color.Equals(Color.white)));
        Assert.Equal(8, GL.lines.Count(l => l.color.Equals(Color.green)));
        Assert.Contains(GL.lines, l => l.vertex.ToString() == new Vector3(-5, 0.2f, 30).ToString());
        Assert.Equal(3, Host.debugLines.Count(l => l.color.Equals(Color.green)));
    }

    [Fact]
    public void A_thief_too_near_a_camera_or_behind_a_wall_is_not_seen()
    {
        Play.AsCommander();
        CameraGuard cam = GameObject.Find("Camera(Clone)").GetComponent<CameraGuard>();
        Network.sent.Clear();
        // Standing this close to the camera, the thief stays unseen for 40 frames.
        MoveThief(3.5f, 2.5f, 30, 40);
        Assert.False(cam.SeeingPlayer);

        // The wall at x 3 stands between the camera and a thief at (6, 1, 30). The wall at x 10
        // stands between the first guard at x 15 and a thief at x 5.
        Scenes.Obj("Wall").At(3, 2, 30).AddComponent<BoxCollider>().size = new Vector3(0.2f, 4, 4);
        Scenes.Obj("Wall").At(10, 1, 20).AddComponent<BoxCollider>().size = new Vector3(0.2f, 2, 4);
        MoveThief(6, 1, 30, 40);
        Assert.False(cam.SeeingPlayer);
        Assert.False(Play.Sent("SawPlayer"));
        MoveThief(5, 1, 20, 1);
        Assert.False(Guards()[0].SeeingPlayer);
    }

    [Fact]
    public void Music_suspense_ends_early_when_the_thief_is_out_of_range()
    {
        Play.AsCommander();
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        MoveThief(5, 1, 20, 2);
        // Eighty frames out of sight give sneaking_suspense. Stepping to the origin then sends
        // outOfRange and returns to sneaking at once, without waiting.
        MoveThief(17, 1, 20, 80);
        Assert.Equal(AssetPool.sneaking_suspense, music.clip);
        MoveThief(0, 1, 0, 1);
        Assert.True(Play.Sent("outOfRange"));
        Assert.Equal(AssetPool.sneaking, music.clip);

        MoveThief(5, 1, 20, 2);
        // Leaving sight for x 30 instead ends with plain sneaking after the same 80 frames.
        MoveThief(30, 1, 20, 80);
        Assert.Equal(AssetPool.sneaking, music.clip);

        Play.AsThief();
        music = GameObject.Find("Music").GetComponent<AudioSource>();
        Network.PeerRPC(Play.View("Music"), "gotUnSpotted");
        Network.PeerRPC(Play.View("Music"), "outOfRange");
        Host.Frame();
        Assert.Equal(AssetPool.sneaking, music.clip);
    }
}

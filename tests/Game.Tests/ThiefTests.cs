/*
 * Plays the thief's side of the level from Play.AsThief: the target treasure is chosen and synced,
 * clicking on it from close range destroys it and opens the escape door, and reaching the door
 * ends the game as a thief win. A second test builds a level with every treasure removed and
 * expects its setup to log an error.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ThiefTests
{
    [Fact]
    public void J9_StealAndEscape()
    {
        FPSController thief = Play.AsThief();
        Assert.Equal("Golden Vase", thief.targetToSteal.name);
        Assert.True(Play.Sent("SyncTreasure"));
        Text objective = GameObject.FindWithTag("ThiefUI").transform.FindChild("Objective").GetComponent<Text>();
        Assert.Equal("Steal the Golden Vase", objective.text);

        // Walks to within 1.2 units of the vase, then clicks at 640, 360 to steal it.
        Program.WalkTo(thief.transform, thief.targetToSteal.transform.position, 1.2f);
        // Keeps a reference because once stolen the vase is destroyed, which makes the reference
        // compare false.
        GameObject vase = thief.targetToSteal;
        Input.Click(new Vector3(640, 360, 0));
        Host.Frame();
        Assert.False(vase);
        Assert.True(thief.doorToEscape.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal("Get to the " + thief.doorToEscape.name, objective.text);
        Assert.True(Play.Sent("StoleTreasure"));
        Assert.Equal(AssetPool.sneaking_escape, GameObject.Find("Music").GetComponent<AudioSource>().clip);

        // Walks until the game-over flag is set, then runs one more frame before checking that
        // ThiefWon was sent.
        Program.WalkTo(thief.transform, thief.doorToEscape.transform.position, 0, () => PauseScript.gameOver);
        Host.Frame();
        Assert.True(Play.Sent("ThiefWon"));
        Assert.Equal("Mission Successful", Play.Text("GameOverText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void A_level_without_treasure_is_an_error()
    {
        Play.Fresh();
        // Hosts as the server with the thief role before loading, so the level's own setup runs
        // and finds no object tagged Treasure.
        Host.AddScene("empty", () => { Scenes.Level(); foreach (GameObject t in GameObject.FindGameObjectsWithTag("Treasure")) Object.Destroy(t); });
        Network.InitializeServer(2, 25565, false);
        NetworkManager.ServerIsThief = true;
        Host.Load("empty");
        Host.Frame();
        Assert.Contains("UnityException: No treasures placed in the level!", Host.errors);
    }
}

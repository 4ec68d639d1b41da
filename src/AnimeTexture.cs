/*
 * Plays a numbered run of textures as a looping animation. The constructor loads every frame up
 * front and starts a stopwatch; GetFrame then moves on by one frame whenever more than 16 ms have
 * passed since the last step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class AnimeTexture
{
    private List<Texture2D> frames = new List<Texture2D>();
    private int currentFrame = 0;

    private long oldTime;
    private Stopwatch stopwatch = new Stopwatch();

    public AnimeTexture(string PathandName, int amount)
    {
        stopwatch.Reset();
        stopwatch.Start();
        LoadFrames(PathandName, amount);
    }
    /// <summary>
    /// Steps at most one frame per call, so the playback rate also depends on how often callers
    /// ask. The stopwatch restarts on each step, and the index wraps to 0 after the last frame.
    /// </summary>
    public Texture2D GetFrame()
    {
        if(stopwatch.ElapsedMilliseconds > 16)
        {
            currentFrame++;
            stopwatch.Reset();
            stopwatch.Start();
            if (currentFrame >= frames.Count)
                currentFrame = 0;
        }
        return frames[currentFrame];
    }

    void LoadFrames(string PathandName, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // Frame numbers below 10 get a leading zero: i = 5 loads PathandName + "05" and i = 12
            // loads PathandName + "12". A path that isn't found adds null.
            frames.Add(Resources.Load(PathandName + (i < 10 ? "0" : "") + i) as Texture2D);
        }
    }
}

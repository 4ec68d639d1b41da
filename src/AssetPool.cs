/*
 * Loads prefabs, textures, radar animations and audio clips from Resources in Awake. It exposes
 * them through static fields so that other scripts can use them without holding a reference. The
 * fields stay null until an instance's Awake runs, and each Awake overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetPool : MonoBehaviour
{
    /// <summary>
    /// Static, so every script sees one shared set. Each field is null before Awake runs or when
    /// its resource path is not found.
    /// </summary>
    public static GameObject FPSPlayer;
    public static GameObject RTSPlayer;
    public static GameObject Guard;
    public static GameObject CameraGuard;
    public static GameObject OrthoCam;

    public static Texture2D ThiefArrow;
    public static Texture2D GuardArrow;
    /// <summary>
    /// Each AnimeTexture keeps its own stopwatch and frame index, so every caller of GetFrame on
    /// one of these fields moves the same animation forward.
    /// </summary>
    public static AnimeTexture GuardRadarBlue;
    public static AnimeTexture GuardRadarWhite;
    public static AnimeTexture GuardRadarRed;
    /// <summary>
    /// Guard number badges loaded by LoadNumbers; index 0 holds the file ending in "01".
    /// </summary>
    public static List<Texture2D> NumTextures;

    public static Texture2D GuardCircleActive;
    public static Texture2D GuardCircleInActive;
    public static Texture2D GuardCircleArrow;
    public static Texture2D warning_TreasureStolen;
    public static Texture2D StraightenPainting;
    
    public static GameObject Text3D;

    //Audio Clips
    //THIEF AUDIO
    public static AudioClip sneaking;
    public static AudioClip sneaking_escape;
    public static AudioClip sneaking_suspense;
    public static AudioClip suspense;
    public static AudioClip FootStep1;
    public static AudioClip FootStep2;
    public static AudioClip FootStep3;

    public static AudioClip GameLost;
    public static AudioClip SendGuard1;
    public static AudioClip SendGuard2;

    public static GameObject ThiefUI;

    /// <summary>
    /// Resources.Load finds assets by path relative to a Resources folder with no file extension;
    /// the "as" casts give null when the asset is missing or of another type.
    /// </summary>
    private void Awake()
    {
        FPSPlayer = Resources.Load("Prefabs/FPSPlayer") as GameObject;
        RTSPlayer = Resources.Load("Prefabs/RTSPlayer") as GameObject;
        Guard = Resources.Load("Prefabs/Guard") as GameObject;

        ThiefArrow = Resources.Load("Textures/Thief") as Texture2D;
        GuardArrow = Resources.Load("Textures/Guard") as Texture2D;

        Text3D = Resources.Load("Prefabs/3DText") as GameObject;

        CameraGuard = Resources.Load("Prefabs/Camera") as GameObject;
        OrthoCam = Resources.Load("Prefabs/OrthoCam") as GameObject;

        // Each radar colour has 60 frames, named with suffixes 00 to 59 by AnimeTexture's zero
        // padding.
        GuardRadarBlue = new AnimeTexture("Textures/RadarAnimations/guardRadarBlue/guardRadarBlue_", 60);
        GuardRadarWhite = new AnimeTexture("Textures/RadarAnimations/guardRadarWhite/guardRadarWhite_", 60);
        GuardRadarRed = new AnimeTexture("Textures/RadarAnimations/guardRadarRed/guardRadarRed_", 60);

        // With amount 3 this loads guardNumber01, guardNumber02 and guardNumber03.
        NumTextures = LoadNumbers("Textures/guardNumber", 3);

        GuardCircleActive = Resources.Load("Textures/guardCircle") as Texture2D;
        GuardCircleInActive = Resources.Load("Textures/guardCircleInActive") as Texture2D;
        GuardCircleArrow = Resources.Load("Textures/guardPointer") as Texture2D;
        warning_TreasureStolen = Resources.Load("Textures/warning_TreasureStolen") as Texture2D;
        StraightenPainting = Resources.Load("Textures/MiscTextures/ui/Painting") as Texture2D;

        sneaking = Resources.Load("Audio/Heist_Night_Sneaking") as AudioClip;
        sneaking_escape = Resources.Load("Audio/Heist_Night_Sneaking_Escape") as AudioClip;
        sneaking_suspense = Resources.Load("Audio/Heist_Night_Sneaking_Suspense") as AudioClip;

        suspense = Resources.Load("Audio/Heist_Night_Suspense") as AudioClip;

        FootStep1 = Resources.Load("Audio/footstep1") as AudioClip;
        FootStep2 = Resources.Load("Audio/footstep2") as AudioClip;
        FootStep3 = Resources.Load("Audio/footstep3") as AudioClip;


        GameLost = Resources.Load("Audio/GameoverBassline") as AudioClip;
        SendGuard1 = Resources.Load("Audio/SendingGuardToSpot1") as AudioClip;

        SendGuard2 = Resources.Load("Audio/SendingGuardToSpot2") as AudioClip;

        ThiefUI = Resources.Load("Prefabs/ThiefUI") as GameObject;
}

    /// <summary>
    /// Unlike AnimeTexture.LoadFrames, this counts from 1, and the bound i &lt; amount + 1 makes
    /// the last number equal to amount. The same padding rule applies: 9 becomes "09" and 10 stays
    /// "10".
    /// </summary>
    List<Texture2D> LoadNumbers(string PathandName, int amount)
    {
        List<Texture2D> tempList = new List<Texture2D>();
        for (int i = 1; i < amount + 1; i++)
        {
            tempList.Add(Resources.Load(PathandName + (i < 10 ? "0" : "") + i) as Texture2D);
        }
        return tempList;
    }
}

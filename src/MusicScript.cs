/*
 * Chooses the looping background track from guard sightings and the theft state. The non-thief
 * peer polls every SecurityGuard's SeeingPlayer, sends gotSpotted when a sighting starts, and
 * sends gotUnSpotted after 1.5 s unseen. Both peers then make the same clip changes. Ending a
 * sighting starts a lastSeen countdown from timerMax (38 s at timerTick 1) on the
 * suspense-sneaking clip. When the countdown ends, or the thief gets farther than maxDistance from
 * the spotter, the plain sneaking or escape clip returns depending on isStolen, which
 * FPSController sets.
 */
using UnityEngine;


public class MusicScript : MonoBehaviour {

    /// <summary>
    /// Collected once in Start, so only guards present at that moment are polled.
    /// </summary>
    private SecurityGuard[] guards;
    public float timerMax = 38f;
    public float timerTick = 1f;
    private bool isVisible = false;
    private bool wasVisible = false;
    private bool wasStolen = false;
    public static bool isStolen = false;
    /// <summary>
    /// Seconds left on the post-sighting countdown. lastLastSeen holds its value from the previous
    /// frame so the countdown's end can be detected once.
    /// </summary>
    private float lastSeen = 0.0f;
    /// <summary>
    /// Grace period after the last guard loses sight. A sighting regained within it never starts
    /// the countdown.
    /// </summary>
    public float unspotCD = 0.0f;
    private bool countingCD = false;
    private float lastLastSeen = 0.0f;
    public float maxDistance = 10f;
    private SecurityGuard spotter;

    private AudioClip sneaking;
    private AudioClip sneaking_escape;
    private AudioClip sneaking_suspense;
    private AudioClip suspense;
    public AudioSource audioSource;

	void Start () {
        sneaking = Resources.Load("Audio/Heist_Night_Sneaking") as AudioClip;
        sneaking_escape = Resources.Load("Audio/Heist_Night_Sneaking_Escape") as AudioClip;
        sneaking_suspense = Resources.Load("Audio/Heist_Night_Sneaking_Suspense") as AudioClip;
        suspense = Resources.Load("Audio/Heist_Night_Suspense") as AudioClip;

        audioSource = gameObject.GetComponent<AudioSource>();
        audioSource.clip = sneaking;
        audioSource.loop = true;
        audioSource.Play();

        // The array is sized by one tag search and filled by a second, so both searches must
        // return the same guards.
        guards = new SecurityGuard[GameObject.FindGameObjectsWithTag("Guard").Length];

        int aantal = 0;

        foreach(GameObject guard in GameObject.FindGameObjectsWithTag("Guard"))
        {
            guards[aantal] = guard.GetComponent<SecurityGuard>();
            aantal++;
        }

        Debug.Log("editor is hosting: " + Network.isServer + ", the thief is hosting: " + NetworkManager.ServerIsThief);
	}
	
	void Update () 
    {
        if (!NetworkManager.isThief)
        {
            isVisible = false;

            // isVisible is true if any guard sees the player. spotter is the last such guard in
            // array order, and the range check uses it.
            for (int i = 0; i < guards.Length; i++)
            {
                if (guards[i].SeeingPlayer)
                {
                    isVisible = true;
                    spotter = guards[i];
                }
            }

            if (wasVisible != isVisible)
            {
                if (isVisible)
                {
                    GetComponent<NetworkView>().RPC("gotSpotted", RPCMode.OthersBuffered);
                    // A new sighting inside the grace period ends the pending countdown.
                    countingCD = false;
                }
                else
                {
                    unspotCD = 1.5f;
                    countingCD = true;
                }
            }

            // When the grace period runs out, the countdown starts at timerMax on both sides. This
            // peer sets its own clip, and the RPC makes the other peer do the same.
            if (countingCD && unspotCD < 0f)
            {
                lastSeen = lastLastSeen = timerMax;
                countingCD = false;
                isVisible = false;
                audioSource.clip = sneaking_suspense;
                audioSource.Play();
                GetComponent<NetworkView>().RPC("gotUnSpotted", RPCMode.OthersBuffered);
            }
            else if (countingCD)
            {
                unspotCD -= 1f * Time.deltaTime;
            }

            // If the thief is more than maxDistance from the spotter, the countdown ends early
            // here, and outOfRange ends it on the other peer.
            if (lastSeen > 0f && Vector3.Distance(spotter.transform.position, GameObject.FindGameObjectWithTag("FPSPlayer").transform.position) > maxDistance)
            {
                lastSeen = 0f;
                GetComponent<NetworkView>().RPC("outOfRange", RPCMode.OthersBuffered);
            }
        }

        // On the thief peer, isVisible only changes through the RPCs. A false-to-true change plays
        // the suspense clip on both peers.
        if (wasVisible != isVisible)
        {
            wasVisible = isVisible;

            if (isVisible)
            {
                audioSource.clip = suspense;
                audioSource.Play();
            }
        }

        // The theft switches to the escape track once, using wasStolen as the edge flag. Clearing
        // wasVisible lets a continuing sighting retrigger suspense next frame.
        if (isStolen && !wasStolen)
        {
            audioSource.clip = sneaking_escape;
            audioSource.Play();
            wasStolen = true;
            wasVisible = false;
        }
        if (!isStolen && wasStolen)
        {
            audioSource.clip = sneaking;
            audioSource.Play();
            wasStolen = false;
        }

        if (lastSeen > 0f)
        {
            lastSeen -= timerTick * Time.deltaTime;
        }
        if (lastSeen <= 0f)
        {
            // lastLastSeen above lastSeen means the countdown reached zero on this frame (starting
            // it sets both, so an out-of-range thief ends it at once), so the music switches back
            // exactly once instead of restarting every frame.
            if (!isStolen && lastLastSeen > lastSeen)
            {
                isVisible = false;
                audioSource.clip = sneaking;
                audioSource.Play();
            }
            else if (isStolen && lastLastSeen > lastSeen)
            {
                isVisible = false;
                audioSource.clip = sneaking_escape;
                audioSource.Play();
            }
        }

        lastLastSeen = lastSeen;

        // Stored last, so the next frame's checks compare against this frame's final visibility.
        wasVisible = isVisible;
	}

    [RPC]
    void gotSpotted()
    {
        isVisible = true;
    }

    [RPC]
    void gotUnSpotted()
    {
        isVisible = false;
        lastSeen = lastLastSeen = timerMax;
        audioSource.clip = sneaking_suspense;
        audioSource.Play();
    }

    [RPC]
    void outOfRange()
    {
        lastSeen = 0f;
    }
}

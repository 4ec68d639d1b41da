/*
 * Runs a networked first-person thief. On the owning client, FixedUpdate reads mouse and WASD
 * input to turn the body and camera, bob the camera, run on stamina and move the
 * CharacterController. Other copies disable the component and hide their camera, and are driven by
 * the RotationChanged and MoveStateChanged RPCs. Start picks a treasure and buffers its name to
 * the other peers. Reaching it picks an exit door, and entering that door's trigger sets
 * thiefLeft, which OnGUI turns into a ThiefWon RPC. Once PauseScript.gameOver is set after a
 * capture, FixedUpdate orbits the camera around the caught thief.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(NetworkView))]
[RequireComponent(typeof(CharacterController))]
public class FPSController : MonoBehaviour 
{
	Transform t;
	CharacterController controller;
	Transform cam;
    /// <summary>
    /// The "thief_ani" child: its yaw follows mouse X each physics step and is sent to the other
    /// peers, while remote copies play their animations on it.
    /// </summary>
    Transform thief;
    AudioSource audio;

	/// <summary>
	/// running means the controller currently moves at runSpeed and drains stamina. isRunning marks
	/// that the shift-run state was entered, so MoveState is set to 2 or back only on that
	/// transition rather than every step.
	/// </summary>
	bool running;
	/// <summary>
	/// Vertical speed built up from gravity while not grounded and reset to zero on ground, then
	/// fed into the y of the move vector.
	/// </summary>
	float jumpSpeed;

	/// <summary>
	/// Objective progress goes treasureChosen, then stoleTheTreasure, then thiefLeft. The steal
	/// code clears the first flag when it sets the second, and DisableObjectives clears all three.
	/// </summary>
	public bool treasureChosen = false;
	public bool stoleTheTreasure = false;
	public bool thiefLeft = false;
	public GameObject targetToSteal;
	public GameObject doorToEscape;
    float timer = 0;

    public Animation anim;
    NetworkView nView;
    /// <summary>
    /// Set only by DisableObjectives. It makes OnGUI show "Busted" and makes FixedUpdate's
    /// game-over branch run the capture camera.
    /// </summary>
    bool thiefLost = false;
    public Texture2D ui_thief_mouse_lmb;
    public Font MyFont;
    float currentLerpTime;

    /// <summary>
    /// True if either the controller's own ground flag or the downward raycast finds ground in the
    /// current physics step.
    /// </summary>
    bool IsGrounded;
    bool raycastGrounded;
    bool isMoving;
    bool isRunning;

    float distanceToTarget = 100f;
    public float moveSpeed = 5;
    public float runSpeed = 10;
    [Tooltip("The amount of how much stamina you lose when running")]
    public float drainSpeed = 5;
    [Tooltip("The amount of how much stamina you gain over time")]
    public float stamineRegen = 1;
    public float mouseSensitivity = 5;

    public float jumpHeight = 1;
    public float fallSpeed = 1;
    /// <summary>
    /// Static and shared, set on every peer by SendZoneMessage to the zone's color tag, or to
    /// "Untagged" on leaving a zone.
    /// </summary>
    public static string CurrentZone = "Green";

    /// <summary>
    /// 0 is idle, 1 is walk, and any other value is treated as run by Update. LastMoveState holds
    /// the value Update last acted on, so animation and RPC changes fire only once per change.
    /// </summary>
    public float MoveState = 0;
    public float LastMoveState = 0;

    /// <summary>
    /// Kept between 0 and 100. It drains while running and moving and regenerates otherwise, and a
    /// run can only start while it is above 20.
    /// </summary>
    float stamina = 100.0f;

    [Tooltip("The minimum distance between spawn -> treasure and treasure -> door")]
    public float minDistanceTargets = 40f;

    /// <summary>
    /// Bobbing phase in radians, advanced each physics step and wrapped back below 2π.
    /// </summary>
    float Bobtimer = 0f;
    public GameObject StaminaUI;
    public GameObject staminaBar;
    public GameObject StaminaText;
    public GameObject Objective;
    public GameObject pauseScreen;
    public GameObject orthoCam;

	/// <summary>
	/// Seconds the capture camera takes to settle at its full 3-unit distance after it stops
	/// touching a wall.
	/// </summary>
	float lerpTime = 0.5f;

    public float fadeSpeed = 0.8f;
    private float alpha = 1f;
    private int drawDepth = -1000;
    private int fadeDir = -1;

    public float bobbingSpeed = 0.2f;
    public float bobbingAmount = 0.05f;  
    /// <summary>
    /// Local camera height at rest, and the centre line that the bobbing oscillates around.
    /// </summary>
    public float midpoint = 0.23f;

    /// <summary>
    /// When false, coming within 1.4 units of the treasure steals it without a click, and no prompt
    /// is drawn.
    /// </summary>
    public bool StealRequiresKeypress = true;

    void Start ()
    {
        // Only the thief's client looks up its HUD pieces. OnGUI reads them under the same isThief
        // check, so other peers never touch these fields.
        if (NetworkManager.isThief)
        {
            StaminaUI = GameObject.FindWithTag("ThiefUI").transform.FindChild("Stamina").gameObject;
            staminaBar = StaminaUI.transform.FindChild("StaminaBar").gameObject;
            StaminaText = StaminaUI.transform.FindChild("StaminaText").gameObject;
            Objective = GameObject.FindWithTag("ThiefUI").transform.FindChild("Objective").gameObject;
           GameObject.FindGameObjectWithTag("OuterWall").SetActive(false);
        }
        // Resets the shared flag that MusicScript watches, so the round begins on the plain
        // sneaking track.
        MusicScript.isStolen = false;
        t = transform;
        controller = t.GetComponent<CharacterController>();
        cam = t.FindChild("Camera");
        anim = t.FindChild("thief_ani").GetComponent<Animation>();

        nView = t.GetComponent<NetworkView>();
        thief = t.FindChild("thief_ani");

        Debug.Log("FPS PLAYER MADE");

		audio = t.GetComponent<AudioSource>();

        RenderSettings.ambientIntensity = 0.147f;
        PauseScript.gameOver = false;

        // The owner hides and locks the cursor and sets its own body mesh to ShadowsOnly. The
        // first-person camera then does not see the body, but the body still casts a shadow.
        if (GetComponent<NetworkView>().isMine)
        {
           Cursor.visible = false;
           Cursor.lockState = CursorLockMode.Locked;
           NetworkManager.Thief.transform.GetChild(0).FindChild("pPlane10").GetComponent<SkinnedMeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }
        else
        {
            // A remote copy stops running Update, FixedUpdate and OnGUI and turns its camera off,
            // so only the owner's input moves this player.
            enabled = false;
            cam.gameObject.SetActive(false);
            anim.Play("Idle", PlayMode.StopAll);
        }


        // Prefers treasures farther than minDistanceTargets from the spawn and falls back to any
        // treasure. For example, with 5 treasures of which 2 lie beyond 40 units, one of those 2
        // is picked. If none lie beyond, any of the 5 is picked, since Random.Range on ints
        // excludes its upper bound.
        if (!NetworkManager.isRTS)
        {
            GameObject[] treasureList = GameObject.FindGameObjectsWithTag("Treasure");
            if (treasureList.Length != 0)
            {
                List<GameObject> farTreasures = new List<GameObject>();
                for (int i = 0; i < treasureList.Length; i++)
                {
                    if (Vector3.Distance(transform.position, treasureList[i].transform.position) > minDistanceTargets)
                    {
                        farTreasures.Add(treasureList[i]);
                    }
                }
                Debug.Log("Treasures: "+ treasureList.Length+ "  treasures outside minDistance: "+farTreasures.Count);
                if (farTreasures.Count != 0)
                {
                    targetToSteal = farTreasures[Random.Range(0, farTreasures.Count)];
                }
                else
                {
                    targetToSteal = treasureList[Random.Range(0, treasureList.Length)];
                    Debug.Log("no treasure was found that wasn't inside the minDistance");
                }
                
                treasureChosen = true;
            }
            else
            {
                // Throwing here ends Start, so no treasure is synced and no ortho camera is
                // created.
                throw (new UnityException("No treasures placed in the level!"));
            }

            // Only the name is sent, buffered for later joiners. Receivers resolve it with
            // GameObject.Find, which returns a single match, so the name must identify one object.
            nView.RPC("SyncTreasure", RPCMode.OthersBuffered, targetToSteal.name);

            // This camera stays active until the treasure is stolen, when FixedUpdate deactivates
            // it.
            orthoCam = Instantiate(AssetPool.OrthoCam);
        }

    }

    [RPC]
    void SyncTreasure(string treasure)
    {
        // Runs on the receiving peers and replaces their targetToSteal with the object of that
        // name.
        targetToSteal = GameObject.Find(treasure);
    }

	void OnTriggerEnter(Collider col)
	{
		// Sent AllBuffered, so every peer, including ones that join later, gets the last zone
		// entered.
		if(col.tag == "Zone")
		{
			nView.RPC ("SendZoneMessage", RPCMode.AllBuffered, col.GetComponent<Zones>().message, col.GetComponent<Zones>().colorTag);

		}
		// The door only counts once the treasure is stolen. Clearing stoleTheTreasure also stops
		// OnGUI from overwriting the objective text afterwards.
		if(stoleTheTreasure && col.gameObject == doorToEscape)
		{
			thiefLeft = true;
			stoleTheTreasure = false;
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if(col.tag == "Zone")
		{
			// Leaving any zone clears the message and resets the color tag to "Untagged".
			nView.RPC ("SendZoneMessage", RPCMode.AllBuffered, string.Empty, "Untagged");
		}
	}

	[RPC]
	public void SendZoneMessage(string message, string colortag)
	{
		// Runs on every peer and needs an object tagged "RTSPlayer" with an RTSController in each
		// scene.
		RTSController rts = GameObject.FindGameObjectWithTag("RTSPlayer").GetComponent<RTSController>();
		rts.zoneMessage = message;
		CurrentZone = colortag;
	}

	void DisableObjectives()
	{
		// Clearing the flags stops the steal check in FixedUpdate and the objective text in OnGUI.
		// thiefLost switches to the capture view.
		treasureChosen = false;
		stoleTheTreasure = false;
		thiefLeft = false;
		thiefLost = true;
	}
	
	public void ThiefGotCaught()
    {
        // First frees the cursor and clears objectives, then broadcasts ThiefLost. It then places
        // the camera 2 units along x and 1 up from the thief and makes the body visible with full
        // shadows again, so the capture camera can see it.
        MoveState = 0;
        Debug.Log("thief has lost");
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
		DisableObjectives();
		nView.RPC("ThiefLost", RPCMode.AllBuffered);
        cam.position = new Vector3(NetworkManager.Thief.transform.position.x + 2, NetworkManager.Thief.transform.position.y + 1, NetworkManager.Thief.transform.position.z);
        
        t.FindChild("thief_ani").gameObject.SetActive(true);
        NetworkManager.Thief.transform.GetChild(0).FindChild("pPlane10").GetComponent<SkinnedMeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        GameObject[] guardsToRagdoll = GameObject.FindGameObjectsWithTag("Guard");
        for (int i = 0; i < guardsToRagdoll.Length; i++)
        {
            // Layer 2 is Unity's built-in Ignore Raycast layer. The default raycast in the capture
            // camera therefore passes through guards, and each guard is stood upright with only
            // its yaw kept.
            guardsToRagdoll[i].layer = 2;
            guardsToRagdoll[i].transform.localEulerAngles = new Vector3(0, guardsToRagdoll[i].transform.eulerAngles.y, 0);
        }
    }

    [RPC]
    public void ThiefLost()
    {
        // Runs on every peer through AllBuffered. It stops gameplay in FixedUpdate, loops the lost
        // clip and tells the RTS controller about the catch.
        PauseScript.gameOver = true;
        audio.loop = true;
        audio.clip = AssetPool.GameLost;
        audio.Play();
        RTSController rts = GameObject.FindGameObjectWithTag("RTSPlayer").GetComponent<RTSController>();
        rts.thiefGotCaught = true;
    }

    [RPC]
    public void StoleTreasure(string target)
    {
        // Sent only to other peers, since the thief destroys its own copy of the treasure right
        // after sending.
        GameObject.FindGameObjectWithTag("RTSPlayer").GetComponent<RTSController>().DestroyTreasure(target);
    }

    [RPC]
    public void ThiefWon()
    {
        PauseScript.gameOver = true;
        MoveState = 0;
    }

    [RPC]
    public void RotationChanged(Vector3 rotation)
    {
        // Applies the owner's full body rotation, which is sent every physics step.
        thief.eulerAngles = rotation;
    }

    [RPC]
    public void MoveStateChanged(bool isMoving, bool isRunning)
    {
        // Maps the two flags to the same clips that Update plays locally: not moving is Idle,
        // moving is Walk, and moving while running is Run.
        if (isMoving)
        {
            if (isRunning)
            {
                anim.Play("Run", PlayMode.StopAll);
            }
            else
            {
                anim.Play("Walk", PlayMode.StopAll);
            }
        }
        else
        {
            anim.Play("Idle", PlayMode.StopAll);
        }
    }

	void OnGUI()
	{
        // OnGUI runs for each GUI event, so several times per frame. The texts are rewritten every
        // time, and a later branch overwrites an earlier one.
        if (NetworkManager.isThief)
        {
            if (thiefLost)
            {
                GameObject.FindGameObjectWithTag("GameOverText").GetComponent<Text>().text = "Busted"; 
            }
            if (treasureChosen)
            {
                Objective.GetComponent<Text>().text = "Steal the " + targetToSteal.name;
            }
            if (stoleTheTreasure)
            {
                Objective.GetComponent<Text>().text = "Get to the " + doorToEscape.name;
            }
            if (thiefLeft)
            {
                // The first pass after escaping sends ThiefWon and sets gameOver itself. Every
                // later pass takes the else branch and shows the success text.
                if (!PauseScript.gameOver)
                {
                    nView.RPC("ThiefWon", RPCMode.AllBuffered);
                    PauseScript.gameOver = true;
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
                else
                {
                    GameObject.FindGameObjectWithTag("GameOverText").GetComponent<Text>().text = "Mission Successful";
                }
            }

            if (!PauseScript.gameOver && NetworkManager.isThief)
            {
                // The bar slides left by 600 pixels times the missing fraction. For example,
                // stamina 75 gives -600 × 0.25 = -150, and the text shows the value truncated to
                // an int.
                staminaBar.GetComponent<RectTransform>().anchoredPosition = new Vector3(-600 * (1 - stamina / 100), 0, 0);
                StaminaText.GetComponent<Text>().text = "Stamina: " + (int)stamina;

                // Below 25, green and blue fall with stamina, so 12.5 gives (1, 0.5, 0.5) and 0
                // gives pure red. Otherwise the bar is white.
                if (stamina < 25)
                {
                    float complement = stamina / 25;
                    staminaBar.GetComponent<Image>().color = new Color(1, complement, complement);
                }
                else
                {
                    staminaBar.GetComponent<Image>().color = new Color(1, 1, 1);
                }
            }

            // Uses the same 1.4-unit threshold as the steal check in FixedUpdate. The click prompt
            // is sized to a quarter of the screen height.
            if (!stoleTheTreasure && !PauseScript.gameOver && NetworkManager.isThief && Vector3.Distance(transform.position, targetToSteal.transform.position) < 1.4 && StealRequiresKeypress)
            {
                GUI.color = Color.white;
                GUI.DrawTexture(new Rect(Screen.width / 2 - 0.25f * Screen.height / 4, Screen.height / 2 - 0.25f * Screen.height / 4, 0.25f * Screen.height, 0.25f * Screen.height), ui_thief_mouse_lmb);
            }
        }
	}

    private void SelectDoorToEscape()
    {
        // Retags every "Door" as "Exit" first, so this and any later search find them under one
        // tag.
        GameObject[] doors = GameObject.FindGameObjectsWithTag("Door");
		if(doors.Length != 0)
		{
			for (int i = 0; i < doors.Length; i++)
			{
				doors[i].tag = "Exit";
			}
			
		}
        
        doors = GameObject.FindGameObjectsWithTag("Exit");
        if (doors.Length != 0)
        {
            List<GameObject> farDoors = new List<GameObject>();
            for (int i = 0; i < doors.Length; i++)
            {
                // Each exit needs a BoxCollider. Making it a trigger lets OnTriggerEnter detect
                // the thief walking into the chosen door.
                doors[i].GetComponent<BoxCollider>().isTrigger = true;
                if (Vector3.Distance(transform.position, doors[i].transform.position) > minDistanceTargets)
                {
                    farDoors.Add(doors[i]);
                }
            }
            Debug.Log("Doors: "+doors.Length+"  doors outside minDistance: "+farDoors.Count);
            // Same far-first choice as the treasure in Start, measured from where the theft
            // happens.
            if (farDoors.Count != 0)
            {
                doorToEscape = farDoors[Random.Range(0, farDoors.Count)];
            }
            else
            {
                doorToEscape = doors[Random.Range(0, doors.Length)];
                Debug.Log("no door was found that wasn't inside the minDistance");
            }
            
        }
        else
        {
            throw (new UnityException("No exits placed in the level!"));
        }
    }

	// Update is called once per frame
	void Update () 
	{
        // Acts only when FixedUpdate changed MoveState. It resets the field of view to 60 and
        // widens it to 65 for running, plays the clip locally and tells the other peers.
        if (MoveState != LastMoveState)
        {
            cam.GetComponent<Camera>().fieldOfView = 60f;
            if (MoveState == 0)
            {
                anim.Play("Idle", PlayMode.StopAll);
                nView.RPC("MoveStateChanged", RPCMode.Others, false, false);
            }
            else if (MoveState == 1)
            {
                nView.RPC("MoveStateChanged", RPCMode.Others, true, false);
                anim.Play("Walk", PlayMode.StopAll);
            }
            else
            {
                anim.Play("Run", PlayMode.StopAll);
                nView.RPC("MoveStateChanged", RPCMode.Others, true, true);
                cam.GetComponent<Camera>().fieldOfView = 65f;
            }

            LastMoveState = MoveState;
        }
	}
    void FixedUpdate()
    {
        // Camera bobbing is skipped while paused, leaving the camera where it was.
        if (!PauseScript.Paused)
        {
            float hBob = 0.0f;
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");
            Vector3 localPos = cam.transform.localPosition;

           // Running advances the phase 0.2 radians per physics step, twice the walking rate.
           if (MoveState == 2)
           {
               bobbingSpeed = 0.2f;
            }

            else
            {
                bobbingSpeed = 0.1f;
            }

            // With no axis input the phase resets, so the next bob starts from the midpoint.
            if (Mathf.Abs(h) == 0f && Mathf.Abs(v) == 0f)
            {
                Bobtimer = 0.0f;
            }

            else
            {
                // Sine is read before the phase advances, so the first moving step has hBob 0 and
                // the camera stays at the midpoint. At 0.1 per step a full cycle takes about 63
                // steps (2π / 0.1).
                hBob = Mathf.Sin(Bobtimer);
                Bobtimer = Bobtimer + bobbingSpeed;
                if (Bobtimer > Mathf.PI * 2)
                {
                    Bobtimer = Bobtimer - (Mathf.PI * 2);
                }
            }
            if (hBob != 0)
            {
                float waveSlice = hBob * bobbingAmount;
                // The summed input is clamped to 1, so diagonal input does not double the bob. For
                // example, h = v = 1 gives 2, clamped to 1, for a peak of ±bobbingAmount (0.05).
                float translateChange = Mathf.Abs(h) + Mathf.Abs(v);
                translateChange = Mathf.Clamp(translateChange, 0f, 1f);
                waveSlice = translateChange * waveSlice;

                localPos.y = midpoint + waveSlice;

            }
            
            else
            {
                localPos.y = midpoint;

            }
            cam.transform.localPosition = localPos;
        }
        // Gameplay runs until gameOver. After that, the else branch only animates the capture
        // camera.
        if (!PauseScript.gameOver)
        {
            if (treasureChosen)
            {
                distanceToTarget = Vector3.Distance(transform.position, targetToSteal.transform.position);
                if (distanceToTarget < 1.4)
                {
                    // Steps run in order. The door is chosen from the current position, the RPC
                    // reads targetToSteal.name, and only then is the treasure destroyed.
                    if (Input.GetMouseButtonDown(0) || (StealRequiresKeypress == false) )
                    {
                        SelectDoorToEscape();
                        stoleTheTreasure = true;
                        treasureChosen = false;
                        transform.GetComponent<NetworkView>().RPC("StoleTreasure", RPCMode.OthersBuffered, targetToSteal.name);

                        Destroy(targetToSteal);
                        MusicScript.isStolen = true;
                        orthoCam.SetActive(false);
                    }
                }
            }
            if (stoleTheTreasure && doorToEscape != null)
            {
                distanceToTarget = Vector3.Distance(transform.position, doorToEscape.transform.position);
            }
            //raycast miracle wow
            RaycastHit hitPoint;
            // The ray reaches a tenth of the controller height past half of it. For example,
            // height 2 gives 1 + 0.2 = 1.2 units, so ground just below still counts when the
            // controller's own flag misses it.
            raycastGrounded = Physics.Raycast(t.position, -Vector3.up, out hitPoint, controller.height/2 + controller.height/10);

            if(controller.isGrounded || raycastGrounded)
            {
                IsGrounded = true;
            }
                
            else
            {
                IsGrounded = false;
            }

            //also needs to be forced
            if (!PauseScript.Paused)
            {
                thief.eulerAngles += new Vector3(0, Input.GetAxis("Mouse X") * mouseSensitivity, 0);
                nView.RPC("RotationChanged", RPCMode.Others, thief.eulerAngles);

                // The camera turns on both axes, while the body only turns on yaw.
                cam.eulerAngles += new Vector3(-Input.GetAxis("Mouse Y") * mouseSensitivity, Input.GetAxis("Mouse X") * mouseSensitivity, 0);

                // eulerAngles.x lies in 0–360, so looking up gives values near 360. Values from
                // 270 to 310 snap to 310 (50° up), and values from 60 to 90 snap to 60 (60° down).
                // For example, a pitch of 300 becomes 310.
                if (cam.eulerAngles.x < 310 && cam.eulerAngles.x > 270)
                {
                    cam.eulerAngles = new Vector3(310, cam.eulerAngles.y, 0);
                }

                if (cam.eulerAngles.x > 60 && cam.eulerAngles.x < 90)
                {
                    cam.eulerAngles = new Vector3(60, cam.eulerAngles.y, 0);
                }

                // calculate the moveVector
                Vector3 moveVector = Vector3.zero;
                if (Input.GetKey(KeyCode.W))
                {
                    moveVector += cam.forward;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    moveVector -= cam.forward;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    moveVector -= cam.right;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    moveVector += cam.right;
                }

                // Flattening before normalizing keeps the camera pitch from changing the walking
                // speed and keeps diagonals from being faster. For example, W+D gives (1, 0, 1) /
                // √2.
                moveVector.y = 0;
                moveVector.Normalize();


                // MoveState is written only when movement starts or stops, so a run state of 2 is
                // not overwritten each step while moving.
                if (moveVector.magnitude > 0.1f)
                {
                    if(!isMoving)
                    MoveState = 1;
                    isMoving = true;
                }
                else
                {
                    if (isMoving)
                        MoveState = 0;
                    isMoving = false;
                }

                // Running doubles the timer rate, giving a step about every 0.8 s walking and 0.4
                // s running, but only while no clip is playing. Random.Range(1,4) on ints yields
                // 1, 2 or 3.
                if(isMoving)
                {
                    if(running)
                    {
                        timer += Time.deltaTime * 2;
                    }
                    else
                    {
                        timer += Time.deltaTime;
                    }

                    if(timer > .8f && !audio.isPlaying)
                    {
                        int rand = Random.Range(1,4);

                        switch(rand)
                        {
                            case 1:
                                audio.clip = AssetPool.FootStep1;
                                break;

                            case 2:
                                audio.clip = AssetPool.FootStep2;
                                break;

                            case 3:
                                audio.clip = AssetPool.FootStep3;
                                break;
                        }

                        audio.PlayOneShot(audio.clip);
                        timer = 0;
                    }
                }
                else
                {
                    audio.Pause();
                }


                // Stamina drains at drainSpeed per second only while running and moving. With the
                // default 5, a full 100 lasts 20 s, and reaching 0 drops back to walking.
                if (running)
                {
                    if (moveVector.magnitude > .1f)
                    {
                        stamina -= Time.deltaTime * drainSpeed;
                        if (stamina <= 0)
                        {
                            stamina = 0;
                            running = false;
                            if (isRunning)
                            {
                                MoveState = 1;
                            }
                            isRunning = false;
                        }
                    }
                    else
                        if (stamina < 100)
                        {
                            stamina += Time.deltaTime * stamineRegen;
                            if (stamina >= 100)
                            {
                                stamina = 100;
                            }
                        }
                }
                else
                    if (stamina < 100)
                    {
                        stamina += Time.deltaTime * stamineRegen;
                        if (stamina >= 100)
                        {
                            stamina = 100;
                        }
                    }
                

                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    // The 20-point threshold applies only to starting a run. Once running, it
                    // continues until stamina hits 0 or shift is released.
                    if (stamina > 20)
                    {
                        if (!isRunning)
                        {
                            if (moveVector.magnitude > .1f)
                            {
                                MoveState = 2;
                            }
                            isRunning = true;
                        }

                        running = true;
                    }
                }
                else
                {
                    running = false;
                    // Releasing shift during a run returns to walk if still moving, else to idle.
                    if (isRunning)
                    {
                        if (moveVector.magnitude > .1f)
                        {
                            MoveState = 1;
                        }
                        else
                        {
                            MoveState = 0;
                        }
                    }
                    isRunning = false;
                }

                if (!IsGrounded)
                {
                    // Gravity accumulates each step while airborne. For example, -9.81 × 0.02 (the
                    // default fixed step) × fallSpeed 1 is about -0.196 per step. moveVector.y is
                    // scaled below by moveSpeed or runSpeed too, so the fall rate depends on that
                    // speed.
                    jumpSpeed += Physics.gravity.y * Time.fixedDeltaTime * fallSpeed;

                }
                else
                {
                    jumpSpeed = 0.0f;
                }

                moveVector.y = jumpSpeed;

                // and finally move the character controller
                if (running)
                {
                    controller.Move(moveVector * runSpeed * Time.fixedDeltaTime);
                }
                else
                {
                    controller.Move(moveVector * moveSpeed * Time.fixedDeltaTime);
                }
            }
        }
        else
        {
            // Capture view: the camera looks at the body, pitches up 24 degrees and drifts right
            // each step, which circles it around the thief.
            if(thiefLost)
            {
                cam.LookAt(thief);
                cam.Rotate(-24,0,0);
                cam.Translate(Vector3.right * Time.fixedDeltaTime);

                //Create a ray from the new camera position in the direction of the player,
                //if the raycast hits a wall, replace the new camera position with the position of the hit point. 
                RaycastHit hit;
                // Casts from the thief toward the camera for up to 3 units. A wall hit pins the
                // camera to the hit point and restarts the ease.
                Vector3 rayTest = cam.transform.position - transform.position;
                rayTest.Normalize();
                if (Physics.Raycast(transform.position, rayTest, out hit, 3))
                {
					cam.position = hit.point;
					currentLerpTime = 0f;
                }
                else
                {
					currentLerpTime += Time.fixedDeltaTime;
					if (currentLerpTime > lerpTime)
					{
						currentLerpTime = lerpTime;
					}
					
					// perc grows from 0 to 1 over lerpTime. For example, after 0.25 s of the
					// default 0.5, the camera moves halfway toward the point 3 units from the
					// thief.
					float perc = currentLerpTime / lerpTime;

					cam.position = Vector3.Lerp(cam.position, transform.position + rayTest * 3, perc);
                }

            }
        }
    }

	public float BeginFade(int direction)
	{
		fadeDir = direction;
		return fadeSpeed;
	}

	/// <summary>
	/// Every loaded level sets the fade direction back to -1.
	/// </summary>
	void OnLevelWasLoaded()
	{
		BeginFade(-1);
	}
}

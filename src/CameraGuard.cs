/*
 * Runs a networked security camera that sweeps its yaw back and forth, checks each frame whether
 * the thief is in view, and escalates through green, orange and red light and sound states. Update
 * runs detection only while NetworkManager.isRTS is set; it times unbroken sightings and sends
 * SawPlayer, AlertPlayer or UnSawPlayer as buffered RPCs, so every peer, the sender included,
 * applies the same look. Each RPC handler clears the send-once flags of the other states, which
 * lets a state be announced again later. The handlers use the lights and audio source that Start
 * looks up.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent (typeof(NetworkView))]
[ExecuteInEditMode]
public class CameraGuard : MonoBehaviour
{
	public bool SeeingPlayer = false;
	public Color debugColor = Color.blue;
	public float maxRotation = 30, rotateSpeed = 10;
	public int viewDistance = 10;
	public float fieldOfViewRangeX = 68, fieldOfViewRangeY = 68;
	public float minPlayerDetectDistance = 4f;	
	public float TimeBeforeOrange = 0.5f;
	public float TimeBeforeAlert = 2f;
	public float timeSeeing;
	/// <summary>
	/// Sweep direction: true turns the yaw upward (positive), false turns it downward.
	/// </summary>
	bool mDir = false;
	/// <summary>
	/// Centre of the sweep, captured in Start; the sweep stays within maxRotation degrees either
	/// side of it.
	/// </summary>
	float startRotY;
	AudioSource camSound;
	Light SpotLight;
	Light SpotLightSourceLight;
	Light BleepingLight;
	Transform t;
	/// <summary>
	/// Send-once guards: each is set when its RPC is sent and cleared by the other states'
	/// handlers, so each state is broadcast once per entry.
	/// </summary>
	bool sendUnSawRPC;
	bool sendSawRPC;
	bool sendAlertRPC;

	NetworkView nView;

	// Use this for initialization
	void Start ()
	{
		t = transform;
		nView = GetComponent<NetworkView> ();
		startRotY = t.eulerAngles.y;
		// Children 0, 1 and 2 must carry the spotlight, its source light and the bleeping light;
		// GetChild throws if the camera has fewer children, and a child 0 without a Light raises
		// the UnityException below.
		SpotLight = t.GetChild (0).GetComponent<Light> ();
		SpotLightSourceLight = t.GetChild (1).GetComponent<Light> ();
		BleepingLight = t.GetChild (2).GetComponent<Light> ();
		camSound = GetComponent<AudioSource> ();
		if (SpotLight == null)
			throw new UnityException ("Child 0 should be a light on the camera!!");
	}

	[RPC] void SawPlayer()
	{
		SeeingPlayer = true;
		sendUnSawRPC = false;
		sendAlertRPC = false;
		SpotLight.intensity = 1f;
		SpotLightSourceLight.intensity = 8f;
		SpotLight.color = new Color (1, 0.5f, 0, 1f);
		SpotLightSourceLight.color = new Color (1, 0.5f, 0, 1f);
		BleepingLight.color = new Color (1, 0.5f, 0, 1f);
		camSound.pitch = 1f;
	}

	[RPC] void AlertPlayer()
	{
		SeeingPlayer = true;
		sendUnSawRPC = false;
		sendSawRPC = false;
		SpotLight.intensity = 5f;
		SpotLightSourceLight.intensity = 3f;
		SpotLight.color = Color.red;
		SpotLightSourceLight.color = Color.red;
		BleepingLight.color = Color.red;
		camSound.pitch = 1.1f;
	}

	[RPC] void UnSawPlayer()
	{
		SeeingPlayer = false;
		sendSawRPC = false;
		sendAlertRPC = false;
		SpotLight.intensity = 2f;
		SpotLight.color = Color.green;
		SpotLightSourceLight.intensity = 2f;
		SpotLightSourceLight.color = Color.green;
		BleepingLight.color = Color.green;
		camSound.pitch = 0.8f;
	}

	/// <summary>
	/// Draws debug rays for a flat cone: for each whole degree of a circle it takes the signed
	/// angle to _dir in the XZ plane, wraps it into -180..180, and keeps rays within ±_angle/2.
	/// Each ray stops at its first physics hit, so walls clip the drawn cone; with _angle 68 only
	/// directions under 34° from _dir are drawn.
	/// </summary>
	void DrawVisionConeX (Vector3 _pos, Vector3 _dir, float _angle, float _distance, Color _color)
	{
		_angle = Mathf.Abs (_angle);
		_dir.y = 0;
		_dir.Normalize ();
		for (float x = 0; x < 360; x++) {
			float xCircle = Mathf.Cos (x * Mathf.Deg2Rad);
			float zCircle = Mathf.Sin (x * Mathf.Deg2Rad);
			Vector2 vec1 = new Vector2 (xCircle, zCircle);
			Vector2 vec2 = new Vector2 (_dir.x, _dir.z);
			vec2.Normalize ();

			float angle = Mathf.Atan2 (-vec1.y, -vec1.x) - Mathf.Atan2 (-vec2.y, -vec2.x);
	
			angle *= Mathf.Rad2Deg;

			if (angle > 180) {
				angle = 360 - angle;
				angle = -angle;
			}
			if (angle < -180) {
				angle = -360 - angle;
				angle = Mathf.Abs (angle);
			}
			if (angle < _angle / 2 && angle > -_angle / 2) {
				RaycastHit hit;
				if (Physics.Raycast (_pos, new Vector3 (xCircle, 0, zCircle), out hit, _distance)) {
					Debug.DrawLine (_pos, hit.point, _color);

				} else
					Debug.DrawLine (_pos, _pos + new Vector3 (xCircle, 0, zCircle) * _distance, _color);
				continue;} 
		}
	}

	/// <summary>
	/// Same sweep without raycasts; rays keep _dir's height, and Vector3.Angle gives an unsigned
	/// angle, so rays within _angle/2 of _dir are drawn at full length.
	/// </summary>
	void DrawVisionConeY (Vector3 _pos, Vector3 _dir, float _angle, float _distance, Color _color)
	{
		_angle = Mathf.Abs (_angle);
		for (float x = 0; x < 360; x++) {
			float xCircle = Mathf.Cos (x * Mathf.Deg2Rad);
			float zCircle = Mathf.Sin (x * Mathf.Deg2Rad);
			Vector3 vec1 = new Vector3 (xCircle, _dir.y, zCircle);
			float angle = Vector3.Angle (_dir, vec1);

			if (angle > 180) {
				angle = 360 - angle;
				angle = -angle;
			}
			if (angle < -180) {
				angle = -360 - angle;
				angle = Mathf.Abs (angle);
			}
			if (angle < _angle / 2 && angle > -_angle / 2) {
				Debug.DrawLine (_pos, _pos + vec1 * _distance, _color);
				continue;
			}
		}		
	}

	void Update ()	
	{
		if (NetworkManager.isRTS) {
			// With no thief present, SeeingPlayer keeps its last value, including one set by an
			// RPC.
			if (NetworkManager.Thief != null)
				SeeingPlayer = CanSeePlayer (NetworkManager.Thief);
			if (SeeingPlayer) {
				timeSeeing += Time.deltaTime;
				// With the defaults, a sighting held past 0.5 s sends SawPlayer and one held past
				// 2 s sends AlertPlayer; both tests are strict, so a timeSeeing exactly on a
				// threshold sends nothing that frame.
				if (timeSeeing < TimeBeforeAlert && timeSeeing > TimeBeforeOrange && !sendSawRPC) {
					sendSawRPC = true;
					nView.RPC ("SawPlayer", RPCMode.AllBuffered);					
				}

				if (timeSeeing > TimeBeforeAlert && !sendAlertRPC) {
					sendAlertRPC = true;
					nView.RPC ("AlertPlayer", RPCMode.AllBuffered);
				}
			} else {
				// Losing sight resets the timer, so both thresholds count a single unbroken
				// sighting.
				timeSeeing = 0;
				if (!sendUnSawRPC) {
					sendUnSawRPC = true;
					nView.RPC ("UnSawPlayer", RPCMode.AllBuffered);
				}


				// Sweeps only while nothing is seen; DeltaAngle gives the signed offset from
				// startRotY across the 0/360 wrap. With maxRotation 30 and rotateSpeed 10, one
				// edge-to-edge pass takes 6 s.
				if (mDir)
				{
					t.eulerAngles += new Vector3 (0, rotateSpeed * Time.deltaTime, 0);
					if (Mathf.DeltaAngle (startRotY, t.eulerAngles.y) >= maxRotation)
						mDir = false;		
				}
				else 
				{	
					t.eulerAngles -= new Vector3 (0, rotateSpeed * Time.deltaTime, 0);
					if (Mathf.DeltaAngle (startRotY, t.eulerAngles.y) <= -maxRotation)
						mDir = true;
				}
			}
		}

	}

	/// <summary>
	/// Returns true only when the player is at least minPlayerDetectDistance away, nearer than
	/// viewDistance, within both half field-of-view limits of forward, and the first thing a ray
	/// toward it hits is tagged FPSPlayer. Both angle tests use the same 3D angle, so the smaller
	/// half-range decides; with 68 and 68 that is 34°.
	/// </summary>
	public bool CanSeePlayer (GameObject player)
	{
		RaycastHit hit;
		Vector3 dir = player.transform.position - transform.position;
		dir.Normalize ();

		var distance = Vector3.Distance (transform.position, player.transform.position);



		// With the default of 4, a target nearer than 4 units is never reported, whatever the
		// view.
		if (distance < minPlayerDetectDistance)
			return false;

		if (distance < viewDistance && Vector3.Angle (dir, transform.forward) < fieldOfViewRangeX / 2
		    && Vector3.Angle (dir, transform.forward) < fieldOfViewRangeY / 2
		    && Physics.Raycast (transform.position, dir, out hit, viewDistance)) {
			if (hit.transform.gameObject.tag == "FPSPlayer")
				return true;
			else
				return false;			
		}
		else {			
			return false;
		}

	}
}

/*
 * Drives the main menu: button handlers fire Animator triggers to move between screens, show or
 * hide the quit pop-ups, and step through resolution and quality choices that take effect only
 * when SaveOptions applies them. Start records the available resolutions and quality names and the
 * indices now in use, which the stepping handlers rely on. Update fades in a disconnection notice
 * while PauseScript.quiting is set.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Networking;

[RequireComponent(typeof(NetworkView))]
public class menuScript : MonoBehaviour
{
	private NetworkView nView;
	public GameObject PopUp;
	public GameObject MainScreen;
	public GameObject PopUp_Restart;
	Animator anim;
	public Resolution nativeSetRes;
	public GameObject disconnected;
	/// <summary>
	/// Snapshot of Screen.resolutions taken in Start; selectedRes indexes into it, and the stepping
	/// methods assume it has at least one entry.
	/// </summary>
	Resolution[] resolutions;
	int selectedRes;
	string[] qualityNames;
	int selectedQuality;
	public GameObject resolutionText;
	public GameObject qualityText;
	public GameObject screenModeToggle;
	public bool Fullscreen = true;
	/// <summary>
	/// Screen mode that SaveOptions applies, seeded from Screen.fullScreen in Start; the public
	/// Fullscreen field is not read here.
	/// </summary>
	bool fullscreen;
	float lerpTime = 0.5f;
	float currentLerpTime;
	public GameObject textLbl;
	float rotationSpeed = 0.5f;

	private void Awake()
	{
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
	}

	// Use this for initialization
	void Start ()
	{
		anim = GetComponent<Animator>();
		nativeSetRes = Screen.currentResolution;
		resolutions = Screen.resolutions;
		qualityNames = QualitySettings.names;
		selectedQuality = QualitySettings.GetQualityLevel ();
		qualityText.GetComponent<Text> ().text = qualityNames [selectedQuality];
		fullscreen = Screen.fullScreen;
		if (Screen.fullScreen) {
			screenModeToggle.GetComponent<Toggle> ().isOn = false;}
		// Matches the current resolution by its string form; if none matches, selectedRes stays 0,
		// so stepping starts from the first entry.
		for (int i = 0; i < resolutions.Length; i++) {
			if (resolutions [i].ToString () == Screen.currentResolution.ToString ()) {
				selectedRes = i;
				break;}}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (PauseScript.quiting) {
			disconnected.SetActive (true);
			// Lowers the notice's alpha by 0.3 per second and resets its colour to white each
			// frame; from full opacity it fades out in about 3.3 s.
			float alpha = disconnected.GetComponent<Text> ().color.a;
			if (alpha > 0) {
				disconnected.GetComponent<Text> ().color = new Color (1,1,1, alpha - 0.3f * Time.deltaTime);
			}

		}
	}


	public void MenuToLobby()
	{
		// Clearing the quit flag stops Update from fading the disconnection notice.
		PauseScript.quiting = false;
		Debug.Log ("Menu to lobby is active");
		anim.SetTrigger ("MainToLobby");
	}


	public void LobbyToHost()
	{
		Debug.Log ("Lobby to Host activated");
		anim.SetTrigger ("LobbyToHost");
	}

	public void MainToOptions()
	{
		// Shows the current window size, not the entry at selectedRes, when the options screen
		// opens.
		resolutionText.GetComponent<Text> ().text = Screen.width + " x " + Screen.height;
		anim.SetTrigger ("MainToOptions");		
	}


	public void MainToCredits()
	{
		Debug.Log ("MenuToCredits");
		anim.SetTrigger ("MainToCredits");
	}

	public void MainToTutorial()
	{
		anim.SetTrigger ("MainToTutorial");
	}


	public void GoBack()
	{
		Debug.Log ("Back");
		anim.SetTrigger ("GoBack");
		// Empties textLbl on every return to the previous screen.
		textLbl.GetComponent<Text> ().text = string.Empty;
	}


	public void AreYouSure()
	{
		Debug.Log ("Hello");
		PopUp.gameObject.SetActive (true);
		MainScreen.gameObject.SetActive (false);
	}


	public void NotSure()
	{
		PopUp.gameObject.SetActive (false);
		PopUp_Restart.gameObject.SetActive (false);
		MainScreen.gameObject.SetActive (true);
	}

	public void NotSureQuit()
	{
		PopUp.gameObject.SetActive (false);
		MainScreen.gameObject.SetActive (true);
	}


	/// <summary>
	/// Flips the stored screen mode; nothing changes until SaveOptions.
	/// </summary>
	public void ScreenModeToggle()
	{
		if (!fullscreen)
		{
			fullscreen = true;
		}
		else
		{
			fullscreen = false;
		}
	}


	public void resolutionPlus()
	{
		// Wraps past the end: with five resolutions, stepping up from index 4 returns to 0.
		if (selectedRes + 1 < resolutions.Length) {
			selectedRes++;
		} else {
			selectedRes = 0;
		}
		resolutionText.GetComponent<Text> ().text = resolutions [selectedRes].width + " x " + resolutions[selectedRes].height;
	}


	public void resolutionMinus()
	{
		// Wraps below zero to the last index, mirroring resolutionPlus.
		if (selectedRes - 1 < 0) {
			selectedRes = resolutions.Length - 1;
		} else {
			selectedRes--;
		}
		resolutionText.GetComponent<Text> ().text = resolutions [selectedRes].width + " x " + resolutions[selectedRes].height;
	}


	public void qualityPlus()
	{
		// Quality levels wrap the same way; the label shows the entry from QualitySettings.names.
		if (selectedQuality + 1 < qualityNames.Length) {
			
			selectedQuality++;
		} else {
			selectedQuality = 0;
		}
		qualityText.GetComponent<Text> ().text = qualityNames [selectedQuality];
	}


	public void qualityMinus()
	{
		if (selectedQuality - 1 < 0) {
			selectedQuality = qualityNames.Length - 1;
		} else {
			selectedQuality--;
		}
		qualityText.GetComponent<Text> ().text = qualityNames [selectedQuality];
	}


	public void ExitGame()
	{
		Application.Quit ();
	}


	public void SaveOptions()
	{
		// Applies the chosen resolution and screen mode together, then the quality level with
		// expensive changes applied at once.
		Screen.SetResolution (resolutions [selectedRes].width, resolutions [selectedRes].height, fullscreen);
		QualitySettings.SetQualityLevel (selectedQuality, true);
	}
}

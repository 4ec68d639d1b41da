/*
 * Draws a full-screen texture over the GUI whose alpha changes by fadeDir × fadeSpeed per second,
 * clamped to 0–1. Starting at 1 with direction -1, it fades out in 1.25 s at 0.8.
 */
using UnityEngine;

public class Fading : MonoBehaviour 
{
	// Fading in the beginning of the level
	
	public Texture2D fadeOutTexture;
	public float fadeSpeed = 0.8f;
	
	private float alpha = 1f;
	private int drawDepth = -1000; 
	private int fadeDir = -1;
	
	void OnGUI()
	{
		alpha += fadeDir * fadeSpeed * Time.deltaTime;
		alpha = Mathf.Clamp01(alpha);
		
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
		
		GUI.depth = drawDepth;
		
		if(fadeOutTexture)
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), fadeOutTexture);

	}
	
	public float BeginFade(int direction)
	{
		fadeDir = direction;
		return fadeSpeed;
	}
	
	void OnLevelWasLoaded()
	{
		BeginFade(-1);
	}
}

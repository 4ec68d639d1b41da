/*
 * Fades a zone's label sprite for the non-thief player. The label fades in when its tag matches
 * the thief's current zone and fades out otherwise. The fade-in ceiling follows the RTS camera's
 * height.
 */
using UnityEngine;

public class ZoneTags : MonoBehaviour
{
    public string zone;
    private SpriteRenderer sprite;
    public string lastzone = string.Empty;

    public float alpha;
    private bool desaturating;
    private bool saturating;

    private GameObject RTScam;

    void Start()
    {
        sprite = gameObject.GetComponent<SpriteRenderer>();
        RTScam = GameObject.FindGameObjectWithTag("RTSPlayer");
    }

    void Update()
    {
        if(!NetworkManager.isThief)
        {
            // Fade direction is chosen only when the zone changes, which lastzone tracks.
            if (lastzone != FPSController.CurrentZone)
            {
               
                // A label already at full alpha or more doesn't fade in, and one at 0 doesn't fade
                // out.
                if (gameObject.tag == FPSController.CurrentZone && alpha < 1f)
                {
                    saturating = true;
                    desaturating = false;
                }
                else if (alpha > 0)
                {
                    desaturating = true;
                    saturating = false;
                }
                lastzone = FPSController.CurrentZone;
            }

            if (saturating)
            {
                alpha += 1.5f * Time.deltaTime;
                // With the camera at y = 36 the ceiling is (36 - 6) / 60 = 0.5, so at 1.5 per
                // second a fade from 0 takes about a third of a second. A camera at y = 66 raises
                // the ceiling to 1.
                if (alpha >= (RTScam.transform.position.y - 6f) / 60f)
                {
                    alpha = (RTScam.transform.position.y - 6f) / 60f;
                    saturating = false;
                }
                sprite.color = new Color(1f, 1f, 1f, alpha);
            }

            if (desaturating)
            {
                // Fades out at the same 1.5 per second and stops at 0.
                alpha -= 1.5f * Time.deltaTime;
                if (alpha <= 0)
                {
                    alpha = 0;
                    desaturating = false;
                }
                sprite.color = new Color(1f, 1f, 1f, alpha);
            }

            if (gameObject.tag == FPSController.CurrentZone && !saturating)
            {
                // When not fading, alpha is held at the fade ceiling, which follows the camera height.
                sprite.color = new Color(1f, 1f, 1f, (RTScam.transform.position.y - 6f) / 60f);
                
            }
        }
    }
    
}

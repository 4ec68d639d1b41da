/*
 * Lets the first-person player straighten a painting. While the FPS player stays inside its
 * trigger and looks within 40 degrees of it, a prompt texture is drawn on screen. A left click
 * zeroes the painting's X rotation and turns off its collider, so the prompt can't come back.
 */
using UnityEngine;

public class Painting : MonoBehaviour
{
    public float angle;
    bool looking;

    void OnTriggerStay(Collider other)
    {
        // Only the FPSPlayer has the "Camera" child the angle is measured from.
        if (other.tag != "FPSPlayer")
            return;
        Vector3 targetDir = transform.position - other.transform.FindChild("Camera").transform.position;
        Vector3 forward = other.transform.FindChild("Camera").transform.forward;
        // Vector3.Angle gives 0 when the camera looks straight at the painting's position, so
        // angle < 40 means a cone of 40 degrees around the view direction.
        angle = Vector3.Angle(targetDir, forward);
        // The RTS side never gets the prompt.
        if (other.tag == "FPSPlayer" && !NetworkManager.isRTS && angle < 40)
        {
            looking = true;
        }
        else
        {
            looking = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "FPSPlayer")
            looking = false;
    }


    void OnGUI()
    {
        if (looking)
        {
            // The prompt is a square with sides of 0.25 × screen height, moved left and up from
            // the screen centre by a quarter of its side. At 1080 pixels high, that is a 270-pixel
            // square offset by 67.5 pixels.
            GUI.DrawTexture(new Rect(Screen.width/ 2 - (0.25f * Screen.height) / 4, (Screen.height / 2) - (0.25f * Screen.height) / 4, 0.25f * Screen.height, 0.25f * Screen.height), AssetPool.StraightenPainting);
        }
    }


    void Update()
    {
        if (looking && Input.GetMouseButtonDown(0))
        {
            Vector3 v = transform.rotation.eulerAngles;
            v.x = 0; 
            transform.rotation = Quaternion.Euler(v);
            // With the collider off, OnTriggerStay stops firing, so looking stays false.
            gameObject.GetComponent<BoxCollider>().enabled = false;
            looking = false;
        }
    }
}

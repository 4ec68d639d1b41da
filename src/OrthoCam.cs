/*
 * Shows a spinning copy of the object the local player is set to steal in a small inset camera
 * view. Start disables the script and its camera on peers that do not own the FPSPlayer; Update
 * waits about 0.8 s, clones the target once in front of the camera, then each frame sets the
 * viewport and rotates the clone.
 */
using UnityEngine;

public class OrthoCam : MonoBehaviour {
    public float screenPercentageX = 50, screenPercentageY = 80, widthPercentage = 20, heightPercentage = 20;
    public float rotationSpeedX = 30f, rotationSpeedY = 30f, rotationSpeedZ = 30f;
    Transform objectToSteal;
    Camera cam;
    bool gotTarget;
    float timer;
	// Use this for initialization
	void Start () {
        if (!GameObject.FindGameObjectWithTag("FPSPlayer").GetComponent<NetworkView>().isMine)
        {
            enabled = false;
            transform.GetComponent<Camera>().enabled = false;
        }
    }
    private void Update()
    {
        // The timer stops growing once past 0.8, so from then on every frame takes one of the two
        // branches below.
        if (timer > .8)
        {
            if (!gotTarget)
            {
                objectToSteal = GameObject.FindGameObjectWithTag("FPSPlayer").GetComponent<FPSController>().targetToSteal.transform;
                // The clone, not the original, is moved 3 units ahead of this camera and spun,
                // leaving the real target where it is.
                GameObject g = Instantiate(objectToSteal.gameObject, Vector3.zero, Quaternion.identity);
                objectToSteal = g.transform;
                objectToSteal.position = transform.position + transform.forward * 3;
                cam = transform.GetComponent<Camera>();
                gotTarget = true;
            }
            else
            {
                Rect myRect = Menu.GetRect(screenPercentageX, screenPercentageY, widthPercentage, heightPercentage);
                // Dividing by the screen size turns the rect from GetRect into the 0–1 viewport
                // fractions that Camera.rect uses.
                myRect.x /= Screen.width;
                myRect.y /= Screen.height;
                myRect.width /= Screen.width;
                myRect.height /= Screen.height;
                cam.rect = myRect;
                objectToSteal.Rotate(rotationSpeedX * Time.deltaTime, rotationSpeedY * Time.deltaTime, rotationSpeedZ * Time.deltaTime);
            }
        }
        else
        {
            timer += Time.deltaTime;
        }
    }
}

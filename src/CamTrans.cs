using UnityEngine;

/// <summary>
/// Moves the camera from the thief's first-person view to an overhead view.
/// </summary>
public class CamTrans : MonoBehaviour
{
    public static bool trans = false;

    public GameObject Thief;
    Vector3 currentAngle;
    public Vector3 targetAngle = new Vector3(75, 0f, 0f);

    // Use this for initialization
    void Start()
    {
        // Starts exactly at the thief camera position and rotation so the move has no jump.
        Thief = GameObject.FindGameObjectWithTag("FPSPlayer").transform.FindChild("Camera").gameObject;

        transform.position = Thief.transform.position;
        transform.eulerAngles = Thief.transform.rotation.eulerAngles;

        currentAngle = transform.eulerAngles;
        // FindGameObjectWithTag ignores inactive objects, so this throws if ThiefUI is already
        // hidden.
        GameObject.FindGameObjectWithTag("ThiefUI").SetActive(false);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = false;

        //Remove the roof
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Roof");

        for(int i=0 ; i < gameObjects.Length ; i ++)
        {
            Debug.Log("REMOVEROOF");
            gameObjects[i].GetComponent<MeshRenderer>().enabled = false;
        }
    }


    // Update is called once per frame
    void Update()
    {
        trans = false;
        // When the camera is within 0.1 of the end point it snaps there and disables itself.
        if (Vector3.Distance(transform.position, new Vector3(-10f, 30, -12f)) < 0.1f)
        {
            transform.position = new Vector3(-10f, 30, -12f);
            gameObject.GetComponent<CamTrans>().enabled = false;
        }
        else
        {
            Cursor.visible = true;

            gameObject.SetActive(true);
            // The thief camera is hidden while this camera takes over.
            Thief.SetActive(false);

            transform.LookAt(Thief.transform.parent);
            // Lerping with a factor of deltaTime closes a share of the gap each frame, so the
            // camera nears the end point without reaching it.
            transform.position = Vector3.Lerp(transform.position, new Vector3(-10f, 30, -12f), 1f * Time.deltaTime);
            currentAngle = new Vector3(
                    Mathf.LerpAngle(currentAngle.x, targetAngle.x, 3.5f * Time.deltaTime),
                    Mathf.LerpAngle(currentAngle.y, targetAngle.y, 3.5f * Time.deltaTime),
                    Mathf.LerpAngle(currentAngle.z, targetAngle.z, 3.5f * Time.deltaTime));

            transform.eulerAngles = currentAngle;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overhead commander controller. Only the owning instance moves the camera, draws the guard
/// markers and gives orders; the remote copy still takes the zone, capture and treasure calls.
/// </summary>
public class RTSController : MonoBehaviour
{
    /// <summary>
    /// Rate per second at which Desaturation fades meshes in and out of grey.
    /// </summary>
    public static float colorSpeed = 1f;

    public float panSpeed = 20f;
    public float zoomSpeed = 500f;

    public string zoneMessage = string.Empty;
    public bool thiefGotCaught = false;

    Camera cam;
    AudioSource audioSource;
    GuardSymbol[] guardSymbols;
    bool treasureStolen = false;

    void Start()
    {
        cam = GetComponent<Camera>();
        audioSource = GetComponent<AudioSource>();

        if (!GetComponent<NetworkView>().isMine)
        {
            // As with the thief's remote copy, this script and the camera are switched off. The
            // fields stay, so the RPC handlers in FPSController can still write to them.
            enabled = false;
            cam.enabled = false;
        }
        else
        {
            // Guards are gathered once, so only those present at Start get a marker. The markers
            // are numbered in the order FindGameObjectsWithTag returns them.
            GameObject[] guards = GameObject.FindGameObjectsWithTag("Guard");
            guardSymbols = new GuardSymbol[guards.Length];
            for (int i = 0; i < guards.Length; i++)
            {
                guardSymbols[i] = new GuardSymbol();
                guardSymbols[i].guardNr = i;
                guardSymbols[i].g = guards[i].GetComponent<SecurityGuard>();
                guardSymbols[i].cam = cam;
            }
        }
    }

    void Update()
    {
        // Panning moves along world x/z, so the 75 degree pitch is kept. Scrolling forward lowers
        // the camera; ZoneTags reads this height for its zone alpha.
        transform.position += new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * panSpeed * Time.deltaTime;
        transform.position += new Vector3(0, -Input.GetAxis("Mouse ScrollWheel"), 0) * zoomSpeed * Time.deltaTime;

        if (!PauseScript.Paused)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // GUI rects have their origin at the top left and the mouse at the bottom left,
                // so y is flipped. A click outside every marker keeps the current selection.
                Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                for (int i = 0; i < guardSymbols.Length; i++)
                {
                    if (guardSymbols[i].pos.Contains(mouse))
                    {
                        for (int j = 0; j < guardSymbols.Length; j++)
                        {
                            guardSymbols[j].g.isSelected = j == i;
                        }
                        break;
                    }
                }
            }

            if (Input.GetMouseButtonDown(1))
            {
                RaycastHit hit;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    for (int i = 0; i < guardSymbols.Length; i++)
                    {
                        if (guardSymbols[i].g.isSelected)
                        {
                            // Shift builds a patrol route point by point; a plain right click
                            // replaces any route with a single destination.
                            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                            {
                                guardSymbols[i].g.AddPatrolPoint(hit.point);
                            }
                            else
                            {
                                guardSymbols[i].g.GoTo(hit.point);
                            }
                            // Random.Range with ints excludes the upper bound, so this picks 0 or
                            // 1.
                            audioSource.PlayOneShot(Random.Range(0, 2) == 0 ? AssetPool.SendGuard1 : AssetPool.SendGuard2);
                        }
                    }
                }
            }
        }

        // Checked outside the pause test, because game over also pauses.
        if (thiefGotCaught)
        {
            GameObject.FindGameObjectWithTag("GameOverText").GetComponent<Text>().text = "Thief caught";
        }
    }

    /// <summary>
    /// Runs on the commander's side through FPSController.StoleTreasure. The treasure is found by
    /// name, so treasure names must be unique.
    /// </summary>
    public void DestroyTreasure(string name)
    {
        Destroy(GameObject.Find(name));
        treasureStolen = true;
        MusicScript.isStolen = true;
    }

    void OnGUI()
    {
        for (int i = 0; i < guardSymbols.Length; i++)
        {
            guardSymbols[i].DrawGuardSymbol();
        }

        // GetRect takes the centre in screen percentages, so both stay centred at the top at any
        // resolution.
        if (zoneMessage != string.Empty)
        {
            GUI.Label(Menu.GetRect(50, 5, 30, 5), zoneMessage);
        }

        if (treasureStolen)
        {
            GUI.DrawTexture(Menu.GetRect(50, 15, 30, 10), AssetPool.warning_TreasureStolen);
        }
    }
}

/*
 * Fades a mesh in and out of grey for the non-thief player, following the thief's current zone.
 * Start gives the renderer its own copies of its materials. Update then moves each material's
 * _Desaturation value toward 0 when the object's tag equals FPSController.CurrentZone, and toward
 * 1 otherwise, stopping once a bound is hit.
 */
using UnityEngine;

public class Desaturation : MonoBehaviour
{
    public Material[] m;
    public MeshRenderer r;
    public Transform t;
    public bool doneSaturating;
    public bool doneDesaturating;

    public string lastArea = "Red";

    void Start()
    {
        if (NetworkManager.isThief)
        {
            // The thief's view keeps the original look, because a disabled component's Update
            // never runs.
            enabled = false;
        }
        else
        {
            t = transform;
            r = GetComponent<MeshRenderer>();

            m = new Material[r.materials.Length];
            for (int i = 0; i < m.Length; i++)
            {
                m[i] = new Material(r.materials[i]);
                // If any material lacks this shader, the component turns itself off, but the
                // copied materials are still assigned below.
                if (m[i].shader.name != "Transparent/DeSatShader")
                {
                    enabled = false;
                }
            }
            r.materials = m;
        }
    }

    void Update()
    {
        // A zone change clears both done flags so the fade in the new direction can run.
        if (lastArea != FPSController.CurrentZone)
        {
            doneSaturating = false;
            doneDesaturating = false;
        }
        lastArea = FPSController.CurrentZone;

        if (t.tag != FPSController.CurrentZone && !doneDesaturating)
        {
            for (int i = 0; i < m.Length; i++)
            {
                float number = m[i].GetFloat("_Desaturation");
                // For example, with colorSpeed 2 at 60 fps, each frame adds about 0.033, so a fade
                // from 0 to 1 takes about 30 frames.
                number += Time.deltaTime * RTSController.colorSpeed;
                if (number > 1)
                {
                    number = 1;
                    doneDesaturating = true;
                }

                m[i].SetFloat("_Desaturation", number);
            }
        }
        else if (t.tag == FPSController.CurrentZone && !doneSaturating)
        {
            for (int i = 0; i < m.Length; i++)
            {
                float number = m[i].GetFloat("_Desaturation");
                number -= Time.deltaTime * RTSController.colorSpeed;
                if (number < 0)
                {
                    number = 0;
                    doneSaturating = true;
                }

                m[i].SetFloat("_Desaturation", number);
            }
        } //end else
    } //end update
} //end class

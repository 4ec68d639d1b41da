/*
 * Holds a zone's message and colour tag, both empty by default.
 */
using UnityEngine;

public class Zones : MonoBehaviour {

    public string message = string.Empty;
    public string colorTag = string.Empty;
}

using UnityEngine;
using UnityEngine.Networking;

public class PrepareSaturation : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{		
		Recursive (transform);
	}

	/// <summary>
	/// Adds Desaturation to every object in this hierarchy with a MeshRenderer, including the root.
	/// Doing this in Awake means the components exist before any Start.
	/// </summary>
	void Recursive(Transform tar)
	{
		MeshRenderer rdr = tar.GetComponent<MeshRenderer> ();
		if (rdr != null) 
		{
			tar.gameObject.AddComponent<Desaturation> ();
		}	
		foreach (Transform tra in tar) {
			Recursive (tra);
		}
	}

	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{		
	}
}

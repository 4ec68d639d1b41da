using UnityEngine;

public class test_lights : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        // Turns 5 degrees about world X each frame, so the speed depends on frame rate; the Y turn
        // is only deltaTime degrees, about 0.017 at 60 fps.
        transform.Rotate(5.0f, Time.deltaTime, 0.0f, Space.World);

	}
}

using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FlyBySensor : MonoBehaviour
{
	// a spacecraft entering the sensor starts its engine sound
	void OnTriggerEnter(Collider c)
	{
		// Assumes every collider on the spacecraft layer carries an AudioSource.
		if (c.gameObject.layer == LayerMask.NameToLayer("spacecraft")) c.audio.Play();
	}

	// a spacecraft leaving the sensor stops its engine sound
	void OnTriggerExit(Collider c)
	{
		if (c.gameObject.layer == LayerMask.NameToLayer("spacecraft")) c.audio.Stop();
	}
}

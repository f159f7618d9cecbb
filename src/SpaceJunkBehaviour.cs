/*
 * Fades each child rigidbody's material alpha by 0.3 per second and destroys the whole object once
 * every part has faded out.
 */
using UnityEngine;

public class SpaceJunkBehaviour : MonoBehaviour
{
	private Rigidbody[] parts;
	
	void Start ()
	{
		parts = GetComponentsInChildren<Rigidbody>();
	}

	void Update ()
	{
		int destroyedParts = 0;
		for (int i=0; i<parts.Length; i++)
		{	
			Renderer r = parts[i].renderer;
			Color c = r.material.color;
			c.a -= 0.3f*Time.deltaTime;
			// A part counts as gone only once its alpha would fall below zero. From full opacity
			// this takes about 3.3 s.
			if (c.a < 0f)
			{
				destroyedParts++;
				c.a = 0f;
				r.material.color = c;
			}
			else if (c.a > 0f)
			{
				r.material.color = c;
			}
		}
		
		if (parts.Length == destroyedParts)
			Destroy(gameObject);
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Frigate that spawns a short-lived shield sphere on each hit; impacts and impactTimes are
/// parallel FIFO queues and must always be enqueued and dequeued together.
/// </summary>
public class Fregate : glxAgent {

	//shield cache variables
	Queue<Transform>	impacts = new Queue<Transform> ();
	Queue<float>		impactTimes = new Queue<float> ();
	public float	impactDuration = 0.05f;
	public float	shieldDelay = 0.02f ;
	float			lastShield;
	
	void Update()
	{
		//destruction of impacts
		if (impactTimes.Count > 0 && Time.time - impactTimes.Peek () > impactDuration) {
			impactTimes.Dequeue();
			Destroy(impacts.Dequeue().gameObject);
		}
	}
	
	void OnCollisionEnter(Collision c)
	{
		float t = Time.time;
		// Hits closer than shieldDelay to the last shown shield are ignored, which caps how many
		// spheres can exist at once.
		if(t-lastShield>shieldDelay)
		{
			lastShield = t ;
			// The cast requires the frigate's collider to be a SphereCollider; any other collider
			// type throws here.
			Shield(c.transform.position, ((SphereCollider)collider).radius);
		}
	}
	
	void Shield(Vector3 coordinate, float radius)
	{
		//creation
		Transform shield = GameObject.CreatePrimitive (PrimitiveType.Sphere).transform; //l'objet lumineux représentant la cible touchée
		// The primitive's own collider is removed so the shield sphere cannot collide with the
		// frigate or incoming shots.
		Destroy (shield.collider);
		shield.renderer.material = (Material)Resources.Load ("SimpleShield", typeof(Material)); //ajout du matériel adéquat 
		shield.position = transform.position; //repérage initial
		// Unity's sphere primitive has diameter 1, so scaling by radius*2 matches the collider
		// size; a radius of 50 gives a scale of 100.
		shield.localScale *= radius*2;
		shield.right = coordinate - shield.position;//orientation en direction de la cible
		impacts.Enqueue (shield);
		impactTimes.Enqueue (Time.time); //mise à jour du timer 
	}
}

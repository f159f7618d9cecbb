/*
 * A growing, rotating sphere projectile: it scales up until its scale length reaches twice
 * maxRadius, then flies forward, and is destroyed after lifeSpan seconds. Small lightning arcs are
 * spawned around it continuously, and a spacecraft-layer collision spawns an arc aimed at the
 * contact. Each arc is tracked in lightningsList (and, if it follows a target, in
 * lightningTargetPairs) while a DrawLightning coroutine owns its lifetime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EMPController : Missile {

	public float minRadius, maxRadius;
	public float growthSpeed;
	public float rotationSpeed;
	public GameObject arcLightningPrefab;
	public int nbOfSmallLightnings;
	public float smallLightningsSize;
	public float smallLightningsDuration;
	float speed = 1000f;
	float lifeSpan = 10.0f;
	[HideInInspector]
	public Transform lasersContainer;
	float cachedColliderRadius;
	float startTime;
	string owner;
	
	List<Transform> lightningsList = new List<Transform>();
	Dictionary<Transform, Vector3> lightningTargetPairs = new Dictionary<Transform, Vector3>();

	public string Owner {
		get {
						return owner;
				}
		set {
						owner = value;
				}
	}
	
	// Use this for initialization
	void Awake () {
		// The collider must be a SphereCollider, or this cast throws.
		cachedColliderRadius = ((SphereCollider)collider).radius;
	}

	void Start () {
		startTime = Time.time;
	}

	void Update ()
	{
		// The squared length of the scale is tested against the squared diameter, 2·maxRadius.
		if (Vector3.SqrMagnitude (transform.localScale) < Mathf.Pow(maxRadius*2, 2))
						transform.localScale += Vector3.one * growthSpeed * Time.deltaTime;
		else
						transform.Translate (0, 0, speed * Time.deltaTime);
		// Arcs are moved onto the projectile every frame; a target-following arc also turns toward
		// its target and rescales by distance ratio, for example 10 to 12 scales it by 1.2.
		foreach (Transform t in lightningsList) {
			if (lightningTargetPairs.ContainsKey (t)) {
				Vector3 lastCible = lightningTargetPairs [t];
				float lastScaleCoeff = Vector3.Distance (lastCible, t.position);
				t.position = transform.position;
				float newScaleCoeff = Vector3.Distance (lastCible, t.position);
				t.LookAt (lastCible);
				t.localScale *= newScaleCoeff / lastScaleCoeff;
			} 
			else {
				t.position = transform.position;
			}
		}

		// StartCoroutine runs DrawLightning up to its first yield immediately, so the arc is
		// counted at once; because of <=, up to nbOfSmallLightnings plus one arcs exist.
		if (lightningsList.Count <= nbOfSmallLightnings)
			StartCoroutine (DrawLightning (transform.position + new Vector3 (UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (-1f, 1f)), smallLightningsDuration, smallLightningsSize, false));

		if (Time.time - startTime > lifeSpan)
			Destroy (gameObject);
		
		transform.Rotate (0, 0, rotationSpeed * Time.deltaTime);
	}

	void OnCollisionEnter (Collision c)
	{
		if(c.gameObject.layer == LayerMask.NameToLayer("spacecraft"))
			StartCoroutine(DrawLightning(c.transform.position, 1, 1, true));
	}
	
	IEnumerator DrawLightning (Vector3 target, float duration, float scaleCoeff, bool followTarget)
	{
		GameObject lightning =  (GameObject)Instantiate (arcLightningPrefab, transform.position, Quaternion.LookRotation(target-transform.position));
		lightning.transform.parent = lasersContainer;
		// Arc size follows the collider radius and the current growth, so later arcs are larger.
		lightning.transform.localScale *= scaleCoeff * cachedColliderRadius * transform.localScale.x;
		
		lightningsList.Add (lightning.transform);
		if (followTarget)
						lightningTargetPairs.Add (lightning.transform, target);
		
		yield return new WaitForSeconds (duration);
		
		lightningsList.Remove(lightning.transform);
		if (followTarget)
						lightningTargetPairs.Remove (lightning.transform);
		Destroy (lightning);
	}

	/// <summary>
	/// Destroying this object stops its coroutines, so arcs still listed are destroyed here; the
	/// null check skips ones already gone.
	/// </summary>
	void OnDestroy()
	{
		foreach (Transform l in lightningsList)
						if(l!=null) Destroy (l.gameObject);
	}
}

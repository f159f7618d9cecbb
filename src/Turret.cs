using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Frigate-mounted turret that picks a target through interactions, aligns within its rotation
/// limits and fires laser pairs or EMP shots.
/// </summary>
public class Turret : glxAgent, Idle.Functions, Repel.SourceFunctions {

	public float maxYRotation, minYRotation, maxXRotation, minXRotation;
	public Transform defaultTransform ;
	public GameObject laserPrefab ;
	/// <summary>
	/// Barrel offsets in the turret's local space, 5.5 units either side and 85 forward.
	/// </summary>
	Vector3 positionRightLaser = new Vector3(5.5f, 0.0f, 85.0f);
	Vector3 positionLeftLaser = new Vector3(-5.5f, 0.0f, 85.0f);
	float lastShot;
	public float laserDelay = 0.1f ;
	bool canFire;
	public float haloRadius ;
	bool callIODA;
	
	//utils functions defined in the interaction component. signature should be complied with.
	public Transform Target{
		set { target = value ; }
	}
	
	//interactions requirement/available service interface
	bool Repel.SourceFunctions.CanSourceDo(Agent _target)
	{
		return target == null || target == _target.transform ;
	}
	
	void Repel.SourceFunctions.WhatSourceDoes(Agent _target)
	{
		target = _target.transform ;
		GState = GizmosState.repel;
	}
	
	void Idle.Functions.WhatSourceDoes()
	{
		target = null ;
		GState = GizmosState.none;
	}
	
	//start function
	void Start()
	{
		base.Start();
		// Assumes the Fregate component sits three parents above the turret; a missing level
		// throws before the null check.
		Fregate fregate = ((Fregate)transform.parent.parent.parent.GetComponent("Fregate"));
		if(fregate != null){
			gStateRadius = fregate.gStateRadius ;
		}
		else
			Debug.Log("Turret: fregate component not found.");
	}
	
	//update function
	void Update () 
	{
		//call to the update(s) of the interaction component(s).
		base.Update ();
		UpdateDetection();
		if(callIODA)
		{
			callIODA = false;
			SelectAndPerformInteractions() ;
		}
		//action
		if(target != null)
		{
			// The target is expressed in the fixed default frame so angle limits do not depend on
			// the turret's current rotation.
			Vector3 targetInDefaultSpace = defaultTransform.InverseTransformPoint(target.position);
			//If the actual target is in front of the turret's default unit then align to face the target then fire.
			if (CanAlign(targetInDefaultSpace)) {
				Align (targetInDefaultSpace);
				float t = Time.time ;
				// canFire is set by a successful Align, cleared by a failed one and on each shot, so
				// every shot needs a fresh alignment inside the limits.
				if (laserPrefab != null && canFire && t-lastShot > laserDelay) {
					lastShot = t;
					canFire = false;
					Fire();
				}
			}
		}
	}
	
	void UpdateDetection()
	{
		//for each detected object we check that the agent is still active
		List<Agent> toRemove = new List<Agent>() ;
		foreach(Agent a in detected){
			if(!a.IsOperative())
			{
				callIODA = true ;
				toRemove.Add(a);
			}
		}
		// Removal is deferred so that detected is not modified while it is being enumerated.
		foreach(Agent a in toRemove){
			hasExited(a);
		}
		
		//for each agent of the game we check that the agent is in one of this two lists.
		Agent[] allAgents = place.AllAgents().ToArray();
		for(int i = 0 ; i < allAgents.Length ; i++){
			float distance = Vector3.SqrMagnitude(allAgents[i].transform.position - transform.position) ;
			if(detected.Contains(allAgents[i])){
				// Squared distance is compared with haloRadius squared, so there is no square root
				// per agent.
				if(distance > Mathf.Pow (haloRadius, 2))
				{
					callIODA = true;
					hasExited(allAgents[i]);
				}
			}
			else{
				if(distance < Mathf.Pow (haloRadius, 2))
				{
					callIODA = true;
					hasDetected(allAgents[i]);
				}
			}
		}
	}

	//utils
	//function to know if a turret should try to align itself on a target
	public bool CanAlign(Vector3 targetInDefaultSpace)
	{
		// Only targets in front of the default frame, with a positive local z, are considered.
		return targetInDefaultSpace.z > 0 ;
	}
	
	//Utils functions
	public void Align(Vector3 targetInDefaultSpace)
	{
		//determine the apparent rotation of the target around y. foreshortening z and x  follow u then proj
		Vector2 uTarget = new Vector2 (targetInDefaultSpace.x, targetInDefaultSpace.z);
				uTarget.Normalize ();
		// This is the horizontal bearing in degrees from the default forward axis.
		float yAngle = Mathf.Rad2Deg * Mathf.Asin(Vector3.Dot(Vector2.right, uTarget));
		
		//determine the apparent rotation of the target around x. foreshortening z and y  follow v then proj
		Vector2 vTarget = new Vector2 (targetInDefaultSpace.z, targetInDefaultSpace.y);
				vTarget.Normalize ();
		// The sign is flipped so that a target above gives a negative x rotation, which tilts the
		// turret up in Unity.
		float xAngle = -Mathf.Rad2Deg * Mathf.Asin(Vector3.Dot(Vector2.up, vTarget));
				
		//check if the target is in the space of rotation available for the turret
		if(yAngle < maxYRotation && yAngle > minYRotation && xAngle < maxXRotation && xAngle > minXRotation){
			//looking at the target
			transform.LookAt(target.position) ;
			canFire = true ;
		}
		else
			canFire = false ;
		
	}

	public void Fire()
	{
		// The prefab's Missile type decides the pattern: two parallel lasers, or one EMP from the
		// midpoint between the barrels.
		Missile missileScript = laserPrefab.GetComponent<Missile>() ;
		if(missileScript != null){
			if(missileScript.type == Missile.MissileType.laser){
				Transform lt = ((GameObject)Instantiate (laserPrefab, transform.TransformPoint(positionRightLaser), transform.rotation)).GetComponent<Transform>();
				lt.parent = place.GetLasersContainer() ;
				lt = ((GameObject)Instantiate (laserPrefab, transform.TransformPoint(positionLeftLaser), transform.rotation)).GetComponent<Transform>();
				lt.parent = place.GetLasersContainer() ;
			}
			else if(missileScript.type == Missile.MissileType.EMP){
				Transform lt = ((GameObject)Instantiate (laserPrefab, transform.TransformPoint((positionRightLaser+positionLeftLaser)/2), transform.rotation)).GetComponent<Transform>();
				Transform psc = place.GetLasersContainer();
				// The EMP is given the container so the lightning arcs it spawns are parented
				// beside it.
				lt.parent = psc ;
				((EMPController)lt.GetComponent("EMPController")).lasersContainer = psc ;
			}
		}
	}
}

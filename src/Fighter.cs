/*
 * A Unity fighter agent that flies forward every frame and picks behaviours through paired
 * interaction interfaces. In each pair, CanSourceDo checks a condition against detection data or
 * timers, and WhatSourceDoes sets target, state and GState. Update refreshes detectedShips through
 * UpdateDetection, runs SelectAndPerformInteractions only when callIODA is raised, then steers
 * according to state before moving forward. Detection changes, collisions, shots, joins and
 * leaving a squad all set callIODA, so selection runs again on the next frame rather than every
 * frame. Steering works in the ship's local space, rolling first and pitching only once the roll
 * is close enough. Firing spawns two lasers tagged with the ship's name, so the ship ignores its
 * own shots on collision.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Fighter : glxAgent, Flee.SourceFunctions, Intercept.SourceFunctions, Track.SourceFunctions,
	GoBattle.Functions, Dodge.SourceFunctions, FrontEncounter.SourceFunctions, Die.Functions,
	Fire.Functions, CreateSquad.SourceFunctions, Follow.SourceFunctions, Join.SourceFunctions
{

	/// <summary>
	/// One entry per fighter seen inside haloRadius; an entry stays after its ship leaves range,
	/// with area reset to 0, and is removed only when that ship stops being operative.
	/// </summary>
	public class DetectedShip
	{
		public Fighter ship;
		/// <summary>
		/// Bitmask of areaFlags computed in UpdateDetection; 0 means the ship was seen before but
		/// is out of range now.
		/// </summary>
		public byte area;
		/// <summary>
		/// Cleared at the start of each detection pass and set again only if the ship is found
		/// inside the halo during that pass.
		/// </summary>
		public bool withinRange;
	}

	/// <summary>
	/// Time.time of the last shot; the default 0 is treated as never having fired by the firing
	/// checks.
	/// </summary>
	protected float lastFired;

	protected Vector3 positionLaserL;
	protected Vector3 positionLaserR;
	/// <summary>
	/// Count of consecutive aimed shots fired less than two laserDelay apart; it drives how far
	/// FireLaser bends the lasers toward the target.
	/// </summary>
	protected int nbOfShots;

	/// <summary>
	/// Margin by which this ship must be farther from the interception point than the target for
	/// Intercept to be allowed.
	/// </summary>
	[HideInInspector]
	public float distanceOffset;

	/// <summary>
	/// Set by Intercept's CanSourceDo, then recomputed each frame by UpdateInterceptionPoint while
	/// intercepting, using startTime and targetSpeed captured in WhatSourceDoes.
	/// </summary>
	protected Vector3 interceptionPoint;
	protected float timeToInterceptionPoint;
	protected float startTime;
	protected float targetSpeed;

	protected List<DetectedShip> detectedShips;

	public Squad squad;
	[HideInInspector]
	public int numberInSquad;
	/// <summary>
	/// Time the ship last left a squad, or spawned; CreateSquad waits squadDelay seconds after it.
	/// </summary>
	protected float lastTimeInSquad;

	// Prefabs
	public Transform explodingModel;
	public Transform laser;
	public GameObject squadPrefab;

	public enum State { tracking, fleeing, intercepting, wandering, headingToBattle, frontEncounter, dodging, following }

	/// <summary>
	/// Set by the WhatSourceDoes methods and LeaveSquad; Update switches on it each frame.
	/// </summary>
	protected State state;
	/// <summary>
	/// Latch so only the first qualifying collision marks the ship dead.
	/// </summary>
	protected bool hit;
	/// <summary>
	/// When true, the next Update runs SelectAndPerformInteractions once and clears it; events set
	/// this flag instead of calling selection directly.
	/// </summary>
	[HideInInspector]
	public bool callIODA;
	protected bool isDead;
	/// <summary>
	/// Raised by Track or a front encounter when a shot is possible, checked by Fire's CanSourceDo
	/// and cleared after firing.
	/// </summary>
	[HideInInspector]
	public bool readyToFire;

	// global behaviour parameters
	public int speed = 800;
	public float steerScale = 3.0F;
	public float rollScale = 2.0F;
	[HideInInspector]
	public float maxHorizontalFireAngle = 10.0F; // degrees
	[HideInInspector]
	public float maxVerticalFireAngle = 5.0F;
	public float laserDelay = 0.2F; // seconds
	[HideInInspector]
	public int nbOfShotsToMaxPrec = 10;
	public float frontAreaAngle = 10; // degrees
	public float frontEncounterAngle = 20; // degrees
	public float trackAngle = 80.0F; // degrees
	public float maxRollAngleToSteer = 80.0F; // degrees
	public float fleeAngle = 45.0F; // degrees
	public float fleeOffset = 60.0F;
	public float maxInterceptionAngle = 170.0F; // degrees
	public float minInterceptionAngle = 10.0F; // degrees
	[HideInInspector]
	public float minTimeToInterceptionPoint = 0.2F; // seconds
	[HideInInspector]
	public float minTime = 1.0F;
	[HideInInspector]
	public float maxTime = 2.0F;
	public float headToBattleAngle = 20.0F; // degrees
	public float headToBattleDistanceCoeff = 2.0F;
	public float dodgeTime = 0.5F; // seconds
	public float dodgeDistance = 100.0F;
	public float haloRadius = 1000.0F;

	/// <summary>
	/// Bits stored in DetectedShip.area; a ship at local (10, 5, 200), right, above, ahead and
	/// inside the track and front cones, gets 1+2+4+8+16+64 = 95.
	/// </summary>
	public enum areaFlags
	{
		withinRange = 1,
		right = 2,
		up = 4,
		forward = 8,
		trackArea = 16,
		fleeArea = 32,
		frontArea = 64
	};

	// Area params
	public float trackAreaHAngle = 40.0F;
	public float trackAreaVAngle = 80.0F;
	public float fleeAreaHAngle = 50.0F;
	public float fleeAreaVAngle = 80.0F;

	// Squad params
	public float squadDelay = 15.0F;

	/** Flee functions */
	bool Flee.SourceFunctions.CanSourceDo (Agent target)
	{
		// Allowed only when the target sits in the flee cone behind this ship and the two headings
		// differ by less than fleeAngle, so it is chasing from behind.
		foreach(DetectedShip ds in detectedShips)
		{
			if(target == ds.ship)
			{
				if((ds.area & (byte) areaFlags.fleeArea) != 0)
				{
					float shipAngle;
					// The dot product of unit forwards gives the angle between the two headings.
					shipAngle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(transform.forward, target.transform.forward));
					return shipAngle < fleeAngle;
				}
				return false;
			}
		}
		// Reached only if the target was never put into detectedShips; a ship that left range is
		// still listed with area 0 and returns false above.
		throw new Exception("The target should always be in the detectedShips list.");
	}

	void Flee.SourceFunctions.WhatSourceDoes (Agent target)
	{
		this.target = target.transform;
		this.state = State.fleeing;
		GState = GizmosState.flee;
	}

	/** Intercept functions */
	bool Intercept.SourceFunctions.CanSourceDo (Agent target)
	{
		// Lead time grows linearly with distance, from minTime at 0 to maxTime at haloRadius; with
		// 1, 2 and 1000, a target 500 away gives 1.5 s, so at speed 800 the point lies 1200 units
		// ahead of it.
		Transform targetTransform = target.transform;

		float distanceToTarget = Vector3.Distance(transform.position, targetTransform.position);
		timeToInterceptionPoint = (((maxTime - minTime) / haloRadius) * distanceToTarget) + minTime;
		interceptionPoint = targetTransform.forward * ((Fighter)target).speed * timeToInterceptionPoint + targetTransform.position;

		Vector3 localTPos = transform.InverseTransformPoint (targetTransform.position);

		float myAngle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(targetTransform.forward , transform.forward));

		// Sign of the target's heading along this ship's right axis; with the target's side below,
		// it admits only a target on the left flying rightward or on the right flying leftward, so
		// the paths converge.
		float cross = Vector3.Dot (targetTransform.forward, transform.right);

		float distanceToInterceptionPoint = Vector3.Distance(transform.position, interceptionPoint);
		float distTargetToI = Vector3.Distance(targetTransform.position, interceptionPoint);

		// Requires the target ahead and headings between minInterceptionAngle and
		// maxInterceptionAngle, which excludes nearly parallel and nearly head-on courses.
		if(	localTPos.z > 0 && myAngle < maxInterceptionAngle && myAngle > minInterceptionAngle )
		{
			if( (cross > 0 && localTPos.x < 0) || (cross < 0 && localTPos.x > 0) )
			{
				// This ship must be farther from the point than the target, by more than
				// distanceOffset.
				if(distanceToInterceptionPoint - distTargetToI > distanceOffset)
				{
					return true;
				}
			}
		}
		return false;
	}

	void Intercept.SourceFunctions.WhatSourceDoes (Agent target)
	{
		this.target = target.transform;
		// Speed and start time are frozen here so UpdateInterceptionPoint can count the lead time
		// down from the value chosen in CanSourceDo.
		this.targetSpeed = ((Fighter)target).speed;
		this.startTime = Time.time;
		this.state = State.intercepting;
		GState = GizmosState.intercept;
	}

	/** Track functions */
	bool Track.SourceFunctions.CanSourceDo (Agent target)
	{
		// Allowed when the target is in the forward track cone and its heading differs from this
		// ship's by less than trackAngle.
		foreach(DetectedShip ds in detectedShips)
		{
			if(target == ds.ship)
			{
				if((ds.area & (byte) areaFlags.trackArea) != 0)
				{
					float shipAngle;
					shipAngle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(transform.forward, target.transform.forward));
					return shipAngle < trackAngle;
				}
				return false;
			}
		}
		throw new Exception("The target should always be in the detectedShips list.");

	}

	void Track.SourceFunctions.WhatSourceDoes (Agent target)
	{
		this.target = target.transform;
		this.state = State.tracking;
		GState = GizmosState.track;
	}

	/** GoBattle functions */
	bool GoBattle.Functions.CanSourceDo()
	{
		// Always available; choosing it clears the target so HeadToBattle steers toward the battle
		// position.
		return true;
	}

	void GoBattle.Functions.WhatSourceDoes ()
	{
		this.target = null;
		state = State.headingToBattle;
		GState = GizmosState.goBattle;
	}

	/** Dodge functions */
	bool Dodge.SourceFunctions.CanSourceDo (Agent target)
	{
		// Projects both ships straight ahead for dodgeTime; at speed 800 and 0.5 s each moves 400
		// units, and the check returns true when the projected positions are under dodgeDistance
		// apart.
		float targetSpeed = ((Fighter)target).speed;
		Vector3 shipFuturePos = target.transform.position + targetSpeed * dodgeTime * target.transform.forward;
		Vector3 shotFuturePos = transform.position + speed * dodgeTime * transform.forward;

		return (Vector3.Distance(shotFuturePos, shipFuturePos) < dodgeDistance);
	}

	void Dodge.SourceFunctions.WhatSourceDoes (Agent target)
	{
		this.target = target.transform;
		// Update has no steering case for dodging, so in this state the ship keeps its heading and
		// flies forward.
		this.state = State.dodging;
	}

	/** FrontEncounter functions */
	bool FrontEncounter.SourceFunctions.CanSourceDo (Agent target)
	{
		foreach(DetectedShip ds in detectedShips)
		{
			if(target == ds.ship)
			{
				// The target must be in the narrow front cone and heading almost opposite; with
				// frontEncounterAngle 20 the headings must differ by more than 160 degrees.
				if((ds.area & (byte) areaFlags.frontArea) != 0)
				{
					float shipAngle;
					shipAngle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(transform.forward, target.transform.forward));
					return shipAngle > 180 - frontEncounterAngle;
				}
				return false;
			}
		}
		throw new Exception("The target should always be in the detectedShips list.");

	}

	void FrontEncounter.SourceFunctions.WhatSourceDoes (Agent target)
	{
		// Update's frontEncounter case raises readyToFire and callIODA every frame until another
		// interaction replaces this state.
		this.state = State.frontEncounter;
		GState = GizmosState.frontEncounter;
		this.target = target.transform;
	}

	/** Die functions */
	bool Die.Functions.CanSourceDo ()
	{
		// isDead is set only by OnCollisionEnter.
		return isDead;
	}

	void Die.Functions.WhatSourceDoes ()
	{
		// delete from the squad if any
		if(squad != null)
		{
			// Removing the ship before Reorganize lets the squad rearrange the remaining members
			// without it.
			squad.members.Remove(this); // members is a public list
			// Reorganize squad
			squad.Reorganize();
		}
		// Deactivation and removal from the place happen before the wreck is spawned; the wreck
		// gets this ship's forward velocity.
		Deactivate();
		place.BasicRemoveAgent(this);

		// Show an exploding model (if any)
		if(explodingModel != null)
		{
			Transform explodingShip = (Transform) Instantiate(explodingModel, transform.position, transform.rotation);
			explodingShip.GetComponent<ExplosionScript>().SetInitialSpeed(speed * transform.forward);
			// add the trail to the exploding object
			Transform trail = transform.Find ("trailSource");
			if (trail != null)
			{
				// Reparenting the trail makes it follow the exploding model rather than this ship.
				trail.parent = explodingShip;
			}
		}

		GState = GizmosState.die;
	}

	/** Fire functions */
	bool Fire.Functions.CanSourceDo ()
	{
		// Fire is possible once readyToFire is raised and laserDelay has passed since the last
		// shot, or when no shot was ever fired.
		return readyToFire && (Time.time - lastFired > laserDelay || lastFired == 0);
	}

	void Fire.Functions.WhatSourceDoes ()
	{
		if(target != null)
		{
			// Aim uses the target's position in local space; while intercepting, that is the
			// target ship itself, not the interception point.
			FireLaser(transform.InverseTransformPoint(target.position));
		}
		else
		{
			FireLaser ();
		}
		// After a shot the ship drops its target and returns to wandering, and callIODA forces a
		// fresh selection next frame.
		target = null;
		this.state = State.wandering;
		GState = GizmosState.fire;
		readyToFire = false;
		callIODA = true;
	}

	/** CreateSquad functions */
	bool CreateSquad.SourceFunctions.CanSourceDo (Agent _target)
	{
		// Against a fighter, this needs no current squad, squadDelay elapsed since
		// lastTimeInSquad, room for another white squad, and headings within 10 degrees; against a
		// squad, only no current squad; any other type passes.
		if(((glxAgent)_target).type == glxFamily.fighter)
		{
			return (squad == null && 
			        Time.time - lastTimeInSquad > squadDelay &&
			        place.NbWhiteSquad < place.whiteSquadsMaxNumber &&
			        Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(_target.transform.forward, transform.forward)) < 10
			        );
		}
		if(((glxAgent)_target).type == glxFamily.squad)
		{
			return (squad == null);
		}
		return true;
	}

	void CreateSquad.SourceFunctions.WhatSourceDoes (Agent _target)
	{
		target = null;
		state = State.following;
		GState = GizmosState.createSquad;
		// create the squad agent
		GameObject sqNewborn = (GameObject) Instantiate(squadPrefab, transform.position, transform.rotation);
		squad = sqNewborn.GetComponent<Squad>();
		place.AddedAgents().Add(squad);
		place.NbWhiteSquad++;
		squad.SetEnv(place);
		squad.Activate();
		place.CommitChanges();
		// Add myself to the squad
		squad.AddMember(this);
	}

	/** Follow functions */
	bool Follow.SourceFunctions.CanSourceDo (Agent _target)
	{
		// Follow is only possible toward the squad this ship belongs to.
		return (squad == _target);
	}

	void Follow.SourceFunctions.WhatSourceDoes (Agent _target)
	{
		target = null;
		state = State.following;
		GState = GizmosState.follow;
	}

	/** Join functions */
	bool Join.SourceFunctions.CanSourceDo (Agent _target)
	{
		bool noSquad = (squad == null);
		// Join accepts a squad whose heading is within 90 degrees of this ship's.
		bool positionOk = Mathf.Rad2Deg * Mathf.Acos (Vector3.Dot(_target.transform.forward, transform.forward)) < 90;
		return noSquad && positionOk;
	}

	void Join.SourceFunctions.WhatSourceDoes (Agent _target)
	{
		// state is not changed here; the raised callIODA lets the next selection pick Follow,
		// whose condition now holds.
		squad = (Squad)_target;
		squad.AddMember(this);
		callIODA = true;
		GState = GizmosState.join;
	}

	/////////////////////////////////////////////////////////
	// Utilities functions

	protected static int serial = 0;
	protected new void Awake()
	{
		// detectedShips must exist before the first Update, and the cannon children must exist
		// under laserSource, since their local positions are read once here and reused for every
		// shot.
		base.Awake();
		detectedShips = new List<DetectedShip>();
		state = State.wandering;
		// Names are numbered from a static counter; the name also tags this ship's lasers, so
		// OnCollisionEnter can recognise its own shots.
		name = "Fighter" + serial++;
		positionLaserL = transform.FindChild("laserSource/leftCannon").localPosition;
		positionLaserR = transform.FindChild("laserSource/rightCannon").localPosition;
		// Starting the squad timer at spawn delays CreateSquad by squadDelay after creation.
		lastTimeInSquad = Time.time;
	}

	protected new void Start()
	{
		base.Start();
		GState = GizmosState.goBattle;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Order matters: detection may raise callIODA, selection may then change state, and only
		// then is that state's steering applied. Every state, including those without a case, ends
		// with the forward move at speed units per second.
		base.Update();
			UpdateDetection();
			/////////////////////////////////////
			// update IODA
			if(callIODA){
				callIODA = false;
				SelectAndPerformInteractions();
			}
			/////////////////////////////////////
			// Execute behaviour
			switch(state){
			case Fighter.State.tracking:
				Track(target);
				break;
			case Fighter.State.fleeing:
				Flee(target);
				break;
			case Fighter.State.intercepting:
				UpdateInterceptionPoint();
				Track(interceptionPoint);			
				break;
			case Fighter.State.headingToBattle:
				HeadToBattle();
				break;
			case Fighter.State.frontEncounter:
				// Head-on: the ship asks to fire and to reselect on every frame while in this
				// state.
				callIODA = readyToFire = true;
				break;
			case Fighter.State.following:
				Follow();
				break;
			}
		transform.Translate(speed * Time.deltaTime * Vector3.forward);
	}

	/// <summary>
	/// Runs in four passes: drops entries whose ship is no longer operative, classifies every
	/// active fighter within haloRadius into an area bitmask, reports entries not seen this pass as
	/// exited, then updates the generic detected set for all agents. Any change raises callIODA.
	/// </summary>
	private void UpdateDetection()
	{
		/////////////////////////////////////////////////////
		// update the detected ships
		IEnumerator e = detectedShips.GetEnumerator();
		List<DetectedShip> nonOperatives = new List<DetectedShip>();
		// Reset withinRange flags
		while(e.MoveNext()){
			DetectedShip ds = (DetectedShip) e.Current;
			// Operative entries are reset to unseen here and marked again in the scan below.
			if(ds.ship.IsOperative())
				ds.withinRange = false;
			else // remove non-operatives
			{
				nonOperatives.Add(ds);
			}
		}
		if(nonOperatives.Count != 0)
		{
			callIODA = true;
			// Removal uses a separate list because detectedShips cannot be changed while its
			// enumerator is in use.
			e = nonOperatives.GetEnumerator();
			while(e.MoveNext())
			{
				DetectedShip ds = (DetectedShip) e.Current;
				detectedShips.Remove(ds);
				hasExited(ds.ship);
			}
		}

		List<Agent> agents = place.ActiveAgents();
		e = agents.GetEnumerator();
		while(e.MoveNext())
		{
			if(((glxAgent)e.Current).type == glxAgent.glxFamily.fighter){
				Fighter sh = (Fighter) e.Current;
				// Update information about ships within the flight halo
				float shipDistance = Vector3.Distance(transform.position, sh.transform.position);
				// Only fighters strictly inside the halo, excluding this ship, are classified.
				if(shipDistance < haloRadius && ReferenceEquals(sh, this)==false)
				{
					// update area
					byte area = 0;
					Vector3 shipLocalPos = transform.InverseTransformPoint(sh.transform.position);

					//1) check whether is within flight distance
					area |= (byte) areaFlags.withinRange;
					//2) check whether is to the right or not
					if(shipLocalPos.x > 0)
						area |= (byte) areaFlags.right;
					//3) check whether is up or not
					if(shipLocalPos.y > 0)
						area |= (byte) areaFlags.up;
					//4) check whether is in front or not
					if(shipLocalPos.z > 0)
						area |= (byte) areaFlags.forward;
					//5) check whether is within track area
					if(IsInTrackArea(sh))
						area |= (byte) areaFlags.trackArea;
					//6) check whether is within flee area
					if(IsInFleeArea(sh))
						area |= (byte) areaFlags.fleeArea;
					//7) check whether is within front area
					if(IsInFrontArea(sh))
						area |= (byte) areaFlags.frontArea;
					
					int index = IsDetected(sh);

					if(index != -1)
					{
						DetectedShip ds = detectedShips[index];
						ds.withinRange = true;
						// An unchanged area does not trigger reselection; a ship whose area had
						// been reset to 0 on exit is reported as detected again when it returns.
						if(area != ds.area)
						{
							if((ds.area & (byte) areaFlags.withinRange) == 0)
							{
								hasDetected(ds.ship);
							}
							ds.area = area;
							callIODA = true;
						}
					}
					else
					{
						DetectedShip ds = new DetectedShip();
						ds.ship = sh;
						ds.area = area;
						ds.withinRange = true;
						detectedShips.Add(ds);
						hasDetected(ds.ship);
						callIODA = true;
					}
				}
			}
		}

		//////////////////////////////////////////
		// Flag ships that left the detection area
		e = detectedShips.GetEnumerator();
		while(e.MoveNext())
		{
			DetectedShip ds = (DetectedShip) e.Current;
			// Entries not seen this pass that still hold an area have just left range; zeroing the
			// area keeps the exit from being reported twice.
			if(ds.withinRange == false && ds.area != 0){
				hasExited(ds.ship);
				ds.area = 0;
				callIODA = true;
			}
		}

		// fill the detected array
		e = place.AllAgents().GetEnumerator();
		// This pass covers every agent, not only fighters, comparing squared distances with
		// haloRadius squared; agents already in detected exit when beyond the halo or no longer
		// operative.
		while(e.MoveNext())
		{
			Agent a = (Agent) e.Current;
			if(ReferenceEquals(a, this)==false)
			{
				// Get the squared magnitude
				float agentDistance = Vector3.SqrMagnitude (a.transform.position - transform.position);
				if(detected.Contains(a))
				{
					if(agentDistance > Mathf.Pow(haloRadius, 2))
					{
						hasExited (a);
					}
					else if(!a.IsOperative())
					{
						hasExited (a);
					}
				}
				else
				{
					if(agentDistance < Mathf.Pow(haloRadius, 2))
						hasDetected(a);
				}
			}
		}

	}

	// return index in detectedShips if it's already detected, -1 otherwise
	private int IsDetected(Fighter ship)
	{
		// Is it detected
		IEnumerator e = detectedShips.GetEnumerator();
		// Linear search by reference; the returned index is valid only until detectedShips
		// changes.
		int i = 0;
		while(e.MoveNext())
		{
			DetectedShip ds = (DetectedShip) e.Current;
			if(ReferenceEquals(ship, ds.ship))
			{
				return i;
			}
			++i;
		}
		// if not
		return -1;
	}

	private bool IsInTrackArea(Fighter ship)
	{
		// Track cone: the vertical angle is taken in the local z-y plane and the horizontal angle
		// in the x-z plane, both from straight ahead; each must be under its limit, by default 80
		// and 40 degrees.
		Vector3 localShipPos = transform.InverseTransformPoint(ship.transform.position);
		Vector2 yzShipPos = new Vector2(localShipPos.z, localShipPos.y);
		yzShipPos.Normalize();
		float angleVert = Mathf.Rad2Deg * Mathf.Acos(Vector2.Dot(yzShipPos, Vector2.right));
		
		Vector2 xzShipPos = new Vector2(localShipPos.x, localShipPos.z);
		xzShipPos.Normalize();
		float angleHoriz = Mathf.Rad2Deg * Mathf.Acos(Vector2.Dot(xzShipPos, Vector2.up));
		
		if(angleHoriz < trackAreaHAngle && angleVert < trackAreaVAngle)
		{
			return true;
		}
		return false;
	}

	private bool IsInFleeArea(Fighter ship)
	{
		// Same test as the track cone but measured from straight behind (-z), so the flee cone
		// covers ships trailing this one.
		Vector3 localShipPos = transform.InverseTransformPoint(ship.transform.position);
		Vector2 yzShipPos = new Vector2(localShipPos.z, localShipPos.y);
		yzShipPos.Normalize();
		float angleVert = Mathf.Rad2Deg * Mathf.Acos(Vector2.Dot(yzShipPos, -1 * Vector2.right));
		
		Vector2 xzShipPos = new Vector2(localShipPos.x, localShipPos.z);
		xzShipPos.Normalize();
		float angleHoriz = Mathf.Rad2Deg * Mathf.Acos(Vector2.Dot(xzShipPos, -1 * Vector2.up));
		
		if(angleHoriz < fleeAreaHAngle && angleVert < fleeAreaVAngle)
		{
			return true;
		}
		return false;
	}
	private bool IsInFrontArea(Fighter ship)
	{
		Vector3 localShipPos = transform.InverseTransformPoint(ship.transform.position);
		// The front cone is a single 3D angle from local forward, so it is circular, unlike the
		// two-angle track and flee cones.
		float angleFromForward = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(localShipPos.normalized, Vector3.forward));
		
		if(angleFromForward < frontAreaAngle)
		{
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// Snaps instantly with LookAt, unlike the gradual SmoothAlignOn.
	/// </summary>
	private void RoughAlignOn(Vector3 goal)
	{
		transform.LookAt(goal);
	}
	
	
	private void SmoothAlignOn(Vector3 goal)
	{
		SmoothAlignOn(goal, 0.1f);
	}
	
	private void SmoothAlignOn(Vector3 goal, float alignmentThreshold)
	{
		SmoothAlignOn(goal, alignmentThreshold, 20);
	}
	
	/// <summary>
	/// goal is in local space. Roll comes first: the goal's direction in the x-y plane gives its
	/// angle from local up, and a goal below is rolled the long way until it is overhead. Each
	/// frame's turn is capped at maxRotationCoeff times the scale, so with 20 and rollScale 2 it
	/// reaches at most 40 degrees per second. Pitch follows only once the roll error is under
	/// maxRollAngleToSteer.
	/// </summary>
	private void SmoothAlignOn(Vector3 goal, float alignmentThreshold, float maxRotationCoeff)
	{
		Vector2 xyGoal = new Vector2(goal.x, goal.y);
		xyGoal.Normalize();
		// Asin of the x component gives the goal's angle from local up, within plus or minus 90;
		// for a goal with x equal to y the value is 45 and the roll error is -45.
		float angleVert = Mathf.Rad2Deg * Mathf.Asin( Vector2.Dot( Vector2.right, xyGoal ) );
		float goalAngle;
		if(Vector2.Dot( Vector2.up, xyGoal ) > 0)
		{
			goalAngle = -angleVert;
			if(Mathf.Abs(angleVert) > alignmentThreshold)
				transform.Rotate( 0, 0, Mathf.Sign(goalAngle) * Mathf.Min(Mathf.Abs(goalAngle), maxRotationCoeff) * rollScale * Time.deltaTime );
		}
		else
		{
			// For a goal below, the error runs from 90 toward 180, so the roll continues until the
			// goal is overhead.
			goalAngle = - Mathf.Sign(angleVert) * (180 - Mathf.Abs(angleVert));
			transform.Rotate( 0, 0, Mathf.Sign(goalAngle) * Mathf.Min(Mathf.Abs(goalAngle), maxRotationCoeff) * rollScale * Time.deltaTime );
		}
		// If not perfectly aligned in vertical dimension, don't attempt to steer
		if(Mathf.Abs(goalAngle) < maxRollAngleToSteer)
		{
			Vector2 yzGoal = new Vector2(goal.z, goal.y);
			yzGoal.Normalize();
			// Pitch error comes from the y component in the z-y plane; a goal behind (z < 0) adds
			// a half turn so pitching continues until the goal is ahead, and the threshold is
			// skipped in that case.
			float angleHoriz = Mathf.Rad2Deg * Mathf.Asin( Vector2.Dot( Vector2.up, yzGoal ) );
			float hGoalAngle;
			if(Vector2.Dot( Vector2.right, yzGoal ) < 0)
			{
				hGoalAngle = -180 + angleHoriz;
				transform.Rotate( Mathf.Sign(hGoalAngle) * Mathf.Min(Mathf.Abs(hGoalAngle), maxRotationCoeff) * steerScale * Time.deltaTime, 0, 0 );
			}
			else if(Mathf.Abs(angleHoriz) > alignmentThreshold)
			{
				hGoalAngle = -angleHoriz;
				transform.Rotate( Mathf.Sign(hGoalAngle) * Mathf.Min(Mathf.Abs(hGoalAngle), maxRotationCoeff) * steerScale * Time.deltaTime, 0, 0 );
			}
		}
	}
	
	private void Track(Transform target)
	{
			Track(target.position);
	}
	
	/// <summary>
	/// Steers toward a world point and raises readyToFire when the point is ahead within twice the
	/// fire angles (10 and 20 degrees by default), as long as laserDelay has passed.
	/// </summary>
	private void Track(Vector3 target)
	{
		Vector3 localTgtPos = transform.InverseTransformPoint(target);
		float angleVert = Mathf.Rad2Deg * Mathf.Atan(localTgtPos.y/localTgtPos.z);
		float angleHoriz = Mathf.Rad2Deg * Mathf.Atan(localTgtPos.x/localTgtPos.z);
		SmoothAlignOn(localTgtPos);
		if(localTgtPos.z > 0 && Mathf.Abs(angleVert) < maxVerticalFireAngle*2 &&
		   Mathf.Abs(angleHoriz) < maxHorizontalFireAngle*2)
		{
			if(Time.time - lastFired > laserDelay || lastFired == 0)
			{
				callIODA = readyToFire = true;
			}
		}
	}
	
	private void Follow()
	{
		// Copies the squad's rotation, then each frame moves by the local offset to its slot times
		// deltaTime, closing that fraction of the gap on top of Update's forward move.
		transform.rotation = squad.transform.rotation;
		Vector3 goal = squad.GetDesiredPositionFor(numberInSquad);
		transform.Translate(transform.InverseTransformPoint(goal) * Time.deltaTime);
	}

	/// <summary>
	/// Same firing-window test as in Track, applied to a local-space point.
	/// </summary>
	private bool IsAbleToFireOn(Vector3 target)
	{
		float angleVert = Mathf.Rad2Deg * Mathf.Atan(target.y/target.z);
		float angleHoriz = Mathf.Rad2Deg * Mathf.Atan(target.x/target.z);
		if(target.z > 0 && Mathf.Abs(angleVert) < maxVerticalFireAngle*2 &&
		   Mathf.Abs(angleHoriz) < maxHorizontalFireAngle*2)
		{
			return true;
		}
		return false;

	}
	
	/// <summary>
	/// Unaimed volley: fires both cannons straight ahead and resets the consecutive-shot count.
	/// </summary>
	private void FireLaser()
	{
		lastFired = Time.time;
		nbOfShots = 0;
		{
			Transform laserin = (Transform) Instantiate(laser, transform.TransformPoint(positionLaserL), transform.rotation);
			laserin.GetComponent<LaserController>().Owner = this.name;
			laserin.parent = place.GetLasersContainer();
			
			laserin = (Transform) Instantiate(laser, transform.TransformPoint(positionLaserR), transform.rotation);
			laserin.parent = place.GetLasersContainer();
			laserin.GetComponent<LaserController>().Owner = this.name;
		}
	}
	
	
	/// <summary>
	/// Aimed volley. The target is pushed out to at least 100 units, then doubled, and its
	/// direction is clamped to the fire angles; with maxVerticalFireAngle 5, y is limited to about
	/// 0.087 times z. Each laser's rotation is lerped from the ship's heading toward that point by
	/// min(nbOfShots, nbOfShotsToMaxPrec) / nbOfShotsToMaxPrec, so at nbOfShots 5 with the default
	/// 10 it aims halfway.
	/// </summary>
	private void FireLaser(Vector3 localTarget)
	{
		float now = Time.time;
		// Shots closer together than twice laserDelay (0.4 s by default) count as a burst and
		// raise precision; a longer pause starts the count over at 0.
		if(now-lastFired < laserDelay*2){
			nbOfShots ++;
		}else{
			nbOfShots = 0;
		}
		lastFired = now;
		if(localTarget.magnitude < 100)
		{
			localTarget = localTarget.normalized * 100;
		}
		localTarget *= 2;
		Vector3 reducedTarget = new Vector3(localTarget.x, localTarget.y, localTarget.z);
		float angleVert = Mathf.Rad2Deg * Mathf.Atan(localTarget.y/localTarget.z);

		if(Mathf.Abs(angleVert) > maxVerticalFireAngle)
		{
			reducedTarget.y = Mathf.Sign(angleVert) * Mathf.Tan( Mathf.Deg2Rad*maxVerticalFireAngle ) * reducedTarget.z;
		}
		float angleHoriz = Mathf.Rad2Deg * Mathf.Atan(localTarget.x/localTarget.z);
		if(Mathf.Abs(angleHoriz) > maxHorizontalFireAngle)
		{
			reducedTarget.x = Mathf.Sign(angleHoriz) * Mathf.Tan( Mathf.Deg2Rad*maxHorizontalFireAngle ) * reducedTarget.z;
		}

		Quaternion currentRot = transform.rotation;
		// Each cannon gets its own direction from its own mount position, so both lasers converge
		// on the clamped point.
		Vector3 ldTargeting = reducedTarget - positionLaserR;
		Quaternion ldRot = Quaternion.LookRotation (transform.TransformDirection (ldTargeting));
		Vector3 ltTargeting = reducedTarget - positionLaserL;
		Quaternion ltRot = Quaternion.LookRotation (transform.TransformDirection (ltTargeting));

		float rotationLerp = Mathf.Min (nbOfShots, nbOfShotsToMaxPrec) / (float) nbOfShotsToMaxPrec;


		{
			Transform laserin = (Transform) Instantiate(laser, transform.TransformPoint(positionLaserL), Quaternion.Lerp(currentRot, ltRot, rotationLerp));
			laserin.GetComponent<LaserController>().Owner = this.name;
			laserin.parent = place.GetLasersContainer();
			laserin = (Transform) Instantiate(laser, transform.TransformPoint(positionLaserR), Quaternion.Lerp(currentRot, ldRot, rotationLerp));
			laserin.parent = place.GetLasersContainer();
			laserin.GetComponent<LaserController>().Owner = this.name;
		}
	}

	/// <summary>
	/// Projects the pursuer's up vector into this ship's x-y plane; while that lies within 120
	/// degrees of local up, the ship rolls toward the side given by its x sign and pitches at a
	/// constant rate of steerScale times fleeOffset, 180 degrees per second with the defaults.
	/// </summary>
	private void Flee(Transform target)
	{
		Vector3 localTargetVector = transform.InverseTransformDirection(target.up);
		Vector2 xyTargetVector = new Vector2(localTargetVector.x, localTargetVector.y);
		xyTargetVector.Normalize();
		float angle = Mathf.Rad2Deg * Mathf.Acos(Vector2.Dot(Vector2.up, xyTargetVector));
		if(Mathf.Abs(angle) < 120)
		{
			transform.Rotate(0, 0, Mathf.Sign(Vector2.Dot(xyTargetVector, Vector2.right)) * fleeOffset * rollScale * Time.deltaTime);
			transform.Rotate(-steerScale * fleeOffset * Time.deltaTime, 0, 0);
		}
	}

	private void UpdateInterceptionPoint()
	{
			if(target != null)
			{
				Vector3 targetDirection = target.forward;
				// Lead time counts down from the value chosen at the start and is floored at
				// minTimeToInterceptionPoint, so the aim point stays at least that far ahead of
				// the target.
				float remainingTime = timeToInterceptionPoint - (Time.time - startTime);
				interceptionPoint = targetDirection * targetSpeed * Mathf.Max(minTimeToInterceptionPoint, remainingTime) + target.position;
			}
	}

	private void HeadToBattle()
	{
		Vector3 battlePosition = place.GetBattlePosition();
		Vector3 toBattleV = battlePosition - transform.position;
		// The stand-off scale grows with the number of agents at a slope of
		// (headToBattleDistanceCoeff - 2) / 60; with 2 it stays 1, and with 3 and 60 agents it is
		// 2, doubling the distance within which the ship stops turning toward the battle.
		float distCoeff = (((headToBattleDistanceCoeff-1)-1)/(60)) * place.AllAgents().Count + 1;
		if(toBattleV.magnitude > haloRadius * distCoeff)
		{
			toBattleV.Normalize();
			float angle = Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(transform.forward, toBattleV));
			// Beyond that distance, the ship turns only when it is off by more than
			// headToBattleAngle.
			if(angle > headToBattleAngle)
			{
				SmoothAlignOn(transform.InverseTransformPoint(battlePosition));
			}
		}
	}

	public void LeaveSquad()
	{
		// Records the leave time for the CreateSquad delay and forces a reselection.
		lastTimeInSquad = Time.time;
		squad = null;
		state = State.wandering;
		callIODA = true;
	}

	void OnCollisionEnter(Collision collision)
	{
		if(hit == false)
		{
			LaserController laser = collision.transform.GetComponent<LaserController>();
			// Any collision kills the ship except one with a laser whose Owner equals this ship's
			// name.
			if(laser == null || collision.transform.GetComponent<LaserController>().Owner != this.name)
			{
				callIODA = isDead = hit = true;
			}
		}
	}

	/// <summary>
	/// Two labels differ from their fields: maxRollAngleToSteer is listed as maxRollAngleToNosedive
	/// and fleeAngle as dangerAngle.
	/// </summary>
	public override List<string> ToStringParameters ()
	{
		List<string> l = new List<string>();
		l.Add("speed = " + speed);
		l.Add("steerScale = " + steerScale);
		l.Add("rollScale = " + rollScale);
		l.Add("maxHorizontalFireAngle = " + maxHorizontalFireAngle);
		l.Add("maxVerticalFireAngle = " + maxVerticalFireAngle);
		l.Add("laserDelay = " + laserDelay);
		l.Add("nbOfShotsToMaxPrec = " + nbOfShotsToMaxPrec);
		l.Add("frontAreaAngle = " + frontAreaAngle);
		l.Add("frontEncounterAngle = " + frontEncounterAngle);
		l.Add("trackAngle = " + trackAngle);
		l.Add("maxRollAngleToNosedive = " + maxRollAngleToSteer);
		l.Add("dangerAngle = " + fleeAngle);
		l.Add("fleeOffset = " + fleeOffset);
		l.Add("maxInterceptionAngle = " + maxInterceptionAngle);
		l.Add("minInterceptionAngle = " + minInterceptionAngle);
		l.Add("minTimeToInterceptionPoint = " + minTimeToInterceptionPoint);
		l.Add("minTime = " + minTime);
		l.Add("maxTime = " + maxTime);
		l.Add("distanceOffset = " + distanceOffset);
		l.Add("headToBattleAngle = " + headToBattleAngle);
		l.Add("headToBattleDistanceCoeff = " + headToBattleDistanceCoeff);
		l.Add("trackAreaHAngle = " + trackAreaHAngle);
		l.Add("trackAreaVAngle = " + trackAreaVAngle);
		l.Add("fleeAreaHAngle = " + fleeAreaHAngle);
		l.Add("fleeAreaVAngle = " + fleeAreaVAngle);
		l.Add("haloRadius = " + haloRadius);
		return l;
	}
}

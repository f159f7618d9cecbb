using UnityEngine;
using System.Collections.Generic ;

/// <summary>
/// Fighter squad agent that forms members behind its position, merges with smaller squads, heads to
/// battle and tracks targets, then tells members when to fire.
/// </summary>
public class Squad : glxAgent, Join.TargetFunctions, Merge.SourceFunctions, GoBattle.Functions, Track.SourceFunctions,
						FireCommand.SourceFunctions, Dissolve.SourceFunctions {

	protected float lastFire ;
	public List<Fighter> members;
	protected bool readyToFire;
	public
	enum State { tracking, headingToBattle};
	
	protected static int serial ;
	//directing vectors of the formation
	protected Vector3 u, v ;
	protected State state ;
	//squad parameters
	public float	speed = 800f;
	public float	steerScale = 3f;
	public float	rollScale = 2f;
	public float	maxRollAngleToSteer = 120f;
	public int		capacity = 5;
	public float	widthSpacing = 150f, depthSpacing = 150f;
	public float	range = 2000f ;
	public float	nearDistance = 750f ;
	public float	haloRadius = 50000f;
	public float 	fireDelay = 0.1f ;
	public float 	headToBattleDistanceCoeff = 2f ;
	public float 	headToBattleAngle = 20f ;
	/// <summary>
	/// The interaction selection runs only on frames where this flag was raised by a detection
	/// change, a fire request or a membership change.
	/// </summary>
	protected bool 	callIODA = true ;//great booleen to optimize the call of SelectAndPerformInteractions

//START REGION: INTERACTIONS
	public static int counter = 0 ;//number of active squads

	//target functions of interactions
	public bool hasEnoughMembers (){
			return true ;
	}
	
	public bool IsFull(){
		return members.Count >= capacity ;
	}
	
	bool Merge.SourceFunctions.CanSourceDo(Agent _target)
	{
		// A merge requires both squads to face within 45 degrees of each other and this squad to be
		// strictly larger.
		return 	target == null && !IsFull() && members.Count > ((Squad)_target).members.Count && 
				Mathf.Rad2Deg * Mathf.Acos(Vector3.Dot(_target.transform.forward, transform.forward)) < 45f ;
	}
	
	void Merge.SourceFunctions.WhatSourceDoes(Agent _target)
	{
		Squad source = (Squad)_target;
		// The number moved is capped by free capacity; for example a capacity of 5 with 3 members
		// takes at most 2, even if the source has 4.
		int toMove = Mathf.Min(capacity - members.Count, source.members.Count);
		for(int i = 0 ; i < toMove ; i++)
		{
			// Members are always taken from index 0 and removed right after, so each pass takes
			// the next remaining one.
			Fighter ft = source.members[0];
			ft.squad = this ;
			AddMember(ft);//add source members to this squad. At this point the number of member won't overcome the capacity.
			source.members.RemoveAt(0) ;//delete source members.
		}
		source.Reorganize() ;
	}
	
	bool GoBattle.Functions.CanSourceDo ()
	{
		// An exact type test, so subclasses of WhiteSquad are not treated as WhiteSquad here.
		if (GetType().Equals(typeof(WhiteSquad)))
			return target == null && !IsFull();
		else
			return target == null;
	}
	
	void GoBattle.Functions.WhatSourceDoes()
	{
		state = State.headingToBattle ;
		GState = GizmosState.goBattle;
	}

	bool Join.TargetFunctions.CanTargetDo ()
	{
		return !IsFull();
	}
	
	//source functions of interactions
	bool Track.SourceFunctions.CanSourceDo (Agent _target)
	{
		//check if the target is a fregate and if so if it has enough members to attack it.
		if(((glxAgent)_target).type == glxFamily.fregate)
			return 	(target == null || target == _target.transform) &&
					hasEnoughMembers() && 
					//						also if target isn't too close
					Vector3.SqrMagnitude(_target.transform.position-transform.position) > Mathf.Pow (nearDistance,2) ;
		return true;
	}
	
	void Track.SourceFunctions.WhatSourceDoes(Agent _target)
	{
		target = _target.transform;
		state = State.tracking ;
		GState = GizmosState.track;
	}
	
	bool FireCommand.SourceFunctions.CanSourceDo ()
	{
		return readyToFire ;
	}
	
	void FireCommand.SourceFunctions.WhatSourceDoes()
	{
		foreach(Fighter m in members)
		{
			// Each member is flagged so it runs its own interaction selection on its next update.
			m.readyToFire = m.callIODA = true ;
		}
		readyToFire = false ;
		callIODA = true ;
		GState = GizmosState.fire;
	}
	
	bool Dissolve.SourceFunctions.CanSourceDo ()
	{
		return true ;
	}
	
	void Dissolve.SourceFunctions.WhatSourceDoes()
	{
		GState = GizmosState.dissolve;
		Dissolve();
	}
//END REGION: INTERACTIONS
	
	//start function
	protected void Awake()
	{
		base.Awake() ;
		members = new List<Fighter>();
		
		//naming convention by a serial number.
		name = "Squad" + serial ;
		serial++;

		counter++ ;
	}
	
	//update function
	protected void Update () {
		//call to the update(s) of the interaction component(s).
		UpdateDetection() ;
		if(callIODA)
		{
			callIODA = false;
			SelectAndPerformInteractions() ;
		}
				
		switch (state)
		{
		case State.headingToBattle:
			HeadToBattle();
			u = transform.forward ;
			v = transform.right ;
			break ;
		case State.tracking:
			//Turn with the command
			Track(target.position) ;
			//Compute tracking directing vectors
			Vector3 tracking = target.position - transform.position ;
			u = tracking.normalized ;
			v = Vector3.Cross(Vector3.up, u) ;

			//fire
			float t = Time.time ;
			// Squared distances are compared to avoid a square root; firing is requested at most
			// once per fireDelay while in range.
			if(Vector3.SqrMagnitude(target.position - transform.position) < Mathf.Pow (range, 2) && t-lastFire > fireDelay){
				lastFire = t ;
				readyToFire = callIODA = true;
			}
			break ;
		}

		// The squad always moves forward at constant speed, whatever its state.
		transform.Translate(0,0,speed*Time.deltaTime) ;
	}

	void UpdateDetection()
	{
		base.Update();
		//for each detected agent we check that the agent is still active
		List<Agent> toRemove = new List<Agent> ();//avoid cuncurrent modification of the detected list
		foreach(Agent a in detected){
			if(!a.IsOperative()){
				callIODA = true ;
				readyToFire = false ;
				toRemove.Add(a);
			}
		}
		foreach(Agent a in toRemove){
			hasExited(a);
		}
		
		//for each agent of the game we check that the agent is in one of this two lists.
		Agent[] allAgents = place.AllAgents().ToArray();
		for(int i = 0 ; i < allAgents.Length ; i++){
			float distance = Vector3.SqrMagnitude(allAgents[i].transform.position - transform.position) ;
			if(detected.Contains(allAgents[i])){
				// Agents leave detection beyond haloRadius and enter below it; at exactly
				// haloRadius neither branch applies.
				if(distance > Mathf.Pow (haloRadius, 2))
				{
					callIODA = true ;
					readyToFire = false ;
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
	
	public void AddMember(Fighter member)
	{
		if(!IsFull()){
			// The index equals the list position before Add, so numbers stay 0-based and
			// contiguous as long as members are only appended.
			member.numberInSquad = members.Count ;//we are sure of a 0-based ordering
			members.Add(member);
			callIODA = true ;
		}
	}
	
//	procedures for a squad interactions
	protected void Dissolve()
	{
		if(GetType().Equals(typeof(WhiteSquad)))
			place.NbWhiteSquad -- ;
		
		foreach(Fighter m in members)
			m.LeaveSquad();//keep members but leave the squad
		
		Deactivate() ;
		counter -- ;
		// Members are released before the squad is removed so none keeps a link to a dissolved
		// squad.
		place.BasicRemoveAgent(this);
	}

	//private utils
	private void Track(Vector3 goal)
	{
		//free parameters
		float milestone = 0, steadyThreshold = 0f;
		if(GetType().Equals(typeof(WhiteSquad))){
			milestone = 5;
			steadyThreshold = 90;
		}
		else{
			milestone = 5;
			steadyThreshold = 45;
		}
		
		// In local space x is right, y is up and z is forward.
		goal = transform.InverseTransformPoint(goal);

		//first we compute the roll angle 
		Vector2 flatTarget = new Vector2 (goal.x, goal.y);
			flatTarget.Normalize ();
		// This angle is the target's sideways offset in the x/y plane; a target straight up gives
		// 0 and one to the right gives 90.
		float yawAngle = Mathf.Rad2Deg * Mathf.Asin(Vector2.Dot(Vector2.right, flatTarget));
		float rollAngle = 0;
		if (Vector2.Dot (Vector2.up, flatTarget) > 0) {
			rollAngle = -yawAngle;
			if (Mathf.Abs (yawAngle) > milestone)
								transform.Rotate (0, 0, Mathf.Min (rollAngle, steadyThreshold) * rollScale * Time.deltaTime);
		} 
		else {
			// For targets below the squad the roll is mirrored to the far side; for example a yaw
			// of 30 gives a roll of -150.
			rollAngle = -Mathf.Sign(yawAngle) * (180-Mathf.Abs(yawAngle));
			transform.Rotate (0, 0, Mathf.Min (rollAngle, steadyThreshold) * rollScale * Time.deltaTime);
		}
		// Pitch is applied only once roll has brought the target within maxRollAngleToSteer, so
		// the squad banks before it climbs.
		if(Mathf.Abs(rollAngle) < maxRollAngleToSteer){
			//	we steer

			Vector2 flatTargetYZ = new Vector2 (goal.z, goal.y);
			flatTargetYZ.Normalize ();

			float pitchAngle = Mathf.Rad2Deg * Mathf.Asin(Vector2.Dot(Vector2.up, flatTargetYZ));
			float correctedPitchAngle = 0 ;
			if (Vector2.Dot (Vector2.right, flatTargetYZ) < 0) {
				// A target behind the squad gets a pitch angle beyond ±90 so the turn continues
				// over the top.
				correctedPitchAngle = -180 + pitchAngle;
				transform.Rotate (Mathf.Min (correctedPitchAngle, steadyThreshold) * steerScale * Time.deltaTime, 0, 0);
			} 
			else if (Mathf.Abs(pitchAngle) > milestone){
				correctedPitchAngle = -pitchAngle;
				transform.Rotate (Mathf.Min (correctedPitchAngle, steadyThreshold) * steerScale * Time.deltaTime, 0, 0);
			}
		}
	}
	
	private void RoughAlignOn(Vector3 goal)
	{
		transform.LookAt(goal);
	}
	
	private void HeadToBattle()
	{
		Vector3 battlePosition = place.GetBattlePosition() ;
		Vector3 battleLocalPosition = battlePosition - transform.position ;
		// Within 500 units of the battle position no correction is made.
		if(battleLocalPosition.magnitude > 500)
		{
			battleLocalPosition.Normalize();
			float angle = Mathf.Rad2Deg*Mathf.Acos(Vector3.Dot(transform.forward, battleLocalPosition));
			//if the target is out of my angle of fire turn toward it
			if(angle > headToBattleAngle)
				Track(battlePosition);
		}
	}
	
	public UnityEngine.Vector3 GetDesiredPositionFor(int number)
	{
		// Slots alternate sides: number 0 is the squad centre, 1 goes left and 2 right at one
		// depth step back, 3 and 4 at two steps back.
		float x = Mathf.Ceil(number/2f);
		float s = number%2 == 0 ? 1 : -1;//center of the squad
		return transform.position - x*depthSpacing*u + s*x*widthSpacing*v ;
	}
	
	public void Reorganize()
	{
		for(int i = 0 ; i < members.Count ; i++)
			members[i].numberInSquad = i ;
	}
}

/*
 * Extends Agent with a family type, a debug state with a minimum display time, and a target
 * transform. Each frame, after Agent's update, it queues debug shapes on the place's
 * shapesToBeDrawn list: a halo sphere coloured by state, a line to the target, and green lines to
 * detected neighbours, each gated by the place's display flags.
 */
using UnityEngine;

public class glxAgent : Agent {

	//type of the agent for the interaction system
	public enum glxFamily {fighter, cruiser, fregate, squad, turret};
	public glxFamily type;
	
	//aide non officielle a la communication
	public enum GizmosState {goBattle, track, intercept, frontEncounter, flee, die, fire, createSquad, join, repel, follow, dissolve, spawnChaser, none};
	GizmosState gState;
	public float gStateMinDisplayTime = 0.25f ;
	protected float gStateTimer;
	public float gStateRadius = 50f;
	public GizmosState GState
	{
		get{ return gState ; }
		set{
			float t = Time.time ;
			// A change is accepted only when it differs and gStateMinDisplayTime has passed since
			// the last accepted one; otherwise it is dropped, not deferred. With 0.25, a change at
			// 1.0 then another at 1.1 keeps the first.
			if(value != gState && t-gStateTimer > gStateMinDisplayTime){
				gState = value ;
				gStateTimer = t ;
			}
		}
	}
		
	/// <summary>
	/// Shared with subclasses, which set it; a null target suppresses the target line.
	/// </summary>
	protected Transform target;//to be updated by private procedure to ease inheritance.
	
	// Use this for initialization
	protected void Start () {
		//state and color associated, set without the display-time gate of GState
		gState = GizmosState.none ;
	}
	
	// Update is called once per frame
	protected void Update () {
		base.Update();
		
		if(place.DisplayStates || place.DisplayTargets)
		{
			Color halo = Color.black;
			switch(GState)
				{
				case GizmosState.intercept: halo = new Color(109/255f, 253/255f, 1f);
					break ;
				case GizmosState.track: halo = new Color(13/255f, 50/255f, 156/255f);
					break ;
				case GizmosState.flee: halo = new Color(252/255f, 131/255f, 0);
					break ;
				case GizmosState.goBattle: halo = new Color(17/255f, 143/255f, 59/255f);
					break ;
				case GizmosState.frontEncounter: halo = new Color(131/255f, 254/255f, 0);
					break ;
				case GizmosState.follow: halo = new Color(179/255f, 179/255f, 179/255f);
					break ;
				case GizmosState.die: halo = new Color(240/255f, 25/255f, 0);
					break ;
				case GizmosState.fire: halo = new Color(44/254f, 25/255f, 217/255f);
					break ;
				case GizmosState.createSquad: halo = new Color(129/255f, 13/255f, 63/255f);
					break ;
				case GizmosState.join: halo = new Color(253/255f, 219/255f, 0);
					break ;
				case GizmosState.repel: halo = new Color(248/255f, 92/255f, 140/255f);
					break ;
				case GizmosState.dissolve: halo = new Color(160/255f, 72/255f, 7/255f);
					break ;
				case GizmosState.spawnChaser: halo = new Color(1, 1, 1);
					break ;
				default: break ;
				}
			// Black marks states with no colour, such as none, so nothing is drawn for them.
			if(halo != Color.black)
			{
				if(place.DisplayStates)
					place.shapesToBeDrawn.Add(new Sphere(transform.position, gStateRadius, halo)) ;
				if(place.DisplayTargets && target != null)
					place.shapesToBeDrawn.Add(new Line(transform.position, target.position, halo)) ;
			}
		}
		if(place.DisplayNeighbours)
		{
			// Neighbour lines are drawn for every detected agent regardless of state, skipping
			// null entries.
			foreach(Agent n in detected)
				if(n != null)
					place.shapesToBeDrawn.Add(new Line(transform.position, n.transform.position, Color.green)) ;
		}
	}
}

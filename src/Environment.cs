using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the agent society and both matrices. Additions and removals are queued and applied only in
/// CommitChanges, so lists are not altered while a cycle walks them.
/// </summary>
public class Environment : MonoBehaviour
{
	protected Vector3 battlePosition;
	
	protected Transform shipsContainer;
	protected Transform lasersContainer;
	
	/// <summary>
	/// Must equal the number of GizmosMode values or the G key cycle skips or overruns modes.
	/// </summary>
	private int numberOfGizmosModes = 5; // remember to change it with the number of gizmos modes
	
	public List<Counter> counters;
	public int whiteSquadsMaxNumber = 2;
	private int nbWhiteSquad;
	
	protected bool displayMenu;
	protected bool displayStates;
	protected bool displayTargets;
	protected bool displayNeighbours;
	
	protected bool isPaused;
	protected bool isMuted;
	
	protected List<Agent> allAgents;
	protected List<Agent> activeAgents;
	protected List<Agent> passiveAgents;
	
	protected List<Agent> labileAgents; // agents whose state does change during the cycle dynamics
	
	protected List<Agent> removedAgents;
	protected List<Agent> addedAgents;
	
	protected InteractionMatrix interactionMatrix;
	protected InteractionMatrix updateMatrix;
	
	[HideInInspector] public GizmosMode gizmosMode;
	[HideInInspector] public Transform camera;
	[HideInInspector] public List<Shape> shapesToBeDrawn;
	
	/// <summary>
	/// Order matters: G steps through these in declaration order and wraps back to Neighbours.
	/// </summary>
	public enum GizmosMode { Neighbours, StateAndTarget, DistanceToCamera, DistanceToCenter, EngineSound } // remeber to change numberOfGizmosModes with the right value if you wan to add more modes
	
	public class Counter
	{
		public Type family;
		public int number;
		public int max;
	}
	
	public bool DisplayStates { get { return displayStates; } set { displayStates = value; } }
	public bool DisplayTargets { get { return displayTargets; } set { displayTargets = value; } }
	public bool DisplayNeighbours { get { return displayNeighbours; } set { displayNeighbours = value; } }
	
	public bool IsPaused { get { return isPaused; } }
	public bool IsMuted { get { return isMuted; } }

	public List<Agent> ActiveAgents() { return activeAgents; }
	public List<Agent> AllAgents() { return allAgents; }
	public List<Agent> LabileAgents() { return labileAgents; }
	public List<Agent> AddedAgents() { return addedAgents; }

	public int NbWhiteSquad { get { return nbWhiteSquad; } set { nbWhiteSquad = value; } }
		
	void Awake()
	{
		allAgents = new List<Agent>();
		activeAgents = new List<Agent>();
		passiveAgents = new List<Agent>();
		labileAgents = new List<Agent>();
		removedAgents = new List<Agent>();
		addedAgents = new List<Agent>();
		
		counters = new List<Counter>();
		
		interactionMatrix = new InteractionMatrix();
		updateMatrix = new InteractionMatrix();
		
		camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
		shipsContainer = GameObject.Find("ships").transform;
		lasersContainer = GameObject.Find("lasers").transform;
		
		shapesToBeDrawn = new List<Shape>();
		
		// Interaction matrix
		interactionMatrix.addAssignation(new Assignation(Flee.GetInstance(), typeof(BlackFighter), typeof(WhiteFighter), 50, 10000));
		interactionMatrix.addAssignation(new Assignation(Track.GetInstance(), typeof(BlackFighter), typeof(WhiteFighter), 40, 10000));
		interactionMatrix.addAssignation(new Assignation(Intercept.GetInstance(), typeof(BlackFighter), typeof(WhiteFighter), 30, 10000));
		interactionMatrix.addAssignation(new Assignation(FrontEncounter.GetInstance(), typeof(BlackFighter), typeof(WhiteFighter), 20, 10000));
		interactionMatrix.addAssignation(new Assignation(GoBattle.GetInstance(), typeof(BlackFighter), null, 10, 0));
		interactionMatrix.addAssignation(new Assignation(Die.GetInstance(), typeof(BlackFighter), null, 200, 0));
		interactionMatrix.addAssignation(new Assignation(Fire.GetInstance(), typeof(BlackFighter), null, 150, 0));
		interactionMatrix.addAssignation(new Assignation(SpawnChaser.GetInstance(), typeof(BlackCruiser), null, 10, 0));
		
		interactionMatrix.addAssignation(new Assignation(Flee.GetInstance(), typeof(WhiteFighter), typeof(BlackFighter), 50, 10000));
		interactionMatrix.addAssignation(new Assignation(Track.GetInstance(), typeof(WhiteFighter), typeof(BlackFighter), 40, 10000));
		interactionMatrix.addAssignation(new Assignation(Intercept.GetInstance(), typeof(WhiteFighter), typeof(BlackFighter), 30, 10000));
		interactionMatrix.addAssignation(new Assignation(FrontEncounter.GetInstance(), typeof(WhiteFighter), typeof(BlackFighter), 20, 10000));
		interactionMatrix.addAssignation(new Assignation(GoBattle.GetInstance(), typeof(WhiteFighter), null, 10, 0));			
		interactionMatrix.addAssignation(new Assignation(Die.GetInstance(), typeof(WhiteFighter), null, 200, 0));
		interactionMatrix.addAssignation(new Assignation(Fire.GetInstance(), typeof(WhiteFighter), null, 150, 0));
		interactionMatrix.addAssignation(new Assignation(SpawnChaser.GetInstance(), typeof(WhiteCruiser), null, 10, 0));
		
		// White fighters alone may form squads, with a reach of 300 units.
		interactionMatrix.addAssignation(new Assignation(CreateSquad.GetInstance(), typeof(WhiteFighter), typeof(WhiteFighter), 15, 300));
		interactionMatrix.addAssignation(new Assignation(Follow.GetInstance(), typeof(WhiteFighter), typeof(WhiteSquad), 100, 10000));
		interactionMatrix.addAssignation(new Assignation(Join.GetInstance(), typeof(WhiteFighter), typeof(WhiteSquad), 60, 1000));
		interactionMatrix.addAssignation(new Assignation(Merge.GetInstance(), typeof(WhiteSquad), typeof(WhiteSquad), 140, 500));
		interactionMatrix.addAssignation(new Assignation(Track.GetInstance(), typeof(WhiteSquad), typeof(Fregate), 100, 50000));
		interactionMatrix.addAssignation(new Assignation(FireCommand.GetInstance(), typeof(WhiteSquad), null, 150, 0));
		// Priority 0 makes Dissolve the last resort for a squad when nothing else applies.
		interactionMatrix.addAssignation(new Assignation(Dissolve.GetInstance(), typeof(WhiteSquad), null, 0, 0));
		interactionMatrix.addAssignation(new Assignation(GoBattle.GetInstance(), typeof(WhiteSquad), null, 120, 0));
		
		
		interactionMatrix.addAssignation(new Assignation(Follow.GetInstance(), typeof(BlackFighter), typeof(BlackSquad), 100, 10000));
		interactionMatrix.addAssignation(new Assignation(Join.GetInstance(), typeof(BlackFighter), typeof(BlackSquad), 60, 1000));
		interactionMatrix.addAssignation(new Assignation(Merge.GetInstance(), typeof(BlackSquad), typeof(BlackSquad), 140, 500));
		interactionMatrix.addAssignation(new Assignation(Track.GetInstance(), typeof(BlackSquad), typeof(WhiteSquad), 120, 50000));
		interactionMatrix.addAssignation(new Assignation(FireCommand.GetInstance(), typeof(BlackSquad), null, 150, 0));
		interactionMatrix.addAssignation(new Assignation(Dissolve.GetInstance(), typeof(BlackSquad), null, 0, 0));
		interactionMatrix.addAssignation(new Assignation(GoBattle.GetInstance(), typeof(BlackSquad), null, 100, 0));
		
		
		interactionMatrix.addAssignation(new Assignation(Repel.GetInstance(), typeof(Turret), typeof(WhiteFighter), 100, 2000));
		interactionMatrix.addAssignation(new Assignation(Idle.GetInstance(), typeof(Turret), null, 0, 0));
	}
	
	void Start()
	{
		// The web player starts muted.
		if (Application.isWebPlayer) ToggleAudioMute();
		LoadMatrices();
	}

	void Update()
	{
		// the g key update the gizmo state
		if (Input.GetKeyDown(KeyCode.G)) {
			// Wraps from the last mode to the first.
			if (gizmosMode == ((GizmosMode)numberOfGizmosModes - 1) ) gizmosMode = GizmosMode.Neighbours;
			else gizmosMode++;
		}
		// the s key show or hide the states
		else if(Input.GetKeyDown(KeyCode.S)) displayStates = ! displayStates;
		// the t key show or hide the targets
		else if(Input.GetKeyDown(KeyCode.T)) { displayNeighbours = false; displayTargets = ! displayTargets; }
		// the n key show or hide the links with neighbours
		else if(Input.GetKeyDown(KeyCode.N)) { displayTargets = false; displayNeighbours = ! displayNeighbours; }
		// the pause key pause the simulation
		else if(Input.GetKeyDown(KeyCode.P)) TogglePause();
	}
	
	/// <summary>
	/// Pausing freezes the simulation through timeScale, which also stops the FPS counter.
	/// </summary>
	public void TogglePause() { isPaused = ! isPaused; Time.timeScale = (isPaused) ? 0 : 1; }
	public void ToggleAudioMute() { isMuted = ! isMuted; AudioListener.volume = (isMuted) ? 0 : 1; }
	
	// methods do determine how we read the matrices
	private void LoadMatrices()
	{
	
		if (interactionMatrix == null) interactionMatrix = new InteractionMatrix();
		if (updateMatrix == null) updateMatrix = new InteractionMatrix();
	}
	
	// both AddAgent methods are used to add agents to the society in a transparent way
	public void AddAgent(Agent a, Vector3 position, Quaternion rotation)
	{
		// The copy only joins the lists at the next CommitChanges, so it does not act in the cycle
		// that spawned it.
		Agent newAgent = Instantiate(a, position, rotation) as Agent;
		addedAgents.Add(newAgent);
		newAgent.SetEnv(this);
		newAgent.transform.parent = shipsContainer;
	}
	
	// this method is called by CommitChanges() to apply the changes on the simulation
	private void BasicAddAgent(Agent a)
	{
		allAgents.Add(a);
		// A type can sit in several lists at once, one for each matrix role it has.
		if (interactionMatrix.GetActiveFamilies().Contains(a.GetType())) activeAgents.Add(a);
		if (interactionMatrix.GetPassiveFamilies().Contains(a.GetType())) passiveAgents.Add(a);
		if (updateMatrix.GetActiveFamilies().Contains(a.GetType())) labileAgents.Add(a);
	}
	
	// this method write an agent in the removedAgents list
	public void RemoveAgent(Agent a)
	{
		// the agent is deactivate but still in container list waiting to be removed
		a.Deactivate();
	
		// we register the agent in a tmp list to be removed on commit
		removedAgents.Add(a);
	}
	
	// this method is called by CommitChanges() to apply the changes on the simulation
	public void BasicRemoveAgent(Agent a)
	{
		// in this case we have to removed it from any containers
		foreach (Counter c in counters)
		if (c.family == a.GetType()) { c.number--; break; }
		
		allAgents.Remove(a);
		activeAgents.Remove(a);
		passiveAgents.Remove(a);
		labileAgents.Remove(a);

		// The one-second delay keeps late calls within the same frame from hitting a destroyed
		// object.
		Destroy(a.gameObject, 1); // avec le petit délai, l'exception provoquée par un appel de SetTarget(null) après la destruction ne s'affiche pas, erreur sinon
	}
	
	// permet de resynchroniser le monde virtuel avec les ajouts et les suppressions demandés
	// called between the end of a cycle and the beginning of the following.
	public void CommitChanges()
	{
		// Additions are applied before removals, so an agent added and removed in the same cycle
		// is still cleared.
		foreach (Agent a in addedAgents) BasicAddAgent(a);
		addedAgents.Clear();
		
		foreach (Agent a in removedAgents) BasicRemoveAgent(a);
		removedAgents.Clear();
	}
	
	// brassage des agents actifs
	public void ShuffleAgents()
	{
		for (int i = activeAgents.Count - 1 ; i > 0 ; i--) {
			int j = UnityEngine.Random.Range(0, i + 1);
			Agent tmp = activeAgents[i];
			activeAgents[i] = activeAgents[j];
			activeAgents[j] = tmp;
		}
	}
	
	// GETTER AND SETTER
	public InteractionMatrix GetInteractionMatrix() { return interactionMatrix; }
	public InteractionMatrix GetUpdateMatrix() { return updateMatrix; }
	/// <summary>
	/// Null for a type with no row; SelectCandidates accepts that.
	/// </summary>
	public MatrixLine GetInteractionsFor(Agent a) { return interactionMatrix.Get(a.GetType()); }
	/// <summary>
	/// Null for a type with no update rules; PerformAll does not check for null.
	/// </summary>
	public MatrixLine GetUpdateRulesFor(Agent a) { return updateMatrix.Get(a.GetType()); }
	
	// We use this to provide where to spawn white agents
	public Vector3 GetBattlePosition() { return battlePosition; }
	public void SetBattlePosition(Vector3 _battlePosition) { battlePosition = _battlePosition; }

	// We use this to provide laser container to Agents
	public Transform GetLasersContainer() { return lasersContainer; }
	
	public Counter GetCounterOf(Type type)
	{
		foreach (Counter c in counters)
			if (c.family == type) return c;
		return null;
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Agent : MonoBehaviour
{
	protected List<Agent> detected;
	
	public Transform shape; // used for gizmos
	
	protected Environment place;
	protected bool operative;

	protected void Awake()
	{
		detected = new List<Agent>();
	}
	
	protected void Start() { }
	protected void Update() { }
	
	protected void OnDrawGizmos() { }
	protected void OnDrawGizmosSelected() { }

	// a method designed to update the agent, should be called every cycle
	public void IODA_Update()
	{
		// Fails when the agent's type has no update row, since PerformAll dereferences the line.
		PerformAll(place.GetUpdateRulesFor(this));
	}
	
	// a method designed to be called at every cycle to evaluate the list of selectable interactions and to randomly selet and perform one of them
	public void SelectAndPerformInteractions()
	{
		List<TargetInteractionPair> candidates = SelectCandidates(place.GetInteractionsFor(this));
		
		Counter counter = place.GetComponent<Counter>();
		if (counter != null) counter.IODAUpdatesCnt++;
		
		if (candidates.Count != 0) {		
			// Uniform choice among the candidates of the single highest priority level that
			// produced any.
			TargetInteractionPair pair = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			pair.Perform(this);
		}
	}
	
	protected List<TargetInteractionPair> SelectCandidates(MatrixLine behaviour)
	{
		List<TargetInteractionPair> la = new List<TargetInteractionPair>();
		
		if (behaviour != null) {
			// we start evaluation from the higer priority to the lower
			for (int i=behaviour.MaxIndex() ; i >= 0; i--) {
				la = SelectCandidatesSamePriority(behaviour.GetAssignations(i));
				// if conditions are satisfied at this level
				if (la.Count != 0) return la;
			}
		}
		
		return la; // return void list of TargetInteractionPair if no interaction is possible
	}
	
	// evaluate interactions where a target is required
	protected List<TargetInteractionPair> SelectCandidatesSamePriority(List<Assignation> la)
	{
		List<TargetInteractionPair> retour = new List<TargetInteractionPair>();
		
		foreach (Assignation a in la) {
			Interaction interaction = a.GetInteraction();
			double distance = a.GetDistance();
			
			// if the intereaction doesn't require a target, it is happily eval at target nul
			Type targetFamily = a.GetTargetFamily();
			
			if (targetFamily == null) {
				if (interaction.Eval(this, null)) retour.Add(new TargetInteractionPair(interaction, null));
			} else foreach (Agent target in detected) { // else evaluate the possibility at every potential target	
				// Eval runs before the distance test, so interactions are evaluated even for
				// targets out of range.
				if (target != null && target.IsOperative() && target.GetType() == targetFamily && interaction.Eval(this, target) && Distance(target) <= distance)
					retour.Add(new TargetInteractionPair(interaction, target));
			}
		}
		
		return retour; // contains the list of assignation evaluate to true
	}
	
	// evaluate and perform interactions where a target is required
	protected void PerformAll(MatrixLine behavior)
	{
		List<Assignation> evaluate = new List<Assignation>();
		
		// Stops as soon as an action deactivates the agent, e.g. after a death interaction.
		for (IEnumerator it = behavior.GetEnumerator(); it.MoveNext() && IsOperative(); )
		{
			evaluate.Clear();
			// Copied so the shuffle below does not reorder the matrix's own list.
			evaluate.AddRange((List<Assignation>)it.Current);
			
			// on trie en random à l'intérieur d'une même priorité
			for (int i = evaluate.Count - 1 ; i > 0 ; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				Assignation tmp = evaluate[i];
				evaluate[i] = evaluate[j];
				evaluate[j] = tmp;
			}
			
			// we perform all interactions evaluated to true
			for (IEnumerator it2 = evaluate.GetEnumerator(); it2.MoveNext() && IsOperative(); )
			{
				Assignation a = (Assignation) it2.Current;
				
				Interaction interaction = a.GetInteraction();
				
				// Update rules are always evaluated without a target.
				if (interaction.Eval(this, null)) interaction.Perform(this, null);
			}
		}
	}
	
	// active la visibilité de l'agent à l'utilisateur, mais également sa capacité à agir et interagir sur le monde (change pour les agents possédant plusieurs modes)
	public void Activate()
	{
		operative = true;
		gameObject.SetActiveRecursively(true);
	}
	
	// inactive la visibilité de l'agent à l'utilisateur et désactive sa capacité d'action et sa capacité à interagir (change pour les agents possédant plusieurs modes)
	public void Deactivate()
	{
		operative = false;
		gameObject.SetActiveRecursively(false);
	}
	
	// operative est un attribut que l'on veut inaccessible à l'exterieur de la classe en écriture mais complétement accessible en lecture
	public bool IsOperative() { return operative; }
	
	public void SetEnv(Environment e) { place = e; }
	
	/// <summary>
	/// A duplicate detection adds a second entry, and Remove then clears only one.
	/// </summary>
	public void hasDetected(Agent a) { detected.Add(a); }
	public void hasExited(Agent a) { detected.Remove(a); }
	
	/// <summary>
	/// Straight-line distance between the two transforms, e.g. offset (3, 4, 0) gives 5.
	/// </summary>
	public double Distance(Agent t) { return new Vector3(t.transform.position.x - transform.position.x, t.transform.position.y - transform.position.y, t.transform.position.z - transform.position.z).magnitude; }
	
	// used for debug purpose
	public virtual List<string> ToStringParameters() { return null; }
}

 
/// <summary>
/// An interaction is possible when both its trigger and its condition hold, and performing it runs
/// its actions.
/// </summary>
public abstract class Interaction
{
	protected abstract bool Trigger(Agent source, Agent target);
	protected abstract bool Condition(Agent source, Agent target);
	protected abstract void Actions(Agent source, Agent target);

	protected Interaction() { }
	
	// à tous les types d'intéraction correspondra une seule instance, on appelera la même méthode statique pour récupérer la pseudo instance
	public static Interaction GetInstance() { return null; }
	/// <summary>
	/// Short-circuits, so Condition is not evaluated when Trigger is false.
	/// </summary>
	public bool Eval(Agent source, Agent target) { return Trigger(source, target) && Condition(source, target); }
	public void Perform(Agent source, Agent target) { Actions(source, target); }
	
	public override string ToString() { return GetType().Name; }
}

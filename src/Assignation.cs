/*
 * Holds one rule of an interaction matrix: the interaction a source family may perform on a target
 * family, its priority and its maximum distance. A null target means the interaction needs no
 * target.
 */
using System;

public class Assignation
{
	private Interaction interaction;
	private Type source;
	private Type target; // may point to null
	private int priority;
	private double distance;
	
	public Assignation(Interaction _interaction, Type _source, Type _target, int _priority, double _distance)
	{
		interaction = _interaction;
		source = _source;
		target = _target;
		priority = _priority;
		// Without a target the distance is forced to zero, whatever was passed.
		if (_target == null) distance = 0;
		else distance = _distance;
	}

	public Interaction GetInteraction() { return interaction; }
	public double GetDistance() { return distance; }
	public int GetPriority() { return priority; }
	public Type GetSourceFamily() { return source; }
	public Type GetTargetFamily() { return target; }
	
	public override string ToString()
	{
		string s = "(" + interaction + ", " + source;
		if (target != null) return s + ", " + target + ", priority=" + priority + ", dist=" + distance + ")";
		else return s + ")";
	}
	
	/// <summary>
	/// Emits one semicolon-separated row ending in a newline.
	/// </summary>
	public string ToCSV(string prefix)
	{
		return (prefix + interaction + ";" + source + ";" + target + ";" + priority + ";" + distance + "\n");
	}
}

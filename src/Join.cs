/*
 * Defines a singleton interaction needing consent from both sides: first the target via
 * TargetFunctions, then the source via SourceFunctions, which also performs the join.
 */
using UnityEngine;

public class Join : Interaction
{
	public interface SourceFunctions
	{
		bool CanSourceDo(Agent target);
		void WhatSourceDoes(Agent target);
	}

	public Join() { }

	static Join instance = new Join();

    public static Interaction GetInstance() { return instance; }

	protected override bool Trigger(Agent source, Agent target)
	{
		return true;
	}
	
	protected override bool Condition(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		TargetFunctions targetFunctions = (TargetFunctions)target;
		// Short-circuit: the source is asked only once the target agrees, though both casts above
		// run first and throw for a missing interface.
		return targetFunctions.CanTargetDo() && sourceFunctions.CanSourceDo(target);
	}
	
	protected override void Actions(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		sourceFunctions.WhatSourceDoes(target);
	}

	public interface TargetFunctions
	{
		bool CanTargetDo();
	}
}

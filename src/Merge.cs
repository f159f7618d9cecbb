/*
 * Defines a singleton interaction that forwards the target to the source's SourceFunctions for
 * deciding and performing a merge; Trigger always returns true, so it never filters pairs itself.
 */
using UnityEngine;

public class Merge : Interaction
{
	public interface SourceFunctions
	{
		bool CanSourceDo(Agent target);
		void WhatSourceDoes(Agent target);
	}

	public Merge() { }

	static Merge instance = new Merge();

    public static Interaction GetInstance() { return instance; }

	protected override bool Trigger(Agent source, Agent target)
	{
		return true;
	}
	
	protected override bool Condition(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		return sourceFunctions.CanSourceDo(target);
	}
	
	protected override void Actions(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		sourceFunctions.WhatSourceDoes(target);
	}
}

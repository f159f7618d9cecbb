/*
 * Defines a singleton interaction that ignores the target and asks the source, cast to
 * SourceFunctions, whether it can act and then what it does.
 */
using UnityEngine;

public class Dissolve : Interaction
{
	public interface SourceFunctions
	{
		bool CanSourceDo();
		void WhatSourceDoes();
	}

	public Dissolve() { }

	/// <summary>
	/// GetInstance hands out this one shared object.
	/// </summary>
	static Dissolve instance = new Dissolve();

    public static Interaction GetInstance() { return instance; }
	
	protected override bool Trigger(Agent source, Agent target)
	{
		return true;
	}
	
	protected override bool Condition(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		return sourceFunctions.CanSourceDo();
	}
	
	protected override void Actions(Agent source, Agent target)
	{
		SourceFunctions sourceFunctions = (SourceFunctions)source;
		sourceFunctions.WhatSourceDoes();
	}
}

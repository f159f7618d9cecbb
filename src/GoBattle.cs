/*
 * Defines a singleton interaction where the source, cast to Functions, decides by itself, with no
 * target argument, whether to go to battle and then does so.
 */
using UnityEngine;

public class GoBattle : Interaction
{
	public interface Functions
	{
		bool CanSourceDo();
		void WhatSourceDoes();
	}

	public GoBattle() { }

	static GoBattle instance = new GoBattle();

    public static Interaction GetInstance() { return instance; }
	
	protected override bool Trigger(Agent source, Agent target)
	{
		return true;
	}
	
	protected override bool Condition(Agent source, Agent target)
	{
		Functions sourceFunctions = (Functions)source;
		return sourceFunctions.CanSourceDo();
	}
	
	protected override void Actions(Agent source, Agent target)
	{
		Functions sourceFunctions = (Functions)source;
		sourceFunctions.WhatSourceDoes();
	}
}

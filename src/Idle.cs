/*
 * Defines a singleton interaction that is always allowed: Trigger and Condition both return true,
 * so only Actions consults the source, which must implement Functions.
 */
using UnityEngine;

public class Idle : Interaction
{
	public interface Functions
	{
		void WhatSourceDoes();
	}

	public Idle() { }

	static Idle instance = new Idle();

    public static Interaction GetInstance() { return instance; }

	protected override bool Trigger(Agent source, Agent target)
	{
		return true;
	}
	
	protected override bool Condition(Agent source, Agent target)
	{
		return true;
	}
	
	protected override void Actions(Agent source, Agent target)
	{
		Functions sourceFunctions = (Functions)source;
		sourceFunctions.WhatSourceDoes();
	}
}

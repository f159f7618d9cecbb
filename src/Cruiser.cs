using System;
using System.Xml.Serialization;
using UnityEngine;

public class Cruiser : glxAgent, SpawnChaser.Functions
{
	public Fighter fighterPrefab;
	public SpawningZone spawningZone;

	protected float lastIODACall;
	public float iodaCallsFrequency = 1.0f;
	protected int nbOfShipsToLaunch = 5;

	public Cruiser()
	{
	}

	protected static int serial = 0;

	bool SpawnChaser.Functions.CanSourceDo()
	{
		Environment.Counter counter = (place.GetCounterOf(fighterPrefab.GetType()));
		// A whole group must fit: with max 20 and 5 to launch, launching needs number below 16,
		// leaving 20 at most.
		return counter.number < (counter.max - (nbOfShipsToLaunch - 1));
	}

	void SpawnChaser.Functions.WhatSourceDoes()
	{
		GState = GizmosState.spawnChaser;

		// Slots are regenerated each launch before random positions are drawn from them; only the
		// ships the zone holds are launched, and the counter is raised by those.
		spawningZone.GenerateGridSlotsPositions();
		int launched = 0;
		for (; launched < nbOfShipsToLaunch && spawningZone.CheckGrid(launched + 1); ++launched)
			place.AddAgent(fighterPrefab, transform.TransformPoint(spawningZone.GetRandomPositionOnGrid ()), Quaternion.LookRotation(place.GetBattlePosition() - transform.position));
		place.GetCounterOf(fighterPrefab.GetType()).number += launched;
		// Agents are activated before CommitChanges, which must run last to close this batch.
		foreach(Agent agent in place.AddedAgents())
			agent.Activate();
		place.CommitChanges();
	}

	void Awake()
	{
		base.Awake ();
		name = "Cruiser" + serial++;
		// Only a warning; launching still goes ahead with the slots there are.
		if (!spawningZone.CheckGrid(nbOfShipsToLaunch))
			Debug.Log("The spawning zone of " + name + " is too small, not all the ship are going to be set.");
	}

	void Start()
	{
		base.Start ();
		lastIODACall = Time.time;
	}

	void Update()
	{
		base.Update ();

		// Check the iodas with the chasers
		float t = Time.time;
		// Interactions run at most once per iodaCallsFrequency seconds, not every frame.
		if (t - lastIODACall > iodaCallsFrequency)
		{
			lastIODACall = t;
			SelectAndPerformInteractions();
		}

		if (GState == GizmosState.spawnChaser && Time.time - gStateTimer > gStateMinDisplayTime)
			GState = GizmosState.none;
	}
}

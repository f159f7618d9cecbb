using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene "Galaxian" through the example's loader and drives its frames, as the start does.
/// </summary>
static class Game
{
	public static string Outputs;

	public static Environment Start(bool web = false)
	{
		Outputs = Path.Combine(Path.GetTempPath(), "galaxian-tests-" + Guid.NewGuid().ToString("N"));
		Host.Errors.Clear();
		GalaxianScene.Start(web, 1, Outputs);
		return Find<Environment>().Single();
	}

	// Loads the scene and runs frames until the set-up has registered the agents.
	public static Environment SetUp()
	{
		Environment env = Start();
		RunUntil(() => env.AllAgents().Count > 0, 400);
		return env;
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++) Host.Frame();
	}

	public static bool RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (condition()) return true;
			Host.Frame();
		}
		return condition();
	}

	public static List<T> Find<T>() { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToList(); }

	public static List<T> Live<T>() where T : Agent { return Find<T>().Where(a => a.IsOperative()).ToList(); }

	public static void NoErrors() { Assert.Empty(Host.Errors.Select(e => e.ToString())); }
}

/*
 * Parses --web, --seed and --out, starts the scene, then reads one command a line from standard
 * input until input ends or the player has quit. "run N" advances N frames, stopping early on
 * quit, and prints a one-line status; key, hold, release and click queue input for the following
 * frames; gui prints the recorded GUI lines; quit ends the player. When input ends first, Main
 * quits the player itself, so quitting runs either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: loads the scene "Galaxian" and drives its frames from commands typed one a line.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		bool web = false;
		int seed = 0;
		string outputs = "outputs";
		// Unknown arguments are skipped; a --seed or --out with no value after it throws before
		// the scene starts.
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--web") web = true;
			else if (args[i] == "--seed") seed = int.Parse(args[++i]);
			else if (args[i] == "--out") outputs = args[++i];
		}
		GalaxianScene.Start(web, seed, outputs);

		string line;
		while (!Host.HasQuit && (line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			// A command whose key or numbers can't be read is answered as an unknown one.
			try {
				switch (words[0]) {
					case "run":
						// "run 0" or a negative count runs no frame but still prints the status.
						for (int n = int.Parse(words[1]); n > 0 && !Host.HasQuit; n--) Host.Frame();
						Console.WriteLine(Status());
						break;
					case "key": Host.Key(Enum.Parse<KeyCode>(words[1])); break;
					case "hold": Host.Hold(Enum.Parse<KeyCode>(words[1])); break;
					case "release": Host.Release(Enum.Parse<KeyCode>(words[1])); break;
					case "click": Host.Click(float.Parse(words[1]), float.Parse(words[2])); break;
					case "gui": foreach (string record in Host.GuiRecords) Console.WriteLine(record); break;
					case "quit": Application.Quit(); break;
					default: Console.WriteLine("unknown command: " + line); break;
				}
			} catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException || e is IndexOutOfRangeException) {
				Console.WriteLine("unknown command: " + line);
			}
		}
		if (!Host.HasQuit) Application.Quit();
	}

	// Game time, counters, live agents, projectiles, states, GL segments, pause and sound, camera,
	// engine sounds.
	public static string Status()
	{
		Environment environment = (Environment)UnityEngine.Object.FindObjectsOfType(typeof(Environment)).FirstOrDefault();
		// Only operative agents are counted.
		List<glxAgent> agents = UnityEngine.Object.FindObjectsOfType(typeof(glxAgent)).Cast<glxAgent>().Where(a => a.IsOperative()).ToList();
		GameObject lasers = GameObject.Find("lasers");
		GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
		string status = "t=" + Time.time.ToString("F2");
		if (environment != null)
			status += " | counters " + string.Join(" ", environment.counters.Select(c => c.family.Name + " " + c.number + "/" + c.max));
		// Groups are sorted by name, so two runs with the same seed print comparable lines.
		status += " | agents " + string.Join(" ", agents.GroupBy(a => a.GetType().Name).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count()));
		status += " | projectiles " + (lasers == null ? 0 : lasers.transform.childCount);
		status += " | states " + string.Join(" ", agents.GroupBy(a => a.GState).OrderBy(g => g.Key).Select(g => g.Key + " " + g.Count()));
		status += " | GL " + Host.GLSegments;
		if (environment != null) status += " | paused " + environment.IsPaused + " muted " + environment.IsMuted;
		if (camera != null) status += " | fov " + camera.GetComponent<Camera>().fieldOfView.ToString("F1") + " camera " + camera.transform.position;
		// Counts the audio sources playing now.
		status += " | engines " + UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Count(a => ((AudioSource)a).isPlaying);
		return status;
	}
}

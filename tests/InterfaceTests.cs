/*
 * Drives the Galaxian scene through simulated keys, clicks and frames, then checks what the GUI
 * drew, the environment's display flags, the movies and the files it writes. Press and the helpers
 * around it run a couple of frames after each input so the scene can react before the asserts read
 * Host's GUI records, GL segment count or the environment. Most tests start a fresh scene through
 * Game, and StartPastTheIntro waits for the intro text to go before page keys are sent. The last
 * test runs the example as its own process and talks to it on standard input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class InterfaceTests
{
	/// <summary>
	/// Two frames follow the key so the key is seen and the redraw it causes is already in
	/// Host.GuiRecords when the caller asserts.
	/// </summary>
	static void Press(KeyCode key)
	{
		Host.Key(key);
		Game.Run(2);
	}

	/// <summary>
	/// Carriage returns are stripped so expected texts written with \n match on any platform.
	/// </summary>
	static string Read(string file) { return File.ReadAllText(Path.Combine(Game.Outputs, file)).Replace("\r", ""); }

	static bool Drawn(string text) { return Host.GuiRecords.Any(r => r.Contains(text)); }

	// Runs until the intro has faded and the page keys are listened to.
	static Environment StartPastTheIntro()
	{
		Environment env = Game.Start();
		Game.Run(1);
		// One frame is run first so the intro text has been drawn at least once before waiting for
		// it to disappear.
		Assert.True(Drawn("\"Galaxian : une bataille spatiale"));
		Assert.True(Game.RunUntil(() => !Drawn("\"Galaxian : une bataille spatiale"), 400));
		return env;
	}

	[Fact]
	public void KeysShowStatesTargetsAndNeighboursPauseAndCycleTheGizmoMode()
	{
		Environment env = Game.SetUp();
		Game.Run(30);
		// Waits until at least one live fighter has a gizmo state, since before that the S key
		// would have nothing to draw.
		Assert.True(Game.RunUntil(() => Game.Live<Fighter>().Any(f => f.GState != glxAgent.GizmosState.none), 1000));
		// No overlay is on yet, so no GL segments may be drawn; each of S, N and T must then turn
		// some on.
		Assert.Equal(0, Host.GLSegments);
		Press(KeyCode.S);
		Assert.True(env.DisplayStates);
		Assert.True(Host.GLSegments > 0);
		Press(KeyCode.S);
		Press(KeyCode.N);
		Assert.True(env.DisplayNeighbours);
		Assert.True(Host.GLSegments > 0);
		// T turns targets on and neighbours off, so the target and neighbour overlays never show
		// together.
		Press(KeyCode.T);
		Assert.True(env.DisplayTargets);
		Assert.False(env.DisplayNeighbours);
		// The second T turns targets off; one more frame lets the GL segment count reset to zero.
		Press(KeyCode.T);
		Game.Run(1);
		Assert.Equal(0, Host.GLSegments);

		Press(KeyCode.P);
		// While paused, Time.time must stay equal to the value read here across ten frames, and
		// move again after unpausing.
		float paused = Time.time;
		Game.Run(10);
		Assert.True(env.IsPaused);
		Assert.Equal(paused, Time.time);
		Press(KeyCode.P);
		Assert.True(Time.time > paused);

		List<Environment.GizmosMode> modes = new List<Environment.GizmosMode>();
		for (int i = 0; i < 5; i++) {
			Press(KeyCode.G);
			modes.Add(env.gizmosMode);
		}
		// Five G presses must walk the gizmo modes in this order, the fifth ending on Neighbours.
		Assert.Equal(new[] { Environment.GizmosMode.StateAndTarget, Environment.GizmosMode.DistanceToCamera, Environment.GizmosMode.DistanceToCenter, Environment.GizmosMode.EngineSound, Environment.GizmosMode.Neighbours }, modes);
		Game.NoErrors();
	}

	[Fact]
	public void TabWalksThePagesEachShowingItsOverlaysAndMovie()
	{
		Environment env = StartPastTheIntro();
		Press(KeyCode.Tab);
		Assert.True(Drawn("\"GALAXIAN\""));
		Assert.True(Drawn("\"Chasseur blanc : fuit"));
		Press(KeyCode.Tab);
		Assert.True(env.DisplayNeighbours);
		Assert.True(Drawn("\"Perception\""));
		Press(KeyCode.Tab);
		Assert.False(env.DisplayNeighbours);
		Assert.True(env.DisplayStates && env.DisplayTargets);
		// The third page draws a 600x300 image along with both state and target overlays.
		Assert.True(Drawn("image 600x300"));
		Press(KeyCode.Tab);
		Assert.False(env.DisplayStates || env.DisplayTargets);
		MyMovie track = Game.Find<MyMovie>().Single(m => m.movieName == "DemoTrack");
		Assert.True(track.IsPlaying);
		Assert.True(Drawn("image 320x240"));
		// The movie cursor is the last record ending in a 2x110 box with empty text; it must
		// change over five frames while the track plays.
		Func<string> cursor = () => Host.GuiRecords.Last(r => r.EndsWith("2x110 \"\""));
		string before = cursor();
		Game.Run(5);
		Assert.NotEqual(before, cursor());
		Press(KeyCode.Tab);
		Assert.True(Game.Find<MyMovie>().Single(m => m.movieName == "DemoSquad").IsPlaying);
		Game.Run(1);
		// The previous track stops one frame after the next page starts its own movie.
		Assert.False(track.IsPlaying);

		// Shift held over a Tab goes back one page, which draws the "Poursuite" title.
		Host.Hold(KeyCode.LeftShift);
		Game.Run(1);
		Press(KeyCode.Tab);
		Host.Release(KeyCode.LeftShift);
		Game.Run(1);
		Assert.True(Drawn("\"Poursuite\""));
		Press(KeyCode.Tab);
		Press(KeyCode.Tab);
		// Two more Tabs leave the pages, so no box starting at x = 112 is drawn any more.
		Assert.False(Drawn("Box 112,"));
		Game.NoErrors();
	}

	[Fact]
	public void AMovieShowsThePngFramesOfItsFolderInNameOrderAlsoAfterAStopWhileIdle()
	{
		Game.Start();
		Game.Run(1);
		string data = Path.Combine(Path.GetTempPath(), "galaxian-movie-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(data, "Clip"));
		foreach (int i in new[] { 3, 0, 4, 1, 2 }) {
			byte[] png = new byte[24];
			// Only the PNG signature and the header's size bytes are written: byte 19 is the low
			// byte of the width and byte 23 of the height, so Clip0i reads as (10 + i) by 5.
			new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
			png[19] = (byte)(10 + i);
			png[23] = 5;
			File.WriteAllBytes(Path.Combine(data, "Clip", "Clip0" + i + ".png"), png);
		}
		// A .meta file sits next to Clip00.png and must not count as a frame, so five widths are
		// expected.
		File.WriteAllText(Path.Combine(data, "Clip", "Clip00.png.meta"), "guid: 0");
		string dataPath = Application.dataPath;
		// The movie loads its folder from Application.dataPath during its first frame, so the path
		// is swapped for that frame only and restored in finally.
		Application.dataPath = data;
		MyMovie movie = new GameObject("clip").AddComponent<MyMovie>();
		movie.movieName = "Clip";
		try {
			Game.Run(1);
		} finally {
			Application.dataPath = dataPath;
		}

		Assert.True(movie.IsLoaded);
		movie.Stop();
		movie.Play();
		List<int> widths = new List<int> { movie.frame.image.width };
		// The loop stops when playback ends, or at ten widths if it never does.
		while (movie.IsPlaying && widths.Count < 10) {
			Game.Run(1);
			widths.Add(movie.frame.image.width);
		}
		Assert.Equal(new[] { 11, 12, 13, 14, 10 }, widths);
		Game.NoErrors();
	}

	[Fact]
	public void LSwitchesTheLanguageAndEscapeOpensTheMenu()
	{
		Environment env = StartPastTheIntro();
		Press(KeyCode.Tab);
		Press(KeyCode.L);
		Game.Run(3);
		Assert.True(Drawn("\"White fighter: flees"));
		Press(KeyCode.L);
		Assert.True(Drawn("\"Chasseur blanc : fuit"));

		Press(KeyCode.Escape);
		// Escape opens two 400x100 buttons; the click at (512, 280) lies inside the first, which
		// spans x 312 to 712 and y 234 to 334.
		Assert.True(Drawn("Button 312,234 400x100 \"Recommencer\""));
		Assert.True(Drawn("Button 312,334 400x100 \"Quitter\""));
		Host.Click(512, 280);
		Game.Run(1);
		Environment reloaded = Game.Find<Environment>().Single();
		Assert.NotSame(env, reloaded);
		// The old environment compares equal to null through Unity's equality for destroyed
		// objects, so the restart replaced it.
		Assert.True(env == null);

		Game.Run(1);
		Assert.True(Game.RunUntil(() => !Drawn("une bataille spatiale"), 400));
		Press(KeyCode.Escape);
		// (512, 380) lies inside the Quitter button, which spans y 334 to 434.
		Host.Click(512, 380);
		Game.Run(1);
		Assert.True(Host.HasQuit);
		Game.NoErrors();
	}

	[Fact]
	public void TheWebPlayerStartsMutedWithoutMoviesOrExplanationAndItsButtonsWork()
	{
		Environment env = Game.Start(web: true);
		Game.Run(2);
		Assert.True(env.AllAgents().Count > 0);
		Assert.True(env.IsMuted);
		Assert.Equal(0, AudioListener.volume);
		Assert.False(Game.Find<MyGUI>().Single().enabled);
		Assert.All(Game.Find<MyMovie>(), m => Assert.False(m.enabled || m.IsLoaded));
		// The web player draws a 32x32 button at (920, 716); the click at (936, 732) is its
		// centre.
		Assert.True(Drawn("Button 920,716 32x32 image 64x64"));

		Host.Click(936, 732);
		Game.Run(1);
		Assert.True(env.IsPaused);
		Assert.Equal(0, Time.timeScale);
		// The button to the right toggles muting, bringing AudioListener.volume from 0 to 1.
		Host.Click(988, 732);
		Game.Run(1);
		Assert.False(env.IsMuted);
		Assert.Equal(1, AudioListener.volume);
		Host.Click(936, 732);
		Game.Run(1);
		Assert.False(env.IsPaused);
		Game.NoErrors();
	}

	[Fact]
	public void TheHUDShowsTheFrameRateAndTheShareOfAgentsThatSelectedAnInteraction()
	{
		Game.SetUp();
		Game.Run(30);
		// The frame rate label is checked once thirty frames have passed.
		Assert.True(Drawn("Label 814,10 200x30 \"50.00 FPS\""));
		List<float> shares = new List<float>();
		for (int i = 0; i < 100; i++) {
			Game.Run(1);
			string box = Host.GuiRecords.Single(r => r.Contains("\"percentThisFrame = "));
			// The share is the text after "= " in the percentThisFrame label, with the closing
			// quote trimmed.
			shares.Add(float.Parse(box.Split("= ")[1].TrimEnd('"')));
		}
		Assert.Contains(shares, s => s > 0);
		Assert.All(shares, s => Assert.InRange(s, 0, 1));
		Game.NoErrors();
	}

	[Fact]
	public void OutputFilesHoldTheParametersThePositionsAndTheFrameRate()
	{
		Environment env = Game.SetUp();
		Game.Run(200);
		int agents = env.AllAgents().Distinct().Count();
		Application.Quit();

		string parameters = Read("parameters0");
		Assert.Contains("Parameters of BlackFighter\nspeed = 800", parameters);
		Assert.Contains("Parameters of WhiteFighter", parameters);
		// The first two lines of the positions file are skipped, and the remaining lines are
		// grouped by their fifth field, one group for each written step.
		string[] positions = Read("positions0").Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(2).ToArray();
		IEnumerable<IGrouping<string, string>> steps = positions.GroupBy(l => l.Split(';')[4]);
		Assert.True(steps.Count() >= 6);
		// The last step has one line for every distinct agent, and no step has more.
		Assert.Equal(agents, steps.Last().Count());
		Assert.All(steps, s => Assert.True(s.Count() <= agents));
		string[] frameRate = Read("framerate0").Split('\n', StringSplitOptions.RemoveEmptyEntries);
		Assert.StartsWith("Started on", frameRate[0]);
		Assert.Equal("50.00", frameRate[1]);
		Assert.StartsWith("Ended on", frameRate[frameRate.Length - 2]);
		Assert.StartsWith("Duration in seconds : ", frameRate[frameRate.Length - 1]);
		Game.NoErrors();
	}

	[Fact]
	public void TestDynamicTypingLogsHowManyLinesAndSpheresItMade()
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			Game.Start();
			Game.Run(1);
		} finally {
			Console.SetOut(console);
		}
		string line = log.ToString().Split('\n').Single(l => l.Contains(" lines, "));
		string[] words = line.Split(' ');
		// The log line reads "X lines, Y ..." and the two counts at words 0 and 2 must add up to
		// 300, while word 5 must lie between 0 and 1.
		Assert.Equal(300, int.Parse(words[0]) + int.Parse(words[2]));
		Assert.InRange(float.Parse(words[5]), 0, 1);
		Assert.EndsWith(" seconds.", line.TrimEnd());
	}

	[Fact]
	public void TheStartAnswersACommandItCannotReadAndGoesOnToQuit()
	{
		string outputs = Path.Combine(Path.GetTempPath(), "galaxian-tests-" + Guid.NewGuid().ToString("N"));
		// Runs example.dll as a separate process whose outputs go to a new temporary folder given
		// by --out.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "example.dll"), "--out", outputs });
		start.RedirectStandardInput = start.RedirectStandardOutput = true;
		Process example = Process.Start(start);
		// Three commands are malformed and each must be answered with "unknown command:"; only
		// "run 1" runs a frame, whose status line starts with t=0.02.
		example.StandardInput.Write("key x\nrun ten\nclick 10\nrun 1\n");
		// Closing standard input ends the command stream, after which the example must quit with
		// code 0 and write the final frame rate lines.
		example.StandardInput.Close();
		string[] lines = example.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
		example.WaitForExit();

		Assert.Equal(new[] { "unknown command: key x", "unknown command: run ten", "unknown command: click 10" }, lines.Where(l => l.StartsWith("unknown")));
		Assert.StartsWith("t=0.02 |", lines.Last());
		Assert.Equal(0, example.ExitCode);
		Assert.StartsWith("Duration in seconds", File.ReadAllLines(Path.Combine(outputs, "framerate0")).Last());
	}
}

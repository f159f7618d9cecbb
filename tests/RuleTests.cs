/*
 * Tests the rule machinery on its own: selecting interactions by priority and range, ordering
 * priority levels in a matrix line, shuffling agents, reading back a saved matrix, the GUI text
 * lookup, grid spawning and a set-up with a narrowed spawning zone. Probe and ProbeTarget are
 * empty agent types, so their matrix rows hold only the assignations a test adds. Logged records
 * each performed interaction in a shared list, so a test can see which rule fired and on which
 * target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// No behaviour of its own, so only the rules a test adds apply to it.
/// </summary>
public class Probe : Agent { }
public class ProbeTarget : Agent { }

// An interaction whose condition the test sets; performing it writes its name and target in a log.
public class Logged : Interaction
{
	readonly string name;
	readonly List<string> log;
	/// <summary>
	/// Public so a test can switch the rule off between selections.
	/// </summary>
	public bool condition = true;

	public Logged(string name, List<string> log) { this.name = name; this.log = log; }

	/// <summary>
	/// Always true, so only the condition decides whether the rule can fire.
	/// </summary>
	protected override bool Trigger(Agent source, Agent target) { return true; }
	protected override bool Condition(Agent source, Agent target) { return condition; }
	/// <summary>
	/// A null target logs the bare name, as for rules whose target type is null.
	/// </summary>
	protected override void Actions(Agent source, Agent target) { log.Add(name + (target == null ? "" : " " + target.name)); }
}

public class RuleTests
{
	static T Place<T>(string name, Vector3 position, Environment env) where T : Agent
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		T agent = go.AddComponent<T>();
		agent.SetEnv(env);
		agent.Activate();
		return agent;
	}

	[Fact]
	public void SelectionPerformsACandidateOfTheHighestLevelThatHasOne()
	{
		Environment env = Game.Start();
		List<string> log = new List<string>();
		Logged top = new Logged("top", log), high = new Logged("high", log), middle = new Logged("middle", log), low = new Logged("low", log);
		InteractionMatrix matrix = env.GetInteractionMatrix();
		// The last argument acts as a range: near sits 50 away (the 30, 40 offset) and far 500
		// away (300, 400), so high reaches only near and middle reaches both.
		matrix.addAssignation(new Assignation(top, typeof(Probe), typeof(BlackFighter), 60, 1e6));
		matrix.addAssignation(new Assignation(high, typeof(Probe), typeof(ProbeTarget), 50, 100));
		matrix.addAssignation(new Assignation(middle, typeof(Probe), typeof(ProbeTarget), 40, 1000));
		matrix.addAssignation(new Assignation(low, typeof(Probe), null, 10, 0));
		Vector3 origin = new Vector3(0, 90000, 0);
		Probe probe = Place<Probe>("probe", origin, env);
		ProbeTarget far = Place<ProbeTarget>("far", origin + new Vector3(300, 400, 0), env);
		ProbeTarget near = Place<ProbeTarget>("near", origin + new Vector3(30, 40, 0), env);
		near.Deactivate();
		probe.hasDetected(far);
		probe.hasDetected(near);

		// Near is inactive, so high has no target and middle fires on far; once near is active,
		// high fires on near; with high off, middle picks either target; with middle off, low
		// fires with no target; with all off, nothing is logged.
		probe.SelectAndPerformInteractions();
		near.Activate();
		probe.SelectAndPerformInteractions();
		high.condition = false;
		probe.SelectAndPerformInteractions();
		middle.condition = false;
		probe.SelectAndPerformInteractions();
		low.condition = false;
		probe.SelectAndPerformInteractions();

		// The top rule never fires, as no BlackFighter was detected.
		Assert.Equal(new[] { "middle far", "high near" }, log.Take(2));
		Assert.Contains(log[2], new[] { "middle far", "middle near" });
		Assert.Equal(new[] { "low" }, log.Skip(3));
	}

	[Fact]
	public void AMatrixLineKeepsItsPriorityLevelsInRisingOrder()
	{
		List<string> log = new List<string>();
		MatrixLine line = new MatrixLine();
		// Priorities 30, 10, 30, 20 give three levels in rising order, and the two 30s share level
		// index 2.
		foreach (int priority in new[] { 30, 10, 30, 20 })
			line.AddAssignation(new Assignation(new Logged("p" + priority, log), typeof(Probe), null, priority, 0));

		Assert.Equal(2, line.MaxIndex());
		Assert.Equal(new[] { 10, 20, 30 }, Enumerable.Range(0, 3).Select(line.GetPriority));
		Assert.Equal(2, line.GetAssignations(2).Count);
		List<int> sizes = new List<int>();
		foreach (List<Assignation> level in line) sizes.Add(level.Count);
		Assert.Equal(new[] { 1, 1, 2 }, sizes);
		// An empty line has no level, so MaxIndex is -1.
		Assert.Equal(-1, new MatrixLine().MaxIndex());
	}

	[Fact]
	public void RulesOfOnePriorityRunInEitherOrderAndShuffledAgentsMayStayInPlace()
	{
		Environment env = Game.SetUp();
		List<string> log = new List<string>();
		env.GetUpdateMatrix().addAssignation(new Assignation(new Logged("a", log), typeof(Probe), null, 5, 0));
		env.GetUpdateMatrix().addAssignation(new Assignation(new Logged("b", log), typeof(Probe), null, 5, 0));
		Probe probe = Place<Probe>("probe", Vector3.zero, env);
		HashSet<string> firsts = new HashSet<string>();
		// Forty runs make it unlikely that a fair random order between the two rules shows only
		// one of them first.
		for (int i = 0; i < 40; i++) {
			log.Clear();
			probe.IODA_Update();
			Assert.Equal(new[] { "a", "b" }, log.OrderBy(s => s));
			firsts.Add(log[0]);
		}
		Assert.Equal(2, firsts.Count);

		int stayed = 0;
		for (int i = 0; i < 10; i++) {
			List<Agent> before = new List<Agent>(env.ActiveAgents());
			env.ShuffleAgents();
			Assert.Equal(new HashSet<Agent>(before), new HashSet<Agent>(env.ActiveAgents()));
			// Counts agents still at their old index; over ten shuffles at least one must stay, so
			// a shuffle may leave an agent where it was.
			stayed += before.Where((a, n) => ReferenceEquals(a, env.ActiveAgents()[n])).Count();
		}
		Assert.True(stayed > 0);
	}

	[Fact]
	public void MatrixBuilderReadsBackWhatToCSVWrote()
	{
		Environment env = Game.Start();
		// The matrix is written out and read back under a temporary data path; the round trip must
		// give the same CSV and the same families.
		string csv = env.GetInteractionMatrix().ToCSV("galaxian;");
		string data = Path.Combine(Path.GetTempPath(), "galaxian-matrix-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(data, "Resources", "Matrices"));
		File.WriteAllText(Path.Combine(data, "Resources", "Matrices", "battle.txt"), csv);
		string dataPath = Application.dataPath;
		// BuildMatrix looks up Resources/Matrices/<name>.txt under Application.dataPath, so the
		// path is swapped and restored in finally.
		Application.dataPath = data;
		try {
			InteractionMatrix read = MatrixBuilder.BuildMatrix("battle");
			Assert.Equal(csv, read.ToCSV("galaxian;"));
			Assert.Equal(env.GetInteractionMatrix().GetActiveFamilies(), read.GetActiveFamilies());
			Assert.Equal(new HashSet<Type>(env.GetInteractionMatrix().GetPassiveFamilies()), new HashSet<Type>(read.GetPassiveFamilies()));
			Assert.Equal(50, read.Get(typeof(BlackFighter)).GetPriority(4));
			// The read matrix shares the Flee singleton instead of making its own instance.
			Assert.Same(Flee.GetInstance(), read.Get(typeof(BlackFighter)).GetAssignations(4)[0].GetInteraction());
			Assert.Null(MatrixBuilder.BuildMatrix("missing"));
		} finally {
			Application.dataPath = dataPath;
		}
	}

	[Fact]
	public void TheGUITextsComeInTwoLanguagesAndAnUnknownIdGivesNull()
	{
		Game.Start();
		GUIContentReader reader = GUIContentReader.GetInstance();
		reader.Language = "english";
		Assert.Equal("Quit", reader.GetContent("close"));
		// An unknown language is ignored and the previous one kept.
		reader.Language = "klingon";
		Assert.Equal("english", reader.Language);
		Assert.Equal("Quit", reader.GetContent("close"));
		reader.Language = "french";
		Assert.Equal("Quitter", reader.GetContent("close"));
		Assert.Null(reader.GetContent("nothing"));
	}

	[Fact]
	public void ASpawningZoneHandsOutEachSlotOfItsGridOnce()
	{
		SpawningZone zone = new SpawningZone { width = 10, height = 3, depth = 3, gridSlotsSpacing = new Vector3(3, 3, 3) };
		Assert.True(zone.CheckGrid(3));
		// The 10x3x3 zone with a spacing of 3 holds three slots, so asking for four fails.
		Assert.False(zone.CheckGrid(4));
		zone.GenerateGridSlotsPositions();
		Vector3[] slots = { zone.GetRandomPositionOnGrid(), zone.GetRandomPositionOnGrid(), zone.GetRandomPositionOnGrid() };
		Assert.Equal(new[] { -5f, -2f, 1f }, slots.Select(s => s.x).OrderBy(x => x));
		Assert.All(slots, s => Assert.Equal(new Vector3(s.x, -1, -1), s));
		// Each slot is handed out once; a fourth request throws.
		Assert.Throws<ArgumentOutOfRangeException>(() => zone.GetRandomPositionOnGrid());

		SpawningZone unspaced = new SpawningZone { width = 2, height = 2, depth = 2 };
		// Without a spacing set, the 2x2x2 zone holds eight slots.
		Assert.True(unspaced.CheckGrid(8));
		Assert.False(unspaced.CheckGrid(9));
	}

	[Fact]
	public void ASetUpWithASmallZoneSetsTheShipsItHoldsAndGoesOn()
	{
		Environment env = Game.Start();
		SimulationEngine engine = Game.Find<SimulationEngine>().Single();
		// The first spawning zone is narrowed before the set-up runs; the ships must still all be
		// placed and operative.
		engine.spawningZones[0].width = 200;
		Assert.True(Game.RunUntil(() => env.AllAgents().Count > 0, 400));

		Assert.Equal(10, Game.Live<BlackFighter>().Count);
		Assert.Equal(20, Game.Live<WhiteFighter>().Count);
		// Two counters are kept after the set-up.
		Assert.Equal(2, env.counters.Count);
		Assert.All(env.AllAgents(), a => Assert.True(a.IsOperative()));
		Game.NoErrors();
	}
}

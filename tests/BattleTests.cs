using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// A laser fired at the ship from just ahead of it: the next physics step is the hit.
	static void Hit(Fighter ship)
	{
		UnityEngine.Object.Instantiate(ship.laser, ship.transform.position + ship.transform.forward * 20, ship.transform.rotation);
	}

	[Fact]
	public void SetUpPlacesBothFleetsAndRegistersEveryAgentOnce()
	{
		Environment env = Game.SetUp();

		Assert.Null(GameObject.FindGameObjectWithTag("introFregate"));
		// Both counters start full, the black one listed first.
		Assert.Equal(new[] { "BlackFighter 20/20", "WhiteFighter 20/20" }, env.counters.Select(c => c.family.Name + " " + c.number + "/" + c.max));
		Assert.Single(Game.Live<BlackCruiser>());
		Assert.Single(Game.Live<WhiteCruiser>());
		Assert.Equal(2, Game.Live<Fregate>().Count);
		Assert.Equal(4, Game.Live<Turret>().Count);
		Assert.Equal(20, Game.Live<BlackFighter>().Count);
		Assert.Equal(20, Game.Live<WhiteFighter>().Count);
		// 1 + 1 cruisers, 2 frigates, 4 turrets and 20 + 20 fighters make 48, each listed once.
		Assert.Equal(48, env.AllAgents().Count);
		Assert.Equal(48, env.AllAgents().Distinct().Count());
		Assert.All(env.AllAgents(), a => Assert.True(a.IsOperative()));
		Vector3 battle = env.GetBattlePosition();
		List<Fighter> fighters = Game.Live<Fighter>();
		// No two of the 40 fighters share a spot.
		Assert.Equal(40, fighters.Select(f => f.transform.position).Distinct().Count());
		// A dot above 0.95 keeps each fighter within about 18 degrees of facing the battle
		// position.
		Assert.All(fighters, f => Assert.True(Vector3.Dot(f.transform.forward, (battle - f.transform.position).normalized) > 0.95f));
		Game.NoErrors();
	}

	[Fact]
	public void FightersChaseFireAndTheHitOnesDie()
	{
		Environment env = Game.SetUp();
		HashSet<glxAgent.GizmosState> states = new HashSet<glxAgent.GizmosState>();
		bool fired = false;
		Assert.True(Game.RunUntil(() => {
			foreach (Fighter f in Game.Live<Fighter>()) states.Add(f.GState);
			// A laser with an owner counts as fighter fire; the turret tests count ownerless
			// lasers as turret fire.
			fired |= Game.Find<LaserController>().Any(l => l.Owner != null);
			// Stops at the first loss on either side, within 2000 steps.
			return env.counters.Any(c => c.number < c.max);
		}, 2000));
		Assert.True(fired);
		Assert.Contains(glxAgent.GizmosState.goBattle, states);
		Assert.True(states.Overlaps(new[] { glxAgent.GizmosState.track, glxAgent.GizmosState.intercept, glxAgent.GizmosState.frontEncounter, glxAgent.GizmosState.flee }));
		Game.NoErrors();
	}

	[Fact]
	public void AHitFighterLeavesAWreckAndItsCounterGoesDown()
	{
		Environment env = Game.SetUp();
		BlackFighter ship = Game.Live<BlackFighter>().First();
		Hit(ship);
		Game.Run(2);

		Assert.False(ship.IsOperative());
		Assert.DoesNotContain(ship, env.AllAgents());
		// One loss takes the counter from 20 to 19.
		Assert.Equal(19, env.GetCounterOf(typeof(BlackFighter)).number);
		Assert.Empty(Game.Find<LaserController>());
		Assert.Single(Game.Find<ExplosionScript>());
		Game.NoErrors();
	}

	[Fact]
	public void WrecksScatterTheirPiecesWhichFadeAndGo()
	{
		Game.SetUp();
		foreach (Fighter f in Game.Live<Fighter>()) f.speed = 0;
		Hit(Game.Live<WhiteFighter>().First());
		Game.Run(2);
		ExplosionScript wreck = Game.Find<ExplosionScript>().Single();
		Renderer[] pieces = wreck.GetComponentsInChildren<Renderer>();
		Vector3[] before = pieces.Select(p => p.transform.position).ToArray();
		Game.Run(50);

		// Over 50 steps every piece has moved more than one unit and is half faded, neither opaque
		// nor gone.
		Assert.All(pieces.Select((p, i) => Vector3.Distance(p.transform.position, before[i])), d => Assert.True(d > 1));
		Assert.All(pieces, p => Assert.InRange(p.material.color.a, 0.1f, 0.9f));
		// A destroyed object compares equal to null, so this waits for the wreck to be removed.
		Assert.True(Game.RunUntil(() => wreck == null, 200));
		Game.NoErrors();
	}

	[Fact]
	public void TheCameraZoomsOnAWreckGoesHomeAndHearsShipsInItsSensor()
	{
		Game.SetUp();
		foreach (Fighter f in Game.Live<Fighter>()) f.speed = 0;
		Camera camera = Game.Find<Camera>().Single();
		Vector3 home = camera.transform.position;
		Fighter ship = Game.Live<Fighter>().First();
		Hit(ship);
		Game.Run(50);
		// A field of view below 60 counts as zoomed in.
		Assert.True(camera.fieldOfView < 60);
		Assert.True(Vector3.Distance(camera.transform.position, ship.transform.position) < Vector3.Distance(home, ship.transform.position));

		Assert.True(Game.RunUntil(() => Game.Find<ExplosionScript>().Count == 0, 300));
		// Within 50 units of its first position counts as home.
		Assert.True(Game.RunUntil(() => Vector3.Distance(camera.transform.position, home) <= 50, 300));

		Fighter passing = Game.Live<Fighter>().First();
		// At 500 ahead the ship is heard and at 5000 it is not, so the sensor's reach lies
		// between.
		passing.transform.position = home + camera.transform.forward * 500;
		Game.Run(1);
		Assert.True(passing.audio.isPlaying);
		passing.transform.position = home + camera.transform.forward * 5000;
		Game.Run(1);
		Assert.False(passing.audio.isPlaying);
		Game.NoErrors();
	}

	[Fact]
	public void CruisersLaunchFiveFightersWhenTheirCounterHasRoom()
	{
		Environment env = Game.SetUp();
		Environment.Counter counter = env.GetCounterOf(typeof(WhiteFighter));
		// Setting the counter by hand leaves room for five without losing any ship, so the launch
		// gives 20 + 5 = 25 live fighters.
		counter.number = 15;

		Assert.True(Game.RunUntil(() => counter.number == 20, 100));
		Assert.Equal(25, Game.Live<WhiteFighter>().Count);
		Assert.Equal(25, env.AllAgents().Count(a => a is WhiteFighter));
		Game.NoErrors();
	}

	[Fact]
	public void ACruiserWaitsForRoomAndLaunchesOnlyWhatItsZoneHolds()
	{
		Environment env = Game.SetUp();
		Cruiser cruiser = Game.Live<BlackCruiser>().Single();
		Environment.Counter counter = env.GetCounterOf(typeof(BlackFighter));
		Interaction spawn = SpawnChaser.GetInstance();
		// A launch needs room for five: a full counter and 16 are refused, 15 is allowed.
		Assert.False(spawn.Eval(cruiser, null));
		counter.number = 16;
		Assert.False(spawn.Eval(cruiser, null));
		counter.number = 15;
		Assert.True(spawn.Eval(cruiser, null));

		// Spacing of 200 in a 400 by 200 by 200 zone gives two slots, so only two launch: counter
		// 15 to 17, fighters 20 to 22.
		cruiser.spawningZone = new SpawningZone { width = 400, height = 200, depth = 200, gridSlotsSpacing = new Vector3(200, 200, 200) };
		spawn.Perform(cruiser, null);
		Assert.Equal(17, counter.number);
		Assert.Equal(22, env.AllAgents().Count(a => a is BlackFighter));
		Game.NoErrors();
	}

	[Fact]
	public void TurretsRepelWhiteFightersWithLasersAndEMPsThenIdle()
	{
		Game.SetUp();
		Game.Run(20);
		List<Turret> turrets = Game.Live<Turret>();
		WhiteFighter intruder = Game.Live<WhiteFighter>().First();
		intruder.speed = 0;
		Turret turret = turrets.First();
		// 300 up and 1000 ahead in the turret's own frame.
		intruder.transform.position = turret.defaultTransform.TransformPoint(new Vector3(0, 300, 1000));

		// An ownerless laser and an EMP together show both kinds of turret fire.
		Assert.True(Game.RunUntil(() => Game.Find<LaserController>().Any(l => l.Owner == null) && Game.Find<EMPController>().Any(), 100));
		Assert.Contains(turrets, t => t.GState == glxAgent.GizmosState.repel);

		Game.Run(20);
		// Moved far out of every turret's reach, so all of them should fall back to idle.
		intruder.transform.position = new Vector3(0, 50000, 0);
		Assert.True(Game.RunUntil(() => turrets.All(t => t.GState == glxAgent.GizmosState.none), 100));
		Game.NoErrors();
	}

	[Fact]
	public void ATurretDoesNotFireAtWhatItCannotAlignOn()
	{
		Game.SetUp();
		Game.Run(20);
		Turret turret = Game.Live<Turret>().First(t => t.laserPrefab.GetComponent<Missile>().type == Missile.MissileType.laser);
		WhiteFighter below = Game.Live<WhiteFighter>().First();
		below.speed = 0;
		below.transform.position = turret.defaultTransform.TransformPoint(new Vector3(0, -800, 800));
		Quaternion rotation = turret.transform.rotation;
		// A direction straight behind cannot be aligned on.
		Assert.False(turret.CanAlign(new Vector3(0, 0, -100)));

		Assert.True(Game.RunUntil(() => turret.GState == glxAgent.GizmosState.repel, 100));
		Game.Run(20);
		// The turret stays in repel yet neither turns nor fires at the target below it.
		Assert.Equal(rotation, turret.transform.rotation);
		Assert.DoesNotContain(Game.Find<LaserController>(), l => l.Owner == null);
		Game.NoErrors();
	}

	[Fact]
	public void AHitFregateShowsItsShieldForAMoment()
	{
		Game.SetUp();
		Fregate fregate = Game.Live<Fregate>().First();
		Turret turret = Game.Live<Turret>().First(t => t.laserPrefab.GetComponent<Missile>().type == Missile.MissileType.laser);
		Vector3 from = fregate.transform.position + new Vector3(0, 0, -200);
		UnityEngine.Object.Instantiate(turret.laserPrefab, from, Quaternion.LookRotation(fregate.transform.position - from));

		// The shield is a primitive sphere, found by its default name.
		Assert.True(Game.RunUntil(() => GameObject.Find("Sphere") != null, 10));
		GameObject shield = GameObject.Find("Sphere");
		Assert.Equal("SimpleShield", shield.GetComponent<Renderer>().material.name);
		Assert.Null(shield.GetComponent<Collider>());
		Assert.True(Game.RunUntil(() => shield == null, 10));
		Game.NoErrors();
	}

	[Fact]
	public void LasersFlyAndExpire()
	{
		Game.SetUp();
		// High above the fleets with no rotation, so it flies along +z untouched.
		Transform laser = (Transform)UnityEngine.Object.Instantiate(Game.Live<Fighter>().First().laser, new Vector3(0, 50000, 0), Quaternion.identity);
		Game.Run(2);
		Assert.True(laser.position.z > 40);
		Assert.True(Game.RunUntil(() => laser == null, 200));
		Game.NoErrors();
	}

	[Fact]
	public void AnEMPGrowsFliesThrowsArcsAndArcsToWhatItHits()
	{
		Environment env = Game.SetUp();
		Turret turret = Game.Live<Turret>().First(t => t.laserPrefab.GetComponent<Missile>().type == Missile.MissileType.EMP);
		GameObject emp = (GameObject)UnityEngine.Object.Instantiate(turret.laserPrefab, new Vector3(0, 50000, 0), Quaternion.identity);
		emp.GetComponent<EMPController>().lasersContainer = env.GetLasersContainer();
		Game.Run(10);
		Assert.True(emp.transform.localScale.x > 1.5f);
		// Arcs are looked for under the environment's lasers container, which is why the EMP is
		// given it.
		Assert.Contains(env.GetLasersContainer().Cast<Transform>(), t => t.name == "arc");
		Assert.True(Game.RunUntil(() => emp.transform.position.z > 100, 200));

		Fighter ship = Game.Live<Fighter>().First();
		ship.speed = 0;
		ship.transform.position = emp.transform.position + new Vector3(0, 0, 30);
		Game.Run(3);
		// A dot above 0.99 keeps the arc within about 8 degrees of pointing at the ship 30 units
		// ahead.
		Assert.Contains(env.GetLasersContainer().Cast<Transform>(), t => t.name == "arc" && Vector3.Dot(t.forward, (ship.transform.position - t.position).normalized) > 0.99f);
		Game.NoErrors();
	}
}

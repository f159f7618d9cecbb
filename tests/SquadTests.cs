/*
 * Checks how white fighters form, keep, merge and dissolve squads, and that a hand-placed black
 * squad gathers members. Form builds a squad directly through the singleton interactions:
 * CreateSquad from the first fighter, then a Join for each of the others after its Eval accepts.
 * The other tests run the scene's own frames so that movement, lasers and member numbering react
 * to what the test changed, and they compare members, their numberInSquad and the environment's
 * squad count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SquadTests
{
	// The first fighter creates a squad through its interaction; the others join it.
	static Squad Form(List<WhiteFighter> fighters)
	{
		// fighters[1] is passed as the target but still joins in the loop, so Join's Eval must
		// accept it.
		CreateSquad.GetInstance().Perform(fighters[0], fighters[1]);
		Squad squad = fighters[0].squad;
		foreach (WhiteFighter f in fighters.Skip(1)) {
			Assert.True(Join.GetInstance().Eval(f, squad));
			Join.GetInstance().Perform(f, squad);
		}
		return squad;
	}

	[Fact]
	public void WhiteFightersCreateJoinAndFollowSquads()
	{
		Environment env = Game.SetUp();
		int mostSquads = 0;
		Assert.True(Game.RunUntil(() => {
			mostSquads = Math.Max(mostSquads, env.NbWhiteSquad);
			// Waits for a squad with at least two members that all point back to it, noting the
			// largest squad count seen meanwhile.
			return Game.Live<WhiteSquad>().Any(s => s.members.Count >= 2 && s.members.All(m => m.squad == s));
		}, 5000));

		Assert.InRange(mostSquads, 1, 2);
		WhiteSquad squad = Game.Live<WhiteSquad>().First(s => s.members.Count >= 2);
		Game.Run(100);
		// After 100 frames each member must be within 500 units of the position its number gives
		// in the formation.
		Assert.All(squad.members, m => Assert.True(Vector3.Distance(m.transform.position, squad.GetDesiredPositionFor(m.numberInSquad)) < 500));
		Game.NoErrors();
	}

	[Fact]
	public void ASquadThatLosesAMemberClosesItsFormation()
	{
		Game.SetUp();
		List<WhiteFighter> fighters = Game.Live<WhiteFighter>().Take(4).ToList();
		Squad squad = Form(fighters);
		Assert.Equal(new[] { 0, 1, 2, 3 }, squad.members.Select(m => m.numberInSquad));

		// A laser of the fighter's own kind, put at its position, hits it within two frames.
		UnityEngine.Object.Instantiate(fighters[1].laser, fighters[1].transform.position, fighters[1].transform.rotation);
		Game.Run(2);
		Assert.DoesNotContain(fighters[1], squad.members);
		Assert.Contains(fighters[3], squad.members);
		// The remaining members are renumbered from 0 with no gaps.
		Assert.Equal(Enumerable.Range(0, squad.members.Count), squad.members.Select(m => m.numberInSquad));
		Assert.False(fighters[1].IsOperative());
		Game.NoErrors();
	}

	[Fact]
	public void AMergeTakesOnlyWhatTheLargerSquadHasRoomFor()
	{
		Game.SetUp();
		List<WhiteFighter> fighters = Game.Live<WhiteFighter>().Take(7).ToList();
		Squad larger = Form(fighters.Take(4).ToList());
		Squad smaller = Form(fighters.Skip(4).ToList());
		Interaction merge = Merge.GetInstance();
		// Only the larger squad may take from the smaller one.
		Assert.False(merge.Eval(smaller, larger));
		Assert.True(merge.Eval(larger, smaller));

		merge.Perform(larger, smaller);
		// The larger squad grows from 4 to 5, taking only fighters[4], the first of the smaller
		// squad; the other two stay and are renumbered 0 and 1.
		Assert.Equal(5, larger.members.Count);
		Assert.Equal(fighters[4], larger.members[4]);
		Assert.Same(larger, fighters[4].squad);
		Assert.Equal(new[] { fighters[5], fighters[6] }, smaller.members);
		Assert.Equal(new[] { 0, 1 }, smaller.members.Select(m => m.numberInSquad));
		Assert.False(merge.Eval(larger, smaller));
		// After the merge, neither a further merge nor a Join by fighters[0] is accepted.
		Assert.False(Join.GetInstance().Eval(fighters[0], larger));
		Game.NoErrors();
	}

	[Fact]
	public void ASquadHeadsToBattleTracksAFregateOrdersFireAndDissolves()
	{
		Environment env = Game.SetUp();
		List<WhiteFighter> fighters = Game.Live<WhiteFighter>().Take(5).ToList();
		Squad squad = Form(fighters);
		// A freshly formed squad doesn't go to battle yet.
		Assert.False(GoBattle.GetInstance().Eval(squad, null));
		// The squad and its members start 4000 units to the left of a fregate, heading past it; the
		// squad picks a fregate and flies within range by itself.
		Vector3 shift = Game.Live<Fregate>().First().transform.position + new Vector3(-4000, 0, -1000) - squad.transform.position;
		foreach (Transform t in fighters.Select(f => f.transform).Append(squad.transform)) {
			t.position += shift;
			t.rotation = Quaternion.identity;
		}
		Assert.True(Game.RunUntil(() => fighters.Any(f => f.readyToFire) &&
			Game.Live<Fregate>().Any(f => Vector3.Distance(f.transform.position, squad.transform.position) < squad.range), 1000));

		// Dissolving marks the squad inoperative, clears each member's squad and brings the white
		// squad count back to 0.
		Dissolve.GetInstance().Perform(squad, null);
		Assert.False(squad.IsOperative());
		Assert.All(fighters, f => Assert.Null(f.squad));
		Assert.Equal(0, env.NbWhiteSquad);

		// A former member hit just after the dissolution no longer follows the squad it left.
		UnityEngine.Object.Instantiate(fighters[1].laser, fighters[1].transform.position, fighters[1].transform.rotation);
		Game.Run(2);
		Assert.False(fighters[1].IsOperative());
		Game.NoErrors();
	}

	[Fact]
	public void ABlackSquadPlacedByHandGathersBlackFighters()
	{
		Environment env = Game.Start();
		GameObject placed = new GameObject("placed by hand");
		placed.transform.position = new Vector3(0, 0, 21500);
		placed.transform.rotation = Quaternion.Euler(0, 180, 0);
		BlackSquad squad = placed.AddComponent<BlackSquad>();
		squad.type = glxAgent.glxFamily.squad;
		// The squad stays disabled until the environment has registered it, so it doesn't act
		// before it belongs to the environment.
		squad.enabled = false;
		Assert.True(Game.RunUntil(() => env.AllAgents().Contains(squad), 400));
		squad.enabled = true;

		Assert.True(Game.RunUntil(() => squad.members.Count >= 2, 600));
		Assert.All(squad.members, m => Assert.Same(squad, m.squad));
		Game.NoErrors();
	}
}

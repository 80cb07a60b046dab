/*
 * Tests of the arena's other modes: team deathmatch, soccer, race and defend. The mode is set
 * through Scenes.ArenaModeArg before joining. Dispose clears it after each test, so later tests
 * get the default arena. Join joins red and waits for the bots, which Enemy and several tests
 * depend on.
 */
using System;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class ModesTests : IDisposable
{
	public void Dispose() => Scenes.ArenaModeArg("");

	static Player Join(string mode, int carNum = 0)
	{
		Scenes.ArenaModeArg(mode);
		Player me = MatchTests.JoinArena("red", 0, carNum);
		RunUntil(() => BotManager.s.bots.Count > 0, 2, "bots");
		return me;
	}

	/// <summary>
	/// The first bot marked as an enemy of the client.
	/// </summary>
	static Player Enemy() => BotManager.s.bots.First(b => b.isEnemy);

	[Fact]
	public void TeamDeathMatchHasNoFlagsAndItsKillsDecideTheRound()
	{
		Player me = Join("tdm");
		Assert.Null(Find("flag-red"));
		Assert.Null(Find("txtFlagsRed"));
		// Without flags, the flag counter is placed where the kills counter is.
		Assert.Equal(CanvasGame.s.txtFlagsRed.transform.position, CanvasGame.s.txtKillsRed.transform.position);
		// Damage of −200 must kill the bot, since the red kills then read 1.
		me.doDamage(Enemy(), -200, Vector3.zero);
		Assert.Equal("1", Text("txtKillsRed"));
		Game.s.endRound();
		RunUntil(() => Text("resultsMsgTxt") == "RED Won most Kills! (x2 XP)", 1, "results");
	}

	[Fact]
	public void TheBallPushedIntoTheBlueGoalScoresForRedThenTheGoalRoundResets()
	{
		Player me = Join("soccer");
		mgCar car = me.drivingCar;
		Transform ball = SoccarBall.s.tf;
		// The ball is 3 units ahead of the car, which moves toward it at 10 units/s, so it is
		// pushed into the blue goal within the 1 s allowed.
		ball.position = new Vector3(0, 2, 100);
		car.tf.position = new Vector3(0, 1, 97);
		car.rb.velocity = new Vector3(0, 0, 10);
		RunUntil(() => Game.s.gameState == GameState.GoalWon, 1, "goal");
		Assert.Contains("textmesh infoTxt(Clone): \"" + me.nickname + " Scored!  +1 red Team!\"", Screen());
		Assert.Equal(new[] { "1", "0" }, new[] { Text("txtGoalsRed"), Text("txtGoalsBlue") });
		// A goal is worth 40 XP to its scorer.
		Assert.Equal((1, 40), (me.goalsWon, me.xpEarned));
		Assert.True(SoccarBall.s.inGoalMode);
		RunUntil(() => Game.s.gameState == GameState.Battle, 4, "goal round reset");
		Assert.Equal(new Vector3(0, 2, 0), ball.position);
		Assert.False(SoccarBall.s.inGoalMode);
		// After the goal round, the ball is back at the centre and the car is within 10 units of
		// its spawn.
		Assert.True((car.tf.position - car.spawnTF.position).magnitude < 10);
	}

	/// <summary>
	/// With no striker, the message names the team instead of a player.
	/// </summary>
	[Theory]
	[InlineData(TeamName.Red, true, "NICK Scored!  +1 red Team!", 1, 0)]
	[InlineData(TeamName.Blue, false, "Blue Scored!  +1 Blue Team!", 0, 1)]
	public void AddTeamGoalTellsWhoScoredCountsItAndWaitsForTheGoalRound(TeamName team, bool striker, string msg, int red, int blue)
	{
		Player me = Join("soccer");
		Game.s.addTeamGoal(team, striker ? me : null);
		Run(0.1f);
		Assert.Contains("textmesh infoTxt(Clone): \"" + msg.Replace("NICK", me.nickname) + "\"", Screen());
		Assert.Equal((red, blue, team.ToString().ToLower(), GameState.GoalWon), (Game.s.teamRedGoals, Game.s.teamBlueGoals, Game.s.winningTeam, Game.s.gameState));
		Assert.Equal(new[] { "" + red, "" + blue }, new[] { Text("txtGoalsRed"), Text("txtGoalsBlue") });
		// The goal counts are also written to the room properties as ints.
		Assert.Equal(new[] { red, blue }, new[] { (int)PhotonNetwork.room.CustomProperties["redGoals"], (int)PhotonNetwork.room.CustomProperties["blueGoals"] });
	}

	/// <summary>
	/// A race needs no team choice. The state goes straight to Racing within 6 s of loading.
	/// </summary>
	static mgCar JoinRace(int carNum = 0)
	{
		Scenes.ArenaModeArg("race");
		MatchTests.LoadArena();
		if (carNum > 0) Game.chosenCarNum = carNum;
		RunUntil(() => Game.s.gameState == GameState.Racing, 6, "race start");
		return Game.s.client.drivingCar;
	}

	/// <summary>Puts the car on the path points from..to-1 in turn (past the last, from the first again).</summary>
	static void Drive(mgCar car, int from, int to)
	{
		for (int i = from; i < to; i++)
		{
			// The modulo lets a range run past the last point and continue from the first.
			car.tf.position = Paths.s.points[i % Paths.s.points.Count].position;
			car.rb.velocity = Vector3.zero;
			Run(0.1f);
		}
	}

	[Fact]
	public void LapsCountPastHalfThePathAndTheThirdFinishesTheRaceAfterTheBotAhead()
	{
		mgCar car = JoinRace();
		Assert.Equal(GameObject.Find("start0").transform.position, car.spawnTF.position);
		// Driving points 0 to 5 and back to 0 does not pass half the path, so the lap stays 1.
		Drive(car, 0, 6);
		Drive(car, 0, 1);
		Assert.Equal(1, car.curLap);
		Drive(car, 1, 31);
		Assert.Contains("textmesh infoTxt(Clone): \"Lap 2 of 3\"", Screen());
		Drive(car, 1, 31);
		Assert.Contains("textmesh infoTxt(Clone): \"Final Lap!\"", Screen());

		// Sets the bot on lap 3 with 20 path points met and drops it at the start, so it finishes
		// first. The client then finishes second.
		mgCar bot = BotManager.s.bots[0].drivingCar;
		(bot.curLap, bot.cPathsMetCurLap) = (3, 20);
		bot.tf.position = Paths.s.points[0].position;
		Run(0.1f);
		Assert.Contains("textmesh infoTxt(Clone): \"Bot 1 finished #1!\"", Screen());
		Drive(car, 1, 31);
		Assert.Equal((GameState.FinishRace, 2, 2), (Game.s.gameState, car.rankWon, car.player.rankWon));
		RunUntil(() => Text("countdownTxt") == "Next Round In: 10 seconds...", 1, "results");
		Assert.Equal((500, "1.", car.player.nickname), (car.player.xpEarned, Text("Text_Rank"), Text("Text_Name")));
	}

	[Fact]
	public void TheRightButtonRollsTheClientsCarAloneAndABotLeavingTheCuttingZoneStepsAlongThePath()
	{
		mgCar car = JoinRace();
		// W is held for 2 s before the roll, so the car is moving when mouse1 is pressed.
		Input.SetKey(KeyCode.W, true);
		Run(2);
		Do("press mouse1");
		Assert.Equal(new[] { true, false }, new[] { car.isStuntRolling, BotManager.s.bots.Any(b => b.drivingCar.isStuntRolling) });

		mgCar bot = BotManager.s.bots[0].drivingCar;
		// The zone is made around the bot and then lifted 100 units, so the bot leaves the cutting
		// zone.
		GameObject zone = B.Box("AllowCutting", null, bot.tf.position, Vector3.one * 20, true);
		Run(0.1f);
		zone.transform.position += Vector3.up * 100;
		Run(0.1f);
		int from = bot.curPathNum;
		bot.tf.position = Paths.s.points[from + 5].position;
		Run(Engine.FrameDelta);
		// The bot is placed 5 points ahead, but its path number moves on by only one in that
		// frame.
		Assert.Equal(from + 1, bot.curPathNum);
	}

	[Fact]
	public void ASoldierFrozenThroughTheRacesCountdownKeepsItsCamera()
	{
		// Car 2 is the soldier. Its camera has to stay under CamHolder through the race countdown.
		JoinRace(2);
		Run(1);
		Assert.Same(Game.s.client.soldier.transform.Find("CamHolder"), Camera.main.transform.parent);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BotCarsRaceALapWithoutAnException()
	{
		JoinRace();
		RunUntil(() => BotManager.s.bots.All(b => b.drivingCar.curLap > 1), 40, "every bot's first lap");
		Assert.Empty(Engine.exceptions);
	}

	[Theory]
	[InlineData(50, 2, 0)]     // the infield's ResetCube
	[InlineData(60, 1, 400)]   // farther than maxDistToTrack
	public void OffTheTrackIsTheWrongWayAndTheCarComesBackOnTheTrack(float x, float y, float z)
	{
		mgCar car = JoinRace();
		Drive(car, 0, 12);
		car.tf.position = new Vector3(x, y, z);
		Run(0.1f);
		Assert.Contains("textmesh infoTxt(Clone): \"WRONG WAY!\"", Screen());
		Assert.False(car.isAlive);
		RunUntil(() => car.isAlive, 6, "respawn");
		// The respawn position is a path point raised by 2 units.
		Assert.Contains(car.tf.position - Vector3.up * 2, Paths.s.points.Select(p => p.position));
	}

	[Fact]
	public void DefendCountsTheEnemiesKilledAndPaysForThem()
	{
		Player me = Join("defend");
		// Defend spawns at "spawnPos_", not at a team spawn.
		Assert.Equal(GameObject.Find("spawnPos_").transform.position, me.curEntity.spawnTF.position);
		Assert.Equal(new[] { "$0", "Enemies Killed: 0" }, new[] { Text("txtBucks"), Text("txtEnemiesKilled") });
		Player enemy = Enemy();
		me.doDamage(enemy, -200, Vector3.zero);
		// Each enemy killed pays $100. botKillWon then takes $50 off.
		Assert.Equal(new[] { "$100  +100", "Enemies Killed: 1" }, new[] { Text("txtBucks"), Text("txtEnemiesKilled") });
		BotManager.s.botKillWon(enemy, me);
		Assert.Equal("$50  -50", Text("txtBucks"));
		// Bucks drop to 50 while net worth stays at 100.
		Assert.Equal((50, 100), (PlayerPrefs.GetInt("bucks"), ClientData.s.netWorth));
	}

	/// <summary>
	/// Net worth never falls: 500 stays 500 when bucks drop to 200. The third row shows it is not a
	/// plain sum of gains: 200 rising to 250 with a stored 0 ends at 250, not 50.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 300, 300)]
	[InlineData(500, 500, 200, 500)]
	[InlineData(200, 0, 250, 250)]
	public void NetWorthGrowsOnlyByGains(int bucks, int netWorth, int newBucks, int newNetWorth)
	{
		Start();
		PlayerPrefs.SetInt("bucks", bucks);
		PlayerPrefs.SetInt("netWorth", netWorth);
		new ClientData().Bucks = newBucks;
		Assert.Equal(new[] { newBucks, newNetWorth, newNetWorth }, new[] { PlayerPrefs.GetInt("bucks"), ClientData.s.netWorth, PlayerPrefs.GetInt("netWorth") });
	}
}

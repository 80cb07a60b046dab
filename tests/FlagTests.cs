/*
 * Tests of capture the flag and the end of a round: grabbing, carrying home, dropping on death,
 * choosing the winner, sorting results, saving XP, resetting for the next round and formatting the
 * clock. Most tests begin with MatchTests.JoinArena, which logs a new account in and puts its
 * client on a team in a running battle. The entity is then moved by teleporting it onto named
 * scene objects, so trigger handling runs in the frames MoveTo plays afterwards. The assertions
 * read shared singletons (Game.s, CanvasGame.s, ResultsScreen.s) and the room's custom properties.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class FlagTests
{
	/// <summary>
	/// Teleports the entity onto a named object's position and clears its velocity so earlier
	/// motion does not carry it away. The 0.1 s of frames that follow let triggers at the target
	/// react before the caller asserts.
	/// </summary>
	static void MoveTo(PlayerEntity e, string target)
	{
		e.tf.position = GameObject.Find(target).transform.position;
		e.rb.velocity = Vector3.zero;
		Run(0.1f);
	}

	/// <summary>Grabs the blue flag and brings it into the red base.</summary>
	static void Capture(Player client)
	{
		// The order matters: the flag has to be attached before the base is reached, or entering
		// the base scores nothing.
		MoveTo(client.curEntity, "flag-blue");
		MoveTo(client.curEntity, "baseTrig-red");
	}

	[Fact]
	public void CarryingTheEnemyFlagIntoTheBaseScoresAFlagWithXP()
	{
		Player client = MatchTests.JoinArena("red");
		Run(4);
		MoveTo(client.curEntity, "flag-blue");
		Assert.Same(Game.s.flagBlue, client.curEntity.flagAttached);
		// While the flag is carried, the room property holds the carrier's photonID as a string;
		// after the capture it is back to an empty string.
		Assert.Equal("" + client.photonID, PhotonNetwork.room.CustomProperties["flagOwner_blue"]);
		Assert.Contains("grabbed blue flag!", Screen());
		// The flag icon on the carrier's scoreboard row (child 0 of "red0") is allowed up to 1.5 s
		// to appear, not the same frame.
		RunUntil(() => GameObject.Find("red0").transform.GetChild(0).gameObject.activeSelf, 1.5f, "flag icon on the carrier's row");
		MoveTo(client.curEntity, "baseTrig-red");
		Assert.Equal(1, Game.s.teamRedFlags);
		Assert.True(client.getXPearned() > 0);
		Assert.Equal(1, client.flagsWon);
		Assert.Null(client.curEntity.flagAttached);
		Assert.Equal("", PhotonNetwork.room.CustomProperties["flagOwner_blue"]);
		Assert.Equal("1", CanvasGame.s.txtFlagsRed.text);
		Assert.Contains("captured the flag! +1 red Team!", Screen());
		// After the capture the state leaves Battle, and it is expected back within 3 s, with the
		// blue flag reset to its start point.
		RunUntil(() => Game.s.gameState == GameState.Battle, 3, "battle again");
		Assert.Equal(new Vector3(0, 2, 150), Game.s.flagBlue.transform.position);
	}

	[Fact]
	public void FlagsAreGrabbedOnlyInBattleOneAtATimeAndCapturedAtMostOnceIn4Seconds()
	{
		Player client = MatchTests.JoinArena("red");
		PlayerEntity e = client.curEntity;
		Run(4);
		// A grab during the countdown has to be refused, so the state is forced here instead of
		// waiting for a countdown.
		Game.s.gameState = GameState.Countdown;
		MoveTo(e, "flag-blue");
		Assert.Null(e.flagAttached);
		Game.s.gameState = GameState.Battle;
		// Stepping back to the spawn first makes the next MoveTo land on the flag from elsewhere,
		// not stay inside it.
		MoveTo(e, "spawnPos_red");
		// Carrying the red flag must block the blue one: one flag at a time.
		e.flagAttached = Game.s.flagRed;
		MoveTo(e, "flag-blue");
		Assert.Null(Game.s.flagBlue.ownerPentity);
		e.flagAttached = null;
		MoveTo(e, "spawnPos_red");
		Capture(client);
		Assert.Equal(1, Game.s.teamRedFlags);
		RunUntil(() => Game.s.gameState == GameState.Battle, 3, "battle again");
		// The second carry-in comes soon after the first capture and must not count. After a
		// further 2.5 s, stepping out of the base and back in with the flag still attached does
		// count.
		Capture(client);
		Assert.Equal(1, Game.s.teamRedFlags);
		Run(2.5f);
		MoveTo(e, "spawnPos_red");
		MoveTo(e, "baseTrig-red");
		Assert.Equal(2, Game.s.teamRedFlags);
	}

	[Fact]
	public void ABotWalksToTheFlagAndGetsItHomePastATeammateWalkingTheOtherWay()
	{
		// The red bots and the client are lined up at x = 400 with z = 10, 20, 30…, away from the
		// blue bot. That leaves the bot no enemy to chase, so it heads for the flag.
		Player me = SoldierTests.JoinAsSoldier();
		// no enemy in the blue bot's range: it goes for the flag
		int far = 0;
		foreach (Player red in BotManager.s.bots.Where(b => b.teamName == "red").Append(me))
			SoldierTests.Place(red.curEntity, new Vector3(400, 0, far += 10));
		PlayerEntity[] blues = BotManager.s.bots.Where(b => b.teamName == "blue").Select(b => b.curEntity).ToArray();
		// Puts the first blue bot 15 units past the red flag and 2 units below it. The test needs
		// at least two blue bots.
		SoldierTests.Place(blues[0], GameObject.Find("flag-red").transform.position + new Vector3(0, -2, 15));
		RunUntil(() => blues[0].flagAttached == Game.s.flagRed, 10, "the flag grabbed");
		SoldierTests.Place(blues[0], new Vector3(0, 0, 110));
		// The second blue bot stands 3 units ahead of the carrier, facing back toward it, so the
		// carrier has to get past a teammate coming the other way.
		SoldierTests.Place(blues[1], new Vector3(0, 0, 113), Vector3.back);
		RunUntil(() => Game.s.teamBlueFlags == 1, 15, "the flag home");
	}

	[Fact]
	public void DyingWithTheFlagDropsItBackToItsStart()
	{
		Player client = MatchTests.JoinArena("red");
		MoveTo(client.curEntity, "flag-blue");
		Assert.Same(client.curEntity, Game.s.flagBlue.ownerPentity);
		// The -100 health change has to kill the carrier, since killedHoldingFlag is asserted
		// true.
		client.curEntity.addHealth(-100);
		Assert.Null(client.curEntity.flagAttached);
		Assert.Null(Game.s.flagBlue.ownerPentity);
		Assert.True(client.killedHoldingFlag);
		Assert.Equal(new Vector3(0, 2, 150), Game.s.flagBlue.transform.position);
		// The flag is unparented as well as moved back, so it no longer follows the dead entity.
		Assert.Null(Game.s.flagBlue.transform.parent);
	}

	/// <summary>
	/// The rows trace the order of tie-breaks. Row 1: a 1–0 flag lead wins red the round despite
	/// 0–5 kills. Row 3: with flags level, a 1–0 goal lead beats 0–4 kills. Rows 4 and 5 are
	/// decided by kills alone. When all three are equal, winningTeam is "" and the tie text is
	/// shown.
	/// </summary>
	[Theory]
	[InlineData(1, 0, 0, 0, 0, 5, "red", "Team RED Wins! (x2 XP)")]
	[InlineData(0, 2, 3, 0, 0, 0, "blue", "Team BLUE Wins! (x2 XP)")]
	[InlineData(0, 0, 1, 0, 0, 4, "red", "Team RED Wins! (x2 XP)")]
	[InlineData(0, 0, 0, 0, 3, 2, "red", "RED Won most Kills! (x2 XP)")]
	[InlineData(0, 0, 0, 0, 1, 2, "blue", "BLUE Won most Kills! (x2 XP)")]
	[InlineData(1, 1, 2, 2, 2, 2, "", "It's a TIE!")]
	public void TheWinnerHasMostFlagsThenGoalsThenKills(int redFlags, int blueFlags, int redGoals, int blueGoals, int redKills, int blueKills, string winner, string msg)
	{
		MatchTests.JoinArena("red");
		Game g = Game.s;
		(g.teamRedFlags, g.teamBlueFlags, g.teamRedGoals, g.teamBlueGoals, g.teamRedKills, g.teamBlueKills) = (redFlags, blueFlags, redGoals, blueGoals, redKills, blueKills);
		g.endRound();
		RunUntil(() => Text("resultsMsgTxt") != null, 1, "results");
		Assert.Equal(msg, Text("resultsMsgTxt"));
		Assert.Equal(winner, g.winningTeam);
		// Fireworks play only at the winner's base. On a tie neither base shows them.
		foreach (string team in new[] { "red", "blue" })
			Assert.Equal(team == winner, GameObject.Find("BaseTeam-" + team).transform.Find("Fireworks/FireworksFX").gameObject.activeSelf);
	}

	[Fact]
	public void ResultRowsAreSortedByXPEarnedWithTheWinnersXPDoubled()
	{
		Player client = MatchTests.JoinArena("red");
		client.xpEarned = 50;
		MatchTests.Other("blue", 5).xpEarned = 80;
		MatchTests.Other("red", 6).xpEarned = 30;
		Game.s.teamRedFlags = 1;
		Game.s.endRound();
		RunUntil(() => Text("countdownTxt") == "Next Round In: 10 seconds...", 1, "results");
		var rows = new List<string>();
		// Each row is flattened to rank, name, XP and an optional " pulses" marker, which only the
		// client's row is expected to carry.
		foreach (Transform row in ResultsScreen.s.playerResultsParentTF)
			rows.Add(row.Find("Text_Rank").GetComponent<UnityEngine.UI.Text>().text + row.Find("Text_Name").GetComponent<UnityEngine.UI.Text>().text + " " + row.Find("Text_XP").GetComponent<UnityEngine.UI.Text>().text + (row.GetComponent<PulseImageColor>() ? " pulses" : ""));
		// Red wins on a flag, so the red XP values are doubled: the client's 50 shows 100 and the
		// other red player's 30 shows 60. Blue's 80 is unchanged. The order 80, 100, 60 follows
		// the XP before doubling (80 > 50 > 30).
		Assert.Equal(new[] { "1.Unnamed 80", "2." + client.nickname + " 100 pulses", "3.Unnamed 60" }, rows);
		// a player compares equal to itself, as Array.Sort needs
		Assert.Equal(0, new GameManager.PlayerCompare().Compare(client, client));
	}

	[Fact]
	public void TheClientsXPIsSavedOnceAndKeptAfterLeaving()
	{
		Player client = MatchTests.JoinArena("red");
		// The login is kept before leaving, because it is needed to log in again afterwards.
		string login = phpLogin.formLogin;
		client.addXPearned(40);
		Game.s.teamRedFlags = 1;
		Game.s.endRound();
		RunUntil(() => client.savedClientXP, 1, "saved");
		// The 40 XP earned is doubled by red's win, which gives 80. Calling saveClientXP a second
		// time must not add it again.
		Assert.Equal(80, phpLogin.curXP);
		Game.s.gameManager.saveClientXP();
		Assert.Equal(80, phpLogin.curXP);
		Do("click btnLeave");
		LoginTests.UntilLobby();
		Do("click btnLogout");
		LoginTests.Submit(login, "pw");
		LoginTests.UntilLobby();
		// After logging out and in again, the 80 XP comes back from the web service as the
		// starting XP.
		Assert.Equal(80, phpLogin.initXP);
	}

	[Fact]
	public void TheNextRoundResetsScoresFlagsAndTheClock()
	{
		// A 6 s round, so the round ends within the 3 s waited after the 4 s run.
		Player client = MatchTests.JoinArena("red", 6);
		Run(4);
		MoveTo(client.curEntity, "flag-blue");
		RunUntil(() => Game.s.gameState == GameState.Results, 3, "round end");
		Assert.Null(client.curEntity.flagAttached);
		// cFreezeMode holds 999999 while the results are shown and returns to 0 in the next round.
		Assert.Equal(999999, client.cFreezeMode);
		RunUntil(() => Game.s.gameState == GameState.Battle, 12, "next round");
		Assert.Equal(0, Game.s.teamRedFlags + Game.s.teamBlueFlags + Game.s.teamRedKills + client.flagsWon + client.getXPearned());
		Assert.Equal(0, PhotonNetwork.room.CustomProperties["redFlags"]);
		Assert.False(client.savedClientXP);
		Assert.Equal(0, client.cFreezeMode);
		Assert.Equal("", Game.s.winningTeam);
		Assert.False(ResultsScreen.s.mainPanel.activeSelf);
		// With a 6 s round, more than 4 s are left and the clock reads "00:0…" just after the
		// reset.
		Assert.True(Game.s.curTimeLeft > 4);
		Assert.StartsWith("00:0", CanvasGame.s.txtClock.text);
	}

	/// <summary>
	/// 83.9 s gives "01:23", so seconds are truncated, not rounded. With ms, 83.456 gets two more
	/// digits ("45"). 6000 s shows "100:00", so minutes are not capped at two digits.
	/// </summary>
	[Theory]
	[InlineData(5f, false, "00:05")]
	[InlineData(83.9f, false, "01:23")]
	[InlineData(83.456f, true, "01:23:45")]
	[InlineData(6000f, false, "100:00")]
	public void ClockTextIsMinutesAndSeconds(float secs, bool ms, string txt)
	{
		Assert.Equal(txt, Game.getClockTxt(secs, ms));
	}
}

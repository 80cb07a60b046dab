/*
 * Tests the soldier on foot in the arena: walking, running, jumping, ladder climbing, the
 * underwater tunnel, leaving a boat at sea, walking up from the seabed, bots, the round's end, the
 * inactivity logout and gun switching. Most tests start from JoinAsSoldier, which joins the red
 * team with car 2 and waits until there are bots and the soldier holds a gun. They then use Place
 * to teleport an entity at rest before sending keys and advancing time. Positions are world
 * coordinates in the loaded arena, so the tests depend on where its ladder, tunnel, boat and shore
 * lie.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class SoldierTests
{
	/// <summary>Arena joined as a soldier (car 2) on the red team, bots spawned.</summary>
	internal static Player JoinAsSoldier()
	{
		Player me = MatchTests.JoinArena("red", 0, 2);
		RunUntil(() => BotManager.s.bots.Count > 0 && me.soldier.gunventory.currentGun != null, 5, "bots and guns");
		return me;
	}

	/// <summary>Puts an entity at pos facing +z (or dir), at rest.</summary>
	internal static void Place(PlayerEntity e, Vector3 pos, Vector3? dir = null)
	{
		e.tf.position = pos;
		e.tf.rotation = Quaternion.LookRotation(dir ?? Vector3.forward);
		e.rb.velocity = Vector3.zero;
	}

	[Fact]
	public void AloneInTheRoomBotsSpawnOnBothTeamsAndMove()
	{
		Player me = JoinAsSoldier();
		var bots = BotManager.s.bots;
		// Five bots fill the room, three blue enemies and two red allies, and each of them is
		// listed among the other players.
		Assert.Equal(5, bots.Count);
		Assert.Equal(3, bots.Count(b => b.teamName == "blue" && b.isEnemy));
		Assert.Equal(2, bots.Count(b => b.teamName == "red" && !b.isEnemy));
		Assert.All(bots, b => Assert.Contains(b, Game.s.otherPlayers));
		Vector3[] start = bots.Select(b => b.curEntity.tf.position).ToArray();
		Run(3);
		// Each bot must cover more than 5 units in 3 s of simulated time.
		Assert.All(bots.Select((b, i) => (b.curEntity.tf.position - start[i]).magnitude), d => Assert.True(d > 5, "moved " + d));
	}

	[Fact]
	public void TheSoldierWalksJumpsClimbsTheLadderAndEntersTheTunnel()
	{
		Player me = JoinAsSoldier();
		PlayerEntity s = me.curEntity;
		// At -100,0,0 the ground is open and flat: one second of W walks about 4 units along +z,
		// and a jump lands back at height 0.
		Place(s, new Vector3(-100, 0, 0));
		Do("hold w 1");
		Assert.InRange(s.tf.position.z, 3.5f, 4.5f);
		Do("press space");
		Run(0.2f);
		Assert.True(s.tf.position.y > 0.5f && !me.soldier.character.isGrounded);
		Run(1);
		Assert.True(me.soldier.character.isGrounded);
		Assert.Equal(0, s.tf.position.y, 2);

		// at the tower's ladder, looking up: W climbs onto the top (10 up)
		Place(s, new Vector3(15, 0, -120), Vector3.right);
		Do("mouse 0 250");
		Do("hold w 1");
		Assert.True(me.soldier.onLadder);
		// W is held again on each RunUntil step until the soldier passes x 18, for up to 6 s;
		// after release and a second to settle it must stand on top at height 10, off the ladder.
		RunUntil(() => { Input.SetKey(KeyCode.W, true); return s.tf.position.x > 18; }, 6, "over the top");
		Input.SetKey(KeyCode.W, false);
		Run(1);
		Assert.Equal(10, s.tf.position.y, 1);
		Assert.False(me.soldier.onLadder);

		// on the tunnel's road under the sea, then on the seabed beside it
		Place(s, new Vector3(600, -6, -220));
		// The road at y -6 counts as inside the tunnel, but the seabed at y -10, 20 units further
		// along z, does not.
		Run(0.1f);
		Assert.True(s.insideUnderwaterTunnel);
		Place(s, new Vector3(600, -10, -240));
		Run(0.1f);
		Assert.False(s.insideUnderwaterTunnel);
	}

	[Fact]
	public void ShiftWithWRunsFurtherThanWalking()
	{
		PlayerEntity s = JoinAsSoldier().curEntity;
		Place(s, new Vector3(-100, 0, 0));
		Do("hold w 1");
		float walked = s.tf.position.z;
		Place(s, new Vector3(-100, 0, 0));
		Do("hold w+left shift 1");
		// Running must cover more than 1.5 times the walked distance in the same second.
		Assert.True(s.tf.position.z > walked * 1.5f, "ran " + s.tf.position.z + ", walked " + walked);
	}

	[Fact]
	public void ASoldierWhoLeavesTheBoatAtSeaSinksToTheSeabedAndStandsThere()
	{
		Player me = JoinAsSoldier();
		// The soldier starts beside the parked boat: E boards it, 4 s of W takes it out past x
		// 555, and E again leaves it at sea.
		Place(me.soldier, GameObject.Find("ParkedBoat").transform.position + new Vector3(-4, -1.2f, 0));
		Do("press e");
		Do("hold w 4");
		Do("press e");
		Assert.False(me.isInCar);
		Assert.True(me.soldier.tf.position.x > 555);
		RunUntil(() => me.soldier.character.isGrounded, 5, "ground under the sea");
		Run(1);
		Assert.True(me.soldier.isAlive && me.soldier.isOnWater);
		// The soldier must sink, come to rest on the seabed at y -10, stay alive and still count
		// as on water.
		Assert.Equal(-10, me.soldier.tf.position.y, 2);
	}

	[Fact]
	public void FromTheSeabedTheSoldierAndABotWalkUpTheShoreOntoTheLand()
	{
		Player me = JoinAsSoldier();
		Player bot = BotManager.s.bots.First(b => b.teamName == "red");
		// The soldier faces -x toward the shore while the bot faces +z and must find its own way;
		// after 20 s both must be past x 495 and on land at height 0.
		Place(me.soldier, new Vector3(560, -10, 0), -Vector3.right);
		Place(bot.curEntity, new Vector3(560, -10, 140));
		Do("hold w 20");
		foreach (PlayerEntity e in new[] { me.curEntity, bot.curEntity })
		{
			Assert.True(e.tf.position.x < 495, "at " + e.tf.position);
			Assert.Equal(0, e.tf.position.y, 2);
		}
	}

	[Fact]
	public void TwoBotsDroppedOnOneSpotWalkAtGroundHeight()
	{
		JoinAsSoldier();
		PlayerEntity[] blues = BotManager.s.bots.Where(b => b.teamName == "blue").Select(b => b.curEntity).ToArray();
		Place(blues[0], new Vector3(0, 0, 100));
		// The second bot is dropped 3 units above the first, on the same spot; after 3 s both must
		// have moved past z 95 and stand at height 0 rather than stacked.
		Place(blues[1], new Vector3(0, 3, 100));
		Run(3);
		Assert.All(blues.Take(2), b => Assert.True(b.tf.position.z < 95 && Mathf.Abs(b.tf.position.y) < 0.01f, "at " + b.tf.position));
	}

	[Fact]
	public void ASoldiersRoundEndsWithTheResultsAndTheNextRoundStarts()
	{
		JoinAsSoldier();
		// One red flag makes red the winner: the results must show within 1 s, and the next battle
		// must start within 12 s with the results panel hidden.
		Game.s.teamRedFlags = 1;
		Game.s.endRound();
		RunUntil(() => Text("resultsMsgTxt") == "Team RED Wins! (x2 XP)", 1, "results");
		RunUntil(() => Game.s.gameState == GameState.Battle, 12, "next round");
		Assert.False(ResultsScreen.s.mainPanel.activeSelf);
	}

	[Fact]
	public void ASoldierWhoKeepsWalkingOrShootingIsNotLoggedOutAsInactive()
	{
		Player me = MatchTests.JoinArena("red", 0, 2);
		MatchTests.Other("blue", 2001);	// a second human: no bots
		// The private inactivityLogout field is read by reflection, so the test follows its
		// configured value.
		float logoutAfter = (float)typeof(GameManager).GetField("inactivityLogout", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.s);
		foreach (string[] holds in new[] { new[] { "hold w 10", "hold s 10" }, new[] { "hold mouse0 20" } })
		{
			// idle until 5 s before the warning; the logout would come 10 s after it
			me.timeOfLastActivity = Time.time - logoutAfter + 5;
			// Each set of holds lasts 20 s, longer than the 15 s left before the logout, so the
			// room survives only if walking or firing counts as activity.
			foreach (string hold in holds) Do(hold);
			Assert.NotNull(PhotonNetwork.room);
		}
	}

	[Fact]
	public void GunsChangeByKeysAndWheelAndTheGrenadeReverts()
	{
		Player me = JoinAsSoldier();
		GunventoryClient inv = (GunventoryClient)me.soldier.gunventory;
		// Key 2 selects the rifle at id 1, and key 9, past the guns held, leaves the id unchanged.
		Do("press 2");
		Assert.Equal("Rifle", Text("currentGunText"));
		Do("press 9");
		Assert.Equal(1, inv.currentGunID);
		// The wheel moves one gun per notch and stops at both ends: two notches up from id 1 stop
		// at 2, and three down from 2 stop at 0.
		Do("scroll 1");
		Do("scroll 1");
		Assert.Equal(2, inv.currentGunID);
		Do("scroll -1");
		Do("scroll -1");
		Do("scroll -1");
		Assert.Equal(0, inv.currentGunID);
		Assert.Equal("12", Text("ammoLeftText"));

		// G: to the launcher, the throw after 0.9 s, keys locked, back to the pistol after 2.7 s
		Do("press g");
		Assert.Equal("GrenadeLauncher", Text("currentGunText"));
		Run(1);
		Assert.Equal("2", Text("ammoLeftText"));
		Assert.NotNull(Find("Grenade(Clone)"));
		// Key 2 pressed during the locked throw must leave id 2 in place, and 1.7 s later the
		// pistol is back.
		Do("press 2");
		Assert.Equal(2, inv.currentGunID);
		Run(1.7f);
		Assert.Equal("Pistol", Text("currentGunText"));

		// with ten guns or more the keys 1 to 9 still choose
		inv.guns = inv.guns.Concat(inv.guns).Concat(inv.guns).Concat(inv.guns).ToArray();
		Do("press 2");
		Assert.Equal(1, inv.currentGunID);
		// No step in the whole test may have thrown, including key choice with the longer gun
		// array.
		Assert.Empty(Engine.exceptions);
	}
}

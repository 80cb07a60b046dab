/*
 * Joins the Arena as a soldier and pits the client against bots, with blue bots acting as enemies
 * and red bots as team-mates. The tests check kill XP and the score, how armour and hit boxes cut
 * damage, explosion push and harm, and which enemy is credited with a kill. Most tests place
 * entities by hand and disable bot guns so only the damage under test is dealt.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Play;
using Zalritor;
using static Harness;
using static SoldierTests;

public class FightTests
{
	static Player Bot(string team) => BotManager.s.bots.First(b => b.teamName == team);

	/// <summary>An enemy bot, alone with the client far from the others.</summary>
	static Player LoneEnemy(Player me)
	{
		// The bot stands 10 m ahead of the client, facing back toward him.
		Player bot = Bot("blue");
		Place(me.curEntity, new Vector3(200, 0, 0));
		Place(bot.curEntity, new Vector3(200, 0, 10), Vector3.back);
		return bot;
	}

	[Fact]
	public void ABotShotUntilDeadGivesTheClientXPAndARedKill()
	{
		Player me = JoinAsSoldier();
		Player bot = LoneEnemy(me);
		// With its gun off, the bot cannot kill the client before he finishes it.
		bot.curEntity.gun.isEnabled = false;
		Input.SetMouseButton(0, true);
		RunUntil(() => !bot.curEntity.isAlive, 15, "bot dead");
		Input.SetMouseButton(0, false);
		Run(0.1f);
		Assert.Equal(1, me.killsWon);
		// A bot is worth a quarter of the base 100, so the kill gives 25 XP.
		Assert.Equal(25, me.curXP);
		Assert.Equal("1", Text("txtKillsRed"));
		Assert.Contains("gui: \"+25xp\"", Screen());
		RunUntil(() => bot.curEntity.isAlive, 6, "bot revived");
		Assert.Equal(100, bot.curEntity.health);
	}

	[Theory]
	[InlineData(0, 0, 0, 100, false, true, 0, true, 25)]      // bot: a quarter
	[InlineData(5, 2, 0, 100, false, true, 0, false, 105)]    // 100 + 2*4, client 3 levels above: -3
	[InlineData(1, 3, 0, 100, false, true, 0, false, 122)]    // 100 + 3*4, client 2 below: +10
	[InlineData(0, 0, 3, 100, false, true, 0, false, 400)]    // bounty 100 a kill
	[InlineData(0, 0, 15, 100, false, true, 0, false, 1100)]  // bounty up to 1000
	[InlineData(0, 0, 0, 40, false, true, 0, false, 40)]      // killed again 40 s after: 40%
	[InlineData(0, 0, 0, 5, false, true, 0, false, 10)]       // at least 10
	[InlineData(0, 0, 0, 100, true, true, 0, false, 250)]     // flag holder: 2.5 times
	[InlineData(0, 0, 0, 100, false, false, 30, false, 30)]   // another's kill: the client's damage share
	[InlineData(0, 0, 0, 100, false, false, 5, false, 0)]     // a share of 10 or less: nothing
	public void XPForAKill(int myLevel, int level, int kills, float secsSinceKilled, bool flag, bool byClient, float dmgShare, bool isBot, int xp)
	{
		Player me = JoinAsSoldier();
		Player dead = Bot("blue");
		me.curLevel = myLevel;
		dead.curLevel = level;
		dead.killsWon = kills;
		dead.secsSinceKilled = secsSinceKilled;
		dead.killedHoldingFlag = flag;
		dead.dmgLocalPlayerCaused = dmgShare;
		dead.isBot = isBot;
		// The killer is either the client or a red bot; with another killer, XP comes only from
		// the client's damage share.
		Assert.Equal(xp, dead.curEntity.getXPEarnedForKill(byClient ? me.curEntity : Bot("red").curEntity));
	}

	[Theory]
	[InlineData(1f, false, -20f)]
	[InlineData(0.5f, false, -10f)]
	[InlineData(0.5f, true, 0f)]   // already dead: nothing
	public void DamageIsCutByArmour(float armour, bool dead, float done)
	{
		Player me = JoinAsSoldier();
		Player bot = Bot("blue");
		bot.curEntity.armorCoef = armour;
		if (dead) bot.curEntity.health = 0;
		// doDamage returns the damage actually done as a negative number: -20 at armour 0.5 gives
		// -10, and an already dead target gives 0. The same amount appears as a positive value in
		// both damage records.
		Assert.Equal(done, me.doDamage(bot, -20, Vector3.zero));
		Assert.Equal(dead ? 0 : 100 + done, bot.curEntity.health);
		Assert.Equal(-done, bot.dmgLocalPlayerCaused);
		Assert.Equal(-done, me.damageICausedSinceCapture);
	}

	[Theory]
	[InlineData("Head", 1f, "blue", 80)]    // 40 * 0.5
	[InlineData("Legs", 0.6f, "blue", 96)]  // 14 * 0.5 * 0.6 = 4.2, rounded
	[InlineData("Head", 1f, "red", 100)]    // a team-mate: no harm
	public void AHitBoxDealsItsShareOfMaxDamage(string box, float damage, string team, float health)
	{
		Player me = JoinAsSoldier();
		Player bot = Bot(team);
		mgProjectile shot = Object.Instantiate(Prefabs.SoldierGuns[0].projectilePrefab).GetComponent<mgProjectile>();
		// Setting the shooter lets the hit box tell a team-mate from an enemy.
		shot.player = me;
		bot.curEntity.GetComponentsInChildren<HitBox>().First(h => h.name == box).applyDamage(damage, shot);
		Assert.Equal(health, bot.curEntity.health);
	}

	[Fact]
	public void AnExplosionPushesAndHurtsEnemiesButNotTheClient()
	{
		Player me = JoinAsSoldier();
		Player enemy = LoneEnemy(me), mate = Bot("red");
		Place(mate.curEntity, new Vector3(203, 0, 8));
		enemy.curEntity.gun.isEnabled = mate.curEntity.gun.isEnabled = false;
		Rigidbody crate = B.Box("Crate", null, new Vector3(204, 0, 5), Vector3.one).AddComponent<Rigidbody>();
		Rigidbody farCrate = B.Box("FarCrate", null, new Vector3(200, 0, 40), Vector3.one).AddComponent<Rigidbody>();
		crate.useGravity = farCrate.useGravity = false;

		GameObject blast = Prefabs.SoldierGuns[2].projectilePrefab.GetComponent<mgProjectile>().explosionPrefab;
		// The explosion from the third gun's projectile goes off at (200,0,5). The crate 4 m away
		// along x is pushed outward, while the crate 35 m away does not move.
		Object.Instantiate(blast, new Vector3(200, 0, 5), Quaternion.identity);
		Run(0.05f);
		Assert.InRange(enemy.curEntity.health, 64, 64.2f);   // 100 * 3000 * 0.00003 for each of its 4 colliders
		Assert.Equal(100, mate.curEntity.health);
		Assert.Equal(100, me.curEntity.health);
		Assert.True(crate.velocity.x > 1, "pushed away " + crate.velocity);
		Assert.Equal(Vector3.zero, farCrate.velocity);
		Assert.Equal(8, Engine.AllSceneObjects().Count(g => g.name == "SkidChunk"));
	}

	[Fact]
	public void TheKillGoesToTheEnemyWhoDidMostDamageThisLife()
	{
		Player me = JoinAsSoldier();
		// getGreatestEnemyID is not public, so it is reached by reflection; it returns -1 before
		// any damage is recorded.
		var greatest = typeof(Player).GetMethod("getGreatestEnemyID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Assert.Equal(-1, greatest.Invoke(me, null));
		me.recordDamageThisLife(5, -10);
		me.recordDamageThisLife(7, -30);
		me.recordDamageThisLife(5, -25);
		// Totals are 35 for 5 and 30 for 7. Adding 5 more to 7 ties them at 35 and 5 stays, and
		// one more point gives 7 the lead. revive clears the record.
		Assert.Equal(5, greatest.Invoke(me, null));
		me.recordDamageThisLife(7, -5);
		Assert.Equal(5, greatest.Invoke(me, null));   // a tie keeps the first met
		me.recordDamageThisLife(7, -1);
		Assert.Equal(7, greatest.Invoke(me, null));
		me.revive();
		Assert.Equal(-1, greatest.Invoke(me, null));
	}
}

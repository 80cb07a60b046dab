/*
 * Joins the Arena with a chosen vehicle number and drives it by holding keys and moving the cursor
 * through the Harness. The tests cover ground driving, turbo juice, jumps, water, the boat's wake,
 * the jet's carrier runway, entering and leaving the parked car, and which player CarManager lets
 * into a car. Numbers 1, 3 and 4 give a vehicle that drives on land, a boat that floats and a jet
 * held on a carrier, while number 2 starts on foot near the parked car.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zalritor;
using static Harness;

public class DriveTests
{
	static mgCar Join(int carNum) => MatchTests.JoinArena(carNum: carNum).drivingCar;

	/// <summary>
	/// Because &amp;&amp; binds before ||, a clip counts as playing if a source has it as its clip
	/// and is playing, or if a source's last one-shot was that clip.
	/// </summary>
	static bool Playing(mgCar car, AudioClip clip) => car.GetComponents<AudioSource>().Any(s => s.clip == clip && s.isPlaying || s.lastOneShot == clip);

	[Fact]
	public void HoldingWDrivesTheArenaCarForwardOnTheGroundAndDTurnsIt()
	{
		mgCar car = Join(1);
		Vector3 start = car.tf.position;
		Do("hold w 2");
		Assert.InRange(car.tf.position.z - start.z, 30, 80);
		Assert.InRange(car.tf.position.y, 0.5f, 1.5f);
		Assert.Equal(4, car.wheelsOnGround);
		// The speed label shows curSpeed rounded to whole km/h.
		Assert.Contains("textmesh txtSpeed: \"" + Mathf.RoundToInt(car.curSpeed) + " km/h\"", Screen());

		// W is kept down while D is held, so the car turns while moving.
		Input.SetKey(KeyCode.W, true);
		Do("hold d 1");
		Assert.InRange(car.tf.eulerAngles.y, 20, 120);
		Assert.InRange(car.tf.position.x - start.x, 5, 60);
		Assert.Equal(4, car.wheelsOnGround);
		Assert.Same(car.GetComponent<CarCam>(), Game.s.cam);
		Assert.InRange(Vector3.Distance(Camera.main.transform.position, car.tf.position), 8, 20);
	}

	[Fact]
	public void TurboBurnsJuiceOnlyFromAbove20AndRechargesWhenOff()
	{
		mgCar car = Join(1);
		AudioClip turbo = car.carSound.turboSnd;
		Input.SetKey(KeyCode.LeftShift, true);
		Run(1);
		Assert.True(car.turboActive && Playing(car, turbo));
		// The bounds imply about 30 juice burned per second with shift held, and about 5 recharged
		// per second once it is released.
		Assert.InRange(car.turboJuice, 67, 73);

		Input.SetKey(KeyCode.LeftShift, false);
		Run(2);
		Assert.False(car.turboActive || Playing(car, turbo));
		Assert.InRange(car.turboJuice, 77, 83);

		// At 15 juice, holding shift keeps turbo off until recharge carries the juice past 20. It
		// then switches on with the juice still near 20.
		car.turboJuice = 15;
		Input.SetKey(KeyCode.LeftShift, true);
		Run(0.5f);
		Assert.False(car.turboActive);
		RunUntil(() => car.turboActive, 2, "turbo once juice passes 20");
		Assert.InRange(car.turboJuice, 19, 21);
	}

	[Fact]
	public void TheTurboSoundStopsOnReleaseAfterTheJuiceRanDry()
	{
		mgCar car = Join(1);
		// Four seconds of shift run the juice dry, and the turbo sound must have stopped by the
		// release that follows.
		Do("hold left shift 4");
		Assert.InRange(car.turboJuice, 0, 5);
		Assert.False(Playing(car, car.carSound.turboSnd));
	}

	[Fact]
	public void HeldSpaceJumpsFromTheGroundOnlyOncePerLock()
	{
		mgCar car = Join(1);
		Input.SetKey(KeyCode.Space, true);
		float top = 0, prevJump = -1;
		int jumps = 0, prevFrames = car.cJumpFrames;
		for (float t = 0; t < 3; t += 0.02f)
		{
			Run(0.02f);
			// A drop in cJumpFrames marks a new jump. Successive jumps must be at least 0.99 s
			// apart, so 3 s of held space gives two or three.
			if (car.cJumpFrames < prevFrames)
			{
				Assert.True(prevJump < 0 || Time.time - prevJump >= 0.99f, "ground jump within the lock");
				prevJump = Time.time;
				jumps++;
			}
			prevFrames = car.cJumpFrames;
			top = Mathf.Max(top, car.tf.position.y);
		}
		Assert.InRange(jumps, 2, 3);
		Assert.InRange(top, 3, 10);
		Input.SetKey(KeyCode.Space, false);
		Run(0.1f);
		Assert.False(Playing(car, car.carSound.jumpSnd));
	}

	[Theory]
	[InlineData(3, true)]
	[InlineData(1, false)]
	public void BelowTheWaterLineABoatFloatsAndACarDrownsAndRespawns(int carNum, bool floats)
	{
		mgCar car = Join(carNum);
		// The point (600,8,-100) is above the sea. A boat settles with y between -0.6 and 0, while
		// a car drowns and later respawns at spawnPos_red with full health.
		car.tf.position = new Vector3(600, 8, -100);
		RunUntil(() => car.cOnWater > 0, 3, "water");
		Assert.True(Playing(car, car.carSound.splashSnd));
		Run(3);
		Assert.Equal(floats, car.isAlive);
		if (floats)
		{
			Assert.True(car.isFloating);
			Assert.InRange(car.tf.position.y, -0.6f, 0);
			return;
		}
		RunUntil(() => car.isAlive, 6, "respawn");
		Assert.Equal(GameObject.Find("spawnPos_red").transform.position, car.tf.position);
		Assert.Equal(100, car.health);
	}

	[Fact]
	public void ACarDrivesThroughTheUnderwaterTunnelThenDrownsLeavingItUnderWater()
	{
		mgCar car = Join(1);
		// Facing +x from x = 480, the car takes the tunnel road under the sea. Inside it, it is
		// below y -4 with no water contact and no lost health, and past the tunnel it meets the
		// sea and drowns within a second.
		SoldierTests.Place(car, new Vector3(480, 1, -220), Vector3.right);
		Input.SetKey(KeyCode.W, true);
		RunUntil(() => car.tf.position.x > 600, 8, "the tunnel's road");
		Assert.True(car.insideUnderwaterTunnel && car.tf.position.y < -4);
		Assert.Equal((4, 0, 100f), (car.wheelsOnGround, car.cOnWater, car.health));
		RunUntil(() => car.cOnWater > 0, 3, "the sea past the tunnel");
		Assert.False(car.insideUnderwaterTunnel);
		RunUntil(() => !car.isAlive, 1, "drowned");
	}

	[Fact]
	public void TheBoatsWakeStartsAt5GrowsFadesInThenOutAndGoes()
	{
		mgCar boat = Join(3);
		boat.tf.position = new Vector3(600, 0, -100);
		Input.SetKey(KeyCode.W, true);
		RunUntil(() => GameObject.Find("WakeSeg(Clone)") != null, 3, "wake");
		Transform wake = GameObject.Find("WakeSeg(Clone)").transform;
		Material mat = wake.GetComponent<MeshRenderer>().material;
		// The wake starts at x scale 5 at height 0.2. After 1 s it is near full alpha at about
		// 1.28 times that scale, and after 2 s its alpha is 0.3–0.4.
		Assert.InRange(wake.localScale.x, 5f, 5.03f);
		Assert.Equal(0.2f, wake.position.y, 3);
		Run(1);
		Assert.InRange(mat.color.a, 0.9f, 1f);
		Assert.InRange(wake.localScale.x, 5 * 1.28f, 5 * 1.29f);
		Run(1);
		Assert.InRange(mat.color.a, 0.3f, 0.4f);
		Run(1.1f);
		// These checks use == rather than Assert.Null, so they rely on the engine's equality
		// reporting a destroyed object and material as null.
		Assert.True(wake == null);
		Assert.True(mat == null);
	}

	[Fact]
	public void TheJetIsHeldOnItsCarriersRunwayThenTakesOffWithAContrail()
	{
		mgCar jet = Join(4);
		Transform spawn = GameObject.Find("AircraftCarrier-Red").transform.Find("spawnPos");
		RunUntil(() => jet.jetParams.isOnRunway, 1, "runway");
		Assert.True(Vector3.Distance(jet.tf.position, spawn.position) < 3);
		// Tilting the jet on the runway is undone within 0.5 s: it is held at the spawn point's
		// rotation, at a height of 10.5–11.6, with turbo on.
		jet.tf.rotation = Quaternion.Euler(30, 0, 0);
		Run(0.5f);
		Assert.Equal(spawn.rotation.eulerAngles, jet.tf.rotation.eulerAngles);
		Assert.InRange(jet.tf.position.y, 10.5f, 11.6f);
		Assert.True(jet.turboActive);

		// Holding the cursor above centre (700 against 540) is what lets the jet climb off the
		// runway.
		Input.SetMousePosition(new Vector3(960, 700, 0));
		RunUntil(() => !jet.jetParams.isOnRunway, 6, "leaving the runway");
		Run(3);
		Assert.InRange(jet.altitude, 15, 100);
		Assert.InRange(jet.curVelocityMag, 50, 110);
		// The contrail's width is 0.1 of the jet's speed.
		Assert.Equal(jet.curVelocityMag * 0.1f, jet.GetComponentInChildren<TrailRenderer>().widthMultiplier, 1);
	}

	/// <summary>A soldier walks right from the red spawn to the parked car and presses E.</summary>
	static Player EnterParkedCar()
	{
		Player client = MatchTests.JoinArena(carNum: 2);
		// D is released before E is pressed, so the soldier stands still beside the car when he
		// enters.
		Input.SetKey(KeyCode.D, true);
		RunUntil(() => CanvasGame.s.tInfoCenter.text == "Press 'E' to Enter Vehicle", 5, "entry prompt");
		Input.SetKey(KeyCode.D, false);
		Do("press e");
		return client;
	}

	[Fact]
	public void ESeatsTheSoldierInTheParkedCarAndLetsHimOut4LeftAnd2UpUpright()
	{
		Player client = EnterParkedCar();
		mgCar car = client.drivingCar;
		Assert.True(client.isInCar && client.drivingCar == car && car.player == client);
		Assert.Same(car.carCam, Game.s.cam);
		Assert.False(client.soldier.bodyMesh.activeSelf);

		Do("hold w 1");
		Do("hold a 0.5");
		// The expected exit point is taken before pressing E, from where the car stopped: 4 to its
		// left and 2 up.
		Vector3 exit = car.tf.position - car.tf.right * 4 + Vector3.up * 2;
		Do("press e");
		Assert.False(client.isInCar);
		Assert.Same(client.soldier, client.curEntity);
		Assert.True(Vector3.Distance(exit, client.soldier.tf.position) < 0.5f);
		Assert.Equal(0, client.soldier.tf.eulerAngles.x);
		Assert.Equal(0, client.soldier.tf.eulerAngles.z);
		Assert.Null(car.player);
		Assert.DoesNotContain("txtSpeed", Screen());
		// Once the car is empty, CarManager accepts a different player into it.
		Assert.True(CarManager.s.insertPlayer(car.netID, MatchTests.Other("blue", 2001).photonID));
	}

	[Fact]
	public void EDoesNothingOnceTheSoldierWalkedAwayFromTheCarHeLeftRolling()
	{
		Player client = EnterParkedCar();
		mgCar car = client.drivingCar;
		Do("hold w 1.5");
		Do("press e");
		Do("hold s 3");
		Assert.InRange(Vector3.Distance(car.tf.position, client.soldier.tf.position), 12, 100);
		Do("press e");
		Assert.False(client.isInCar);
		Do("press mouse1"); // the right button rolls no car left without a driver
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheSoldierDiesWithTheCarHeDrivesAndRespawnsOnFoot()
	{
		Player client = EnterParkedCar();
		Player bot = BotManager.s.bots.First(b => b.isEnemy);
		// A -100 hit from an enemy bot on the client's car kills the soldier inside it too, and a
		// -100 label appears on screen.
		new GameObject().AddComponent<mgProjectile>().causeDamage(bot.curEntity, client.drivingCar, -100, Vector3.zero);
		Assert.False(client.isInCar || client.soldier.isAlive);
		Assert.Equal(PlayerEntity.InjuryCause.Projectile, client.soldier.recentDeathCause);
		Run(0.1f);
		Assert.Contains("infoTxt(Clone): \"-100\"", Screen());
		RunUntil(() => client.soldier.isAlive, 7, "respawn");
		Assert.Same(client.soldier, client.curEntity);
	}

	[Fact]
	public void ACarTakenByOnePlayerIsRefusedToASecond()
	{
		Join(1);
		mgCar parked = GameObject.Find("ParkedCar").GetComponent<mgCar>();
		Player other = MatchTests.Other("blue", 2001);
		// Inserting the same player twice succeeds both times. The client is then refused both
		// entry and exit, and the car keeps its driver.
		Assert.True(CarManager.s.insertPlayer(parked.netID, 2001));
		Assert.Same(parked, other.drivingCar);
		Assert.True(CarManager.s.insertPlayer(parked.netID, 2001));
		Assert.False(CarManager.s.insertPlayer(parked.netID, Game.s.client.photonID));
		Assert.False(CarManager.s.exitPlayer(parked.netID, Game.s.client.photonID));
		Assert.Same(other, parked.player);
	}
}

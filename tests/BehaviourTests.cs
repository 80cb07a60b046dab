/*
 * Exercises the scene's small behaviours, either by building bare objects in the Splash scene or
 * by loading the Arena through MatchTests, then running frames with the Harness and reading back
 * transforms, particle, light and audio values, debug lines and scene objects. Several tests check
 * worked numbers derived from positions, rotations and frame timing rather than just the presence
 * of objects. xUnit builds and disposes one instance per test, and Dispose resets the arena mode
 * so a mode chosen by one test does not carry into the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>The scene behaviours, each attached to objects as a scene holds it.</summary>
public class BehaviourTests : System.IDisposable
{
	/// <summary>
	/// Clearing the arena mode after each test keeps the "race" mode set by Snowboard from leaking
	/// into later tests that load the Arena.
	/// </summary>
	public void Dispose() => Scenes.ArenaModeArg("");

	[Fact]
	public void FireFlickersItsParticlesAndLightAndItsAudioIsFullFromHalfAlpha()
	{
		Start("Splash");
		// FireAudio sits on the same object as the ParticleSystem and AudioSource, so it reads
		// that system's start colour and drives that source's volume.
		GameObject flames = B.Obj("Flames", null, null, typeof(ParticleSystem), typeof(AudioSource), typeof(FireAudio));
		ParticleHelper flame = flames.AddComponent<ParticleHelper>();
		flame.varyAlpha = flame.varyEmission = true;
		ParticleHelper glow = B.Obj("FireLight", null, null, typeof(Light)).AddComponent<ParticleHelper>();
		glow.varyIntensity = glow.varyRange = true;
		B.Obj("Fire").AddComponent<Fire>().particles = new List<ParticleHelper> { flame, glow };
		ParticleSystem ps = flames.GetComponent<ParticleSystem>();
		Light light = glow.GetComponent<Light>();
		AudioSource src = flames.GetComponent<AudioSource>();
		var seen = new List<float[]>();
		// Each frame, the volume must be twice the alpha read before the frame, capped at 1. For
		// example, alpha 0.3 gives volume 0.6, and any alpha of 0.5 or more gives 1.
		for (int i = 0; i < 300; i++)
		{
			float a = ps.startColor.a; // FireAudio, added first, reads it before Fire moves it
			Run(Engine.FrameDelta);
			Assert.Equal(Mathf.Min(1, a * 2), src.volume, 4);
			seen.Add(new[] { ps.startColor.a, ps.emissionRate, light.intensity, light.range });
		}
		// each value reaches both of its bounds, turning back at them
		float[][] bounds = { new[] { flame.minAlpha, flame.maxAlpha }, new[] { flame.minEmission, flame.maxEmission },
			new[] { glow.minIntensity, glow.maxIntensity }, new[] { glow.minRange, glow.maxRange } };
		// For alpha, emission, intensity and range in turn, the lowest and highest values seen
		// over 300 frames must equal the helper's bounds to four places. This means the run has to
		// be long enough to reach both ends.
		for (int k = 0; k < 4; k++)
		{
			Assert.Equal(bounds[k][0], seen.Min(v => v[k]), 4);
			Assert.Equal(bounds[k][1], seen.Max(v => v[k]), 4);
		}
		// At least one frame must be under half alpha, so the volume is also checked below its cap
		// and not only at 1.
		Assert.Contains(seen, v => v[0] < 0.5f);
	}

	[Fact]
	public void BillboardTurnsUprightTowardTheCameraAndHidesBehindIt()
	{
		Start("Splash");
		Transform cam = Camera.main.transform;
		cam.position = new Vector3(3, 5, 0);
		GameObject sign = B.TextMesh("Billboard", null, new Vector3(0, 1, 10)).gameObject;
		sign.AddComponent<BillboardLaub>();
		Run(0.1f);
		Assert.True(sign.GetComponent<Renderer>().enabled);
		// The camera is at (3,5,0) and the sign at (0,1,10), so the direction toward the camera
		// with its height dropped is (3,0,-10). Matching that direction while keeping up vertical
		// shows the sign turns only about the world's y axis.
		Assert.True(Vector3.Angle(sign.transform.forward, new Vector3(3, 0, -10)) < 0.1f);
		Assert.True(Vector3.Angle(sign.transform.up, Vector3.up) < 0.1f);
		// Turning the camera to face -z puts the sign behind it, and its renderer is then switched
		// off.
		cam.rotation = Quaternion.Euler(0, 180, 0);
		Run(0.1f);
		Assert.False(sign.GetComponent<Renderer>().enabled);
	}

	/// <summary>The race Arena's snowboard, joined from the lobby, at rest facing +z with the cursor mid-screen.</summary>
	static Transform Snowboard()
	{
		Scenes.ArenaModeArg("race");
		MatchTests.LoadArena();
		// Centring the cursor makes the steering input zero, so only the velocity set below acts
		// in the first step.
		Input.SetMousePosition(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
		Transform board = Find("Snowboard").transform;
		board.rotation = Quaternion.identity;
		board.GetComponent<Rigidbody>().velocity = new Vector3(2, 0, 4);
		return board;
	}

	[Fact]
	public void SnowboardPushesForwardAndScalesEachLocalAxisByItsFrictionEachStep()
	{
		Rigidbody rb = Snowboard().GetComponent<Rigidbody>();
		float t0 = Time.fixedTime;
		RunUntil(() => Time.fixedTime > t0, 1, "a fixed step");
		// One fixed step scales the sideways x of 2 by 0.9 to give 1.8. The forward z keeps 0.98
		// of 4 and gains 1 × 0.02, giving 3.94.
		Assert.Equal(2 * 0.9f, rb.velocity.x, 4);
		Assert.Equal(4 * 0.98f + 1 * 0.02f, rb.velocity.z, 4);
	}

	[Fact]
	public void SnowboardSteersByTheCursorAndRollsAndPitchesWithTheCursorLocked()
	{
		Transform board = Snowboard();
		Do("mouse 1080 540");
		// The cursor is 120 px right of centre (1080 against 960), so one frame yaws the board by
		// 120 × frame delta × 0.05 degrees.
		Assert.Equal(120 * Engine.FrameDelta * 0.05f, board.eulerAngles.y, 3);

		// dragged with the right button held: rolls by the move's x, pitches by its y
		Quaternion before = board.rotation;
		// With the right button held, the move's roll and pitch come out negative, so the Euler
		// angles read 360 minus 5 × delta × 30 about z and 360 minus 2 × delta × 20 about x.
		Do("mouse 1130 560 mouse1");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Vector3 turn = (Quaternion.Inverse(before) * board.rotation).eulerAngles;
		Assert.Equal(360 - 5 * Engine.FrameDelta * 30, turn.z, 2);
		Assert.Equal(360 - 2 * Engine.FrameDelta * 20, turn.x, 2);
		// Without mouse1 in the command the button is released, which unlocks the cursor again.
		Do("mouse 960 540");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
	}

	[Fact]
	public void TweenFragmentReachesItsTargetAlongTheLineAndStays()
	{
		MatchTests.LoadArena();
		Transform frag = Find("TweenFragment").transform, target = Find("TweenTarget").transform;
		Run(3);
		Vector3 p = frag.position;
		// After 3 s the fragment is still on its line at x = -60 and y = 1, with z strictly
		// between -130 and -120, so it is partway to the target.
		Assert.True(p.x == -60 && p.y == 1 && p.z < -120 && p.z > -130, p.ToString());
		// The positions are compared exactly, so the tween must land precisely on the target; the
		// extra second then shows it does not drift off.
		RunUntil(() => frag.position == target.position, 20, "the target");
		Run(1);
		Assert.Equal(target.position, frag.position);
	}

	[Fact]
	public void EmitterFollowsItsTargetsPositionAndLogsWhenItHasNone()
	{
		Start("Splash");
		Transform cam = Camera.main.transform;
		EmitterPositionController emitter = B.Obj("Embers").AddComponent<EmitterPositionController>();
		emitter.PlayerOrCamera = cam;
		cam.position = new Vector3(4, 5, 6);
		cam.rotation = Quaternion.Euler(0, 90, 0);
		Run(0.1f);
		Assert.Equal(cam.position, emitter.transform.position);
		// The emitter copies the camera's position but not its 90° yaw.
		Assert.Equal(Quaternion.identity, emitter.transform.rotation);

		var log = new StringWriter();
		TextWriter stdout = System.Console.Out;
		// The warning for a controller without a target is read from the console. The console is
		// restored in finally, so later tests keep their output even if this run throws.
		System.Console.SetOut(log);
		try { B.Obj("Lonely").AddComponent<EmitterPositionController>(); Run(0.1f); }
		finally { System.Console.SetOut(stdout); }
		Assert.Contains("You should attach player object or camera parent object", log.ToString());
	}

	[Fact]
	public void QuickStartExplodesItsCrateOnStartThroughTheScenesExploder()
	{
		MatchTests.LoadArena();
		// Loading the Arena is enough to trigger the explosion: the crate is inactive, one
		// Exploder exists, and five Fragment objects are in the scene.
		Assert.False(Engine.AllSceneObjects().Single(g => g.name == "Crate").activeSelf);
		Assert.Single(Engine.AllSceneObjects(), g => g.name == "Exploder");
		Assert.Equal(5, Engine.AllSceneObjects().Count(g => g.name == "Fragment"));
	}

	[Fact]
	public void TestTransDrawsItsDirectionScaledAndTurnedIntoTheWorld()
	{
		Start("Splash");
		GameObject vane = B.Obj("WindVane", null, new Vector3(1, 2, 3));
		vane.transform.localScale = new Vector3(2, 1, 1);
		vane.transform.rotation = Quaternion.Euler(0, 90, 0);
		// The vane is scaled 2 in x and yawed 90°, so the local (1,0,0) becomes (2,0,0) and then
		// (0,0,-2) in the world. The line from (1,2,3) therefore ends at (1,2,1).
		vane.AddComponent<TestTrans>().localDir = new Vector3(1, 0, 0);
		Run(Engine.FrameDelta);
		var line = Assert.Single(Debug.lines);
		Assert.Equal(new Vector3(1, 2, 3), line.start);
		Assert.True(Vector3.Distance(new Vector3(1, 2, 1), line.end) < 1e-4f, line.end.ToString());
	}

	[Fact]
	public void AudioPlayMakesAOneShotObjectThatWaitForDestroyRemovesAfterTheClip()
	{
		Start("Splash");
		AudioClip clip = B.Clip("CountGetReady", 1.5f);
		Audio.Play(clip, 0.2f);
		GameObject obj = Find("AudioObj");
		Assert.Same(clip, obj.GetComponent<AudioSource>().lastOneShot);
		// The clip lasts 1.5 s, so the object is still there at 1.4 s and gone by 1.6 s.
		Run(1.4f);
		Assert.NotNull(Find("AudioObj"));
		Run(0.2f);
		Assert.Null(Find("AudioObj"));
	}
}

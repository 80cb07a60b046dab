using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>The scene behaviours, each attached to objects as a scene holds it.</summary>
public class BehaviourTests
{
	[Fact]
	public void FireFlickersItsParticlesAndLightAndItsAudioIsFullFromHalfAlpha()
	{
		Start("Splash");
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
		for (int k = 0; k < 4; k++)
		{
			Assert.Equal(bounds[k][0], seen.Min(v => v[k]), 4);
			Assert.Equal(bounds[k][1], seen.Max(v => v[k]), 4);
		}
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
		Assert.True(Vector3.Angle(sign.transform.forward, new Vector3(3, 0, -10)) < 0.1f);
		Assert.True(Vector3.Angle(sign.transform.up, Vector3.up) < 0.1f);
		cam.rotation = Quaternion.Euler(0, 180, 0);
		Run(0.1f);
		Assert.False(sign.GetComponent<Renderer>().enabled);
	}

	[Theory]
	[InlineData(1f, 1f, 2f, 4.2f)]
	[InlineData(0.5f, 0.9f, 1f, 3.8f)]
	public void SnowboardPushesForwardAndScalesEachLocalAxisByItsFrictionEachStep(float fx, float fz, float vx, float vz)
	{
		Start("Splash");
		Input.SetMousePosition(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
		GameObject board = B.Obj("Snowboard", null, null, typeof(Rigidbody));
		Rigidbody rb = board.GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.velocity = new Vector3(2, 0, 4);
		board.AddComponent<Snowboard>().Set("localFrict", new Vector3(fx, 1, fz)).Set("forwardForce", 10f);
		float t0 = Time.fixedTime;
		RunUntil(() => Time.fixedTime > t0, 1, "a fixed step");
		Assert.Equal(vx, rb.velocity.x, 4);
		Assert.Equal(vz, rb.velocity.z, 4);
	}

	[Fact]
	public void SnowboardSteersByTheCursorAndRollsAndPitchesWithTheCursorLocked()
	{
		Start("Splash");
		Input.SetMousePosition(new Vector3(UnityEngine.Screen.width / 2f + 120, UnityEngine.Screen.height / 2f));
		Transform board = B.Obj("Snowboard", null, null, typeof(Rigidbody)).transform;
		board.GetComponent<Rigidbody>().useGravity = false;
		board.gameObject.AddComponent<Snowboard>().Set("steerX", 0.6f);
		Run(Engine.FrameDelta);
		Assert.Equal(120 * Engine.FrameDelta * 0.4f, board.eulerAngles.y, 3);

		Input.SetKey(KeyCode.Mouse1, true);
		Run(Engine.FrameDelta);
		Quaternion before = board.rotation;
		Input.SetMousePosition(Input.mousePosition + new Vector3(50, 20));
		Run(Engine.FrameDelta);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Vector3 turn = (Quaternion.Inverse(before) * board.rotation).eulerAngles;
		Assert.Equal(360 - 5 * Engine.FrameDelta * 0.2f, turn.z, 3);
		Assert.Equal(360 - 2 * Engine.FrameDelta * 0.6f, turn.x, 3);
		Input.SetKey(KeyCode.Mouse1, false);
		Run(Engine.FrameDelta);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
	}

	[Fact]
	public void TweenFragmentReachesItsTargetAlongTheLineAndStays()
	{
		Start("Splash");
		Transform target = B.Obj("Target", null, new Vector3(10, 0, 0)).transform;
		TweenFragment frag = B.Obj("Fragment").AddComponent<TweenFragment>();
		frag.TargetPos = target;
		frag.LerpTime = 1;
		Run(0.3f);
		Vector3 p = frag.transform.position;
		Assert.True(p.x > 0 && p.x < 10 && p.y == 0 && p.z == 0, p.ToString());
		RunUntil(() => frag.transform.position == target.position, 5, "the target");
		Run(1);
		Assert.Equal(target.position, frag.transform.position);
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
		Assert.Equal(Quaternion.identity, emitter.transform.rotation);

		var log = new StringWriter();
		TextWriter stdout = System.Console.Out;
		System.Console.SetOut(log);
		try { B.Obj("Lonely").AddComponent<EmitterPositionController>(); Run(0.1f); }
		finally { System.Console.SetOut(stdout); }
		Assert.Contains("You should attach player object or camera parent object", log.ToString());
	}

	[Fact]
	public void QuickStartExplodesItsObjectOnStart()
	{
		Start("Splash");
		GameObject crate = B.Obj("Crate", null, new Vector3(0, 2, 0));
		crate.AddComponent<QuickStart>();
		Run(Engine.FrameDelta);
		Assert.False(crate.activeSelf);
		Assert.Equal(5, Engine.AllSceneObjects().Count(g => g.name == "Fragment"));
	}

	[Fact]
	public void TestTransDrawsItsDirectionScaledAndTurnedIntoTheWorld()
	{
		Start("Splash");
		GameObject vane = B.Obj("WindVane", null, new Vector3(1, 2, 3));
		vane.transform.localScale = new Vector3(2, 1, 1);
		vane.transform.rotation = Quaternion.Euler(0, 90, 0);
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
		Run(1.4f);
		Assert.NotNull(Find("AudioObj"));
		Run(0.2f);
		Assert.Null(Find("AudioObj"));
	}
}

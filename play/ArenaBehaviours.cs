using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The map's scene behaviours (fire, billboards...) and the options the HUD offers.</summary>
		static void ArenaBehaviours(Game game)
		{
			game.snd_music = B.Clip("Music", 120);
			game.snd_ambient = B.Clip("Ambient", 60);
			Game.fullscreenBtnEnabled = true;

			// a campfire by the red base: flickering flames with their crackle, and its light
			GameObject fire = B.Obj("Campfire", null, new Vector3(12, 0, -130));
			GameObject flames = B.Obj("Flames", fire.transform, Vector3.zero, typeof(ParticleSystem), typeof(AudioSource));
			flames.GetComponent<ParticleSystem>().startColor = new Color(1, 0.5f, 0.1f, 0.4f);
			AudioSource crackle = flames.GetComponent<AudioSource>();
			crackle.clip = B.Clip("FireCrackle", 4);
			crackle.loop = true;
			crackle.Play();
			flames.AddComponent<FireAudio>();
			ParticleHelper flame = flames.AddComponent<ParticleHelper>();
			flame.varyAlpha = flame.varyEmission = true;
			GameObject glow = B.Obj("FireLight", fire.transform, new Vector3(0, 1, 0), typeof(Light));
			ParticleHelper light = glow.AddComponent<ParticleHelper>();
			light.varyIntensity = light.varyRange = true;
			fire.AddComponent<Fire>().particles = new System.Collections.Generic.List<ParticleHelper> { flame, light };

			B.TextMesh("Billboard", null, new Vector3(0, 8, 40), "Zalritor Arena").gameObject.AddComponent<BillboardLaub>();
			GameObject embers = B.Obj("Embers", null, null, typeof(ParticleSystem));
			embers.AddComponent<EmitterPositionController>().PlayerOrCamera = Camera.main.transform;
			GameObject vane = B.Obj("WindVane", null, new Vector3(-12, 3, -130));
			vane.transform.localScale = new Vector3(2, 1, 1);
			vane.AddComponent<TestTrans>().localDir = new Vector3(1, 0, 1);

			// west of the red base, off the race track: a fragment tweening to its target, a crate
			// the exploder blows up at start, and in race mode a snowboard gliding on (its Update
			// frees the cursor every frame, which would take a soldier's locked aim; racers stay in their cars)
			if (ArenaPlayMode == PlayMode.Race)
			{
				GameObject board = B.Obj("Snowboard", null, new Vector3(-40, 0.1f, -140), typeof(MeshRenderer), typeof(Rigidbody));
				board.GetComponent<Rigidbody>().useGravity = false;
				board.AddComponent<Snowboard>().Set("localFrict", new Vector3(0.9f, 0.9f, 0.98f)).Set("forwardForce", 1f)
					.Set("steerX", 20f).Set("steerY", 0.05f).Set("steerZ", 30f);
			}
			TweenFragment fragment = B.Obj("TweenFragment", null, new Vector3(-60, 1, -120), typeof(MeshRenderer)).AddComponent<TweenFragment>();
			fragment.TargetPos = B.Obj("TweenTarget", null, new Vector3(-60, 1, -130)).transform;
			fragment.LerpTime = 10;
			B.Obj("Exploder", null, new Vector3(-50, 0, -150)).AddComponent<Exploder.ExploderObject>().Force = 10;
			GameObject crate = B.Box("Crate", null, new Vector3(-50, 1, -150), new Vector3(2, 2, 2));
			crate.AddComponent<MeshRenderer>();
			crate.AddComponent<QuickStart>();

			GameObject sponsor = B.Box("SponsorLink", null, new Vector3(0, 6, -100), new Vector3(4, 1, 0.2f));
			sponsor.AddComponent<MeshRenderer>();
			sponsor.AddComponent(Type.GetType("Zalritor.BtnSponsorLink, Zalritor")).Set("btnTexture", B.Tex("Sponsor"));

			Transform canvas = GameObject.Find("Canvas").transform;
			foreach (Button b in canvas.GetComponentsInChildren<Button>(true)) b.gameObject.AddComponent<ButtonHover>();
			GameObject options = B.Panel("OptionsPanel", canvas);
			VolumeSlider("sliderMusic", options.transform, () => game.musicVol, game.setMusicVol);
			VolumeSlider("sliderSfx", options.transform, () => game.sfxVol, game.setSfxVol);
		}

		static void VolumeSlider(string name, Transform parent, Func<float> gameValue, UnityEngine.Events.UnityAction<float> onChange)
		{
			Slider s = B.UI(name, parent).AddComponent<Slider>();
			s.value = 1;
			s.onValueChanged.AddListener(onChange);
			s.StartCoroutine(TakeGameValue(s, gameValue));
		}

		/// <summary>The slider starts at the game's volume, read from the prefs by the game's Awake (after the build).</summary>
		static System.Collections.IEnumerator TakeGameValue(Slider s, Func<float> gameValue)
		{
			yield return null;
			s.value = gameValue();
		}
	}
}

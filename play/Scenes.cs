using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	/// <summary>
	/// The build list, as the Unity editor holds it: 0 Splash, 1 Garage, 2 Arena. Each builder makes
	/// only the objects, components, inspector values and UI wiring that the scripts look up.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The game's web service (the stand-in in stubs/PhpServer), set into GameData's host.</summary>
		public static string Host = Environment.GetEnvironmentVariable("ZALRITOR_HOST") ?? "http://127.0.0.1:8093";

		/// <summary>Arena's modes, read by its builder (tests and play's argument may change them).</summary>
		public static PlayMode ArenaPlayMode = PlayMode.Arena;
		public static ArenaMode ArenaArenaMode = ArenaMode.CaptureTheFlag;
		public static bool ArenaSoccar = false;

		static bool registered;

		public static void Register()
		{
			if (!registered)
			{
				Prefabs.Build();
				registered = true;
			}
			Engine.RegisterScene("Splash", 0, Splash);
			Engine.RegisterScene("Garage", 1, Garage);
			Engine.RegisterScene("Arena", 2, Arena);
		}

		/// <summary>The Game object with its managers, and the main camera with its info texts.</summary>
		static Game Core(bool isPlayLevel)
		{
			GameObject cam = B.Obj("Main Camera", null, new Vector3(0, 10, -20), typeof(Camera), typeof(AudioSource));
			cam.tag = "MainCamera";
			B.TextMesh("infoTxt", cam.transform, new Vector3(0, 1, 5)).gameObject.SetActive(false);
			B.TextMesh("infoTxtBottom", cam.transform, new Vector3(0, -1, 5)).gameObject.SetActive(false);
			B.Obj("Gunventory-Client-List", cam.transform, new Vector3(0.3f, -0.3f, 0.6f));

			GameObject go = B.Obj("Game");
			GameData data = go.AddComponent<GameData>();
			Settings(data.settings);
			go.AddComponent<mgChat>();
			go.AddComponent<MainMenu>();
			Game game = go.AddComponent<Game>();
			game.isPlayLevel = isPlayLevel;
			game.cursorReticle = B.Tex("Cursor-Reticle");
			game.cursorHover = B.Tex("Cursor-Hover");
			game.sndHitBlasts = new[] { B.Clip("HitBlast") };
			game.sndHitBlastMix = new[] { B.Clip("HitBlastMix") };
			return game;
		}

		static void Settings(GameSettings s)
		{
			s.host = Host;
			s.isSoccarGame = ArenaSoccar;
			s.carPrefabs = Prefabs.Cars;
			s.reqLevelCars = Prefabs.ReqLevelCars;
			s.reqRankCars = Prefabs.ReqRankCars;
			s.soldierGuns = Prefabs.SoldierGuns;
			s.startBattleSnd = B.Clip("StartBattle");
		}
	}
}

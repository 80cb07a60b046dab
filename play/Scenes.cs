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

		// ---------------- Splash: login panel and lobby ----------------
		static void Splash()
		{
			Game game = Core(false);
			phpLogin login = game.gameObject.AddComponent<phpLogin>();
			CrazyAds ads = game.gameObject.AddComponent<CrazyAds>();

			GameObject canvas = B.UI("Canvas", null);
			GameObject panel = B.Panel("LoginPanel", canvas.transform);
			LoginPanel lp = panel.AddComponent<LoginPanel>();
			lp.txtInfo = B.Text("txtInfo", panel.transform);
			lp.inputLogin = B.Input("inputLogin", panel.transform);
			lp.inputPass = B.Input("inputPass", panel.transform);
			lp.inputNickname = B.Input("inputNickname", panel.transform);
			lp.lockFormsObj = B.Panel("lockFormsPanel", panel.transform, false);
			B.Button("btnLogin", panel.transform, () => login.startLogin(), "Login");
			B.Button("btnGuest", panel.transform, () => login.playAsGuest(), "Play as Guest");
			B.Button("btnNewAccount", panel.transform, () => lp.SetMode(LoginPanel.LoginPanelMode.NewAccount), "New Account");
			B.Button("btnHaveAccount", panel.transform, () => lp.SetMode(LoginPanel.LoginPanelMode.Login), "I have an account");

			SplashUI ui = canvas.AddComponent<SplashUI>();
			GameObject lobby = B.Panel("LobbyPanel", canvas.transform, false);
			B.Button("btnStart", lobby.transform, () => ads.loadChosenMap(), "Start");
			B.Button("btnGarage", lobby.transform, () => MainMenu.s.loadLevel("Garage"), "Garage");
			B.Button("btnLogout", lobby.transform, () => phpLogin.logout(), "Logout");
		}

		// ---------------- Garage: the cars at carpos, arrows, upgrades ----------------
		static void Garage()
		{
			Game game = Core(false);
			game.hasGarage = true;
			B.Obj("carpos", null, new Vector3(0, 0, 0));
			B.Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200)).layer = LayerMask.NameToLayer("Ground");

			GameObject canvas = B.UI("Canvas", null);
			GameObject garage = B.Panel("GaragePanel", canvas.transform);
			GarageUI gui = garage.AddComponent<GarageUI>();
			B.Button("btnExit", garage.transform, () => gui.exitToLobby(), "Back to Lobby");

			GameObject upgrades = B.Panel("UpgradesPanel", canvas.transform);
			gui.upgradesPanel = upgrades;
			UpgradesUI up = upgrades.AddComponent<UpgradesUI>();
			up.upgradeSnd = B.Clip("Upgrade");
			GameObject dots = B.UI("dots", upgrades.transform), costs = B.UI("costs", upgrades.transform), plusMinus = B.UI("plusMinus", upgrades.transform);
			string[] stats = { "Speed", "GunDamage", "GunRecharge", "Shield", "ShieldRecharge", "Turbo", "TurboRecharge" };
			foreach (string stat in stats)
			{
				B.UI("dots" + stat, dots.transform).AddComponent<Image>();
				B.Text("cost" + stat, costs.transform);
				GameObject row = B.UI("row" + stat, plusMinus.transform);
				UpgradeButton("minus" + stat, row.transform);
				UpgradeButton("plus" + stat, row.transform);
			}
			Sprite[] dotImgs = new Sprite[Game.maxUpgradeLevelPerStat + 1];
			for (int i = 0; i < dotImgs.Length; i++) dotImgs[i] = B.Sprite("dots" + i);
			up.Set("totalBucks", B.Text("totalBucks", upgrades.transform)).Set("dotsImgs", dotImgs)
				.Set("plusMinusPanel", plusMinus).Set("costsPanel", costs).Set("dotsPanel", dots);

			foreach (int dir in new[] { -1, 1 })
			{
				GameObject arrow = B.Box(dir < 0 ? "ArrowLeft" : "ArrowRight", null, new Vector3(dir * 6, 1, 0), Vector3.one);
				arrow.AddComponent<MeshRenderer>();
				Component a = arrow.AddComponent(Type.GetType("Zalritor.btn_garage_Arrow2, Zalritor"));
				a.Set("arrowDir", dir).Set("clickSnd", B.Clip("Click")).Set("btnTexture", B.Tex("Arrow")).Set("btnTextureOV", B.Tex("ArrowOver"));
			}
		}

		static void UpgradeButton(string name, Transform parent)
		{
			GameObject g = B.UI(name, parent);
			g.AddComponent<Image>();
			g.AddComponent<UpgradeBtn>();
			B.Text(name + "-Text", g.transform, name.StartsWith("plus") ? "+" : "-");
		}

		// ---------------- Arena: a capture-the-flag map ----------------
		static void Arena()
		{
			Game game = Core(true);
			game.assignPlayMode = ArenaPlayMode;
			game.assignArenaMode = ArenaArenaMode;
			game.playerResetEnabled = true;
			GameObject go = game.gameObject;
			go.AddComponent<PhotonView>().viewID = 1;
			GameManager gm = go.AddComponent<GameManager>();
			gm.playerPrefab = Prefabs.Player;
			go.AddComponent<BotManager>();
			go.AddComponent<DebriManager>();
			go.AddComponent<CarManager>();
			go.AddComponent<GameAudio>();
			ArenaMap(game);
			Hud();
		}

		/// <summary>The ground, spawn points, the two bases with their triggers and fireworks, the flags.</summary>
		static void ArenaMap(Game game)
		{
			B.Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(1000, 1, 1000)).layer = LayerMask.NameToLayer("Ground");
			foreach (string team in new[] { "red", "blue" })
			{
				float z = team == "red" ? -150 : 150;
				GameObject spawn = B.Obj("spawnPos_" + team, null, new Vector3(0, 1, z + (team == "red" ? 20 : -20)));
				spawn.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -z));
				GameObject bas = B.Obj("BaseTeam-" + team, null, new Vector3(0, 0, z));
				B.Box("baseTrig-" + team, bas.transform, new Vector3(0, 2, 0), new Vector3(20, 6, 20), true);
				B.Obj("Fireworks", bas.transform, new Vector3(0, 5, 0), typeof(FinishBox));
				GameObject flag = B.Box("flag-" + team, null, new Vector3(0, 2, z), new Vector3(2, 4, 2), true);
				flag.AddComponent<MeshRenderer>();
				flag.AddComponent<Flag>().teamNameTxt = team;
			}
		}

		/// <summary>The game canvas: counters, clock, info texts, choose-team panel, team lists, results screen.</summary>
		static void Hud()
		{
			GameObject canvas = B.UI("Canvas", null);
			GameObject instructions = B.Panel("InstructionsPanel", canvas.transform, false);
			instructions.AddComponent<InstructionsPanel>();
			B.Text("txtInstructions", instructions.transform, "W/S drive, A/D steer, Shift turbo, Space jump, E enter or leave a vehicle, 1-9 guns, G grenade");

			GameObject redTeam = B.Panel("PanelRedTeam", canvas.transform), blueTeam = B.Panel("PanelBlueTeam", canvas.transform);
			for (int i = 0; i < 6; i++) { B.Text("red" + i, redTeam.transform); B.Text("blue" + i, blueTeam.transform); }
			Infotags tags = canvas.AddComponent<Infotags>();
			tags.panelRedTeam = redTeam.transform;
			tags.panelBlueTeam = blueTeam.transform;

			CanvasGame cg = canvas.AddComponent<CanvasGame>();
			cg.panelBlackCover = B.Panel("PanelBlackCover", canvas.transform, false);
			cg.centeredReticle = B.UI("centeredReticle", canvas.transform);
			cg.centeredReticle.AddComponent<Image>();
			cg.panelMoreGames = B.Panel("PanelMoreGames", canvas.transform, false);
			cg.panelTeamInfo = B.Panel("PanelTeamInfo", canvas.transform, false);
			cg.bFullscreen = B.Button("bFullscreen", canvas.transform, null, "Full Screen");
			cg.flagIconRedPrefab = Prefabs.FlagIconRed;
			cg.flagIconBluePrefab = Prefabs.FlagIconBlue;
			cg.ammoTxt = B.Text("ammoTxt", canvas.transform);
			cg.txtFlagsRed = B.Text("txtFlagsRed", cg.panelTeamInfo.transform, "0");
			cg.txtFlagsBlue = B.Text("txtFlagsBlue", cg.panelTeamInfo.transform, "0");
			cg.txtKillsRed = B.Text("txtKillsRed", cg.panelTeamInfo.transform, "0");
			cg.txtKillsBlue = B.Text("txtKillsBlue", cg.panelTeamInfo.transform, "0");
			cg.txtGoalsRed = B.Text("txtGoalsRed", cg.panelTeamInfo.transform, "");
			cg.txtGoalsBlue = B.Text("txtGoalsBlue", cg.panelTeamInfo.transform, "");
			cg.txtClock = B.Text("txtClock", canvas.transform);
			cg.tVersion = B.Text("tVersion", canvas.transform);
			cg.tFPS = B.Text("tFPS", canvas.transform);
			cg.tInfoCenter = B.Text("tInfoCenter", canvas.transform);
			cg.chooseTeamPanel = B.Panel("ChooseTeamPanel", canvas.transform, false);
			B.Button("btnRed", cg.chooseTeamPanel.transform, () => cg.chooseTeam("red"), "Red Team");
			B.Button("btnBlue", cg.chooseTeamPanel.transform, () => cg.chooseTeam("blue"), "Blue Team");

			GameObject results = B.UI("ResultsScreen", canvas.transform);
			ResultsScreen rs = results.AddComponent<ResultsScreen>();
			rs.mainPanel = B.Panel("ResultsPanel", results.transform, false);
			rs.resultsMsgTxt = B.Text("resultsMsgTxt", rs.mainPanel.transform);
			rs.countdownTxt = B.Text("countdownTxt", rs.mainPanel.transform);
			rs.playerResultsParentTF = B.UI("playerResults", rs.mainPanel.transform).transform;
			rs.playerResultPrefab = Prefabs.PlayerResultRow;
		}
	}
}

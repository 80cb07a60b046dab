/*
 * Builds the Arena scene. Core makes the camera and the Game object, and Arena copies the chosen
 * modes onto the game, gives it a PhotonView with viewID 1 and a GameManager (GameManagerRace in
 * race mode), then adds the bot, debris, car and audio managers. It then calls the map, vehicle,
 * soldier-prop, HUD, behaviour and mode builders in that order. ArenaMap places each team's spawn,
 * base, trigger, fireworks and flag mirrored across z = 0. Hud makes the canvas and fills the
 * CanvasGame or CanvasDefend fields, the team lists and the results screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		// ---------------- Arena: a capture-the-flag map ----------------
		static void Arena()
		{
			Game game = Core(true);
			game.assignPlayMode = ArenaPlayMode;
			game.assignArenaMode = ArenaArenaMode;
			game.playerResetEnabled = true;
			GameObject go = game.gameObject;
			go.AddComponent<PhotonView>().viewID = 1;
			// The cast needs GameManagerRace to be a GameManager. Race mode's builder fetches this
			// same component back with GetComponent<GameManagerRace>, so the type picked here must
			// match ArenaPlayMode.
			GameManager gm = (GameManager)go.AddComponent(ArenaPlayMode == PlayMode.Race ? typeof(GameManagerRace) : typeof(GameManager));
			gm.playerPrefab = Prefabs.Player;
			// Race mode's builder reads this BotManager through GetComponent, so it has to be
			// added before ArenaModes runs.
			go.AddComponent<BotManager>();
			go.AddComponent<DebriManager>();
			go.AddComponent<CarManager>();
			go.AddComponent<GameAudio>();
			ArenaMap(game);
			ArenaVehicles(game);
			if (ArenaPlayMode != PlayMode.Race) ArenaSoldierProps(game);
			// Hud must come before ArenaBehaviours and ArenaModes, because both find the canvas by
			// the name "Canvas". In defend mode, ArenaModes also reads the CanvasDefend that Hud
			// adds.
			Hud();
			ArenaBehaviours(game);
			ArenaModes(game);
		}

		/// <summary>The ground, spawn points, the two bases with their triggers and fireworks, the flags.</summary>
		static void ArenaMap(Game game)
		{
			B.Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(1000, 1, 1000)).layer = LayerMask.NameToLayer("Ground");
			foreach (string team in new[] { "red", "blue" })
			{
				// Red's base sits at z -150 and its spawn 20 toward the middle, at -130. Blue's
				// base sits at 150 and its spawn at 130.
				float z = team == "red" ? -150 : 150;
				GameObject spawn = B.Obj("spawnPos_" + team, null, new Vector3(0, 1, z + (team == "red" ? 20 : -20)));
				// Facing (0, 0, -z) turns each spawn toward the centre: red at z -150 faces +z,
				// blue faces -z.
				spawn.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -z));
				GameObject bas = B.Obj("BaseTeam-" + team, null, new Vector3(0, 0, z));
				B.Box("baseTrig-" + team, bas.transform, new Vector3(0, 2, 0), new Vector3(20, 6, 20), true);
				// Each base's fireworks object carries a FinishBox, and its particle child starts
				// inactive.
				GameObject fireworks = B.Obj("Fireworks", bas.transform, new Vector3(0, 5, 0), typeof(FinishBox));
				B.Obj("FireworksFX", fireworks.transform, null, typeof(ParticleSystem)).SetActive(false);
				GameObject flag = B.Box("flag-" + team, null, new Vector3(0, 2, z), new Vector3(2, 4, 2), true);
				flag.AddComponent<MeshRenderer>();
				flag.AddComponent<Flag>().teamNameTxt = team;
				// The Flagtag type is looked up by name in the assembly that holds Flag, and its
				// icon field is filled through Set.
				flag.AddComponent(typeof(Flag).Assembly.GetType("Zalritor.Flagtag")).Set("icon", B.Tex("flag-" + team + "-icon"));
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
			// Each team panel gets six rows, red0..red5 and blue0..blue5.
			for (int i = 0; i < 6; i++) { B.Text("red" + i, redTeam.transform); B.Text("blue" + i, blueTeam.transform); }
			Infotags tags = canvas.AddComponent<Infotags>();
			tags.panelRedTeam = redTeam.transform;
			tags.panelBlueTeam = blueTeam.transform;

			// In defend mode CanvasDefend takes CanvasGame's place, and the cast requires it to be
			// a CanvasGame. Defend's builder later adds the bucks and kill texts to it.
			CanvasGame cg = (CanvasGame)canvas.AddComponent(ArenaPlayMode == PlayMode.Defend ? typeof(CanvasDefend) : typeof(CanvasGame));
			cg.panelBlackCover = B.Panel("PanelBlackCover", canvas.transform, false);
			cg.centeredReticle = B.UI("centeredReticle", canvas.transform);
			cg.centeredReticle.AddComponent<Image>();
			cg.panelMoreGames = B.Panel("PanelMoreGames", canvas.transform, false);
			cg.panelTeamInfo = B.Panel("PanelTeamInfo", canvas.transform, false);
			cg.bFullscreen = B.Button("bFullscreen", canvas.transform, null, "Full Screen");
			cg.flagIconRedPrefab = Prefabs.FlagIconRed;
			cg.flagIconBluePrefab = Prefabs.FlagIconBlue;
			cg.ammoTxt = B.Text("ammoTxt", canvas.transform);
			// Flag and kill counters start at "0", while the goal texts start empty.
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
			// The lambda reads GameManager.s when the button is clicked, not while the scene is
			// built.
			B.Button("btnLeave", canvas.transform, () => GameManager.s.LeaveRoom(), "Leave");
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

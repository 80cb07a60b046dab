using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>play's mode argument for Arena: soccer, race, defend or tdm (else capture the flag).</summary>
		public static void ArenaModeArg(string mode)
		{
			ArenaSoccar = mode == "soccer";
			ArenaPlayMode = mode == "race" ? PlayMode.Race : mode == "defend" ? PlayMode.Defend : PlayMode.Arena;
			ArenaArenaMode = ArenaSoccar || mode == "tdm" || ArenaPlayMode != PlayMode.Arena ? ArenaMode.TeamDeathMatch : ArenaMode.CaptureTheFlag;
		}

		/// <summary>The chat on the HUD, then the parts of Arena's other modes; the flags only in capture the flag.</summary>
		static void ArenaModes(Game game)
		{
			Transform canvas = GameObject.Find("Canvas").transform;
			mgChat chat = game.GetComponent<mgChat>();
			chat.txtLines = B.Text("txtChat", canvas);
			chat.input = B.Input("inputChat", canvas);
			chat.input.onEndEdit.AddListener(chat.send);

			if (ArenaArenaMode != ArenaMode.CaptureTheFlag)
				foreach (Flag flag in UnityEngine.Object.FindObjectsOfType<Flag>()) flag.gameObject.SetActive(false);
			if (ArenaSoccar) Soccer();
			if (ArenaPlayMode == PlayMode.Race) Race(game);
			if (ArenaPlayMode == PlayMode.Defend) Defend(game, canvas);
		}

		/// <summary>The ball in the middle, each team's goal before its base.</summary>
		static void Soccer()
		{
			GameObject ball = B.Sphere("SoccarBall", null, new Vector3(0, 2, 0), 2, true);
			ball.AddComponent<MeshRenderer>();
			Rigidbody rb = ball.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.drag = 0.5f;
			ball.AddComponent<SoccarBall>();
			B.Box("goal-red", null, new Vector3(0, 3, -110), new Vector3(30, 6, 4), true);
			B.Box("goal-blue", null, new Vector3(0, 3, 110), new Vector3(30, 6, 4), true);
		}

		/// <summary>
		/// A rectangular track run clockwise, its path points every 20 units from the finish line
		/// (x 0..100, z -100..100); the starting grid behind the line; a ResetCube on the infield.
		/// </summary>
		static void Race(Game game)
		{
			GameObject track = B.Obj("Paths");
			game.paths = track.AddComponent<Paths>();
			Vector3[] corners = { new Vector3(0, 1, -60), new Vector3(0, 1, 100), new Vector3(100, 1, 100), new Vector3(100, 1, -100), new Vector3(0, 1, -100) };
			for (int c = 0; c < corners.Length; c++)
			{
				Vector3 to = corners[(c + 1) % corners.Length];
				for (Vector3 p = corners[c]; p != to; p = Vector3.MoveTowards(p, to, 20))
				{
					Transform point = B.Obj("point" + game.paths.points.Count, track.transform, p).transform;
					point.rotation = Quaternion.LookRotation(to - p);
					game.paths.points.Add(point);
				}
			}
			GameObject finish = B.Box("FinishBox", null, new Vector3(0, 2, -60), new Vector3(30, 6, 2), true);
			game.finishBox = finish.AddComponent<FinishBox>();
			B.Box("ResetCube", null, new Vector3(50, 2, 0), new Vector3(40, 6, 140), true);

			GameManagerRace race = game.GetComponent<GameManagerRace>();
			race.numBotLookAheadPathPoints = 2;
			game.GetComponent<BotManager>().botCarNums = new[] { 1 };
			race.startPositions = B.Obj("startPositions").transform;
			for (int i = 0; i < 6; i++)
				B.Obj("start" + i, race.startPositions, new Vector3(i % 2 == 0 ? -4 : 4, 1, -70 - i / 2 * 10));
		}

		/// <summary>The defenders' spawn point; the canvas shows the bucks and the enemies killed.</summary>
		static void Defend(Game game, Transform canvas)
		{
			B.Obj("spawnPos_", null, new Vector3(0, 1, -100));
			CanvasDefend cd = canvas.GetComponent<CanvasDefend>();
			cd.txtBucks = B.Text("txtBucks", canvas);
			cd.txtEnemiesKilled = B.Text("txtEnemiesKilled", canvas);
			game.gameObject.AddComponent<GameManagerDefend>().canvas = cd;
		}
	}
}

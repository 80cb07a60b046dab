/*
 * Builds the Garage scene. Core(false) makes the camera and a Game object not marked as a play
 * level, then markers and ground are placed. A canvas gets a GaragePanel with GarageUI and an
 * UpgradesPanel with UpgradesUI, whose non-public fields are filled through Set. For each stat the
 * panel gets a dot image, a cost text and a minus/plus row, and two 3D arrow boxes with their
 * button components are added last.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		// ---------------- Garage: the cars at carpos, arrows, upgrades ----------------
		static void Garage()
		{
			Game game = Core(false);
			game.hasGarage = true;
			B.Obj("carpos", null, new Vector3(0, 0, 0));
			// The carpos4 marker sits 3 units above carpos.
			B.Obj("carpos4", null, new Vector3(0, 3, 0));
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
			// Each stat adds one child, in the same order, to dots, costs and plusMinus. Speed is
			// the first child of all three, TurboRecharge the seventh.
			foreach (string stat in stats)
			{
				B.UI("dots" + stat, dots.transform).AddComponent<Image>();
				B.Text("cost" + stat, costs.transform);
				GameObject row = B.UI("row" + stat, plusMinus.transform);
				UpgradeButton("minus" + stat, row.transform);
				UpgradeButton("plus" + stat, row.transform);
			}
			// There is one sprite per level from 0 through the maximum, hence the + 1.
			Sprite[] dotImgs = new Sprite[Game.maxUpgradeLevelPerStat + 1];
			for (int i = 0; i < dotImgs.Length; i++) dotImgs[i] = B.Sprite("dots" + i);
			up.Set("totalBucks", B.Text("totalBucks", upgrades.transform)).Set("dotsImgs", dotImgs)
				.Set("plusMinusPanel", plusMinus).Set("costsPanel", costs).Set("dotsPanel", dots);

			foreach (int dir in new[] { -1, 1 })
			{
				// A dir of -1 gives ArrowLeft at x -6, and 1 gives ArrowRight at x 6; the same dir
				// is stored in arrowDir.
				GameObject arrow = B.Box(dir < 0 ? "ArrowLeft" : "ArrowRight", null, new Vector3(dir * 6, 1, 0), Vector3.one);
				arrow.AddComponent<MeshRenderer>();
				// The arrow component's type is looked up by its assembly-qualified name, and its
				// fields are filled by Set.
				arrow.AddComponent(Type.GetType("Zalritor.btn_garage_Arrow2, Zalritor")).Set("arrowDir", dir).Set("clickSnd", B.Clip("Click")).Set("btnTexture", B.Tex("Arrow")).Set("btnTextureOV", B.Tex("ArrowOver"));
			}
		}

		static void UpgradeButton(string name, Transform parent)
		{
			GameObject g = B.UI(name, parent);
			g.AddComponent<Image>();
			g.AddComponent<UpgradeBtn>();
			// The label is "+" when the name starts with "plus", and "-" otherwise.
			B.Text(name + "-Text", g.transform, name.StartsWith("plus") ? "+" : "-");
		}
	}
}

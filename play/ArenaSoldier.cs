using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The map's props for soldiers: a tower with its ladder (not in race mode: a race map holds no soldier props).</summary>
		static void ArenaSoldierProps(Game game)
		{
			B.Box("Tower", null, new Vector3(20, 5, -120), new Vector3(6, 10, 6)).layer = LayerMask.NameToLayer("Ground");
			GameObject ladder = B.Box("Ladder", null, new Vector3(16.5f, 5, -120), new Vector3(1.2f, 11, 1.5f), true);
			ladder.AddComponent<Ladder>().pivotTF = B.Obj("Pivot", ladder.transform, new Vector3(0, -5, 0)).transform;
			B.Box("Base", ladder.transform, new Vector3(0, -4.5f, 0), new Vector3(1.2f, 1, 1.5f), true).AddComponent<TriggerEvent>();
			B.Box("Top", ladder.transform, new Vector3(0, 5.2f, 0), new Vector3(1.2f, 1, 1.5f), true).AddComponent<TriggerEvent>();
		}
	}
}

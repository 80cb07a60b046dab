using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Prefabs
	{
		/// <summary>The soldier prefab (car number 2) and its guns (SoldierGuns).</summary>
		static GameObject Soldier()
		{
			GameObject soldier = B.Obj("Soldier");
			soldier.AddComponent<Rigidbody>();
			return soldier;
		}
	}
}

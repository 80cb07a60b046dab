// Stand-in for the Terrax map-making asset (UniPlayer, Indicator, UniCraft, RoadEditor). A plain
// stand-in, not the maker's code: only the members the game calls, keeping their state.
using UnityEngine;

namespace Terrax
{
	/// <summary>Terrax's own player controller.</summary>
	public class UniPlayer : MonoBehaviour
	{
		public bool inCar;
		public void enterCar() { inCar = true; }
	}

	/// <summary>Base of the flight indicators.</summary>
	public class Indicator : MonoBehaviour { }

	/// <summary>Marks a map made with Terrax's map maker.</summary>
	public class UniCraft : MonoBehaviour { }

	public class RoadEditor : MonoBehaviour
	{
		/// <summary>True while the road editor is editing the map.</summary>
		public static bool isActive;

		static RoadEditor() { Engine.OnReset += () => isActive = false; }
	}
}

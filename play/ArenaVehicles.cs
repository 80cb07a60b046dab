using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The map's vehicles: a car to drive, the water, a boat, the carriers with their jets.</summary>
		static void ArenaVehicles(Game game)
		{
		}
	}
}

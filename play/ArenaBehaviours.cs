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
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.UI;
using Zalritor;

namespace Play
{
	public static partial class Scenes
	{
		/// <summary>The map's props for soldiers: ladders, the underwater tunnel.</summary>
		static void ArenaSoldierProps(Game game)
		{
		}
	}
}

// Stand-in for CodeStage Anti-Cheat Toolkit's SpeedHackDetector. A plain stand-in, not the maker's code:
// the detector only keeps whether it is running; nothing is measured.
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class SpeedHackDetector
	{
		/// <summary>The detector runs from the start until StopDetection.</summary>
		public static bool isRunning = true;

		static SpeedHackDetector() { Engine.OnReset += () => isRunning = true; }

		public static void StopDetection() => isRunning = false;
	}
}

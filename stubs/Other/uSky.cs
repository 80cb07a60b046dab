// Stand-in for the uSky sky asset's time manager (uSky.uSkyTimeManager). A plain stand-in, not the
// maker's code: it keeps the time of day it is given; nothing is drawn.
using UnityEngine;

namespace uSky
{
	public class uSkyTimeManager : MonoBehaviour
	{
		public static uSkyTimeManager s;

		/// <summary>The hour of the day, 0 to 24.</summary>
		public float Timeline = 12f;

		void Awake() { s = this; }

		public float getTime() => Timeline;

		/// <summary>Hours past 24 (or below 0) wrap round the day.</summary>
		public void setTime(float hour) { Timeline = Mathf.Repeat(hour, 24f); }
	}
}

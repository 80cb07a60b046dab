// Stand-in for the CrazyGames ad SDK (CrazySDK, CrazyAdType). A plain stand-in, not the maker's code:
// there is no ad network here, so every ad request is answered with the "AdError" message, sent to every
// active object in the scene.
using System.Linq;
using UnityEngine;

public enum CrazyAdType { midgame, rewarded }

public class CrazySDK
{
	static CrazySDK instance;
	CrazySDK() { }

	public static CrazySDK Instance => instance ?? (instance = new CrazySDK());

	public void RequestAd(CrazyAdType type)
	{
		foreach (GameObject g in Engine.AllSceneObjects().Where(o => o.activeInHierarchy))
			if (g != null) g.SendMessage("AdError", SendMessageOptions.DontRequireReceiver);
	}
}

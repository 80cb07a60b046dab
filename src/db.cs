using UnityEngine;

/// <summary>
/// Debug helpers: a printed line, and a line drawn between two points.
/// </summary>
public static class db
{
	public static void p(object msg)
	{
		Debug.Log(msg);
	}

	/// <summary>
	/// Draws the line from start to end this frame; id tells lines apart, txt labels it.
	/// </summary>
	public static void lineFollow(int id, Vector3 start, Vector3 end, float width, string txt = "", Color clr = default(Color))
	{
		if (clr == default(Color))
			clr = Color.white;
		Debug.DrawLine(start, end, clr);
	}
}

using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// What the screen shows: every active Text, InputField, TextMesh and OnGUI label by object name,
	/// the active panels, the lines drawn this frame and the cursor.
	/// </summary>
	public static class ScreenPrint
	{
		public static void Print(TextWriter o)
		{
			o.WriteLine("--- screen: " + Engine.activeScene + "  t=" + Time.time.ToString("F2") + "s ---");
			GameObject[] all = Engine.AllSceneObjects().Where(g => g.activeInHierarchy).ToArray();
			foreach (GameObject g in all)
			{
				InputField f = g.GetComponent<InputField>();
				if (f != null && f.enabled) o.WriteLine("input " + g.name + ": \"" + f.text + "\"");
				Text t = g.GetComponent<Text>();
				if (t != null && t.enabled && t.text.Length > 0 && !(g.transform.parent != null && g.transform.parent.GetComponent<InputField>() != null))
					o.WriteLine("text " + g.name + ": \"" + Flat(t.text) + "\"");
				Image im = g.GetComponent<Image>();
				if (im != null && im.enabled && im.sprite != null) o.WriteLine("image " + g.name + ": " + im.sprite.name);
				TextMesh m = g.GetComponent<TextMesh>();
				Renderer r = g.GetComponent<Renderer>();
				if (m != null && m.text.Length > 0 && (r == null || r.enabled)) o.WriteLine("textmesh " + g.name + ": \"" + Flat(m.text) + "\"");
			}
			foreach (var d in GUI.drawn) o.WriteLine("gui: \"" + Flat(d.text) + "\" at " + d.rect.x.ToString("F0") + "," + d.rect.y.ToString("F0"));
			string panels = string.Join(", ", all.Where(g => g.name.ToLower().Contains("panel") && g.GetComponent<RectTransform>() != null).Select(g => g.name));
			o.WriteLine("panels: " + panels);
			foreach (var l in Debug.lines) o.WriteLine("line: " + l.start + " -> " + l.end);
			o.WriteLine("cursor: " + (Cursor.visible ? "visible" : "hidden") + ", lock " + Cursor.lockState + ", " + (Cursor.current != null ? Cursor.current.name : "system"));
		}

		static string Flat(string s) => s.Replace("\n", "\\n");
	}
}

/*
 * Writes a plain-text snapshot of what the active scene shows to the given writer: a header with
 * the scene name and time, then one line per visible element on each active object, then the drawn
 * labels, the panel names, the lines, the display and the cursor. Each item reads its state
 * straight from the components at call time, so the output reflects the current frame only.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// What the screen shows: every active Text, InputField, TextMesh, OnGUI label, slider, particle
	/// system, light and playing sound by object name, the active panels, the lines drawn this frame,
	/// the display, the listener's volume and the cursor.
	/// </summary>
	public static class ScreenPrint
	{
		public static void Print(TextWriter o)
		{
			o.WriteLine("--- screen: " + Engine.activeScene + "  t=" + Time.time.ToString("F2") + "s ---");
			// Only objects active in the hierarchy are kept, and the same array also feeds the
			// panel list below, so both sections share this filter.
			GameObject[] all = Engine.AllSceneObjects().Where(g => g.activeInHierarchy).ToArray();
			foreach (GameObject g in all)
			{
				InputField f = g.GetComponent<InputField>();
				if (f != null && f.enabled) o.WriteLine("input " + g.name + ": \"" + f.text + "\"");
				Text t = g.GetComponent<Text>();
				// Empty Text is skipped, and so is a Text whose parent holds an InputField,
				// because that field's content is already printed on its own "input" line.
				if (t != null && t.enabled && t.text.Length > 0 && !(g.transform.parent != null && g.transform.parent.GetComponent<InputField>() != null))
					o.WriteLine("text " + g.name + ": \"" + Flat(t.text) + "\"");
				Image im = g.GetComponent<Image>();
				if (im != null && im.enabled && im.sprite != null) o.WriteLine("image " + g.name + ": " + im.sprite.name);
				TextMesh m = g.GetComponent<TextMesh>();
				Renderer r = g.GetComponent<Renderer>();
				// A TextMesh with no Renderer still counts as shown; with a Renderer, it is listed
				// only while that renderer is enabled.
				if (m != null && m.text.Length > 0 && (r == null || r.enabled)) o.WriteLine("textmesh " + g.name + ": \"" + Flat(m.text) + "\"");
				Slider sl = g.GetComponent<Slider>();
				if (sl != null) o.WriteLine("slider " + g.name + ": " + sl.value.ToString("0.00"));
				ParticleSystem ps = g.GetComponent<ParticleSystem>();
				if (ps != null) o.WriteLine("particles " + g.name + " at " + g.transform.position + ": alpha " + ps.startColor.a.ToString("0.00") + ", rate " + ps.emissionRate.ToString("0.0"));
				Light lt = g.GetComponent<Light>();
				if (lt != null && lt.enabled) o.WriteLine("light " + g.name + ": intensity " + lt.intensity.ToString("0.00") + ", range " + lt.range.ToString("0.00"));
				// An object may carry several AudioSources, and each one that is enabled and
				// playing gets its own line.
				foreach (AudioSource a in g.GetComponents<AudioSource>().Where(a => a.enabled && a.isPlaying))
					o.WriteLine("audio " + g.name + ": " + a.clip.name + " " + a.volume.ToString("0.00"));
			}
			foreach (var d in GUI.drawn) o.WriteLine("gui: \"" + Flat(d.text) + "\" at " + d.rect.x.ToString("F0") + "," + d.rect.y.ToString("F0"));
			// Matches names containing "panel" in any case, so both "LoginPanel" and
			// "lockFormsPanel" qualify if they have a RectTransform; with no match the line reads
			// "panels: " alone.
			string panels = string.Join(", ", all.Where(g => g.name.ToLower().Contains("panel") && g.GetComponent<RectTransform>() != null).Select(g => g.name));
			o.WriteLine("panels: " + panels);
			foreach (var l in Debug.lines) o.WriteLine("line: " + l.start + " -> " + l.end);
			o.WriteLine("display: " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed") + ", audio listener " + AudioListener.volume.ToString("0.00"));
			o.WriteLine("cursor: " + (Cursor.visible ? "visible" : "hidden") + ", lock " + Cursor.lockState + ", " + (Cursor.current != null ? Cursor.current.name : "system"));
		}

		/// <summary>
		/// Keeps each item on one output line by turning every newline into the two characters
		/// backslash and n, so "a\nb" prints as a\nb; carriage returns are left as they are.
		/// </summary>
		static string Flat(string s) => s.Replace("\n", "\\n");
	}
}

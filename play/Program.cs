using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// The start: does the Unity player's part. Loads the scene named by the argument (default
	/// Splash), runs frames at 60 a second with the fixed step of 0.02 s, and reads commands from
	/// stdin, one a line.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "Splash";
			if (args.Length > 1) Scenes.ArenaModeArg(args[1]);
			PlayerPrefs.UseFile(Path.Combine(Environment.CurrentDirectory, "zalritor.prefs"));
			Scenes.Register();
			Engine.LoadScene(scene);
			Engine.Frame();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit") break;
				try { Run(line, Console.Out); }
				catch (Exception e) { Console.WriteLine("? " + e.Message); }
			}
			return 0;
		}

		/// <summary>
		/// wait S | hold KEY[+KEY...] S | press KEY | mouse X Y [KEY[+KEY...]] | scroll D | type OBJECT TEXT | slide OBJECT V | click OBJECT | hover OBJECT | where OBJECT | screen
		/// </summary>
		public static void Run(string line, TextWriter output)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return;
			switch (w[0])
			{
				case "wait":
					Engine.Run(F(w[1]));
					break;
				case "hold":
					{
						KeyCode[] keys = Keys(w.Skip(1).Take(w.Length - 2));
						foreach (KeyCode k in keys) Input.SetKey(k, true);
						Engine.Run(F(w[w.Length - 1]));
						foreach (KeyCode k in keys) Input.SetKey(k, false);
						Engine.Frame();
						break;
					}
				case "press":
					{
						KeyCode k = Input.ToKeyCode(string.Join(" ", w.Skip(1)));
						Input.SetKey(k, true);
						Engine.Frame();
						Input.SetKey(k, false);
						Engine.Frame();
						break;
					}
				case "mouse":
					{
						KeyCode[] keys = w.Length > 3 ? Keys(w.Skip(3)) : new KeyCode[0];
						foreach (KeyCode k in keys) Input.SetKey(k, true);
						Input.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0));
						Engine.Frame();
						foreach (KeyCode k in keys) Input.SetKey(k, false);
						break;
					}
				case "scroll":
					Input.SetScroll(F(w[1]));
					Engine.Frame();
					break;
				case "type":
					{
						InputField f = Find(w[1]).GetComponent<InputField>() ?? throw new ArgumentException(w[1] + " is not an InputField");
						f.isFocused = true;
						f.text = string.Join(" ", w.Skip(2));
						Engine.Frame();
						f.isFocused = false;
						f.onEndEdit.Invoke(f.text);
						Engine.Frame();
						break;
					}
				case "slide":
					(Find(w[1]).GetComponent<Slider>() ?? throw new ArgumentException(w[1] + " is not a Slider")).value = F(w[2]);
					Engine.Frame();
					break;
				case "click":
					Click(Find(string.Join(" ", w.Skip(1))));
					Engine.Frame();
					break;
				case "hover":
					Hover(Find(string.Join(" ", w.Skip(1))));
					Engine.Frame();
					break;
				case "where":
					{
						string name = string.Join(" ", w.Skip(1));
						GameObject g = Engine.AllSceneObjects().Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault()
							?? throw new ArgumentException("no object named " + name);
						output.WriteLine(name + " at " + V(g.transform.position) + " rot " + V(g.transform.eulerAngles) + (g.activeInHierarchy ? " active" : " inactive"));
						break;
					}
				case "screen":
					ScreenPrint.Print(output);
					break;
				default:
					throw new ArgumentException("unknown command: " + w[0]);
			}
		}

		static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		/// <summary>Key names joined by '+', e.g. "w+left shift".</summary>
		static KeyCode[] Keys(System.Collections.Generic.IEnumerable<string> words) => string.Join(" ", words).Split('+').Select(Input.ToKeyCode).ToArray();

		static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z);

		static GameObject Find(string name) =>
			Engine.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy)
			?? throw new ArgumentException("no active object named " + name);

		/// <summary>A Button's onClick (and the object's other click handlers), or else OnMouseDown/OnMouseUp as on a 3D object.</summary>
		public static void Click(GameObject g)
		{
			var handlers = g.GetComponents<IPointerClickHandler>();
			if (handlers.Length > 0)
			{
				foreach (IPointerClickHandler h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
				return;
			}
			g.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			g.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
		}

		static GameObject hovered;

		/// <summary>The pointer moves onto g: the object it was on gets OnPointerExit and OnMouseExit, g gets OnPointerEnter and OnMouseEnter.</summary>
		static void Hover(GameObject g)
		{
			var e = new PointerEventData(EventSystem.current);
			if (hovered != null)
			{
				foreach (IPointerExitHandler h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(e);
				hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
			}
			hovered = g;
			foreach (IPointerEnterHandler h in g.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(e);
			g.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
		}
	}
}

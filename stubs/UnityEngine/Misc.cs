// Stand-in for Unity's Input, Cursor, Screen, Application, PlayerPrefs, Debug, LayerMask, Resources,
// GUI and scene management (not Unity's own code). Input is set by the host (play/, tests); GUI.Label
// and DrawTexture record what OnGUI drew this frame; PlayerPrefs live in memory, or in a file the
// host names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only a subset of Unity's key codes is defined here.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static Vector3 mousePos, mouseDelta;
		static float scroll;

		static Input() { Engine.OnReset += () => { held.Clear(); down.Clear(); up.Clear(); mousePos = mouseDelta = Vector3.zero; scroll = 0; }; }

		// ---- host side ----
		public static void SetKey(KeyCode k, bool pressed)
		{
			if (pressed && held.Add(k)) down.Add(k);
			if (!pressed && held.Remove(k)) up.Add(k);
		}
		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
		/// <summary>Moves the cursor; the move shows this frame on the Mouse X and Mouse Y axes.</summary>
		public static void SetMousePosition(Vector3 p) { mouseDelta += p - mousePos; mousePos = p; }
		public static void SetScroll(float d) => scroll = d;
		internal static void EndFrame() { down.Clear(); up.Clear(); mouseDelta = Vector3.zero; scroll = 0; }
		internal static IEnumerable<Event> GuiEvents() => down.Where(k => k < KeyCode.Mouse0).Select(k => new Event { type = EventType.KeyDown, keyCode = k }).ToArray();

		public static KeyCode ToKeyCode(string name)
		{
			name = name.Trim().ToLowerInvariant();
			if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return KeyCode.A + (name[0] - 'a');
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
			switch (name)
			{
				case "space": return KeyCode.Space;
				case "return": case "enter": return KeyCode.Return;
				case "escape": case "esc": return KeyCode.Escape;
				case "tab": return KeyCode.Tab;
				case "left shift": case "shift": case "leftshift": return KeyCode.LeftShift;
				case "right shift": case "rightshift": return KeyCode.RightShift;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
			}
			// a number is no key's name (Enum.TryParse would take "10" as the value 10)
			return !char.IsDigit(name[0]) && Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ---- game side ----
		public static bool GetKey(KeyCode k) => held.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => up.Contains(k);
		public static bool GetKey(string name) => GetKey(ToKeyCode(name));
		public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
		public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));
		public static bool GetMouseButton(int b) => held.Contains(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonDown(int b) => down.Contains(KeyCode.Mouse0 + b);
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => down.Count > 0;
		public static Vector3 mousePosition => mousePos;

		/// <summary>Horizontal and Vertical follow A/D, W/S and the arrows; the mouse axes its moves.</summary>
		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
				case "Mouse ScrollWheel": return scroll;
			}
			throw new ArgumentException("Input Axis " + axis + " is not setup.");
		}
		/// <summary>
		/// Returns the raw value, without the smoothing Unity's GetAxis applies to keyboard axes,
		/// so the value jumps straight between -1, 0 and 1.
		/// </summary>
		public static float GetAxis(string axis) => GetAxisRaw(axis);
		static float Pair(KeyCode p1, KeyCode p2, KeyCode n1, KeyCode n2) =>
			(GetKey(p1) || GetKey(p2) ? 1f : 0f) - (GetKey(n1) || GetKey(n2) ? 1f : 0f);
	}

	public enum CursorLockMode { None, Locked, Confined }
	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
		/// <summary>The texture last set; null is the system cursor.</summary>
		public static Texture2D current { get; private set; }
		/// <summary>
		/// Hotspot and mode are ignored and nothing is drawn; the texture is only recorded in
		/// current.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
		static Cursor() { Engine.OnReset += () => { lockState = CursorLockMode.None; visible = true; current = null; }; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
		public static bool fullScreen;
		/// <summary>
		/// A fixed list of six resolutions, all at 60 Hz, where Unity lists the resolutions the
		/// display supports.
		/// </summary>
		public static Resolution[] resolutions = new[] { R(1024, 768), R(1280, 720), R(1280, 1024), R(1366, 768), R(1600, 900), R(1920, 1080) };
		static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		static Screen() { Engine.OnReset += () => { width = 1920; height = 1080; fullScreen = false; }; }
	}


	public static class Application
	{
		/// <summary>
		/// These are fixed values here, where Unity reports whether the code runs in the editor and
		/// in play mode.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate = -1;
		public static int loadedLevel => Engine.activeSceneIndex;
		public static string loadedLevelName => Engine.activeScene;
		/// <summary>
		/// A fixed string, where Unity returns the project's version setting.
		/// </summary>
		public static string version => "1.0";
		/// <summary>There is no browser here: the URL is printed.</summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
		/// <summary>
		/// Only prints; unlike Unity's player, the process keeps running.
		/// </summary>
		public static void Quit() => Console.WriteLine("Application.Quit");
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// <summary>Keeps the prefs in this file (loaded now, saved on each change); null keeps them in memory.</summary>
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length < 3) continue;
				string key = Uri.UnescapeDataString(p[1]), val = Uri.UnescapeDataString(p[2]);
				values[key] = p[0] == "i" ? int.Parse(val) : p[0] == "f" ? float.Parse(val, System.Globalization.CultureInfo.InvariantCulture) : (object)val;
			}
		}
		public static void Save()
		{
			if (file == null) return;
			File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
				Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}
		/// <summary>
		/// Every set rewrites the file at once, whereas Unity writes prefs to disk on Save or when
		/// the application quits.
		/// </summary>
		static void Set(string key, object v) { values[key] = v; Save(); }
		public static void SetInt(string key, int v) => Set(key, v);
		public static void SetFloat(string key, float v) => Set(key, v);
		public static void SetString(string key, string v) => Set(key, v ?? "");
		public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out object v) && v is int i ? i : def;
		public static float GetFloat(string key, float def = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : def;
		public static string GetString(string key, string def = "") => values.TryGetValue(key, out object v) && v is string s ? s : def;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// The context is ignored; Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		/// <summary>The lines drawn this frame, for the host to show.</summary>
		public static readonly List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();
		/// <summary>
		/// Duration is ignored: the line is recorded once, where Unity keeps it on screen for
		/// duration seconds.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) => lines.Add((start, end, color));
	}

	public struct LayerMask
	{
		/// <summary>
		/// A fixed layer table, where Unity reads the project's layer settings.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "Player", "ForceField-on", "Enemy", "Projectile" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		/// <summary>-1 for a name not in the project's layer list.</summary>
		public static int NameToLayer(string n) => string.IsNullOrEmpty(n) ? -1 : Array.IndexOf(names, n);
		public static int GetMask(params string[] layers) => layers.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>Host side: makes an asset loadable by its path.</summary>
		public static void Register(string path, Object asset) => assets[path] = asset;
		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path) as T;
		public static Object Load(string path, Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
	}

	// ---------------- immediate-mode GUI ----------------
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, keyDown = 4, KeyUp = 5, keyUp = 5, Repaint = 7, Layout = 8, Used = 12 }
	public class Event
	{
		public static Event current { get; internal set; } = new Event { type = EventType.Layout };
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public void Use() => type = EventType.Used;
	}
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public GUIStyle() { }
		/// <summary>
		/// Only name, text color, font size and alignment are copied, and the background is not;
		/// Unity's copy constructor copies the whole style.
		/// </summary>
		public GUIStyle(GUIStyle other) { name = other.name; normal = new GUIStyleState { textColor = other.normal.textColor }; fontSize = other.fontSize; alignment = other.alignment; }
	}
	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		public GUIStyle label = new GUIStyle { name = "label" }, box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" };
		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle s)) styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
	}
	public static class GUI
	{
		static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
		static GUISkin current;
		public static GUISkin skin { get => current ?? defaultSkin; set => current = value; }
		public static Color color = Color.white;
		public static int depth;
		internal static bool repainting;
		/// <summary>What OnGUI drew in the last repaint pass: the rectangle and the text (or texture name).</summary>
		public static readonly List<(Rect rect, string text)> drawn = new List<(Rect, string)>();
		internal static void BeginFrame() { drawn.Clear(); current = null; }
		public static void Label(Rect r, string text) { if (repainting) drawn.Add((r, text)); }
		/// <summary>
		/// The style is ignored.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) => Label(r, text);
		public static void Label(Rect r, Texture t) { if (repainting) drawn.Add((r, "[" + (t != null ? t.name : "null") + "]")); }
		public static void Box(Rect r, string text) => Label(r, text);
		public static void DrawTexture(Rect r, Texture t) { if (repainting) drawn.Add((r, "[" + (t != null ? t.name : "null") + "]")); }
		/// <summary>
		/// Always returns false, so a click never registers here; in Unity, Button returns true on
		/// the frame it is clicked.
		/// </summary>
		public static bool Button(Rect r, string text) { Label(r, text); return false; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}
	public static class SceneManager
	{
		/// <summary>The scene loads at the end of this frame: its objects go, then the scene's builder runs.</summary>
		public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
		public static void LoadScene(int buildIndex) => Engine.RequestScene(Engine.SceneNameAt(buildIndex));
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene, buildIndex = Engine.activeSceneIndex };
	}
}

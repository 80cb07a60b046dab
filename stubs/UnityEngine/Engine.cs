// Stand-in for the Unity player loop (not Unity's own code): the scene's objects, Awake/OnEnable/Start,
// FixedUpdate in 0.02 s steps with the physics step, Update, Invoke, coroutines, LateUpdate, OnGUI and
// end-of-frame Destroy; scenes made by builders the host registers. The host (play/, tests) drives it
// through Engine.LoadScene, Engine.Frame and Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Frame advances a fixed 1/60 s clock and runs as many 0.02 s fixed steps as the accumulator
	/// holds. For example, the first frame holds 0.0167 and runs none, and the second holds 0.0333
	/// and runs one, leaving 0.0133. Update, Invoke, coroutine, LateUpdate and OnGUI passes follow,
	/// then end-of-frame destroys and any requested scene load. A behaviour joins the update list
	/// only when Awaken runs, and its Start waits for the next RunStarts pass.
	/// </summary>
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// progress here is only 0 or 1, while Unity also reports values in between as an operation
	/// loads.
	/// </summary>
	public class AsyncOperation : YieldInstruction { public virtual bool isDone { get; internal set; } public float progress => isDone ? 1f : 0f; }

	public static class Time
	{
		internal static float frameTime, fixedTimeNow;
		internal static bool inFixed;
		public static float time => inFixed ? fixedTimeNow : frameTime;
		public static float fixedTime => fixedTimeNow;
		/// <summary>
		/// Outside FixedUpdate, deltaTime is always FrameDelta here, where Unity's value varies
		/// from frame to frame.
		/// </summary>
		public static float deltaTime => inFixed ? fixedDeltaTime : Engine.FrameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// realtimeSinceStartup follows the simulated frame clock here, unlike Unity, whose value
		/// is wall-clock time and keeps running between frames.
		/// </summary>
		public static float realtimeSinceStartup => frameTime;
	}

	public static class Engine
	{
		public const float FrameDelta = 1f / 60f;
		internal static int frame;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float due)> toDestroy = new List<(Object, float)>();
		static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
		static List<MonoBehaviour> pendingAwake;
		static string pendingScene;
		static int assetDepth;
		static float fixedAccumulator;

		/// <summary>Exceptions thrown by the game's scripts; each is printed and the frame goes on.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		/// <summary>Called at the start of each frame (network callbacks, finished web requests).</summary>
		public static event Action FrameStart;
		/// <summary>Called by Reset, so other stand-ins clear their state.</summary>
		public static event Action OnReset;

		public static string activeScene { get; private set; } = "";
		public static int activeSceneIndex { get; private set; } = -1;

		class InvokeEntry { public MonoBehaviour mb; public string name; public float due, rate; }

		// ---------------- host API ----------------
		public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);
		public static string SceneNameAt(int index) => scenes.FirstOrDefault(s => s.Value.index == index).Key;

		/// <summary>GameObjects created inside the block are assets (prefabs): never updated or found, only instantiated.</summary>
		public static IDisposable Assets() { assetDepth++; return new Scope(() => assetDepth--); }
		class Scope : IDisposable { readonly Action end; public Scope(Action end) { this.end = end; } public void Dispose() => end(); }

		public static void Reset()
		{
			foreach (GameObject g in objects.Where(o => !o.isAsset).ToArray()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.RemoveAll(o => !o.isAsset); behaviours.Clear(); running.Clear(); invokes.Clear(); toDestroy.Clear();
			exceptions.Clear();
			pendingScene = null; pendingAwake = null; assetDepth = 0; fixedAccumulator = 0;
			frame = 0; Time.frameTime = 0; Time.fixedTimeNow = 0;
			activeScene = ""; activeSceneIndex = -1;
			OnReset?.Invoke();
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var scene)) throw new ArgumentException("Scene '" + name + "' is not in the build list");
			foreach (GameObject g in objects.Where(o => o.transform.parent == null && o.InScene).ToArray()) DestroyNow(g);
			toDestroy.RemoveAll(d => Object.IsNull(d.obj));
			activeScene = name;
			activeSceneIndex = scene.index;
			pendingAwake = new List<MonoBehaviour>();
			try { scene.build(); }
			finally
			{
				List<MonoBehaviour> awake = pendingAwake;
				pendingAwake = null;
				foreach (MonoBehaviour mb in awake)
					if (!mb.destroyed && !mb.awoken && mb.go.InScene && mb.go.activeInHierarchy) Awaken(mb);
			}
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameDelta));
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame()
		{
			frame++;
			Time.frameTime += FrameDelta;
			Debug.lines.Clear();
			FrameStart?.Invoke();

			fixedAccumulator += FrameDelta;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTimeNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				try
				{
					RunStarts();
					ForEachLive("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
					ResumeCoroutines(co => co.waitFor is WaitForFixedUpdate);
				}
				finally { Time.inFixed = false; }
			}

			RunStarts();
			ForEachLive("Update");
			RunInvokes();
			ResumeCoroutines(co => Ready(co));
			ForEachLive("LateUpdate");
			GUI.BeginFrame();
			foreach (Event e in Input.GuiEvents())
			{
				Event.current = e;
				ForEachLive("OnGUI");
			}
			Event.current = new Event { type = EventType.Repaint };
			GUI.repainting = true;
			ForEachLive("OnGUI");
			GUI.repainting = false;
			ResumeCoroutines(co => co.waitFor is WaitForEndOfFrame);
			EndOfFrame();
			Input.EndFrame();
		}

		// ---------------- registry ----------------
		internal static void RegisterObject(GameObject g)
		{
			if (assetDepth > 0) g.isAsset = true;
			objects.Add(g);
		}
		internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.InScene);
		internal static IEnumerable<Component> SceneComponents(Type type, bool includeInactive) =>
			objects.Where(g => g.InScene && (includeInactive || g.activeInHierarchy))
				.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		public static IEnumerable<GameObject> AllSceneObjects() => SceneObjects().ToArray();

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb && mb.go.InScene && mb.go.activeInHierarchy)
			{
				if (pendingAwake != null) pendingAwake.Add(mb);
				else Awaken(mb);
			}
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.awoken = true;
			behaviours.Add(mb);
			Messages.Call(mb, "Awake", null, false);
			if (!mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy) Messages.Call(mb, "OnEnable", null, false);
		}

		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			foreach (GameObject d in g.SelfAndDescendants(true).ToArray())
			{
				if (nowActive && !d.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in d.components.OfType<MonoBehaviour>().ToArray())
				{
					if (mb.destroyed) continue;
					if (nowActive)
					{
						if (!mb.awoken)
						{
							if (pendingAwake != null) { if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb); }
							else Awaken(mb);
						}
						else if (mb.enabledFlag) Messages.Call(mb, "OnEnable", null, false);
					}
					else if (mb.awoken)
					{
						StopCoroutines(mb);
						if (mb.enabledFlag) Messages.Call(mb, "OnDisable", null, false);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
				Messages.Call(mb, mb.enabledFlag ? "OnEnable" : "OnDisable", null, false);
		}

		static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy;

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && Live(mb))
				{
					mb.started = true;
					Messages.Call(mb, "Start", null, false);
				}
		}

		static void ForEachLive(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started || !Live(mb)) continue;
				if (Messages.Find(mb.GetType(), method, 0) != null) Messages.Call(mb, method, null, false);
			}
		}

		internal static void ReportException(Exception e, MonoBehaviour mb, string method)
		{
			exceptions.Add(e);
			Console.WriteLine("EXCEPTION in " + (mb != null ? mb.GetType().Name : "?") + "." + method + ": " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ---------------- Invoke ----------------
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate) =>
			invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.frameTime + time, rate = rate });
		internal static void CancelInvoke(MonoBehaviour mb, string name) => invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
		internal static bool IsInvoking(MonoBehaviour mb, string name) => invokes.Any(i => i.mb == (object)mb && (name == null || i.name == name));

		static void RunInvokes()
		{
			foreach (InvokeEntry inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.mb.destroyed) { invokes.Remove(inv); continue; }
				if (inv.due > Time.frameTime + 1e-5f) continue;
				if (inv.rate > 0) inv.due += inv.rate; else invokes.Remove(inv);
				if (!Messages.Call(inv.mb, inv.name, null, false))
					Debug.LogError("Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.name + " couldn't be called.");
			}
		}

		// ---------------- coroutines ----------------
		class NextFrame { public int readyFrame; }
		class Until { public float time; public int frame; }

		internal static void StepCoroutine(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { ReportException(e, co.owner, "coroutine"); Finish(co); return; }
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				switch (y)
				{
					case IEnumerator nested: co.stack.Push(nested); continue;
					case WaitForSeconds w: co.waitFor = new Until { time = Time.frameTime + w.seconds, frame = frame + 1 }; break;
					case null: co.waitFor = new NextFrame { readyFrame = frame + 1 }; break;
					// Any other yielded value, such as yield return 0, counts as ready at the next
					// coroutine pass. For a coroutine started in Update, that pass comes later in
					// the same frame. Unity waits until the next frame for such values.
					default: co.waitFor = y; break;
				}
				if (!running.Contains(co)) running.Add(co);
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
			co.owner?.coroutines.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			switch (co.waitFor)
			{
				case NextFrame n: return frame >= n.readyFrame;
				case Until u: return frame >= u.frame && Time.frameTime >= u.time - 1e-5f;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				case WaitForFixedUpdate _: return false;
				case WaitForEndOfFrame _: return false;
				default: return true;
			}
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done || co.owner.destroyed) { Finish(co); continue; }
				if (!ready(co)) continue;
				co.waitFor = null;
				StepCoroutine(co);
			}
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in mb.coroutines.ToArray()) { co.done = true; running.Remove(co); }
			mb.coroutines.Clear();
		}

		// ---------------- destroy and scenes ----------------
		internal static void ScheduleDestroy(Object obj, float t) => toDestroy.Add((obj, Time.frameTime + t));

		internal static void RequestScene(string name) => pendingScene = name;

		static void EndOfFrame()
		{
			foreach (var d in toDestroy.ToArray())
			{
				if (d.due > Time.frameTime + 1e-5f) continue;
				toDestroy.Remove(d);
				if (!Object.IsNull(d.obj)) DestroyNow(d.obj);
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			switch (obj)
			{
				case GameObject g:
					foreach (GameObject d in g.SelfAndDescendants(true).ToArray())
						foreach (Component c in d.components.ToArray()) DestroyComponent(c, false);
					foreach (GameObject d in g.SelfAndDescendants(true).ToArray()) { d.destroyed = true; objects.Remove(d); }
					g.transform.parent?.children.Remove(g.transform);
					break;
				// Destroying a Transform is silently ignored here, while Unity refuses it and logs
				// an error telling the caller to destroy the GameObject instead.
				case Transform _:
					break;
				case Component c:
					DestroyComponent(c, true);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyComponent(Component c, bool remove)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb && mb.awoken)
			{
				bool wasLive = mb.enabledFlag && mb.go.activeInHierarchy;
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.mb == (object)mb);
				if (wasLive) Messages.Call(mb, "OnDisable", null, false);
				Messages.Call(mb, "OnDestroy", null, false);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
			if (remove) c.go.components.Remove(c);
		}
	}
}

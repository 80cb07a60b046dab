using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as play/ does: the scenes from play's builders, frames from the engine stand-in,
/// the web service stand-in started once on a free port with its own data file.
/// </summary>
public static class Harness
{
	static Process server;
	public static int Port { get; private set; }

	public static void Start(string scene = null)
	{
		StartServer();
		Engine.Reset();
		ResetGameStatics();
		PlayerPrefs.UseFile(null);
		UnityEngine.Random.InitState(1);
		Scenes.Host = "http://127.0.0.1:" + Port;
		Scenes.Register();
		if (scene != null) Engine.LoadScene(scene);
	}

	static void StartServer()
	{
		if (server != null && !server.HasExited) return;
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		string dir = Path.GetDirectoryName(typeof(Harness).Assembly.Location);
		string data = Path.Combine(Path.GetTempPath(), "zalritor-accounts-" + Port + ".json");
		File.Delete(data);
		server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(dir, "PhpServer.dll")}\" {Port} \"{data}\"")
			{ RedirectStandardOutput = true, UseShellExecute = false });
		string first = server.StandardOutput.ReadLine();
		Assert.Contains("listening", first);
		new System.Threading.Thread(() => { while (server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
	}

	static System.Collections.Generic.Dictionary<FieldInfo, object> initial;

	/// <summary>Every static field of the game's scripts back to its first value, as in a new player.</summary>
	static void ResetGameStatics()
	{
		if (initial == null)
		{
			initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(Zalritor.Game).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<")))
			{
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
			}
			return;
		}
		foreach (var kv in initial)
			kv.Key.SetValue(null, kv.Value is System.Collections.IList && !(kv.Value is Array) ? Activator.CreateInstance(kv.Value.GetType()) : kv.Value);
	}

	public static void Run(float seconds) => Engine.Run(seconds);

	/// <summary>Runs frames until the condition holds; fails after maxSeconds of game time.</summary>
	public static void RunUntil(Func<bool> done, float maxSeconds = 30f, string what = "condition")
	{
		for (float t = 0; t < maxSeconds; t += Engine.FrameDelta)
		{
			if (done()) return;
			Engine.Frame();
		}
		Assert.True(done(), what + " not reached in " + maxSeconds + " s\n" + Screen());
	}

	public static GameObject Find(string name) =>
		Engine.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

	/// <summary>A stdin command of play, e.g. "click btnLogin" or "type inputLogin bob".</summary>
	public static void Do(string command) => Program.Run(command, TextWriter.Null);

	public static string Text(string name) => Find(name)?.GetComponent<Text>()?.text;

	public static string Screen()
	{
		var w = new StringWriter();
		ScreenPrint.Print(w);
		return w.ToString();
	}
}

// Stand-in for Unity's player loop and platform services (EngineHost, Time, Input, Screen, Application, Debug, PlayerPrefs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	// Not part of Unity: the host's handle on the engine (the Player and the tests drive frames through it).
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<Action> posted = new List<Action>();
		static Touch[] nextTouches = new Touch[0];
		static float fixedAccum;
		internal static int pendingRequests;

		public static string DataPath { get; private set; }
		public static IReadOnlyList<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool Echo = true;
		public static int PendingRequests => pendingRequests;

		public static void Reset(string dataPath)
		{
			foreach (var g in objects.ToList()) DestroyNow(g);
			objects.Clear(); destroyQueue.Clear(); Coroutine.active.Clear();
			lock (posted) posted.Clear();
			Time.Reset(); fixedAccum = 0;
			Input.current = nextTouches = new Touch[0];
			SetScreen(1280, 720, 300);
			Physics.Reset();
			Application.OpenedURLs.Clear();
			Social.Reset();
			Purchasing.StoreStandIn.Reset();
			Logs.Clear(); Errors.Clear();
			// The random state gets this fixed seed on every reset, so repeated runs draw the same
			// numbers. Unity seeds it anew on each launch.
			Random.InitState(12345);
			DataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(DataPath);
			PlayerPrefs.Load();
		}

		// Makes a GameObject tree a prefab asset: out of the scene (no messages, physics, rendering or Find), its clones active.
		public static GameObject MakePrefab(GameObject go) { go.isPrefab = true; return go; }

		public static void SetTouches(params Touch[] touches) => nextTouches = (Touch[])(touches ?? new Touch[0]).Clone();

		public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

		// Runs an action on the engine thread at the start of the next frame (store, services and ads callbacks).
		internal static void Post(Action a) { lock (posted) posted.Add(a); }

		public static void Frame(float deltaTime = 1f / 60f)
		{
			if (DataPath == null) throw new InvalidOperationException("Call EngineHost.Reset(dataPath) first.");
			Time.Advance(deltaTime);
			Input.current = nextTouches;
			List<Action> todo;
			lock (posted) { todo = posted.ToList(); posted.Clear(); }
			foreach (var a in todo) try { a(); } catch (Exception e) { Debug.LogException(e); }
			RunStarts();
			fixedAccum += deltaTime * Time.timeScale;
			// This loop runs as many physics steps as the accumulated time holds, with no upper
			// limit. Unity caps the steps in one frame through Time.maximumDeltaTime.
			while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Coroutine.RunFixed();
				Time.inFixed = false;
			}
			RunStarts();
			Broadcast("Update");
			Coroutine.RunFrame();
			Broadcast("LateUpdate");
			// OnAnimatorIK reaches each enabled behaviour on an object with an enabled Animator
			// once per frame, after LateUpdate and with argument 0. Unity calls it during the
			// animation update before LateUpdate, once for each layer that has IK enabled.
			foreach (var an in Live<Animator>().Where(a => a.enabled).ToList())
				foreach (var b in an.gameObject.comps.OfType<MonoBehaviour>().ToList()) if (b.enabled) b.Message("OnAnimatorIK", 0);
			foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-5f).ToList()) { destroyQueue.Remove(d); DestroyNow(d.obj); }
		}

		internal static IEnumerable<T> Live<T>() =>
			objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList();

		static void RunStarts()
		{
			foreach (var b in Live<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.started))
				if (!b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; b.Message("Start", null); }
		}

		static void Broadcast(string message)
		{
			foreach (var b in Live<MonoBehaviour>().Where(b => b.started && b.HasMessage(message)))
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) b.Message(message, null);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				g.transform.parentT?.children.Remove(g.transform);
				foreach (var x in g.Tree().ToList())
				{
					foreach (var c in x.comps) { if (c is MonoBehaviour b) b.StopAllCoroutines(); c.destroyed = true; }
					x.destroyed = true;
				}
				objects.RemoveAll(x => x.destroyed);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b) b.StopAllCoroutines();
				c.gameObject.comps.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Component)) o.destroyed = true;
		}
	}

	public static class Time
	{
		internal static bool inFixed;
		static float frameDelta;
		public static float time { get; private set; }
		public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// Scales deltaTime, time (so WaitForSeconds) and the physics steps; 0 pauses them.
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }
		internal static void Reset() { time = frameDelta = 0; frameCount = 0; fixedDeltaTime = 0.02f; timeScale = 1; inFixed = false; }
		internal static void Advance(float dt)
		{
			frameCount++;
			frameDelta = dt * timeScale; time += frameDelta;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static float dpi { get; internal set; } = 300;
	}

	public enum SystemLanguage { English }

	public static class Application
	{
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>
		/// The URL is only recorded and logged, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// This returns a fixed version string, whereas Unity reports the version set in the player
		/// settings.
		/// </summary>
		public static string version => "1.0";
	}

	public static class Debug
	{
		static void Write(string kind, string s)
		{
			lock (EngineHost.Logs) { EngineHost.Logs.Add(s); if (EngineHost.Logs.Count > 20000) EngineHost.Logs.RemoveRange(0, 10000); }
			if (kind != null) lock (EngineHost.Errors) EngineHost.Errors.Add(s);
			if (EngineHost.Echo) (kind != null ? Console.Error : Console.Out).WriteLine(kind == null ? s : kind + ": " + s);
		}
		public static void Log(object message) => Write(null, message?.ToString() ?? "Null");
		public static void LogError(object message) => Write("Error", message?.ToString());
		public static void LogException(Exception e) => Write("Exception", e.ToString());
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
		static string FilePath => Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt");

		public static void SetString(string key, string value) => prefs[key] = value ?? "";
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) ? v : defaultValue;

		static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unesc(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
				else b.Append(s[i]);
			return b.ToString();
		}

		// One line per key: type (s), key and value, tab-separated and escaped.
		public static void Save()
		{
			var lines = prefs.Select(p => "s\t" + Esc(p.Key) + "\t" + Esc(p.Value));
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Load()
		{
			prefs.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				var p = line.Split('\t');
				if (p.Length != 3 || p[0] != "s") continue;
				prefs[Unesc(p[1])] = Unesc(p[2]);
			}
		}
	}
}

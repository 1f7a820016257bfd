// Stand-in for the Unity player: starts the game-server stand-in when GAME_SERVER_URL is unset, loads the placeholder scene, runs frames and plays typed commands from standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
	static readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();

	public static int Main()
	{
		GameServerHost server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
		{
			server = GameServerHost.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		}
		string data = Environment.GetEnvironmentVariable("PLAYER_DATA");
		if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");
		EngineHost.Echo = Environment.GetEnvironmentVariable("PLAYER_LOG") == "1";
		EngineHost.Reset(data);
		EngineHost.SetScreen(1280, 720, 300);
		Scene.Build();
		Console.WriteLine("started: server " + Environment.GetEnvironmentVariable("GAME_SERVER_URL") + ", data " + EngineHost.DataPath + "; " + Run("frames 60"));
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
			Console.WriteLine(Run(line.Trim()));
			Console.Out.Flush();
		}
		PlayerPrefs.Save();
		server?.Stop();
		return 0;
	}

	// One typed command; the answer says what it did, with the URLs opened, the game-services reports and screens and the errors logged meanwhile.
	public static string Run(string line)
	{
		int urls = Application.OpenedURLs.Count, errors = EngineHost.Errors.Count, reports = Social.Reports.Count, screens = Social.ShownUI.Count;
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string r;
		try
		{
			switch (a[0])
			{
				case "press": r = Press(a[1], a.Length > 2 ? int.Parse(a[2]) : 0); break;
				case "type": r = Type(a[1], a.Length > 2 ? line.Substring(line.IndexOf(a[1], 4) + a[1].Length + 1) : ""); break;
				case "touch":
					var ts = new List<Touch>();
					for (int i = 1; i + 2 < a.Length; i += 3) ts.Add(Finger(ts.Count, F(a[i]), F(a[i + 1]), Enum.Parse<TouchPhase>(a[i + 2], true)));
					Feed(ts.ToArray());
					r = "touched " + string.Join(", ", ts.Select(t => t.phase + " at " + t.position));
					break;
				case "drag":
					Vector2 p1 = new Vector2(F(a[1]), F(a[2])), p2 = new Vector2(F(a[3]), F(a[4]));
					Feed(Finger(0, p1.x, p1.y, TouchPhase.Began));
					for (int i = 1; i <= 10; i++) Feed(Finger(0, Mathf.Lerp(p1.x, p2.x, i / 10f), Mathf.Lerp(p1.y, p2.y, i / 10f), TouchPhase.Moved));
					Feed(Finger(0, p2.x, p2.y, TouchPhase.Ended));
					r = "dragged from " + p1 + " to " + p2;
					break;
				case "send": r = Send(a[1], a.Length > 2 ? a[2] : null); break;
				case "frames":
					for (int i = int.Parse(a[1]); i > 0; i--) EngineHost.Frame();
					Settle();
					r = "ran " + a[1] + " frames";
					break;
				case "show": r = Show(); break;
				default: r = "unknown command " + a[0] + " (press, type, touch, drag, send, frames, show, quit)"; break;
			}
		}
		catch (Exception e)
		{
			r = "failed: " + (e.InnerException ?? e).Message;
		}
		foreach (var u in Application.OpenedURLs.Skip(urls)) r += " | opened " + u;
		foreach (var g in Social.Reports.Skip(reports)) r += " | reported " + g;
		foreach (var g in Social.ShownUI.Skip(screens)) r += " | showed " + g + " screen";
		var news = EngineHost.Errors.Skip(errors).ToList();
		if (news.Count > 0) r += " | " + news.Count + " error(s), first: " + news[0].Split('\n')[0];
		return r;
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static Game Game => UnityEngine.Object.FindObjectOfType<Game>();

	// One frame, then more while the game waits for the server, until its replies are taken in.
	static void Frame()
	{
		EngineHost.Frame();
		Settle();
	}

	static void Settle()
	{
		for (int i = 0, quiet = 0; i < 3000 && quiet < 3; i++)
		{
			if (EngineHost.PendingRequests > 0) Thread.Sleep(2);
			quiet = EngineHost.PendingRequests > 0 ? 0 : quiet + 1;
			EngineHost.Frame();
		}
	}

	static Touch Finger(int id, float x, float y, TouchPhase phase)
	{
		var p = new Vector2(x, y);
		var t = new Touch { fingerId = id, position = p, rawPosition = p, phase = phase, deltaTime = 1f / 60f, tapCount = 1 };
		if (phase != TouchPhase.Began && fingers.TryGetValue(id, out var last)) t.deltaPosition = p - last;
		fingers[id] = p;
		return t;
	}

	// The touches for one frame; fingers still down stay there (Stationary) until the next command, and a frame without fingers follows the last lift.
	static void Feed(params Touch[] touches)
	{
		EngineHost.SetTouches(touches);
		EngineHost.Frame();
		var down = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
			.Select(t => new Touch { fingerId = t.fingerId, position = t.position, rawPosition = t.position, phase = TouchPhase.Stationary, deltaTime = t.deltaTime, tapCount = 1 }).ToArray();
		EngineHost.SetTouches(down);
		if (down.Length == 0) EngineHost.Frame();
		Settle();
	}

	// The active objects of that name that the event system can reach: an open popup, loading or login menu covers the rest of the screen.
	static List<GameObject> Active(string name)
	{
		var modal = new[] { Menus.PopupMenu, Menus.LoadingMenu, Menus.LoginMenu }.FirstOrDefault(m => m.activeInHierarchy);
		return EngineHost.Objects.Where(g => g.name == name && g.activeInHierarchy && (!modal || g.transform.IsChildOf(modal.transform))).ToList();
	}

	// Clicks the index-th active Button named so (a Toggle flips), as the event system would, then a frame handles it.
	static string Press(string name, int index)
	{
		var hits = Active(name);
		var button = hits.Select(g => g.GetComponent<Button>()).Where(b => b).ElementAtOrDefault(index);
		if (button)
		{
			if (!button.Press()) return "button " + name + " is not interactable";
			Frame();
			return "pressed " + name;
		}
		var toggle = hits.Select(g => g.GetComponent<Toggle>()).Where(t => t).ElementAtOrDefault(index);
		if (!toggle) return "no active button " + name;
		if (!toggle.interactable) return "toggle " + name + " is not interactable";
		toggle.isOn = !toggle.isOn;
		Frame();
		return "toggled " + name + (toggle.isOn ? " on" : " off");
	}

	static string Type(string name, string text)
	{
		var field = Active(name).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f);
		if (!field) return "no active input field " + name;
		if (!field.interactable) return "input field " + name + " is not interactable";
		field.text = text;
		Frame();
		return "typed into " + name + ", it holds \"" + field.text + "\"";
	}

	// A scene UI event calling a Game method with an int or string argument; a coroutine is started.
	static string Send(string method, string arg)
	{
		var m = typeof(Game).GetMethods().Where(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1))
			.OrderBy(x => arg != null && x.GetParameters()[0].ParameterType == typeof(int) && !int.TryParse(arg, out _)).FirstOrDefault();
		if (m == null) return "Game has no public method " + method + (arg == null ? "()" : "(arg)");
		object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
		var game = Game;
		if (m.Invoke(game, args) is IEnumerator e) game.StartCoroutine(e);
		Frame();
		return "sent " + method + (arg == null ? "()" : "(" + arg + ")");
	}

	// The active menus and panels, the texts on screen (input fields in brackets; a name met twice gets its parent's) and the popup.
	static string Show()
	{
		var menus = new List<string>();
		var texts = new List<(GameObject g, string text)>();
		void Walk(Transform t)
		{
			var g = t.gameObject;
			if (!g.activeSelf) return;
			if (g.name.EndsWith("Menu") || g.name.EndsWith("Panel")) menus.Add(g.name);
			var text = g.GetComponent<Text>();
			if (text && text.enabled && text.text != "" && text != Game.Menu.PopupText) texts.Add((g, text.text));
			var field = g.GetComponent<InputField>();
			if (field && field.text != "") texts.Add((g, "[" + field.text + "]"));
			foreach (Transform c in t) Walk(c);
		}
		Walk(Menus.MainCanvas.transform);
		var s = new StringBuilder("menus: " + string.Join(" ", menus));
		foreach (var (g, text) in texts)
			s.Append("\n  " + (texts.Count(x => x.g.name == g.name) > 1 ? g.transform.parent.name + "/" : "") + g.name + ": " + text.Replace("\n", "\\n"));
		if (Menus.PopupMenu.activeInHierarchy) s.Append("\npopup: " + Game.Menu.PopupText.text);
		return s.ToString();
	}
}

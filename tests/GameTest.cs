using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own server stand-in, saved-values folder and placeholder scene, driven by the player's typed commands.
public abstract class GameTest : IDisposable
{
	protected readonly GameServerHost Server = GameServerHost.Start();
	protected Game Game;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
		EngineHost.Echo = false;
		Load(NewDevice());
	}

	protected static string NewDevice() => Directory.CreateTempSubdirectory("game-test").FullName;

	// Loads the game on the saved values in Data, as a new start of the app does.
	protected void Load(string data)
	{
		EngineHost.Reset(data);
		// A new process starts with the scripts' statics at their defaults.
		Menus.GameMode = Menus.LastMode = 0;
		NewBehaviourScript.Imp = Vector3.zero;
		Menus.PlayerName = "";
		Game = Scene.Build();
		Run("frames 60");
	}

	// First run: the name asked, then tutorial 7 closed.
	protected void Login(string name = "Alice")
	{
		Run("type LoginInput " + name);
		Run("press LoginDone");
		Run("frames 5");
		Run("press PopupYes");
	}

	protected string Run(string line)
	{
		string r = Player.Run(line);
		Assert.DoesNotContain("error(s)", r);
		Assert.DoesNotContain("no active", r);
		return r;
	}

	// Closes a popup if one is open and returns its text.
	protected string Answer(bool yes = true)
	{
		if (!Menus.PopupMenu.activeInHierarchy) return null;
		string text = Game.Menu.PopupText.text;
		Run(yes ? "press PopupYes" : "press PopupNo");
		return text;
	}

	protected static T Find<T>(string name) where T : Component =>
		EngineHost.Objects.Where(o => o.name == name).Select(o => o.GetComponent<T>()).First(c => c);

	protected static string Text(string name) => Find<Text>(name).text;

	protected static bool Shown(string name) => EngineHost.Objects.Any(o => o.name == name && o.activeInHierarchy);

	public void Dispose()
	{
		Server.Stop();
		Assert.Empty(EngineHost.Errors);
	}
}

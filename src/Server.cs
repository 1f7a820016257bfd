using UnityEngine;

/// <summary>
/// Posts a form to an endpoint of the game server.
/// </summary>
public static class Server {

	public static WWW POST (string Path, WWWForm Form) {
		return new WWW("http://games.example/System/" + App.SystemName + "/" + Path, Form);
	}
}

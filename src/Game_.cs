using UnityEngine.UI;

/// <summary>
/// Game values read by the match finder: the server's secret and the code field it sends.
/// </summary>
public static class Game_ {

	public static string Secret {
		get { return Saver.Get("Secret"); }
	}

	public static InputField FakePlayCodeInput;
}

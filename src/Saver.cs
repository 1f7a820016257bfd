using UnityEngine;

/// <summary>
/// The game's saved values over PlayerPrefs: strings as they are, ints as their text, bools as "1"/"0".
/// </summary>
public static class Saver {

	public static string Get (string Key) {
		return PlayerPrefs.GetString(Key, "");
	}

	public static void Set (string Key, string Value) {
		PlayerPrefs.SetString(Key, Value ?? "");
	}

	public static void Set (string Key, int Value) {
		Set(Key, Value.ToString());
	}

	public static void Set (string Key, bool Value) {
		Set(Key, Value ? "1" : "0");
	}

	public static int GetInt (string Key) {
		int Value;
		int.TryParse(Get(Key), out Value);
		return Value;
	}

	public static void SetInt (string Key, int Value) {
		Set(Key, Value);
	}

	public static bool GetBoolean (string Key) {
		return Get(Key) == "1";
	}

	public static void Save () {
		PlayerPrefs.Save();
	}
}

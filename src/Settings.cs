using System;
using UnityEngine;

/// <summary>
/// Device and build settings: pro flag, screen DPI, the device's own ID, OS and language.
/// </summary>
public static class Settings {

	public static bool IsPro = false;
	public static string OS = "Android";
	public static string Language = "English";

	public static float DPI {
		get { return Screen.dpi; }
	}

	// Made on first use and kept in the saved values, so a new save file is a new device.
	public static string DeviceID {
		get {
			if (Saver.Get("DeviceID") == "") {
				Saver.Set("DeviceID", Guid.NewGuid().ToString("N"));
				Saver.Save();
			}
			return Saver.Get("DeviceID");
		}
	}
}

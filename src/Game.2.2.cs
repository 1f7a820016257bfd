using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

/// <summary>
/// Serializable copy of the fields of a Unity Touch, plus a flag of its own.
/// </summary>
[System.Serializable]
public class CustomTouch {
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
	public Vector2 delta;
	public float time;
	public bool TouchesAllMember;
}

[System.Serializable]
public class TouchObject {
	public int TouchID;
	public bool IsOverObject;

	public TouchObject(int T, bool I) {
		TouchID = T;
		IsOverObject = I;
	}
}

[System.Serializable]
public class FontColors {
	public string Name;
	public Color Col;

	public FontColors(string N, Color C) {
		Name = N;
		Col = C;
	}
}

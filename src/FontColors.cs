/*
 * A colour with a display name, serialized for editing in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class FontColors {
	public string Name;
	public Color Col;

	public FontColors(string N, Color C) {
		Name = N;
		Col = C;
	}
}

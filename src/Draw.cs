/*
 * Strokes are kept as strings, so the drawing can be saved with CurDrawString and restored with
 * LoadDraw. While the menu is open, TakeTouches must be given each frame's touches; every change
 * repaints the Preview texture on DrawPreviewMaterial. DrawPreviewMaterial must be set before
 * ShowDraw, because ShowDraw paints into it straight away. DrawStrToTexture renders any stroke
 * string into a new texture and does not touch the strokes being edited. Done hides the menu and
 * runs the callback that ShowDraw stored; Back only hides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The face drawing on the camera object: while DrawMenu shows, finger strokes inside DrawArea are kept as points
/// on a 0..99 grid ("xxyy" per point, strokes split by ','), painted live into DrawPreviewMaterial.
/// </summary>
public class Draw : MonoBehaviour {

	public GameObject DrawMenu;
	public RectTransform DrawArea;
	public Button DrawDone;
	public Button DrawBack;
	public Button DrawClear;
	[NonSerialized]
	public Material DrawPreviewMaterial;

	/// <summary>
	/// Side of both textures in pixels; grid values 0..99 are scaled by 63/99, so "9999" lands on
	/// pixel (63, 63).
	/// </summary>
	const int Size = 64;
	static Color Ink = new Color(0.1f, 0.1f, 0.1f, 1);
	List<string> Strokes = new List<string>();
	/// <summary>
	/// -1 means no stroke is open; only the finger that began the last stroke can extend or close
	/// it.
	/// </summary>
	int StrokeFinger = -1;
	Action Callback;
	Texture2D Preview;

	void Start () {
		DrawDone.onClick.AddListener(() => {
			DrawMenu.SetActive(false);
			Callback();
		});
		DrawBack.onClick.AddListener(() => DrawMenu.SetActive(false));
		DrawClear.onClick.AddListener(() => {
			Strokes.Clear();
			StrokeFinger = -1;
			PaintPreview();
		});
	}

	// Began inside DrawArea starts a stroke, Moved and Stationary inside it add points, Ended closes it.
	public void TakeTouches (CustomTouch[] Touches) {
		// Touches are ignored while the menu is hidden, so strokes only change while drawing.
		if (!DrawMenu.activeInHierarchy) return;
		foreach (CustomTouch T in Touches) {
			Vector2 P;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(DrawArea, T.position, Menus.MainCanvas.worldCamera, out P)) continue;
			Rect R = DrawArea.rect;
			bool Inside = R.Contains(P);
			// The local point is mapped to 0..99 across the rect and zero-padded to two digits per
			// axis. For example, 50 units from the left of a 200-wide area gives round(24.75) =
			// 25, so "25". The clamp keeps a finger dragged outside the area on the edge of the
			// grid.
			string Point = Mathf.Clamp(Mathf.RoundToInt((P.x - R.xMin) / R.width * 99), 0, 99).ToString("00") + Mathf.Clamp(Mathf.RoundToInt((P.y - R.yMin) / R.height * 99), 0, 99).ToString("00");
			if (T.phase == TouchPhase.Began) {
				if (!Inside) continue;
				Strokes.Add(Point);
				StrokeFinger = T.fingerId;
			} else if (T.fingerId != StrokeFinger) {
				continue;
			} else if (T.phase == TouchPhase.Ended || T.phase == TouchPhase.Canceled) {
				StrokeFinger = -1;
			} else if (Inside && !Strokes[Strokes.Count - 1].EndsWith(Point)) {
				Strokes[Strokes.Count - 1] += Point;
			} else continue;
			// Reached only after a real change; skipped touches do not repaint.
			PaintPreview();
		}
	}

	public void ShowDraw (Action callback) {
		Callback = callback;
		// Clears any stroke left open when the menu last closed, so it cannot be continued.
		StrokeFinger = -1;
		DrawMenu.SetActive(true);
		PaintPreview();
	}

	public void LoadDraw (string S) {
		Strokes = new List<string>();
		// Pieces shorter than one point are dropped, so an empty string gives no strokes at all.
		foreach (string Stroke in S.Split(',')) if (Stroke.Length >= 4) Strokes.Add(Stroke);
	}

	public string CurDrawString () {
		return string.Join(",", Strokes.ToArray());
	}

	public Texture2D DrawStrToTexture (string S) {
		Texture2D Tex = new Texture2D(Size, Size);
		Paint(Tex, S);
		return Tex;
	}

	void PaintPreview () {
		// The preview texture is made once and repainted in place after that.
		if (!Preview) Preview = new Texture2D(Size, Size);
		Paint(Preview, CurDrawString());
		DrawPreviewMaterial.mainTexture = Preview;
	}

	// Dark lines three pixels thick between a stroke's points, on white.
	void Paint (Texture2D Tex, string S) {
		Color[] Pixels = new Color[Size * Size];
		for (int i = 0; i < Pixels.Length; i++) Pixels[i] = Color.white;
		foreach (string Stroke in S.Split(',')) {
			Vector2 Last = Vector2.zero;
			// Reads four characters per point; a trailing partial point is ignored.
			for (int i = 0; i + 4 <= Stroke.Length; i += 4) {
				Vector2 P = new Vector2(int.Parse(Stroke.Substring(i, 2)), int.Parse(Stroke.Substring(i + 2, 2))) * ((Size - 1) / 99f);
				// A stroke's first point starts fresh, so no line joins it to the previous stroke.
				if (i == 0) Last = P;
				// Dots are spaced at most half a pixel apart: two points 10 pixels apart give Step
				// 0.05, about 20 dots. Points closer than a pixel use Step 0.5.
				float Step = 0.5f / Mathf.Max(1, Vector2.Distance(Last, P));
				for (float t = 0; t < 1; t += Step) Dot(Pixels, Vector2.Lerp(Last, P, t));
				Dot(Pixels, P);
				Last = P;
			}
		}
		Tex.SetPixels(Pixels);
		Tex.Apply();
	}

	static void Dot (Color[] Pixels, Vector2 C) {
		int X = Mathf.RoundToInt(C.x), Y = Mathf.RoundToInt(C.y);
		for (int y = Y - 1; y <= Y + 1; y++) {
			for (int x = X - 1; x <= X + 1; x++) {
				// Dots near the border are cut off rather than wrapping; pixels are stored row by
				// row, y * Size + x.
				if (x >= 0 && y >= 0 && x < Size && y < Size) Pixels[y * Size + x] = Ink;
			}
		}
	}
}

/*
 * Serializable record of one touch's finger id, position, phase, delta, time and a flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

[System.Serializable]
public class CustomTouch {
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
	public Vector2 delta;
	public float time;
	public bool TouchesAllMember;
}

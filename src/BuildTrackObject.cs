/*
 * Serializable record of one placed track piece: its object, 2D position, rotation, scale, type
 * number and road flag.
 */
using UnityEngine;


[System.Serializable]
public class BuildTrackObject  {

	public GameObject Obj;
	public Vector2 Pos;
	public int Type;
	public bool IsRoad;
	public float Rot;
	public Vector3 Scal;


	public BuildTrackObject(GameObject O, Vector2 P, int R,Vector3 S,int T,bool IR){
	Obj = O;
	Pos = P;
	// Rotation comes in as an int, so the constructor stores only whole values in the float field.
	Rot = R;
	Scal = S;
	Type = T;
	IsRoad = IR;
	}
	
}

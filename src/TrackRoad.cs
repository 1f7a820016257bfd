/*
 * Serializable grouping of holder objects, mesh objects and icon transforms for a track road.
 */
using UnityEngine;


[System.Serializable]
public class TrackRoad {

	public GameObject[] Holders;
	public GameObject[] Meshes;
	public Transform[] Icons;
}

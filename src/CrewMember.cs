/*
 * Serializable entry for one crew member: name, ID, level, and Weekly and Career integers.
 */
using UnityEngine;


[System.Serializable]
public class CrewMember  {
	public string  Name;
	public int   Weekly;
	public int   Career;
	public int   ID;
	public int   Level;
}

/*
 * Serializable grouping of a character object with its Animator and face object.
 */
using UnityEngine;


[System.Serializable]
public class CharParam {
	
	public GameObject Character;
	public Animator Anim;
	public GameObject Face;
}

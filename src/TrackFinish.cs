using System;
using UnityEngine;

// The finish piece's trigger: the racer's torso entering it completes the course.
[Serializable]
public class TrackFinish : MonoBehaviour
{
  public Game Gam;
  
  public virtual void OnTriggerEnter(Collider other)
  {
    if (other.gameObject == Gam.Torso.gameObject)
    {
      Gam.StartCoroutine(Gam.Complete());
    }
  }
}

/*
 * Holds an audio source and clips for post hits, bounces, saves and boards. On each collision it
 * checks the other object's tag and relative speed against 3 units per second, ending early for
 * fast post, court and basket contacts.
 */
using System;
using UnityEngine;

[Serializable]
public class BallCollision : MonoBehaviour
{
  public AudioSource Source;
  public AudioClip PostHit;
  public AudioClip[] Bounce;
  public AudioClip[] Save;
  public AudioClip Boards;
  public virtual void OnCollisionEnter(Collision collision)
  {
    if (collision.gameObject.tag == "Post")
    {
      if (collision.relativeVelocity.magnitude > 3f)
      {
        return;
      }
    }
  
    if (collision.gameObject.tag == "Court" || collision.gameObject.tag == "Basket")
    {
      if (collision.relativeVelocity.magnitude > 3f)
      {
        return;
      }
    }
  
    if (collision.gameObject.tag == "Boards")
    {
      if (collision.relativeVelocity.magnitude > 3f)
      {
      }
    }
  }
  
  public virtual void OnTriggerEnter(Collider other)
  {
  }
  
  public virtual void Main()
  {
  }
}

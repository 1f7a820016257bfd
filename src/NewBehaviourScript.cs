/*
 * Reports hammer contacts to Game and keeps the latest contact impulse in the shared static Imp,
 * which is zeroed on exit. On each physics step it pushes Torso upward against gravity.
 */
using System;
using UnityEngine;

[Serializable]
public class NewBehaviourScript : MonoBehaviour
{
  [NonSerialized]
  public static Vector3 Imp;
  public Game Gam;
  public Rigidbody Torso;
  Vector3 force =  Vector3.zero;
  
  public virtual void OnCollisionEnter(Collision collision)
  {
    Imp = collision.impulse;
    Gam.HammerHit(collision.relativeVelocity.magnitude);
  }
  
  public virtual void OnCollisionStay(Collision collision)
  {
    Imp = collision.impulse;
  }
  
  public virtual void OnCollisionExit(Collision collision)
  {
    Imp = Vector3.zero;
  }
  
  public virtual void FixedUpdate()
  {
    force = Vector3.zero;
    
    // With gravity (0, -9.81, 0), mass 2 and a step of 0.02, this gives (0, 0.39, 0), far below
    // the 199.98 cap.
    Vector3 extraGravityForce = ((Physics.gravity * -1f) * Torso.mass) * Time.fixedDeltaTime;
    
    Vector3 newForce = Vector3.ClampMagnitude(extraGravityForce, 9999 * Time.fixedDeltaTime);
    force += newForce;
    Torso.AddForce(force);
  }
  
  public virtual void Main()
  {
  }
}

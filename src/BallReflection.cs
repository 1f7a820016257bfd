/*
 * After each frame's movement, follows the target and mirrors its height: y becomes -y - 1.72,
 * capped at -1.091, so a target at y = 0 gives -1.72.
 */
using System;
using UnityEngine;

[Serializable]
public class BallReflection : MonoBehaviour
{
  public Transform Target;
  public virtual void LateUpdate()
  {
    transform.position = Target.transform.position;
    
    float tempY = Mathf.Clamp(-(Target.transform.position.y - -0.86f) - 0.86f, -999, -1.091f);
    Vector3 tempPos = transform.position;
    tempPos.y = tempY;
    transform.position = tempPos;
  }
  
  public virtual void Main()
  {
  }
}

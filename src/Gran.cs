/*
 * Drives Animator inverse kinematics so the character looks near one object and holds both hands
 * on another. Start fetches the Animator from this GameObject, replacing any value set in the
 * inspector. Unity then calls OnAnimatorIK during each IK pass.
 */
using System;
using UnityEngine;

[Serializable]
public class Gran : MonoBehaviour
{
  public Animator animator;
  public Transform rightHandObj;
  public Transform lookObj;
  
  public virtual void Start()
  {
    animator = GetComponent<Animator>();
  }
  
  public virtual void OnAnimatorIK()
  {
    if (animator)
    {
      //if the IK is active, set the position and rotation directly to the goal. 
      if (lookObj != null)
      {
        animator.SetLookAtWeight(1f);
        // The look point sits 2 units toward negative z from lookObj; for example, lookObj at (1,
        // 2, 5) gives (1, 2, 3).
        animator.SetLookAtPosition(lookObj.position + new Vector3(0f, 0f, -2f));
      }
    
      if (rightHandObj != null)
      {
        animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
        animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
        animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandObj.position);
        animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandObj.rotation);
        // The left hand takes the same position and rotation as the right, so both hands meet on
        // rightHandObj.
        animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
        animator.SetIKPosition(AvatarIKGoal.LeftHand, rightHandObj.position);
        animator.SetIKRotation(AvatarIKGoal.LeftHand, rightHandObj.rotation);
      }
    
    }
    else 
    {
      animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
      animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);
      animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
      animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);
      animator.SetLookAtWeight(0f);
    }
  }
  
  public virtual void Main()
  {
  }
}

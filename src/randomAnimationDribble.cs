/*
 * On state entry, sets IdleIndex to a random 0 to 3; integer Random.Range excludes 4.
 */
using UnityEngine;

public class randomAnimationDribble : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("IdleIndex", Random.Range(0, 4));
    }
}

/*
 * On state entry, sets IdleIndex to a random integer 0 to 6 and startFrame to a random float 0 to
 * 1.
 */
using UnityEngine;

public class randomAnimationIdle : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("IdleIndex", Random.Range(0, 7));
        animator.SetFloat("startFrame", Random.Range(0f, 1f));
    }
}

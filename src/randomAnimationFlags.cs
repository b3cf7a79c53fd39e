/*
 * On state entry, randomizes IdleIndex as an integer 0 to 6 (max exclusive), and startFrame and
 * speed as floats from 0 to 1.
 */
using UnityEngine;

public class randomAnimationFlags : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("IdleIndex", Random.Range(0, 7));
        animator.SetFloat("startFrame", Random.Range(0f, 1f));
        animator.SetFloat("speed", Random.Range(0f, 1f));
    }
}

/*
 * On state entry, randomizes startFrame between 0 and 1 and animSpeed between 1 and 1.3, both
 * inclusive floats.
 */
using UnityEngine;

public class scr_randomAnimationIdle : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("startFrame", Random.Range(0f, 1f));
        animator.SetFloat("animSpeed", Random.Range(1f, 1.3f));
    }
}

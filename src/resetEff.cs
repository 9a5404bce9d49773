/*
 * Whenever the attached state is entered, sets the Animator's effid integer to 0.
 */
using UnityEngine;

public class resetEff : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("effid", 0);
    }
}

/*
 * Animator state behaviour that keeps the animator's "canpress" flag false for 1.2 seconds after
 * the state is entered, then sets it true. Entering the state again resets the timer and clears
 * the flag.
 */
using UnityEngine;

public class buttonCanBePressed : StateMachineBehaviour {

	bool pressingEnabled;
	float pressTime = 1.2f;
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		pressTime = 1.2f;
		animator.SetBool("canpress", false);
		pressingEnabled = false;
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		pressTime -= Time.deltaTime;
		// pressingEnabled makes the flag get set only once per visit rather than on every later
		// frame.
		if (pressTime < 0 && !pressingEnabled) {
			animator.SetBool("canpress", true);
			pressingEnabled = true;
		}
	}
}

/*
 * Animator state behaviour that, on entering its state, passes its configured state name to a
 * ChildStateController on the animator's GameObject, if there is one.
 */
using UnityEngine;

namespace Dragonvale {
	// state behavior for use with ChildStateController
	public class ChildStateControllerStateBehaviour : StateMachineBehaviour {
		public string state;

		override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			var csc = animator.GetComponent<ChildStateController>();
			if (csc != null) {
				csc.StateEntered(state);
			}
		}
	}
}

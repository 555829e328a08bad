using UnityEngine;

namespace Dragonvale {
	/// <summary>
	/// Layer disabler is an animator state behavior which sets a given layer 
	/// weight to zero while the animation state is active. This is necessary
	/// because animation layers continue to override any custom transform / etc
	/// logic until their weight reaches zero. As a Layer's weight can never 
	/// reach zero while transitioning from one state to another, one can not
	/// use an AnimationLayer for additive animation which ends during a state
	/// transition. LayerDisabler helps with this edge case.
	/// Note: more advanced usage of this requires that the layer be excluded 
	/// from any transitions or blend trees in the mecanim graph. Its animation
	/// will be entirely controlled by something else. You can not overlay the 
	/// normal state machine graph with this.
	/// </summary>
	public class LayerDisabler : StateMachineBehaviour {
		public string[] layers;

		/// <summary>
		/// The weight stays zero for the whole state, including during transitions out of it.
		/// </summary>
		override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
			SetLayerWeights(animator, 0);
		}

		/// <summary>
		/// Restores full weight, not the weight before entry; a layer that was partly weighted ends
		/// at 1.
		/// </summary>
		override public void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
			SetLayerWeights(animator, 1);
		}

		void SetLayerWeights(Animator animator, float weight) {
			foreach (var layer in layers) {
				// An unknown layer name yields -1, which is passed on unchanged.
				int idx = animator.GetLayerIndex(layer);
				animator.SetLayerWeight(idx, weight);
			}
		}
	}
}

/*
 * Freezes and thaws a moving basket: freeze stops every motion animator, swaps renderers under the
 * render root to the freeze material and spawns an effect destroyed after three seconds; unfreeze
 * restarts animators at speed 1 and puts back the saved material. standard_material is the shared
 * state, set by freeze and cleared by unfreeze, so without a freeze_material unfreeze leaves
 * renderers untouched.
 */
using UnityEngine;

public class MovingBasketManager : MonoBehaviour {

	public Animator[] m_motion_animators;
	public GameObject m_render_root;

	public Material freeze_material;
	public GameObject freeze_effect;
	public GameObject m_freeze_spawn_root;

	private Material standard_material;

	public void freeze() {
		for ( int i = 0; i < m_motion_animators.Length; i++) {
			m_motion_animators[i].speed = 0;
		}

		if ( freeze_material != null) {
			Renderer[] renderers = m_render_root.GetComponentsInChildren<Renderer>();
			for ( int i = 0; i < renderers.Length; i++) {
				if ( i == 0 && standard_material == null) {
					// Only the first renderer's material is saved, and a second freeze keeps it.
					// Unfreeze applies that one material to every renderer.
					standard_material = renderers[i].material;
				}
				renderers[i].material = freeze_material;
			}
		}

		GameObject new_effect = (GameObject)Instantiate (freeze_effect, m_freeze_spawn_root.transform.position, Quaternion.identity);
		Destroy (new_effect,3f);

	}

	public void unfreeze() {
		for ( int i = 0; i < m_motion_animators.Length; i++) {
			m_motion_animators[i].speed = 1;
		}

		if ( standard_material != null) {
			Renderer[] renderers = m_render_root.GetComponentsInChildren<Renderer>();
			for ( int i = 0; i < renderers.Length; i++) {
				renderers[i].material = standard_material;
			}
			standard_material = null;
		}
	}
}

using UnityEngine;

// The Unity UI system will not let us attach an event handler to an existing animation
// event. Our existing animations already have a transition completed event but we also
// need dynamic parties which will use the same fullscreen dim.
// This class acts as a relay for an animation event back to the HUDRelay component.
// It can be added to a Panel.
public class ForcerRelay : MonoBehaviour {
	/// <summary>
	/// Not null-checked; a relay without a HUDRelay assigned throws when the animation event fires.
	/// </summary>
	public HUDRelay m_hud;

	/// <summary>
	/// Public so an animation event on this panel's clip can call it by name.
	/// </summary>
	public void transitionCompleted() {
		m_hud.onMenuTransitionCompleted();
	}
}

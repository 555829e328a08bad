/*
 * Forwards animation commands to the Animator on this GameObject, which Awake looks up once and
 * caches. Each public method takes a parameter name and checks that an Animator was found; if not,
 * it logs a warning and returns. Otherwise it sets a bool or fires a trigger at once, or starts
 * the waitToCall coroutine to do the same after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProtoButtonMessenger : MonoBehaviour {
    /// <summary>
    /// Stays null when this GameObject has no Animator, so every public method checks it before
    /// use.
    /// </summary>
    Animator animator;
    static Dictionary<string, int> ct;

    void Awake() {
        animator = GetComponent<Animator>();
    }
    
    public void SetBoolTrue(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        animator.SetBool(parameter, true);
    }

    public void SetBoolFalse(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        animator.SetBool(parameter, false);
    }

    public void ToggleBool(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
		// Reads the current value and writes its negation, so a true bool becomes false and a
		// false one becomes true.
		animator.SetBool(parameter, !animator.GetBool(parameter));
	}

    public void SetBoolTrueAfterWait(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        // The coroutine runs on this component, so deactivating or destroying the GameObject
        // during the wait cancels the change.
        StartCoroutine(waitToCall(parameter, "true"));
    }

    public void SetBoolFalseAfterWait(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        StartCoroutine(waitToCall(parameter, "false"));
    }
    
    public void SendTriggerAfterWait(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        StartCoroutine(waitToCall(parameter, "trigger"));
    }

    /// <summary>
    /// Waits 0.5 seconds of scaled time, then applies the action named by which. Any value other
    /// than "true", "false" or "trigger" matches no case and does nothing. The Animator is not
    /// checked again after the wait.
    /// </summary>
    IEnumerator waitToCall(string parameter, string which) {
        yield return new WaitForSeconds(.5f);
        switch (which) {
            case "true":
                animator.SetBool(parameter, true);
                break;
            case "false":
                animator.SetBool(parameter, false);
                break;
            case "trigger":
                animator.SetTrigger(parameter);
                break;
        }
    }

    public void SendTrigger(string parameter) {
		if(animator == null) {
			Debug.LogWarning("You tried to send a mesage without assigning an object. Drag an object with an animator attached to send messages to");
			return;
		}
        // A trigger stays set until a transition consumes it, unlike the bools above, which keep
        // their value until changed.
        animator.SetTrigger(parameter);
    }

}

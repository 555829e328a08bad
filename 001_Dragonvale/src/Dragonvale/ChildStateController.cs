using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dragonvale {
	[RequireComponent(typeof(Animator))]
	public class ChildStateController : MonoBehaviour {
		/// <summary>
		/// Starts null so the first state entered, including the empty Awake state, is never
		/// treated as a repeat.
		/// </summary>
		private string m_lastStateEntered = null;
		public List<ChildStateControllerEvent> events = new List<ChildStateControllerEvent>();
		private List<EventData> m_queuedEvents = new List<EventData>();

		/// <summary>
		/// Only the own Animator and direct children are collected; grandchildren are not searched.
		/// </summary>
		public IEnumerable<Animator> OwnedAnimators {
			get {
				var ret = new List<Animator>();
				var animator = GetComponent<Animator>();
				if (animator != null) {
					ret.Add(animator);
				}
				foreach (var child in this.transform) {
					var component = ((Transform)child).GetComponent<Animator>();
					if (component != null) {
						ret.Add(component);
					}
				}
				return ret;
			}
		}
		public IEnumerable<GameObject> OwnedGameObjects {
			get {
				return OwnedAnimators.Select( a => a.gameObject );
			}
		}

		// returns removed count
		public int RemoveInvalidEvents() {
			// Keeps only events whose target is this object or a direct child and whose parameter
			// name and type exist on that Animator.
			return events.RemoveAll( (ChildStateControllerEvent e) => {
				return !e.ValidForController(this);
			});
		}

		void Awake() {
			// Uses only the cheap check at runtime, so events with a missing parameter survive
			// Awake and fail silently in Fire.
			events.RemoveAll( (ChildStateControllerEvent e) => {
				return !e.ValidFast;
			});
		}

		void Update()
		{
			// EventData is a struct, so the modified copy must be written back or the countdown is
			// lost.
			for (int i = 0; i < m_queuedEvents.Count; i++) {
				var data = m_queuedEvents[i];
				data.delayRemaining -= Time.deltaTime;
				if (data.delayRemaining <= 0) {
					data.e.Fire();
					// Clearing the event marks the entry for removal after the loop; removing
					// inside the loop would skip entries.
					data.e = null;
				}
				m_queuedEvents[i] = data;
			}

			// remove events which fired or otherwise need removal
			m_queuedEvents.RemoveAll(ShouldRemoveEvent);
		}

		/// <summary>
		/// Static method group avoids allocating a closure every frame.
		/// </summary>
		private static bool ShouldRemoveEvent(EventData data)
		{
			return data.e == null;
		}

		private void EnqueueEvent(ChildStateControllerEvent e) {
			// Zero or negative delay fires immediately, in the same call as the state entry,
			// without waiting a frame.
			if (e.delay <= 0) {
				e.Fire();
			} else {
				var data = new EventData();
				data.delayRemaining = e.delay;
				data.e = e;
				m_queuedEvents.Add(data);
			}
		}

		/// <summary>
		/// Called from ChildStateControllerStateBehaviour; every matching event fires or queues, in
		/// list order.
		/// </summary>
		public void StateEntered(string state) {
			// Detect Unity's double firing of OnStateEnter. Appears to 
			// be caused by transitions between 2 states on the same layer
			if (state == m_lastStateEntered) {
				return;
			}
			m_lastStateEntered = state;

			// The count is never read.
			int count = 0;
			foreach (ChildStateControllerEvent e in this.events) {
				if(e.state == state) {
					count++;
					EnqueueEvent(e);
				}
			}
		}

		private struct EventData
		{
			public float delayRemaining;
			public ChildStateControllerEvent e;
		}
	}

	[Serializable]
	public class ChildStateControllerEvent {
		/// <summary>
		/// A parameter with this name toggles the GameObject instead of an Animator parameter,
		/// whatever parameterType says.
		/// </summary>
		public const string ParamGameObjectActive = "active";

		public GameObject gameObject;

		// The parent state to act on. The special string "" means "No AC State Machine Entry" i.e. Awake
		public string state;
		// The parameter to modify
		public string parameterName;
		// What is the value of the parameter if a type of bool?
		public bool parameterValueBool;
		// What is the value of the parameter if a type of float?
		public float parameterValueFloat;
		// What is the value of the parameter if a type of int?
		public int parameterValueInt;
		// Parameter type. 
		public AnimatorControllerParameterType parameterType;
		// Delay before executing this event.
		public float delay = 0;

		public override string ToString()
		{
			string valueString = null;
			if (parameterType == AnimatorControllerParameterType.Bool) {
				valueString = parameterValueBool.ToString();
			} else if (parameterType == AnimatorControllerParameterType.Float) {
				valueString = parameterValueFloat.ToString();
			} else if (parameterType == AnimatorControllerParameterType.Int) {
				valueString = parameterValueInt.ToString();
			}

			return string.Format("ParentState: {0} TargetObject: {1} Parameter: {2} Value: {3}", 
				state, gameObject, parameterName, valueString);
		}

		public static List<AnimatorControllerParameter> GetParameters(Animator animator)
		{
			var ret = new List<AnimatorControllerParameter>(animator.parameters);
			return ret;
		}

		/// <summary>
		/// Determines whether this instance is valid. Most hotpath safe approach to validity checking.
		/// </summary>
		public bool ValidFast {
			// A GetComponent call only, with no walk over the Animator's parameter list.
			get { return gameObject != null && gameObject.GetComponent<Animator>() != null; }
		}

		/// <summary>
		/// Determines whether this instance is valid.
		/// </summary>
		public bool Valid {
			get {
				if (!ValidFast) {
					return false;
				}
				// The GameObject toggle needs no Animator parameter.
				if (parameterName == ParamGameObjectActive) {
					return true;
				}

				// validate animator
				var animator = gameObject.GetComponent<Animator>();
				// validate parameters
				var parameters = GetParameters(animator);
				// Both name and type must match; a float parameter named like an int one is
				// invalid.
				foreach (var parameter in parameters) {
					if (parameter.name == parameterName && parameter.type == parameterType) {
						return true;
					}
				}
				return false;
			}
		}

		public bool ValidForController(ChildStateController csc) {
			if (!Valid) {
				return false;
			}

			// The target may be the controller itself or a direct child only.
			if (gameObject == csc.gameObject) {
				return true;
			}

			var parent = gameObject.transform.parent;
			if (parent == null || parent.gameObject != csc.gameObject) {
				return false;
			}
			return true;
		}

		public void Fire()
		{
			if (gameObject == null) {
				Debug.LogWarning("GameObject missing on: " + ToString());
				return;
			}

			var animator = gameObject.GetComponent<Animator>();
			if (animator == null) {
				Debug.LogWarning("Animator missing on: " + ToString());
				return;
			}

			// Handled before the enabled check so an inactive object can be switched back on.
			if (parameterName == ParamGameObjectActive) {
				gameObject.SetActive(parameterValueBool);
				return;
			}

			// Parameters cannot be set on a disabled Animator or one without a controller, so the
			// event is dropped without a warning.
			if (!animator.isActiveAndEnabled || animator.runtimeAnimatorController == null) {
				return;
			}

			if (parameterType == AnimatorControllerParameterType.Bool) {
				animator.SetBool(parameterName, parameterValueBool);
			} else if (parameterType == AnimatorControllerParameterType.Float) {
				animator.SetFloat(parameterName, parameterValueFloat);
			} else if (parameterType == AnimatorControllerParameterType.Int) {
				animator.SetInteger(parameterName, parameterValueInt);
			} else if (parameterType == AnimatorControllerParameterType.Trigger) {
				animator.SetTrigger(parameterName);
			}
		}
	}
}

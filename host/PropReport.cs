// What the level props do, printed as "[prop] ..." lines, and the props' animation played as their assets would play
// it: the controllers of their Animators (PropAnimator) and the animation events a clip calls (the "event OBJECT
// METHOD" command).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
    static class PropReport
    {
        public static void print (string line) { Launcher.s_display.print ("[prop] " + line); }

        public static string format (float value) { return value.ToString ("0.00", CultureInfo.InvariantCulture); }

        // An animation event: the named method called on the named object, as a clip calls it.
        public static void animationEvent (string name, string method)
        {
            GameObject target = GameObject.Find (name);
            if (target != null)
                target.SendMessage (method);
            else
                Launcher.s_display.print ("[host] no object named " + name);
            Launcher.step ();
        }
    }

    // The controller of a prop's Animator: a trigger set on it starts the state of its name (the transition consumes
    // the trigger), whose state machine behaviours are told of the entry; the state ends after STATE_LENGTH seconds,
    // and they are told of the exit. A disabled Animator takes no transition. Prints each state entered and each
    // change of a bool or a layer's weight.
    public sealed class PropAnimator : MonoBehaviour
    {
        const float STATE_LENGTH = 1f;

        // The state machine behaviours of each state, by name, and the controller's layers.
        public Dictionary<string, StateMachineBehaviour[]> m_behaviours = new Dictionary<string, StateMachineBehaviour[]> ();
        public string[] m_layers = new string[0];
        // The states entered, in order.
        public List<string> m_entered = new List<string> ();

        Animator m_animator;
        string m_state;
        float m_state_start;
        readonly Dictionary<string, string> m_shown = new Dictionary<string, string> ();

        void Awake ()
        {
            m_animator = GetComponent<Animator> ();
        }

        void LateUpdate ()
        {
            if (!m_animator.isActiveAndEnabled)
                return;
            if (m_state != null && Time.time - m_state_start >= STATE_LENGTH - 1e-4f)
                exit ();
            foreach (AnimatorControllerParameter p in m_animator.parameters) {
                if (p.type == AnimatorControllerParameterType.Trigger) {
                    m_animator.ResetTrigger (p.name);
                    enter (p.name);
                } else if (p.type == AnimatorControllerParameterType.Bool)
                    show (p.name, m_animator.GetBool (p.name) ? "on" : "off");
            }
            foreach (string layer in m_layers)
                show ("layer " + layer, PropReport.format (m_animator.GetLayerWeight (m_animator.GetLayerIndex (layer))));
        }

        void show (string what, string value)
        {
            string shown;
            if (m_shown.TryGetValue (what, out shown) && shown == value)
                return;
            // A layer's first weight is the controller's, not a change.
            if (shown != null || !what.StartsWith ("layer "))
                PropReport.print (name + ": " + what + " " + value);
            m_shown[what] = value;
        }

        void enter (string state)
        {
            exit ();
            m_state = state;
            m_state_start = Time.time;
            m_entered.Add (state);
            PropReport.print (name + ": " + state);
            StateMachineBehaviour[] behaviours;
            if (m_behaviours.TryGetValue (state, out behaviours))
                foreach (StateMachineBehaviour behaviour in behaviours)
                    behaviour.OnStateEnter (m_animator, new AnimatorStateInfo (), 0);
        }

        void exit ()
        {
            StateMachineBehaviour[] behaviours;
            if (m_state != null && m_behaviours.TryGetValue (m_state, out behaviours))
                foreach (StateMachineBehaviour behaviour in behaviours)
                    behaviour.OnStateExit (m_animator, new AnimatorStateInfo (), 0);
            m_state = null;
        }
    }

    // Prints when a watched prop is shown or hidden, or takes another material.
    sealed class PropWatch : MonoBehaviour
    {
        public GameObject[] m_objects = new GameObject[0];
        public Renderer[] m_renderers = new Renderer[0];

        readonly Dictionary<UnityEngine.Object, string> m_shown = new Dictionary<UnityEngine.Object, string> ();

        void Start ()
        {
            LateUpdate ();
        }

        void LateUpdate ()
        {
            foreach (GameObject go in m_objects)
                show (go, go.name, go.activeSelf ? "shown" : "hidden");
            foreach (Renderer renderer in m_renderers)
                show (renderer, renderer.name, "material " + (renderer.material != null ? renderer.material.name : "none"));
        }

        void show (UnityEngine.Object what, string name, string value)
        {
            string shown;
            if (m_shown.TryGetValue (what, out shown) && shown != value)
                PropReport.print (name + ": " + value);
            m_shown[what] = value;
        }
    }

    // On the fire prefab: prints where a fire starts, its size and place once it has grown, the sideways drift of its
    // flames whenever it settles on another value (it follows the wind), and that it is out.
    sealed class FireReport : MonoBehaviour
    {
        Vector3 m_last_scale;
        bool m_grown;
        readonly Settled m_drift = new Settled (30);

        void Start ()
        {
            PropReport.print ("fire starts at (" + PropReport.format (transform.position.x) + ", " + PropReport.format (transform.position.y) + ")");
        }

        void Update ()
        {
            Vector3 scale = transform.localScale;
            if (!m_grown && scale == m_last_scale && scale != Vector3.zero) {
                m_grown = true;
                PropReport.print ("fire grown to " + PropReport.format (scale.x) + " x " + PropReport.format (scale.z) + " at ("
                    + PropReport.format (transform.position.x) + ", " + PropReport.format (transform.position.y) + ")");
            }
            m_last_scale = scale;

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1];
            if (GetComponent<ParticleSystem> ().GetParticles (particles) == 0)
                return;
            string drift = PropReport.format (particles[0].velocity.x);
            if (m_drift.update (drift))
                PropReport.print ("fire drifts " + drift + " sideways");
        }

        // Not when the level goes (its FireManager is gone first).
        void OnDestroy ()
        {
            if (FireManager.getInstance () != null)
                PropReport.print ("fire out");
        }
    }

    // On an effect's prefab (the splashes): prints where it appears.
    sealed class SpawnReport : MonoBehaviour
    {
        void Start ()
        {
            PropReport.print (name.Replace ("(Clone)", "") + " at (" + PropReport.format (transform.position.x) + ", "
                + PropReport.format (transform.position.y) + ")");
        }
    }

    // On the water, after its AirWaterTrigger: prints how fast a ball goes on once in the water.
    sealed class WaterReport : MonoBehaviour
    {
        void OnTriggerEnter2D (Collider2D other)
        {
            BallBehavior ball = other.GetComponent<BallBehavior> ();
            if (ball != null)
                PropReport.print (ball.m_properties.ball_type + " in the water: speed " + PropReport.format (ball.m_rigidbody.velocity.magnitude)
                    + ", drag " + PropReport.format (ball.m_rigidbody.drag));
        }
    }
}

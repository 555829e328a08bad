// Stand-in for the Unity engine's animation, particle, renderer and canvas components, the screen, gizmos and the
// inspector attributes: only the members the game calls (and the host, which plays the props' animator controllers).
// Nothing animates or renders; the Animator keeps the parameters and layer weights set on it and a particle system
// keeps the particles handed to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The engine's values, which the scenes store.
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        // A parameter exists once it is set; a trigger stays set until it is reset.
        readonly Dictionary<string, AnimatorControllerParameterType> m_types = new Dictionary<string, AnimatorControllerParameterType> ();
        readonly Dictionary<string, float> m_values = new Dictionary<string, float> ();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorControllerParameter[] parameters
        {
            get { return m_types.Select (p => new AnimatorControllerParameter { name = p.Key, type = p.Value }).ToArray (); }
        }

        void set (string name, AnimatorControllerParameterType type, float value)
        {
            m_types[name] = type;
            m_values[name] = value;
        }

        float get (string name)
        {
            float value;
            m_values.TryGetValue (name, out value);
            return value;
        }

        public void SetTrigger (string name) { set (name, AnimatorControllerParameterType.Trigger, 1f); }
        public void SetBool (string name, bool value) { set (name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool (string name) { return get (name) != 0f; }
        public void SetFloat (string name, float value) { set (name, AnimatorControllerParameterType.Float, value); }
        public void SetInteger (string name, int value) { set (name, AnimatorControllerParameterType.Int, value); }

        // Taking the transition that a trigger starts consumes it; the host takes it, as the controller would.
        public void ResetTrigger (string name)
        {
            m_types.Remove (name);
            m_values.Remove (name);
        }

        // The controller's layers, named by the host (EngineHost.SetAnimatorLayers); each starts at weight 1.
        internal readonly List<string> m_layers = new List<string> ();
        internal readonly List<float> m_layer_weights = new List<float> ();

        public int GetLayerIndex (string layerName) { return m_layers.IndexOf (layerName); }
        public float GetLayerWeight (int layerIndex) { return m_layer_weights[layerIndex]; }

        public void SetLayerWeight (int layerIndex, float weight)
        {
            if (layerIndex >= 0 && layerIndex < m_layer_weights.Count)
                m_layer_weights[layerIndex] = weight;
        }
    }

    public class ParticleSystem : Component
    {
        Particle[] m_particles = new Particle[0];
        bool m_emitting = true;

        public float startSpeed { get; set; }
        public float startSize { get; set; }
        public int particleCount { get { return m_particles.Length; } }

        public EmissionModule emission { get { return new EmissionModule (this); } }

        public int GetParticles (Particle[] particles)
        {
            int count = Math.Min (particles.Length, m_particles.Length);
            Array.Copy (m_particles, particles, count);
            return count;
        }

        public void SetParticles (Particle[] particles, int size)
        {
            m_particles = new Particle[size];
            Array.Copy (particles, m_particles, size);
        }

        public struct Particle
        {
            public Vector3 velocity { get; set; }
        }

        // A handle: setting enabled on a copy reaches the system.
        public struct EmissionModule
        {
            readonly ParticleSystem m_system;

            internal EmissionModule (ParticleSystem system) { m_system = system; }

            public bool enabled
            {
                get { return m_system.m_emitting; }
                set { m_system.m_emitting = value; }
            }
        }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Canvas : Behaviour
    {
        // No layout pass runs in the stand-in.
        public static void ForceUpdateCanvases () { }
    }

    public static class Screen
    {
        // A portrait phone screen, in pixels.
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine (Vector3 from, Vector3 to) { }
    }

    [AttributeUsage (AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage (AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage (AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute (string header) { }
    }

    [AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent (Type requiredComponent) { }
    }
}

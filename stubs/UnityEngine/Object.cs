// Stand-in for the Unity engine (UnityEngine.Object and the component classes): not the engine, only the members the game and the platform library call.
using System;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static implicit operator bool (Object o) { return !ReferenceEquals (o, null); }
    }

    public class Component : Object { }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class AsyncOperation
    {
        public bool isDone { get; set; }
    }
}

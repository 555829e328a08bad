// Stand-in for the Unity engine's value types: only the members the game and the platform library call.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }
}

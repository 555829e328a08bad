// Stand-in for the Unity engine's Camera and AudioListener. A camera looks along +z from its position (its rotation is
// left out) over the Screen: orthographic (set orthographic) or, as by default, in perspective with a vertical field of view.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        // Half the height and width of the view at distance z in front of the camera.
        void halfView (float z, out float half_width, out float half_height)
        {
            half_height = orthographic ? orthographicSize : z * (float)Math.Tan (fieldOfView * Math.PI / 360.0);
            half_width = half_height * Screen.width / Screen.height;
        }

        public Vector3 ViewportToWorldPoint (Vector3 position)
        {
            float hw, hh;
            halfView (position.z, out hw, out hh);
            Vector3 c = transform.position;
            return new Vector3 (c.x + (position.x * 2f - 1f) * hw, c.y + (position.y * 2f - 1f) * hh, c.z + position.z);
        }

        public Vector3 ScreenToWorldPoint (Vector3 position)
        {
            return ViewportToWorldPoint (new Vector3 (position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint (Vector3 position)
        {
            Vector3 d = position - transform.position;
            float hw, hh;
            halfView (d.z, out hw, out hh);
            return new Vector3 ((d.x / hw + 1f) / 2f * Screen.width, (d.y / hh + 1f) / 2f * Screen.height, d.z);
        }
    }

    public class AudioListener : Behaviour { }
}

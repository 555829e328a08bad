// Stand-in for the Unity engine's Camera and AudioListener. A camera looks along +z from its position (its rotation is
// left out) over the Screen, orthographic (the only kind the scenes have): the view is 2 orthographicSize high.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 ViewportToWorldPoint (Vector3 position)
        {
            float hw = halfWidth, hh = orthographicSize;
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
            float hw = halfWidth, hh = orthographicSize;
            return new Vector3 ((d.x / hw + 1f) / 2f * Screen.width, (d.y / hh + 1f) / 2f * Screen.height, d.z);
        }
    }

    public class AudioListener : Behaviour { }
}

/*
 * Mouse or touch press and release become a flick vector passed to m_drag_delegate, and Escape
 * calls m_backbutton_delegate. A swipe starts only when the press ray hits a rigidbody tagged
 * "ReadyBall". It fires only if released within MAX_FLICK_TIME after travelling more than
 * MIN_FLICK_DIST, with any downward component removed.
 */
using UnityEngine;

using Dalrovik.Platform.Core;
using Dalrovik.Platform.Analytics;
using Dalrovik.Platform.Settings;

public class InputManager : MonoBehaviour {

    public delegate void setDragFromInput( Vector2 delta );
    public setDragFromInput m_drag_delegate;

    public delegate void inputDelegate();
    public inputDelegate m_backbutton_delegate;


    // parameters for flicking, vars to deal with screen swipes
    float MIN_FLICK_DIST = 0.75f;
    /// <summary>
    /// The time limit is seconds of Time.time. The distance is in world units at the depth
    /// getTouchPosition uses.
    /// </summary>
    float MAX_FLICK_TIME = 1.0f;

    private Vector2 touch_position;

    private Camera main_camera;

    public bool swipe_started;
    private float swipe_start_time;

    public static bool SwipeInProgress
    {
        get
        {
            // The static handle is found lazily on first use; with no InputManager in the scene,
            // the next line throws.
            if (s_input_manager == null)
            {
                s_input_manager = FindObjectOfType(typeof(InputManager)) as InputManager;
            }

            return s_input_manager.swipe_started;
        }
    }

    // and static handle
    private static InputManager s_input_manager;

    // Use this for initialization
    void Start () {

        // Depends on a camera tagged MainCamera existing when Start runs.
        main_camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	
	}

    void Update()
    {
        // detect a swipe
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 input_location = getTouchPosition(true);
            // Vector3.zero is the miss signal from getTouchPosition, so the press is ignored and
            // any earlier swipe is cancelled.
            if (input_location != Vector3.zero)
            {
                swipe_start_time = Time.time;
                swipe_started = true;
                touch_position = new Vector2(input_location.x, input_location.y);
            }
            else
            {
                swipe_started = false;
            }
        }
        if (Input.GetMouseButtonUp(0) && swipe_started)
        {
            float swipe_time = Time.time - swipe_start_time;
            Vector3 throw_input_location = getTouchPosition(false);

            Vector2 throw_position = new Vector2(throw_input_location.x, throw_input_location.y);

            Vector2 swipeDelta = throw_position - touch_position;

            // don't let the player throw the ball back down while swiping
            if (swipeDelta.y < 0)
            {
                // Example: a delta of (0.3, -0.5) becomes (0.3, 0). Its magnitude of 0.3 is below
                // 0.75, so no flick is sent.
                swipeDelta = new Vector2(swipeDelta.x, 0);
            }

            float magnitude = swipeDelta.magnitude;

            // Make sure it was a legit swipe, not a tap
            if (swipe_time < MAX_FLICK_TIME && magnitude > MIN_FLICK_DIST)
            {
                m_drag_delegate(swipeDelta);
            }

            swipe_started = false;
        }

        // Backbutton functionality on pc
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("Backbutton pressed in input manager");
            m_backbutton_delegate();
        }
    }

    /// <summary>
    /// Projects the pointer to a world point 10 units in front of the camera, using the mouse in
    /// the editor and the first touch on devices. It casts a ray from the camera through that
    /// point, up to 60 units.
    /// </summary>
    Vector3 getTouchPosition(bool must_hit_ball)
    {
        RaycastHit hit;
        Vector3 touchPosition;
        touchPosition = Application.isEditor
          ? main_camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10))
          : main_camera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, 10));


        bool true_hit = Physics.Raycast(main_camera.transform.position, touchPosition - main_camera.transform.position, out hit, 60);

        // if we CAN return this position
        if (!must_hit_ball)
            return touchPosition;
        else if (true_hit && hit.rigidbody && hit.rigidbody.gameObject.tag == "ReadyBall")
        {
            return touchPosition;
        }
        else
        {
            return Vector3.zero;
        }
    }
}

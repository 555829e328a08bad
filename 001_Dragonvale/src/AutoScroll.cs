/*
 * Scrolls a ScrollRect's content panel by a fixed amount each frame, starting one second after
 * startScrolling resets it to its initial position. Scrolling ends at the bottom or as soon as the
 * normalized position moves back upward.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScroll : MonoBehaviour {

    public GameObject final_entry;
    public RectTransform content_panel;
    private ScrollRect m_scrollview;

    public float scroll_speed;
    private Vector2 initial_pos;

    private bool scroll_complete = true;
    private float last_normpos_y;

    void Start() {
        initial_pos = content_panel.anchoredPosition;
        m_scrollview = GetComponent<ScrollRect>();
        
    }

    public void startScrolling() {
        // Starting at 1, the top, keeps the first upward-movement check from stopping the scroll
        // at once.
        last_normpos_y = 1.0f;
        content_panel.anchoredPosition = initial_pos;
        Invoke("delayedStartScrolling", 1f);
    }

    public void stopScrolling() {
        scroll_complete = true;
    }

    private void delayedStartScrolling() {
        scroll_complete = false;
    }

    void Update() {

        if (!scroll_complete) {
            if (m_scrollview.normalizedPosition.y > last_normpos_y) {
                stopScrolling();
            }

            last_normpos_y = m_scrollview.normalizedPosition.y;


            if (m_scrollview.normalizedPosition.y <= 0f) {
                stopScrolling();
            }
        }

        if (!scroll_complete) {            
            // Forces a layout pass, so normalizedPosition reflects the current content position on
            // the next frame's checks.
            Canvas.ForceUpdateCanvases();

            content_panel.anchoredPosition += new Vector2(0f, scroll_speed);
        }        
    }

}

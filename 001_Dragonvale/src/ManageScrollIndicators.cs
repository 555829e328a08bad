/*
 * Each frame, scroll indicators are toggled from the ScrollRect's vertical position. Near the
 * bottom (y ≤ 0.001) only the top one shows, and near the top (y ≥ 0.999) only the bottom one
 * shows. Otherwise both show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManageScrollIndicators : MonoBehaviour {
  public Image top_indicator;
  public Image bottom_indicator;

  ScrollRect m_scroll_rect;

	// Use this for initialization
	void Start () {
    m_scroll_rect = GetComponent<ScrollRect>();
	}
	
	// Update is called once per frame
	void Update () {
    if (m_scroll_rect.normalizedPosition.y <= 0.001f) {
      enableScrollIndicator(top_indicator, true);
      enableScrollIndicator(bottom_indicator, false);
    }
    else if (m_scroll_rect.normalizedPosition.y >= 0.999f) {
      enableScrollIndicator(bottom_indicator, true);
      enableScrollIndicator(top_indicator, false);
    }
    else {
      enableScrollIndicator(top_indicator, true);
      enableScrollIndicator(bottom_indicator, true);
    }
	}

  void enableScrollIndicator(Image indicator, bool enable) {
    // SetActive is called only when the state actually changes.
    if (indicator.gameObject.activeSelf != enable) {
      indicator.gameObject.SetActive(enable);
    }
  }
}

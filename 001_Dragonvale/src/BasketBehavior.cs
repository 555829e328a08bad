using UnityEngine;

/// <summary>
/// A basket the balls are thrown at. Its HitSensor child records the hits; the power-ups act on it
/// through enlarge/restore (bigger_basket) and activateVacuum/deactivateVacuum (vacuum), and
/// GameManager.tossComplete undoes both after each throw.
/// </summary>
public class BasketBehavior : MonoBehaviour {

	// Paper points for a hit, before the ball's and the multipliers.
	public int point_value = 1;
	// Half the width of the rim, and the height of the rim above the basket's position.
	public float half_width;
	public float center_to_top;

	[HideInInspector] public bool m_upsized = false;
	[HideInInspector] public bool m_vacuum_active = false;

	private const float ENLARGE_SCALE = 1.5f;

	private Vector3 m_normal_scale;
	private float m_normal_half_width;
	private float m_normal_center_to_top;

	/// <summary>
	/// Scales the basket up, with its rim measures, until restore.
	/// </summary>
	public void enlarge() {
		m_normal_scale = transform.localScale;
		m_normal_half_width = half_width;
		m_normal_center_to_top = center_to_top;

		transform.localScale = m_normal_scale * ENLARGE_SCALE;
		half_width = m_normal_half_width * ENLARGE_SCALE;
		center_to_top = m_normal_center_to_top * ENLARGE_SCALE;
		m_upsized = true;
	}

	public void restore() {
		transform.localScale = m_normal_scale;
		half_width = m_normal_half_width;
		center_to_top = m_normal_center_to_top;
		m_upsized = false;
	}

	// While the vacuum is on, every ball lands in this basket (PT2Ball forces the endpoint).
	public void activateVacuum() {
		m_vacuum_active = true;
	}

	public void deactivateVacuum() {
		m_vacuum_active = false;
	}
}

/*
 * Shows a floating points label where a basket was hit and colours it by the current multiplier;
 * once completed is called, it flies the label to a HUD position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BasketHitEffect : MonoBehaviour
{
	public Text m_points_text;

	private Vector3 m_animate_location;
	private Vector3 m_hud_destination;

	private void Start()
	{
		
	}


	private void Update()
	{
		
	}


	public void activate(int point_value, Vector3 destination_pos, int multiplier)
	{
		m_animate_location = transform.position;
		m_hud_destination = destination_pos;
		m_points_text.text = "+" + point_value;
		// Tier is multiplier minus one, so a 1x hit uses FILL_COLOR[0].
		Color points_color = BoostMeterBehavior.getFillColor(multiplier - 1);
		m_points_text.color = points_color;
		GetComponent<Animator>().SetTrigger("activate");
	}


	public void completed()
	{
		StartCoroutine(animateToHUD());
	}


	private IEnumerator animateToHUD()
	{
		float animate_time = 0.666f;
		float time = 0;
		while(time < animate_time)
		{
			float dt = Time.deltaTime;
			yield return new WaitForEndOfFrame();
			time += dt;
			// Lerp clamps the fraction, so the last step lands on the destination even when time
			// overshoots 0.666.
			this.transform.position = Vector3.Lerp(m_animate_location, m_hud_destination, time / animate_time);
		}
		// Moved far below the scene rather than destroyed or deactivated.
		this.gameObject.transform.position = new Vector3(0f, -100000f, 0f);
	}
}

/*
 * Sets an object on fire the first time a burning ball touches it, by collision or trigger, and
 * can put the fire out. The fire starts where the ball touched and, through
 * FireManager.createFire, grows towards local_fire_position offset from the object, with fire_size
 * as its extent. An editor gizmo outlines that area.
 */
using UnityEngine;

public class FlammableObject : MonoBehaviour
{
	public Vector2 local_fire_position;
	public Vector2 fire_size = Vector2.one;
	public string direct_trigger_achievement;

	private Transform m_transform;

	private bool fire_started = false;
	private GameObject m_fire_object = null;

	/// <summary>
	/// fire_started stays true, so an extinguished object never reignites.
	/// </summary>
	public void extinguishFire()
	{
		if(m_fire_object)
		{
			FireManager.getInstance().extinguishFire(m_fire_object);
		}
	}


	private void Start()
	{
		m_transform = GetComponent<Transform>();
	}


	private void OnCollisionEnter2D(Collision2D coll)
	{
		if(fire_started)
		{
			return;
		}
		BallBehavior ball = coll.collider.gameObject.GetComponent<BallBehavior>();
		if(ball && ball.m_properties.burning)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Fire");
			if(!string.IsNullOrEmpty(direct_trigger_achievement))
			{
				AchievementsManager.directTriggerAchievement(direct_trigger_achievement);
			}

			float particle_scale = ball.m_fire_scale;
			// Set before creating the fire, so any later contact returns at the top.
			fire_started = true;
			// Collisions start the fire at the first contact point; the trigger path below uses
			// the ball's position instead.
			Vector2 pos = coll.contacts[0].point;
			Vector3 par_pos = new Vector3(pos.x, pos.y, m_transform.position.z);
			// The offset is added in world units without rotation or scale: an object at (5, 2)
			// with offset (0, 1) gets its fire at (5, 3).
			Vector3 final_pos = new Vector3(m_transform.position.x + local_fire_position.x, m_transform.position.y + local_fire_position.y, m_transform.position.z);

			m_fire_object = FireManager.getInstance().createFire(par_pos, final_pos, fire_size, particle_scale);
		}
	}


	private void OnTriggerEnter2D(Collider2D other)
	{
		if(fire_started)
		{
			return;
		}
		BallBehavior ball = other.gameObject.GetComponent<BallBehavior>();
		if(ball && ball.m_properties.burning)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Fire");
			if(!string.IsNullOrEmpty(direct_trigger_achievement))
			{
				AchievementsManager.directTriggerAchievement(direct_trigger_achievement);
			}

			float particle_scale = ball.m_fire_scale;
			fire_started = true;
			Vector2 pos = new Vector2(ball.transform.position.x, ball.transform.position.y);
			Vector3 par_pos = new Vector3(pos.x, pos.y, m_transform.position.z);
			Vector3 final_pos = new Vector3(m_transform.position.x + local_fire_position.x, m_transform.position.y + local_fire_position.y, m_transform.position.z);

			m_fire_object = FireManager.getInstance().createFire(par_pos, final_pos, fire_size, particle_scale);
		}
	}


	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Vector3[] vectors = new Vector3[4];
		// Corners of a rectangle of fire_size centred on the fire position. With size (2, 1) they
		// lie 1 unit left and right and 0.5 up and down.
		vectors[0] = transform.position + new Vector3(local_fire_position.x, local_fire_position.y, 0) + new Vector3(-fire_size.x / 2f, -fire_size.y / 2f, 0);
		vectors[1] = transform.position + new Vector3(local_fire_position.x, local_fire_position.y, 0) + new Vector3(-fire_size.x / 2f, fire_size.y / 2f, 0);
		vectors[2] = transform.position + new Vector3(local_fire_position.x, local_fire_position.y, 0) + new Vector3(fire_size.x / 2f, fire_size.y / 2f, 0);
		vectors[3] = transform.position + new Vector3(local_fire_position.x, local_fire_position.y, 0) + new Vector3(fire_size.x / 2f, -fire_size.y / 2f, 0);
		Gizmos.DrawLine(vectors[0], vectors[1]);
		Gizmos.DrawLine(vectors[1], vectors[2]);
		Gizmos.DrawLine(vectors[2], vectors[3]);
		Gizmos.DrawLine(vectors[3], vectors[0]);
	}
}

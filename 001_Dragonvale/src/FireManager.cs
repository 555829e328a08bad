/*
 * Spawns fires and keeps them swaying in a shared wind. createFire registers each fire's particle
 * system and its first child's smoke system in two parallel lists, then grows the fire from a
 * start point to its resting place. Update eases towards the wind set by setWind and writes it
 * into every live particle each frame, and extinguishFire unregisters and destroys a fire. The
 * static instance is set in Start, so getInstance returns null before then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireManager : MonoBehaviour
{
	private static FireManager s_instance = null;

	public GameObject fire_prefab;

	private float fire_expansion_time = 1f;

	private List<ParticleSystem> m_active_fires;
	private List<ParticleSystem> m_active_smokes;

	private float m_wind;
	private float m_smoke_wind;
	private float m_fire_wind;

	/// <summary>
	/// GetParticles fills at most the array length, so only the first 100 particles of each system
	/// are steered.
	/// </summary>
	private ParticleSystem.Particle[] empty_fire_particles = new ParticleSystem.Particle[100];
	private ParticleSystem.Particle[] empty_smoke_particles = new ParticleSystem.Particle[100];


	public static FireManager getInstance()
	{
		return s_instance;
	}


	private void Start()
	{
		s_instance = this;
		m_active_fires = new List<ParticleSystem>();
		m_active_smokes = new List<ParticleSystem>();
	}


	private void Update()
	{
		// Fire eases 5% and smoke 15% of the way to the target wind per frame, so smoke follows
		// gusts sooner.
		m_fire_wind = Mathf.Lerp(m_fire_wind, m_wind, 0.05f);
		m_smoke_wind = Mathf.Lerp(m_smoke_wind, m_wind, 0.15f);
		Vector3 new_fire_wind = new Vector3(m_fire_wind * 0.33f, 1f, 0f);
		Vector3 new_smoke_wind = new Vector3(m_smoke_wind * 0.33f, 0f, 1f);

		for(int i=0; i<m_active_fires.Count; i++)
		{
			int num_fire_particles = m_active_fires[i].GetParticles(empty_fire_particles);
			for(int j=0; j<num_fire_particles; j++)
			{
				empty_fire_particles[j].velocity = new_fire_wind;
			}
			m_active_fires[i].SetParticles(empty_fire_particles, num_fire_particles);

			// Index i works for smoke because createFire adds to both lists together and
			// extinguishFire removes from both.
			int num_smoke_particles = m_active_smokes[i].GetParticles(empty_smoke_particles);
			for(int j=0; j<num_smoke_particles; j++)
			{
				empty_smoke_particles[j].velocity = new_smoke_wind;
			}
			m_active_smokes[i].SetParticles(empty_smoke_particles, num_smoke_particles);
		}
	}


	public void extinguishFire(GameObject fire)
	{
		m_active_fires.Remove(fire.GetComponent<ParticleSystem>());
		Destroy(fire);
		m_active_smokes.Remove(fire.transform.GetChild(0).GetComponent<ParticleSystem>());
		Destroy(fire.transform.GetChild(0).GetComponent<ParticleSystem>());
	}
	

	public GameObject createFire(Vector3 original_position, Vector3 final_position, Vector2 fire_size, float particle_scale)
	{
		// With the 270 degree x rotation, local z points up, so expandFire's fire_size.y sets
		// height and x sets width. Scale starts at zero.
		GameObject new_fire = Instantiate(fire_prefab, original_position, Quaternion.Euler(270, 0, 0)) as GameObject;
		new_fire.transform.localScale = Vector3.zero;
		m_active_fires.Add(new_fire.GetComponent<ParticleSystem>());
		m_active_smokes.Add(new_fire.transform.GetChild(0).GetComponent<ParticleSystem>());
		StartCoroutine(expandFire(new_fire, original_position, final_position, fire_size));
		return new_fire;
	}


	public void setWind(float wind)
	{
		m_wind = wind;
	}


	private IEnumerator expandFire(GameObject fire, Vector3 original_position, Vector3 final_position, Vector2 fire_size)
	{
		float time = 0f;
		while(time < fire_expansion_time)
		{
			time += 0.016f;
			// Grows linearly over fire_expansion_time in 0.016 s steps; halfway through, a size of
			// (2, 1) gives scale (1, 1, 0.5).
			float lerpage = time / fire_expansion_time;
			Vector3 lerped_scale = new Vector3(fire_size.x * lerpage, 1f, fire_size.y * lerpage);
			Vector3 lerped_pos = Vector3.Lerp(original_position, final_position, lerpage);
			fire.transform.localScale = lerped_scale;
			fire.transform.position = lerped_pos;
			yield return new WaitForSeconds(0.016f);
			// An extinguished fire stops expanding.
			if(fire == null)
				yield break;
		}
		fire.transform.localScale = new Vector3(fire_size.x, 1f, fire_size.y);
		fire.transform.position = final_position;
	}
}

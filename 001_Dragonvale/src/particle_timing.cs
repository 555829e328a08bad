/*
 * Delays or stops emission of the ParticleSystem on the same GameObject, using coroutines started
 * in Start. Exactly one of the three flags must be set; with none, or more than one, Start does
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class particle_timing : MonoBehaviour 
{
	
	public	bool	delayStart;
	public	bool	timedEmission;
	public	bool	delayStartThenStop;
	
	public	float	delay;
	public	float	timeToStop;
	
	void Start () 
	{
	
		if(delayStart && !timedEmission && !delayStartThenStop)
		{
			// Setting enabled on this local module value still changes the particle system,
			// because the module refers back to it.
			ParticleSystem.EmissionModule	delayEmmission = GetComponent<ParticleSystem>().emission;
			delayEmmission.enabled = false;
			StartCoroutine(waitToStart());
		}
		
		if(timedEmission && !delayStart && !delayStartThenStop)
		{
			ParticleSystem.EmissionModule	delayEmmission = GetComponent<ParticleSystem>().emission;
			delayEmmission.enabled = true;
			StartCoroutine(waitToStop());
		}
		
		if(delayStartThenStop && !delayStart && !timedEmission)
		{
			ParticleSystem.EmissionModule	delayEmmission = GetComponent<ParticleSystem>().emission;
			delayEmmission.enabled = false;
			StartCoroutine(waitToStart());
			// Both coroutines start together, so timeToStop is counted from Start, not from when
			// emission begins. For example, with delay 2 and timeToStop 1, the stop runs first and
			// emission is then enabled for good.
			StartCoroutine(waitToStop());
		}
		
	}
	
	void Update () 
	{
	}
	
	IEnumerator waitToStart()
	{
		yield return new WaitForSeconds(delay);
		ParticleSystem.EmissionModule	thisEmission = GetComponent<ParticleSystem>().emission;
		thisEmission.enabled = true;
	}
	
	IEnumerator waitToStop()
	{
		yield return new WaitForSeconds(timeToStop);
		ParticleSystem.EmissionModule	thisEmission = GetComponent<ParticleSystem>().emission;
		thisEmission.enabled = false;
	}
}

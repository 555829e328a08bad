/*
 * Only holds particle systems set in the inspector; it has no behaviour.
 */
using UnityEngine;

public class FireComplex : MonoBehaviour
{
	public ParticleSystem[] m_particle_systems;
}

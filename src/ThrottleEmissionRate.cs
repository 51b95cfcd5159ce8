/*
 * Scales a particle system's emission rate each frame by the submarine's throttle, relative to its
 * rate at Start.
 */
using UnityEngine;

public class ThrottleEmissionRate : MonoBehaviour
{
	float m_BaseEmissionRate;
	
	void Start()
	{
		m_BaseEmissionRate = GetComponent<ParticleSystem>().emissionRate;
	}

	void Update()
	{
		GetComponent<ParticleSystem>().emissionRate = m_BaseEmissionRate * SubMovement.Instance.m_throttle;
	}
}

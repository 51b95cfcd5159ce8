/*
 * Launches the flare upward with a random sideways push when spawned, then each frame moves its
 * star mesh scale and light brightness through random targets. It despawns the flare once it falls
 * below y = -2.
 */
using UnityEngine;

public class StarFlare : MonoBehaviour
{
	public int m_launchForce = 5000;
	
	Transform	m_StarMesh;
	Light		m_light;
	float		m_lightBaseIntensity;
	float		m_scale, m_oldScale;
	float		m_stepScale;
	int			m_steps;
	int			m_currentStep;
	
	void Awake()
	{
		m_StarMesh = transform.FindChild("Star");
		m_light = transform.FindChild("Light").GetComponent<Light>();
		m_lightBaseIntensity = m_light.intensity;
	}
	
	void OnSpawned()
	{
		Vector3 forceVector = Vector3.up;
		forceVector.x += Random.Range(-1f, 1f);
		forceVector.z += Random.Range(-1f, 1f);
		forceVector *= m_launchForce;
		
		GetComponent<Rigidbody>().AddForce(forceVector);
	}
	
	void Update()
	{
		m_currentStep++;
		if (m_currentStep >= m_steps)
		{
			m_currentStep = 0;
			
			// create a new target
			m_steps = Random.Range(2, 8);
			m_oldScale = m_scale;
			m_scale = Random.Range(0.8f, 2f);
			// Spreads the change evenly over the new step count. For example, going from 1.0 to
			// 1.6 in 3 steps adds 0.2 per frame. Because m_scale starts at 0, the first ramp
			// begins from zero.
			m_stepScale = (m_scale - m_oldScale) / m_steps;
		}
		
		float scale = m_oldScale + m_stepScale * m_currentStep;
		
		m_StarMesh.localScale = new Vector3(scale, scale, scale);
		m_light.intensity =  m_lightBaseIntensity * scale;
		
		// despawn if bellow
		if (transform.position.y < -2f)
			PoolMgr.Pool.Despawn(transform);
	}
}

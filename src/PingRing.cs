/*
 * Animates a sonar ping as a ring mesh that grows at m_pingSpeed, holds half opacity and then
 * fades over its second half. It returns itself to FXManager once it reaches m_maxRange.
 */
using UnityEngine;

public class PingRing : MonoBehaviour
{
	public float m_maxRange;
	
	/// <summary>
	/// PingRingReply also uses this, and its echo grows at half this speed.
	/// </summary>
	public static float m_pingSpeed = 400.0f; // metres per second
	
	private GameObject m_ringMesh;
	private Color m_color = Color.red;
	
	private void Awake()
	{
		m_ringMesh = transform.FindChild("PingRingMesh").gameObject;
	}
	
	private void OnSpawned()
	{
		// Restarts from zero size when a pooled instance is spawned again.
		m_ringMesh.transform.localScale = Vector3.zero;
		m_color.a = 1.0f;
	}
	
	private void Update()
	{
		// Example with m_maxRange 2000: the ring reaches 1000 after 2.5 s, where alpha 0.5 runs
		// smoothly into 1 − percent, and it is removed at 5 s.
		float newScale = m_ringMesh.transform.localScale.x + (m_pingSpeed * Time.deltaTime);
		
		float percent = newScale / m_maxRange;
		
		float alpha = 0.5f;
		
		if(percent > 0.5f)
			alpha = 1.0f - percent;
		
		m_ringMesh.transform.localScale = new Vector3(newScale, newScale, newScale);
		m_color.a = alpha;
		
		// Renderer.material gives this ring its own material instance.
		m_ringMesh.GetComponent<Renderer>().material.color = m_color;
		
		if(percent >= 1.0f)
			FXManager.Instance.RemoveFX(transform);
	}
}

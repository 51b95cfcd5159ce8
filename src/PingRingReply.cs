/*
 * Shows a sonar echo coming back from a detected point. After a delay it faces the ping's source,
 * grows at half the ping speed out to half the detection range, fades over the second half and is
 * removed through FXManager. ShowPingBounce sets the delay and distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PingRingReply : MonoBehaviour
{
	private float m_distance;
	
	private List<GameObject> m_ringMeshes;
	
	private Color m_color = Color.red;
	
	public Vector3 m_sourcePosition;
	
	public float m_detectRange;
	
	public float m_delayTime;
	private float m_delayTimer;
	
	
	private void Awake()
	{
		m_ringMeshes = new List<GameObject>();
		
		// Expects three children, Alignment/SinglePolyMesh1 to 3, which are all recoloured
		// together.
		for(int r = 1; r <= 3; r++)
			m_ringMeshes.Add(transform.FindChild("Alignment/SinglePolyMesh" + r.ToString()).gameObject);
	}
	
	private void OnSpawned()
	{
		transform.localScale = Vector3.zero;
		m_color.a = 1.0f;
	}
	
	public void ShowPingBounce(float delayTime, float detectRange, Vector3 sourcePosition)
	{
		// Turns toward the source, then keeps only the yaw so the echo stays level.
		transform.LookAt(sourcePosition, Vector3.zero);
		
		// zero rotation in x and z
		Vector3 rotation = transform.eulerAngles;
		rotation.x = 0.0f;
		rotation.z = 0.0f;
		transform.eulerAngles = rotation;
		
		// Half the detection range: 1000 gives 500, which is reached after 2.5 s of growth at 200
		// m/s.
		m_distance = detectRange / 2.0f;
		
		// The echo stays at zero size until this countdown runs out.
		m_delayTimer = delayTime;
	}
	
	private void Update()
	{
		if(m_delayTimer > 0.0f)
		{
			m_delayTimer -= Time.deltaTime;
		}
		else if(m_distance > 0.0f)
		{
			// Growth runs only once m_distance is positive, which ShowPingBounce sets.
			float newScale = transform.localScale.x + (PingRing.m_pingSpeed / 2.0f * Time.deltaTime);
			
			float percent = newScale / m_distance;
			
			float alpha = 0.5f;
			
			// Same fade as PingRing: 0.5 up to halfway, then 1 − percent.
			if(percent > 0.5f)
				alpha = 1.0f - percent;
			
			transform.localScale = new Vector3(newScale, newScale, newScale);
			m_color.a = alpha;
			
			foreach(GameObject mesh in m_ringMeshes)
				mesh.GetComponent<Renderer>().material.color = m_color;
			
			if(percent >= 1.0f)
				FXManager.Instance.RemoveFX(transform);
		}
	}
};

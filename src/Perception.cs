/*
 * Works out how far the submarine can see each frame from its depth, throttle and periscope and
 * sonar damage, then eases the on-screen perception ring toward that range. Once a second it shows
 * or hides each convoy ship, and its marker, by comparing the ship's range with the vision range.
 */
using UnityEngine;

public class Perception : MonoBehaviour
{
	public GameObject m_perceptionPrefab;
	
	private GameObject m_perceptionObj;
	
	private GameObject m_periscope;
	
	private float m_scanTime = 0.0f;
	
	/// <summary>
	/// Shared flag: true when the periscope camera is below water, or when the periscope is offline
	/// or worse and the sub is not surfaced.
	/// </summary>
	public static bool m_submerged;	// top poking water?
	
	public float m_visionRange = 0.0f;
	
	void Awake()
	{
		m_periscope = GameObject.Find("PeriscopeCamera");
		m_perceptionObj = GameObject.Find("PerceptionRing");
	}
	
	void Update()
	{
		m_scanTime -= Time.deltaTime;
		
		// are we detectable?
		SubDamage.e_DamageState topState = SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope);
		m_submerged = (m_periscope.transform.position.y < 0.0f ||
		(topState >= SubDamage.e_DamageState.offline && !SubMovement.Instance.m_surfaced));
		
		// Reset every frame before scaling, so the factors never build up across frames.
		m_visionRange = 4000; // metres
		
		// When surfaced none of this runs: the range stays 4000 and the ring keeps its last scale.
		if(!SubMovement.Instance.m_surfaced)
		{
			// submerged
			if(m_submerged)
			{
				// Example: at half the maximum safe depth the factor is 0.3, so 4000 becomes 1200.
				// Full throttle in either direction halves that to 600, and a damaged sonar halves
				// it again to 300; Mathf.Lerp clamps depthPercent to 0..1.
				float depthPercent = SubMovement.Instance.positiony / SubMovement.m_depthTargets[SubMovement.m_maxSafeDepthTargetindex];
				
				m_visionRange *= Mathf.Lerp(0.4f, 0.2f, depthPercent);
				m_visionRange *= 1.0f - (Mathf.Abs(SubMovement.Instance.m_throttle) / 2.0f);
				
				SubDamage.e_DamageState sonarState = SubDamage.Instance.GetDamageState(SubDamage.e_Location.sonar);
				
				if(sonarState == SubDamage.e_DamageState.damaged)
					m_visionRange *= 0.5f;
				else if(sonarState >= SubDamage.e_DamageState.offline)
					m_visionRange = 0.0f;
			}
			// on surface
			else if(SubMovement.Instance.m_submerged || SubMovement.m_diveState == SubMovement.DiveState.level)
			{
				// With the periscope above water the range is 3000, or 1500 if the periscope is
				// damaged.
				m_visionRange *= 0.75f;
				
				if(topState == SubDamage.e_DamageState.damaged)
					m_visionRange *= 0.5f;
			}
			
			// The ring is drawn only while the periscope is under water.
			Rendering.SetRendererState(m_perceptionObj, m_submerged);
			
			// Each frame the ring's x and z scale close half the remaining gap, for example 0 →
			// 2000 → 3000 → 3500 toward 4000.
			float diff = m_visionRange - m_perceptionObj.transform.localScale.x;
			float diffHalf = diff * 0.5f;
			m_perceptionObj.transform.localScale = m_perceptionObj.transform.localScale + new Vector3(diffHalf, 0, diffHalf);
		}
		
		// scan for ships
		if(m_scanTime <= 0.0f)
		{
			m_scanTime = 1.0f;
			
			foreach(ShipInfo ship in Convoy.Instance.m_convoyShips)
			{
				ship.UpdateRange();
				if((ship.Range) > m_visionRange)
					ship.SetShowShip(false);
				else if(!ship.Visible)
					ship.SetShowShip(true);
				
				// chart view shows all details, convoy view only depends on perception
				if(!GameSettings.Instance.m_chartViewShips)
					ship.SetShowMarker(m_submerged, ((ship.Range) <= m_visionRange));
			}
		}
	}
};

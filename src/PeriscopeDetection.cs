/*
 * Lets a ship spot the submarine's raised periscope or surfaced hull. A timer grows while the sub
 * is within range with its scope up. When the timer passes a distance-based threshold, the convoy
 * escorts are alerted and, below Sim difficulty, the player is warned. Any blocking condition
 * resets the timer to zero, and EnableDetection and DisableDetection switch the whole check on and
 * off.
 */
using UnityEngine;

public class PeriscopeDetection : MonoBehaviour
{
	public float m_detectPeriscopeMaxDist;
	public float m_detectPeriscopeTimeAtMax;
	public float m_detectPeriscopeSubSpeedMultiplier;	// faster moving subs get seen quicker
	
	private float m_detectPeriscopeCurrentTime;	// increases as sub is in view
	
	// cache
	private float m_detectPeriscopeMaxDistSq;
	
	private ConvoyDestroyer m_destroyerScript;
	private ShipInfo m_shipInfoScript;
	
	bool m_enabled;
	
	void Awake()
	{
		m_enabled = true;
	}
	
	void Start()
	{
		m_shipInfoScript = GetComponent<ShipInfo>();
		m_destroyerScript = GetComponent<ConvoyDestroyer>();
		
		m_detectPeriscopeCurrentTime = 0.0f;
		
		// Squared once so the per-frame range test can compare against sqrMagnitude.
		m_detectPeriscopeMaxDistSq = m_detectPeriscopeMaxDist * m_detectPeriscopeMaxDist;
	}
	
	void Update()
	{
		// Every early return below clears the timer, so spotting needs unbroken exposure.
		if(!m_enabled)
		{
			m_detectPeriscopeCurrentTime = 0.0f;
			return;
		}
		
		if(m_shipInfoScript && m_shipInfoScript.IsSinking())
		{
			m_detectPeriscopeCurrentTime = 0.0f;
			return;
		}
		
		if(m_destroyerScript && m_destroyerScript.IsSurfaceAttack())
		{
			m_detectPeriscopeCurrentTime = 0.0f;
			return;
		}
		
		// if sub is submerged to periscope depth or has not got periscope up:
		if((int)SubMovement.Instance.transform.position.y < SubMovement.m_depthTargets[1] ||
		!SubMovement.Instance.m_scopeUp)
		{
			m_detectPeriscopeCurrentTime = 0.0f;
			return;
		}
		
		Vector3 distToSub = (SubMovement.Instance.transform.position - transform.position);
		
		// if sub is beyond the max distance periscope will not be seen:
		if(distToSub.sqrMagnitude > m_detectPeriscopeMaxDistSq)
		{
			m_detectPeriscopeCurrentTime = 0.0f;
			return;
		}
		
		// Speed raises the rate of accumulation from 1× when still to the multiplier at full
		// speed; a multiplier of 3 at half speed gives 2×.
		float subSpeedVal = Mathf.Clamp01(Mathf.Abs(SubMovement.m_speedValue));
		float detectNegPercent = 1.0f + ((m_detectPeriscopeSubSpeedMultiplier - 1.0f) * subSpeedVal);
		m_detectPeriscopeCurrentTime += Time.deltaTime * detectNegPercent;
		
		// The threshold scales with distance: with 10 s at max and a 1000 m maximum, a sub at 500
		// m is seen after 5 s, while at 100 m the 1 s result is raised to the 2 s floor.
		float percentDistFromOur = m_detectPeriscopeTimeAtMax * (distToSub.magnitude/m_detectPeriscopeMaxDist);
		percentDistFromOur = Mathf.Clamp(percentDistFromOur, 2, m_detectPeriscopeTimeAtMax);
		
		// Easy needs 50% longer exposure.
		if(GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
			percentDistFromOur *= 1.5f;
		
		// m_ignoreSub suppresses the alert, but the timer keeps growing.
		if(m_detectPeriscopeCurrentTime >= percentDistFromOur && !GameSettings.Instance.m_ignoreSub)
		{
			Convoy.Instance.AlertEscorts(SubMovement.Instance.transform.position);
			
			if(GameSettings.Difficulty < GameSettings.e_Difficulty.Sim)
			{
				// Above y −4 the message reports the sub on the surface; deeper, it reports the
				// periscope.
				if(SubMovement.Instance.transform.position.y > -4.0f)
					Notifications.WarnPlayer("Submarine seen!", "Your sub was spotted on the surface by " + m_shipInfoScript.GetDisplayName());
				else
					Notifications.WarnPlayer("Periscope seen!", "Your periscope was spotted by " + m_shipInfoScript.GetDisplayName());
			}
			
			// Takes 3 s off the timer instead of clearing it, so continued exposure alerts again
			// after 3 more seconds of accumulated time.
			m_detectPeriscopeCurrentTime -= 3.0f;
		}
	}
	
	public void EnableDetection()
	{
		m_enabled = true;
	}
	
	public void DisableDetection()
	{
		m_enabled = false;
	}
}

/*
 * A pooled piece of floating wreckage. On spawn it gets random bobbing from PitchAndRoll and a
 * negative surface offset, then rises at m_riseSpeed per second until it sits on the water.
 */
using UnityEngine;

public class DebrisPiece : MonoBehaviour {
	
	PitchAndRoll m_par;
	AttachToWaterSurface m_aws;
	
	float m_riseTime;
	float m_riseSpeed;
	
	void Awake() {
		m_aws = GetComponent<AttachToWaterSurface>();
		m_par = GetComponent<PitchAndRoll>();
		
		m_riseSpeed = 3.0f;
	}
	
	void OnSpawned() {
		m_par.m_pitchSpeed = UnityEngine.Random.Range(2.5f,3.5f);
		m_par.m_pitchAmount = UnityEngine.Random.Range(7f,12f);
		m_par.m_rollSpeed = UnityEngine.Random.Range(2.5f,3.5f);
		m_par.m_rollAmount = UnityEngine.Random.Range(7f,12f);
		
		m_aws.m_offset = UnityEngine.Random.Range(-5,-15);
	}
	
	void Update() {
		if(m_aws.m_offset < 0) {
			m_aws.m_offset += m_riseSpeed*Time.deltaTime;
		} else if(m_aws.m_offset > 0) {
			m_aws.m_offset = 0;
		}
	}
}

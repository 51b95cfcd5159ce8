/*
 * Fires a ship's deck gun at the player sub each frame, but only while the ship is afloat, the gun
 * can fire, the sub is not ignored, the sub is near the surface, and it is in range. The aim leads
 * the sub by its forward speed times the shell's flight time. Early shells in an attack miss by a
 * random error that shrinks with each shell. SubSighted lets the ship fire beyond its normal range
 * for 60 seconds.
 */
using UnityEngine;

public class ConvoyArmedShip : MonoBehaviour {
	/// <summary>
	/// Halved at night for the normal engagement check; a sub farther than this plus 500 is never
	/// fired on.
	/// </summary>
	public float m_attackDistance;
	/// <summary>
	/// Doubled at night; the aim error shrinks across this many shells.
	/// </summary>
	public int m_homeInShells;
	public float m_homeInError;
	
	// Behavior data
	private DeckGunFire m_deckGun;
	private GameObject m_playerSub;
	private float m_shellLastFiredTime;
	private int m_shellsFiredSinceAttackStart;
	private float m_lastSpottedTime;
	private ShipInfo m_shipInfoScript;

	// Use this for initialization
	void Start () {	
		m_playerSub = GameObject.Find ("Sub");
		m_deckGun = GetComponent<DeckGunFire>();
		m_shipInfoScript = GetComponent<ShipInfo>();
		m_shellLastFiredTime = 0;
		m_shellsFiredSinceAttackStart = 0;
		m_lastSpottedTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
		UpdateFire();
	}

	void UpdateFire()
	{
		if (m_shipInfoScript.IsSinking())
		{
			return;
		}

		if (!m_deckGun.CanFire())
		{
			return; // I am still reloading
		}
		
		if(GameSettings.Instance.m_ignoreSub) {
			return;
		}

		// A sub deeper than 2 units below the surface cannot be targeted.
		if(m_playerSub.transform.position.y < -2.0) {
			return; // not touching the surface
		}
		
		Vector3 convoyToSub = m_playerSub.transform.position - transform.position;
		float distance = convoyToSub.magnitude;

		if(distance > m_attackDistance + 500) {
			return;
		}

		float attackDistance = m_attackDistance;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night) {
			attackDistance *= 0.5f;
		}

		// For 60 seconds after a sighting the ship fires out to the unhalved distance plus 500.
		bool recentlySpotted = Time.timeSinceLevelLoad - m_lastSpottedTime < 60;
		if(distance > attackDistance && !recentlySpotted)
		{				
			return;
		}

		Vector3 position = m_playerSub.transform.position;
		float timeOfFlight = m_deckGun.GetTimeOfFlight(position);
		Vector3 submarineMove = m_playerSub.transform.forward * SubMovement.Instance.m_speed * timeOfFlight;
		position += submarineMove;
		position.y = 1;
		
		// A 60-second pause in firing starts a new attack, so the aim error begins large again.
		if(Time.timeSinceLevelLoad - m_shellLastFiredTime > 60) {
			m_shellsFiredSinceAttackStart = 0;
		}

		m_shellLastFiredTime = Time.timeSinceLevelLoad;

		int homingShells = m_homeInShells;
		if(GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night) {
			homingShells *= 2;
		}

		// Error = m_homeInError*(1-fired/homing)*clamp01(distance/m_attackDistance). With values
		// 40, 2 of 4 and half range this gives 40*0.5*0.5=10. Shells after the homing count get no
		// error.
		if(homingShells > 0 && m_shellsFiredSinceAttackStart <= homingShells) {
			float attackFactor = distance / m_attackDistance;
			attackFactor = Mathf.Clamp01(attackFactor);
			float maxError = m_homeInError - (m_homeInError * m_shellsFiredSinceAttackStart / homingShells);			
			maxError *= attackFactor; //more error as the attack gets further away
			// The offset lies on a horizontal circle of radius exactly maxError, not inside it.
			float shellErrorAngle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
			Vector3 error = Vector3.zero;
			error.x = Mathf.Sin(shellErrorAngle);
			error.z = Mathf.Cos(shellErrorAngle);
			error *= maxError;
			position += error;
		}
		
		GameStats.currentConvoy.enemyShellsFired++;
		m_deckGun.FireDeckGun(position);
		m_shellsFiredSinceAttackStart++;
	}

	public void SubSighted(Vector3 pos) {
		m_lastSpottedTime = Time.timeSinceLevelLoad;
	}
}

/*
 * Moves a cargo ship each frame by turning it toward the convoy heading at 1 degree per second. It
 * eases its speed toward the lower of its own maxSpeed and the convoy speed, at no more than
 * m_maxAcceleration per second. It then advances the ship, keeps it at or below y 0, and reports
 * the speed to Pathing when one is present.
 */
using UnityEngine;

public class ConvoyCargoShip : MonoBehaviour {
	public ShipInfo shipInfo;
	public float m_maxAcceleration;		

	private float m_currentSpeed;
	private Pathing m_pathingScript;

	// Use this for initialization
	void Start () {
		shipInfo = GetComponent<ShipInfo>();
		if(shipInfo.m_convoy) {
			m_currentSpeed = shipInfo.m_convoy.m_speed;
		} else {
			m_currentSpeed = shipInfo.Speed;
		}
		m_pathingScript = GetComponent<Pathing>();
	}
	
	// Update is called once per frame
	void Update () {
		// Turning stops once the yaw is within 0.01 degrees; the sign of the ComputeNewBearing
		// result chooses the direction.
		if(Mathf.Abs(transform.rotation.eulerAngles.y - Convoy.Instance.m_heading) > .01)
		{
			float diffBearing = SubMovement.ComputeNewBearing(Convoy.Instance.m_heading, transform);
			
			float degreesToTurn = 1.0f*Time.deltaTime;
			if(diffBearing < 0) {
				degreesToTurn*=-1;
			}
			
			transform.Rotate(0, degreesToTurn, 0);
		}

		float destinationSpeed = shipInfo.maxSpeed;
		if(shipInfo.m_convoy && shipInfo.m_convoy.m_speed < destinationSpeed)
			destinationSpeed = shipInfo.m_convoy.m_speed;
		
		float speedDiff = destinationSpeed - m_currentSpeed;
		// Example: acceleration 2 and a 0.5 s frame allow a step of 1, and a remaining gap of 0.4
		// snaps to the target.
		float adjustedSpeedDiff = m_maxAcceleration * Time.deltaTime;
					
		if(Mathf.Abs(speedDiff) > adjustedSpeedDiff) {
			//accelerate or decelerate by the short fall subtracting the adjusted speed until
			//we're close enough to the destination speed
			if(speedDiff > 0) {
				m_currentSpeed += adjustedSpeedDiff;
			} else {
				m_currentSpeed -= adjustedSpeedDiff;
			}
		} else {
			m_currentSpeed = destinationSpeed;
		}

		shipInfo.SetSpeed(m_currentSpeed);
		
		transform.position += transform.forward * m_currentSpeed * Time.deltaTime;
		
		// Holds the ship at or below the surface plane.
		if(transform.position.y > 0f)
		{
			transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		}
		
        if (m_pathingScript)
		{
			m_pathingScript.ReportSpeed(m_currentSpeed);
			m_pathingScript.ReportTurnRate(0.0f);
		}
	}
}

/*
 * Predicts whether other registered objects will come within their combined radius of this one
 * within a lookahead time. Instances join a shared static list on Awake and OnSpawned and leave it
 * on OnDespawned and OnDestroy; Update prunes destroyed entries. DetectCollisions skips unspotted
 * torpedoes, samples each other pather over time and reports the nearest hit through its ref
 * parameters. Future positions follow a straight line or a circle, using the speed and turn rate
 * supplied through ReportSpeed and ReportTurnRate.
 */
using UnityEngine;
using System.Collections;

public class Pathing : MonoBehaviour {
	static System.Collections.ArrayList			m_pathers = null;

	public float								m_objectRadius;
	public float								m_lookaheadTime;
	/// <summary>
	/// Set only by ReportSpeed; it is 0 until that is called.
	/// </summary>
	float										m_speed;
	public float								m_turnRate;

	//==================================================
	void Awake()
	{
		AddToList();
	}

	// Use this for initialization
	void Start () {
	}
	
	//==================================================
	void OnSpawned()
	{
		AddToList();
	}
	void OnDespawned()
	{
		RemoveFromList();
	}
	void OnDestroy()
	{
		RemoveFromList();
	}

	//==================================================
	void AddToList()
	{
		if( m_pathers == null ){
			m_pathers = new System.Collections.ArrayList();
		}

		// No duplicate check is made, so each Awake or OnSpawned call adds another entry.
		// ArrayList.Remove takes out only one entry.
		m_pathers.Add( this );
	}

	//==================================================
	void RemoveFromList()
	{
		m_pathers.Remove( this );
	}

	//==================================================
	void Update () {
		// Destroyed objects test false, and removal happens in a second loop because changing an
		// ArrayList during foreach throws.
		System.Collections.ArrayList rem = new System.Collections.ArrayList();

		foreach( Pathing p in m_pathers ){
			if( !p ){
				rem.Add( p );
			}
		}

		foreach( Pathing p in rem ){
			m_pathers.Remove( p );
		}
	}

	//==================================================
	public bool DetectCollisions( ref GameObject collisionObj, ref Vector3 collisionPointOut, ref float collisionDistOut )
	{
		// The caller must pass a non-null object; otherwise nothing is checked.
		if( collisionObj == null ){ return false; }

		// -1 means no hit found yet.
		float shortestDist = -1;
		Vector3 shortestCollisionPoint = Vector3.zero;
		Pathing closestPath = null;

		Vector3 collisionPoint = Vector3.zero;
		float collisionDist = 0;

		foreach( Pathing otherPath in m_pathers ){
			if( otherPath == this ){ continue; }

			//Torpedoes that have not been spotted are ignored
			Torpedo otherTorpedoComponent = otherPath.gameObject.GetComponent<Torpedo>();
			if( otherTorpedoComponent && !otherTorpedoComponent.m_spotted ){
				continue;
			}

			if( CheckCollision( otherPath, m_lookaheadTime, ref collisionPoint, ref collisionDist ) ){
				if( shortestDist < 0 || collisionDist < shortestDist ){
					shortestDist = collisionDist;
					shortestCollisionPoint = collisionPoint;
					closestPath = otherPath;
				}
			}
		}

		// A hit at distance exactly 0 is not reported.
		if( shortestDist > 0 ){
			collisionObj = closestPath.gameObject;
			collisionPointOut = shortestCollisionPoint;
			collisionDistOut = shortestDist;
			return true;
		}

		return false;
	}

	//==================================================
	bool CheckCollision( Pathing otherPath, float maxTime, ref Vector3 collisionPoint, ref float collisionDist )
	{
		// A radius of 5 and a speed of 10 give a step of 0.5 s, with a floor of 0.1; the smaller
		// of the two objects' steps is used.
		float timeStep = Mathf.Max( m_objectRadius / m_speed, 0.1f );
		float timeStepOtherPath = Mathf.Max( otherPath.GetObjectRadius() / otherPath.GetObjectSpeed(), 0.1f );
		if( timeStepOtherPath < timeStep ){
			timeStep = timeStepOtherPath;
		}

		float curTime = 0;
		float time = 0;

		//Loop through time to see if the path can cause collision at any point
		while( time < maxTime ){
			if( CheckCollisionAtTime( otherPath, time, ref collisionPoint, ref collisionDist ) ){
				return true;
			}

			curTime = time;
			time += timeStep;
		}

		//If we skipped the end time in the loop, do it last
		if( ( maxTime - curTime ) > ( timeStep * 0.5f ) ){
			if( CheckCollisionAtTime( otherPath, maxTime, ref collisionPoint, ref collisionDist ) ){
				return true;
			}
		}

		return false;
	}

	//==================================================
	bool CheckCollisionAtTime( Pathing otherPath, float time, ref Vector3 collisionPoint, ref float collisionDist )
	{
		Vector3 pathPoint = Vector3.zero;
		Vector3 otherPathPoint = Vector3.zero;
		float minDist = m_objectRadius + otherPath.GetObjectRadius();

		if( !ComputeFuturePathPoint( time, ref pathPoint ) ){
			return false;
		}
		if( !otherPath.ComputeFuturePathPoint( time, ref otherPathPoint ) ){
			return false;
		}

		Vector3 vecDiff = otherPathPoint - pathPoint;
		if( vecDiff.magnitude < minDist ){
			float extraSpace = minDist - vecDiff.magnitude;
			float newDist = minDist - extraSpace;
			collisionPoint = pathPoint + ( vecDiff.normalized * newDist );
			// The reported distance is measured from this object's current position, not its
			// predicted one.
			vecDiff = collisionPoint - this.transform.position;
			collisionDist = vecDiff.magnitude;
			return true;
		}

		return false;
	}

	//==================================================
	bool ComputeFuturePathPoint( float time, ref Vector3 pathPoint  )
	{
		// An object with a radius below 0.1 never yields a path point, so it is never reported as
		// colliding.
		if( m_objectRadius < 0.1f ){
			return false;
		}

		if( Mathf.Abs( m_turnRate ) > 0.1f ){

			Vector3 turnCenter = Vector3.zero;
			Vector3 centerOffset = Vector3.zero;

			// A turn rate of 36 degrees per second and a speed of 10 give a period of 10 s, a
			// circumference of 100 and a radius of about 15.9. A negative rate gives a negative
			// radius, which puts the center on the left.
			float turnPeriod = 360 / m_turnRate;
			float turnCircumference = m_speed * turnPeriod;
			float turnRadius = turnCircumference / ( 2 * Mathf.PI );
			centerOffset = this.transform.right * turnRadius;
			turnCenter = centerOffset + this.transform.position;

			pathPoint = -centerOffset;

			float turnAngleRadians = m_turnRate * time * Mathf.Deg2Rad;
			pathPoint = pathPoint.RotateY( turnAngleRadians );

			pathPoint = pathPoint + turnCenter;
		}
		else{
			pathPoint =  this.transform.forward * time * m_speed;
			pathPoint = pathPoint + this.transform.position;
		}

		return true;
	}

	//==================================================
	public void ReportSpeed( float speed )
	{
		m_speed = speed;
	}

	//==================================================
	public void ReportTurnRate( float turnRate )
	{
		// Near-zero rates are stored as 0. ComputeFuturePathPoint also moves in a straight line
		// for any magnitude up to 0.1.
		if( Mathf.Abs( turnRate ) > float.Epsilon ){
			m_turnRate = turnRate;
		}
		else{
			m_turnRate = 0;
		}
	}

	//==================================================
	public float GetObjectRadius()
	{
		return m_objectRadius;
	}

	//==================================================
	public float GetObjectSpeed()
	{
		return m_speed;
	}
}

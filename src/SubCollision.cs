using UnityEngine;

public class SubCollision : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Any contact resets time scale. Hitting terrain also cuts throttle and sets the target depth
	/// to the current height, truncated to int.
	/// </summary>
	void OnCollisionEnter(Collision theCollision)
	{
		GameSettings.ResetTimeScale();
		float	force = theCollision.relativeVelocity.magnitude;
		
		// if it's terrain, set speed to 0
		if (theCollision.gameObject.name == "Terrain")
		{
			SubMovement.Instance.m_throttle = 0f;
			SubMovement.m_targetDepth = (int)transform.position.y;
		}
		
		// 2.5f'ish is the normal speed
		if (force > 2.5f)
		{
			Debug.Log("Sub collided with " + theCollision.transform.gameObject.name + " with a force of " + force);
			
			// Each hard hit is a flat 25. DamageTaken turns that into one random location hit plus
			// a flooding roll.
			int dam = 25;
			
			// DAMAGE THE SUB
			GameStats.currentConvoy.collisionDamageTaken += dam;
			SubDamage.Instance.DamageTaken(dam);
			SoundManager.Instance.PlayClip("ShipCollision");
			
			ShipInfo otherShip = theCollision.transform.GetComponent<ShipInfo>();

			// can't damage a ship that's just an object.
			// at least for now
			if (otherShip)
			{
				Notifications.WarnPlayer("Rammed!", "an enemy ship has rammed your sub");
				// full to double damage of our sub-to-ship collision
				int damShip = Random.Range(dam, dam * 2);
				// The integer Random.Range excludes its maximum, so the ship takes 25 to 49.
				otherShip.ApplyDamage(damShip);
			}
		}
	}
}

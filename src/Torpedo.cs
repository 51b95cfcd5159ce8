using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled torpedo: runs forward from launch, climbs toward the surface, alerts escorts once near
/// the surface, and on hitting a ship either clangs or detonates depending on arming distance and
/// dud roll.
/// </summary>
public class Torpedo : MonoBehaviour
{
	public static int	m_damage = 250;
	public static float	m_armingDistance = 250;
	private float m_drag;
	
	private static float m_dudChance = 0.125f;
	private bool m_dud;
	private bool m_detonated;
	
	public static float	m_maxClimbRate = 5;
	private float m_climbRate;
	
	public static float	m_maxLifetime = 180;
	/// <summary>
	/// Negative, so a torpedo keeps running for 25 seconds after its lifetime reaches zero before
	/// it is despawned.
	/// </summary>
	private static float m_killtime;
	private float m_lifetime;
	
	private float m_speed;
	private Vector3 m_launchPos;
	
	private WakeGenerator	m_wakeGen;
	private WaveGenerator	m_waveGen;
	
	private GameObject 		m_torpedoMesh;
	private GameObject 		m_particles;
	private GameObject 		m_chartBracket;
	
	public float			m_torpedoSpottedDistance;
	private ArrayList 		m_notifiedShips;
	
	public bool				m_spotted;

	public ShipInfo			m_targetShip;
	
	private Pathing			m_pathingScript;
	
	private void OnTriggerEnter(Collider other)
	{
		// A torpedo stays in place until its wakes fade, so later trigger contacts must not hit
		// again.
		if (m_detonated)
		{
			return;
		}

		ShipCollision shipCollision = other.GetComponent<ShipCollision>();
		if (!shipCollision)
		{
			return;
		}
		if (!shipCollision.m_torpedoes)
		{
			return;
		}

		// Hide the torpedo
		m_chartBracket.SetActive(false);
		m_torpedoMesh.SetActive(false);

		ShipInfo otherShipInfo = ShipInfo.Get(shipCollision);
		
		// Update the subs point of contact if it's being tracked
		otherShipInfo.SetSubSighting(m_launchPos);

		// Use the maximum wave/wake generator lifetime for despawning
		float despawnDelay = m_wakeGen.m_lifetime;
		if (m_waveGen.m_lifetime > despawnDelay)
		{
			despawnDelay = m_waveGen.m_lifetime;
		}
		
		// Set before the effects so that any re-entry during the despawn delay returns early.
		m_detonated = true;
		
		// Stop torpedo immediately so people can see when the torpedo clanged
		SetSpeed(0);
		m_torpedoMesh.GetComponent<Renderer>().enabled = false;

		// Stop the propeller splash particles
		m_particles.SetActive(false);
		
		// De-spawn the torpedo after the wakes run out
		PoolMgr.Pool.Despawn(gameObject.transform, despawnDelay);
		
		float distanceTravelled = (transform.position - m_launchPos).magnitude;
		
		// Below arming distance it always clangs, even when it is not a dud.
		if (distanceTravelled < m_armingDistance || m_dud)
		{	
			clang(otherShipInfo, distanceTravelled);
		}
		else
		{
			detonate(otherShipInfo);
		}
	}
	
	private void clang(ShipInfo otherShipInfo, float distanceTravelled)
	{
		string message;
		if (distanceTravelled < m_armingDistance)
		{
			// The 250 here is text only and will not follow a change to m_armingDistance.
			message = "impacted before reaching 250m arming range.";
		}
		else
		{
			message = "Torpedo was a dud.";
		}
		Notifications.NotifyPlayer("Torpedo failed to detonate!", message, Color.red);
		
		//Let the player know that the convoy has been damaged
		Convoy.Instance.ConvoyDamaged(otherShipInfo);
		
		//Lets make the explosion SFX
		SoundManager.Instance.PlayClipAtPosition(transform.position, "TorpedoClang1", 500);
	}
	
	private void detonate(ShipInfo otherShipInfo)
	{
		otherShipInfo.ApplyDamage(m_damage);
		Notifications.NotifyPlayer("Torpedo hit!", "damaged " + otherShipInfo.GetDisplayName());
				
		// Make the underwater explosion effect
		Transform explosion = FXManager.Instance.AddFXAtPosition(FXManager.FxType.UnderwaterExplosion, transform.position);
		
		SoundManager.Instance.PlayClipAtPosition(explosion.gameObject.transform.position, "TorpedoExplosion", 3000);
		
		// If the target ship is invisible then the fire fx need to be updated accordingly
		Transform fire = FXManager.Instance.AddFXAtPosition(FXManager.FxType.Fire1, transform.position);
		// Parented to the ship so the fire moves with it and its visibility can follow the ship's.
		fire.parent = otherShipInfo.transform;
		if (!otherShipInfo.Visible)
		{
			Rendering.SetRendererState(fire.gameObject, false, false);
		}
		otherShipInfo.AddFireFX(fire);
		
		// Add to the stats for the convoy when targets are hit
		GameStats.currentConvoy.torpedoesHit++;
	}

	private void Awake()
	{
		m_wakeGen = gameObject.transform.FindChild("WakeGenerator").GetComponent<WakeGenerator>();
		m_waveGen = gameObject.transform.FindChild("WaveGenerator").GetComponent<WaveGenerator>();
		m_torpedoMesh = gameObject.transform.FindChild("Torpedo01Mesh").gameObject;
		m_particles = gameObject.transform.FindChild("PropSplashParticle").gameObject;
		m_chartBracket = gameObject.transform.FindChild("ChartBracket").gameObject;
		
		m_notifiedShips = new ArrayList();
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Pool callback; every per-run field must be reset here because instances are reused.
	/// </summary>
	private void OnSpawned()
	{
		// Increment lifetime so the despawn doesn't break any FX
		m_killtime = -25.0f;
		
		// Range of distances to "sight" torpedoes at. Distance determines how much notice destroyers 
		// have before they respond to them.
		int minDist = 100;
		int maxDist = 350;
		if (GameSettings.Difficulty == GameSettings.e_Difficulty.Hard)
		{
			// Hard all have really good vision for torpedoes
			minDist = 300;
			maxDist = 500;
		}
		if (GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
		{
			minDist = 50;
			maxDist = 150;
		}
		// Stays zero when the spot roll fails, and a zero distance makes the squared check in
		// AlertNearbyDestroyers never pass.
		m_torpedoSpottedDistance = 0;	// Zero means destroyers never see it
		
		// Chance to be spotted at all
		float spotChance;
		if (GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
		{
			spotChance = 0.5f;
		}
		else if (GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
		{
			spotChance = 0.75f;
		}
		else
		{
			spotChance = 0.9f;
		}
		bool wasSpotted = (Random.Range(0.0f, 1.0f) < spotChance);
		// Was it spotted at all?
		if (wasSpotted)
		{
			// Integer overload of Random.Range, so maxDist itself is never chosen (Medium gives
			// 100 to 349).
			m_torpedoSpottedDistance = Random.Range(minDist, maxDist);
		}
		
		if (GameSettings.Instance.m_dudTorpedoes)
		{
			m_dud = (Random.Range(0.0f, 1.0f) <= m_dudChance);
		}
		else
		{
			m_dud = false;
		}
		
		m_detonated = false;
		m_spotted = false;
		m_notifiedShips.Clear();
		m_targetShip = null;
		m_climbRate = m_maxClimbRate * GameSettings.m_globalSpeedMultiplier;
		// Lifetime scales inversely with game speed: a multiplier of 2 gives 90 seconds instead of
		// 180.
		m_lifetime = m_maxLifetime * (1 / GameSettings.m_globalSpeedMultiplier);
		
		// Activate the mesh and particles
		m_torpedoMesh.SetActive(true);
		m_torpedoMesh.GetComponent<Renderer>().enabled = true;
		m_particles.SetActive(true);

		m_wakeGen.Clear();
		m_waveGen.Clear();
		
		m_chartBracket.SetActive(true);
		
		// Get the torpedos pathing script for tracking
		m_pathingScript = GetComponent<Pathing>();
	}
	
	private void OnDespawned()
	{
		// Clear any wakes
		m_wakeGen.Clear();
		m_waveGen.Clear();
	}
	
	private void Update()
	{
		if (m_pathingScript)
		{
			m_pathingScript.ReportSpeed(m_speed);
			m_pathingScript.ReportTurnRate(0.0f);
		}
		m_lifetime -= Time.deltaTime;
		if (m_lifetime < m_killtime)
		{
			PoolMgr.Pool.Despawn(transform);
		}
		
		// Nudges pitch one degree per frame back toward level; euler x under 180 is nose-down.
		float angleX = transform.rotation.eulerAngles.x;
		if (angleX <= 180 && angleX >= 0)
		{
			transform.Rotate(-1, 0, 0);
		}
		else if (angleX >= 180 && angleX <= 360)
		{
			transform.Rotate(1, 0, 0);
		}
		
		float posY = transform.position.y;
		
		if (posY < 0)
		{
			// Climb slows near the surface: at 10 m depth or more it is full rate, at 2 m it is
			// 0.2, never under 0.1.
			float m = Mathf.Clamp(Mathf.Abs(posY) / 10, 0.1f, 1.0f);	// Make the climb rate slower while it's underwater
			float z = Time.deltaTime * m_climbRate * m;

			transform.Translate(new Vector3(0, z, 0));
		}

		if (posY > 0)
		{
			// Clamp so the torpedo never rises above the water plane.
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}
		
		// Reduce the speed of the torpedo after its lifetime has run out
		if (m_lifetime < 0)
		{
			if (m_speed > 0)
			{
				// Drag is speed/16, so from full speed it stops about 16 seconds after lifetime
				// runs out.
				m_speed -= Time.deltaTime * m_drag;
			}
		}
		
		if (m_speed > 0)
		{
			Vector3 forward = transform.TransformDirection(Vector3.forward);
			transform.position += forward * m_speed * Time.deltaTime;
		}
		
		AlertNearbyDestroyers();
	}
	
	public void SetLaunchPos(Vector3 launchPos)
	{
		m_launchPos = launchPos;
	}
	
	public void SetSpeed(float speed)
	{
		m_speed = speed;
		
		// The torpedoe's drag is dependent on its speed
		m_drag = m_speed * 0.0625f;
	}
	
	public float GetSpeed()
	{
		return m_speed;
	}
	
	private void AlertNearbyDestroyers()
	{
		// Torpedoes that are traveling underwater don't see escorts
		if (transform.position.y < -3 || m_detonated)
		{
			return;
		}
		
		float vis = m_torpedoSpottedDistance;
		if (GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night)
		{
			// Reduce visibility if it's night
			vis *= 0.6f;
		}
		// Squared to compare against sqrMagnitude without a square root.
		float gSpottedDist = vis * vis;
		foreach (ShipInfo shipInfo in Convoy.Instance.m_convoyShips)
		{
			// Don't notify sinking escorts
			if (shipInfo.IsSinking())
			{
				continue;
			}
			if (shipInfo.Role == ShipInfo.RoleType.Escort)
			{
				Vector3 dist = shipInfo.transform.position - transform.position;
				if (dist.sqrMagnitude < gSpottedDist)
				{
					// Has this ship been alerted by this torpedo?
					if (!IsNotifiedShip(shipInfo))
					{
						// Each escort is alerted only once per torpedo run.
						m_notifiedShips.Add(shipInfo);
						m_spotted = true;
						ConvoyDestroyer cd = shipInfo.GetComponent<ConvoyDestroyer>();
						if (cd)
						{
							// Escorts get the submarine's current position, not the launch point.
							cd.SubSighted(SubInfo.Instance.transform.position);
							// Only show if the player is on a lower difficulty
							if (GameSettings.Difficulty < GameSettings.e_Difficulty.Sim)
							{
								Notifications.WarnPlayer("Torpedo seen!", "Your torpedo was spotted in the water by the enemy");
							}
						}
					}
				}
			}
		}
	}
	
	private bool IsNotifiedShip(ShipInfo ship)
	{
		for (int i = 0; i < m_notifiedShips.Count; i++)
		{
			ShipInfo si = m_notifiedShips[i] as ShipInfo;
			if (si == ship)
			{
				return true;
			}
		}
		return false;
	}
	
	public float GetTimeToTarget()
	{
		if (m_speed == 0)
		{
			return -1;
		}
		if (!m_targetShip)
		{
			return -1;
		}
		// Returns -1 once the target is behind the torpedo, since it can no longer close on it.
		if (Vector3.Angle(transform.forward, (m_targetShip.transform.position - transform.position)) > 90)
		{
			return -1;
		}
		float dist = Vector3.Distance(transform.position, m_targetShip.transform.position);
		// Straight-line distance over speed, ignoring target motion.
		return dist / m_speed;
	}
}

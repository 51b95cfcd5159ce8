using UnityEngine;

// A depth charge rolled off an escort's rack: it falls to the water, sinks, and explodes at its set depth,
// damaging the sub by its distance. Moves itself (no Rigidbody needed).
public class DepthCharge : MonoBehaviour
{
	// Time.timeSinceLevelLoad of the last explosion: escorts' sonar is deaf for a while after it.
	public static float s_lastNoiseTime;

	public float m_gravity = 9.8f;
	public float m_sinkRate = 8f;				// metres / sec once in the water
	public float m_waterDrag = 2f;				// how fast the throw's sideways speed dies in the water
	public float m_minDetonationDepth = 5f;		// the shallowest setting
	public float m_damageRadius = 40f;			// the sub takes damage inside this distance
	public int m_maxDamage = 100;				// at the point of the explosion
	public float m_shakeRadius = 100f;			// the sub feels it inside this distance
	public float m_maxLifetime = 120f;

	Vector3 m_velocity;
	float m_detonationDepth = -25f;
	bool m_inWater;
	float m_lifetime;

	public void SetInitialVelocity(Vector3 velocity)
	{
		m_velocity = velocity;
	}

	// y: the depth (world y, below 0) to explode at.
	public void SetDetonationDepth(float y)
	{
		m_detonationDepth = Mathf.Min(y, -m_minDetonationDepth);
	}

	void Start()
	{
		GameStats.currentConvoy.depthChargesDropped++;
	}

	void Update()
	{
		float dt = Time.deltaTime;
		m_lifetime += dt;

		if (!m_inWater)
		{
			m_velocity.y -= m_gravity * dt;
		}
		else
		{
			// sideways speed dies away, the charge settles to its sink rate
			float drag = Mathf.Clamp01(m_waterDrag * dt);
			m_velocity.x -= m_velocity.x * drag;
			m_velocity.z -= m_velocity.z * drag;
			m_velocity.y = Mathf.MoveTowards(m_velocity.y, -m_sinkRate, m_gravity * dt);
		}

		transform.position += m_velocity * dt;

		if (!m_inWater && transform.position.y <= 0f)
		{
			m_inWater = true;
			Vector3 splashPos = transform.position;
			splashPos.y = 0f;
			FXManager.Instance.AddFXAtPosition(FXManager.FxType.WaterSplash, splashPos);
		}

		if (m_inWater && transform.position.y <= m_detonationDepth)
			Explode();
		else if (m_lifetime > m_maxLifetime)
			Destroy(gameObject);
	}

	void Explode()
	{
		Destroy(gameObject);

		Vector3 position = transform.position;
		Vector3 surfacePos = position;
		surfacePos.y = 0f;

		// the escorts' sonar hears nothing for a while
		s_lastNoiseTime = Time.timeSinceLevelLoad;

		SubDamage subDamage = SubDamage.Instance;
		if (subDamage && !subDamage.m_subDestroyed)
		{
			float distance = Vector3.Distance(position, subDamage.transform.position);
			if (distance < m_damageRadius)
			{
				int damage = Mathf.RoundToInt(m_maxDamage * (1f - distance / m_damageRadius));
				if (!GameSettings.Instance.m_godMode)
					GameStats.currentConvoy.depthChargeDamageTaken += damage;
				Debug.Log("Depth charge exploded " + distance.ToString("F1") + " m from the sub: damage " + damage);
				subDamage.DamageTaken(damage);
				if (damage >= 25)
					Notifications.WarnPlayer("Depth charge!", "a depth charge exploded close to your sub");
			}
			else if (distance < m_shakeRadius)
			{
				CameraShake.ShakeCamera(1f);
			}
		}

		FXManager.Instance.AddFXAtPosition(FXManager.FxType.BoilingWater, surfacePos);
		FXManager.Instance.AddFXAtPosition(FXManager.FxType.DepthChargeExplosionIcon, surfacePos);
		SoundManager.Instance.PlayClipAtPosition(position, "WaterExplosion1", 3000);
	}
}

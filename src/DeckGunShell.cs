/*
 * A projectile launched by DeckGunFire, which overwrites the Awake defaults with speed, vertical
 * velocity, gravity, lifetime and owner. FixedUpdate moves it level in XZ at m_speed while
 * integrating vertical speed apart, or straight ahead when gravity is zero. Update plays an
 * incoming whistle for shells not fired by the player. When lifetime ends or the shell reaches sea
 * level, it makes a water explosion and alerts escorts within m_alertEscortRange. Hitting a
 * ShipCollision that accepts shells damages that ship and adds fire, stats and a notification.
 */
using UnityEngine;

public class DeckGunShell : MonoBehaviour {
    // All these values get set by whoever launches the shell (e.g., the deckgun pitch, yaw, and speed)
    public int m_damage;
    public float m_speed;
    private float m_range;
    public float m_gravity;
    public float m_velY;
    public float m_alertEscortRange;
    public float m_lifetime;
    public GameObject m_owner;
	bool m_playedIncoming;

    private void Awake()
    {
        // Damage value of the shell.  Tune this depending on hit points of ships and heavy they are
        m_damage = 50;
        m_speed = 700.0f;                       // meters / sec
        m_range = 3;                           // seconds of flight time
        m_gravity = 0.0f;
        m_velY = 0.0f;

        m_lifetime = m_range;
        m_owner = null;
    }

	void Start() {
		m_playedIncoming = false;
		ShipInfo info = ShipInfo.Get(m_owner);
		// Start runs after the launcher has set m_owner in the same frame, so the owner check sees
		// it.
		if(info && info.Role == ShipInfo.RoleType.Player) {
			m_playedIncoming = true;	  // player doesnt play incoming sound
		}
	}

    void Update()
    {
			
		// Plays once 2.8 seconds of lifetime remain; a shell with less lifetime plays it on its
		// first frame. Random.Range(1,10) yields 1 to 9, so the second clip plays four times in
		// nine.
		if(!m_playedIncoming && m_lifetime < 2.8f) {
			if(UnityEngine.Random.Range(1,10) <= 5) {
				SoundManager.Instance.PlayClipOnGameObject(gameObject, "IncomingShell2", 1500, true);
			} else {
				SoundManager.Instance.PlayClipOnGameObject(gameObject, "IncomingShell", 1500, true);
			}
			m_playedIncoming = true;
		}
		
        // Reduce shell lifetime
        m_lifetime -= Time.deltaTime;

        // Destroy the shell after its lifetime is up or if it sinks under the ocean
        if (m_lifetime <= 0.0f || transform.position.y <= 0.0f)
        {
            Vector3 explodePos = transform.position;
            // The explosion is placed on the water surface below the shell.
            explodePos.y = 0;
            FXManager.Instance.AddFXAtPosition(FXManager.FxType.UnderwaterExplosion, explodePos);
			SoundManager.Instance.PlayClipAtPosition(gameObject.transform.position, "WaterExplosion1", 1000);
            Destroy(gameObject);

            // Destroy takes effect at the end of the frame, so transform is still usable here.
            Convoy.Instance.AlertNearbyEscorts(transform.position, m_alertEscortRange);
        }
    }

    void FixedUpdate()
    {
        if (m_gravity > 0.0f)
        {
            // Project shell travel into XZ plane
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            // Vertical motion comes only from m_velY, so horizontal speed stays at m_speed however
            // the shell is pitched.
            forward.y = 0.0f;
            forward.Normalize();

            transform.position += forward * m_speed * Time.deltaTime;

            // Apply gravity
            m_velY -= m_gravity * Time.deltaTime;
            Vector3 velYVec = Vector3.up * m_velY * Time.deltaTime;
            transform.position += velYVec;
        }
        // If gravity isn't on, just travel forward
        else
        {
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            transform.position += forward * m_speed * Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        ShipCollision shipCollision = other.GetComponent<ShipCollision>();
        if (!shipCollision) {
			return;
		}
		// Shells pass through colliders whose ShipCollision has m_shells off.
		if(!shipCollision.m_shells) {
			return;
		}
		ShipInfo info = ShipInfo.Get(shipCollision.gameObject);
		
		info.ApplyDamage(m_damage);
		
		Vector3 fxpos = other.ClosestPointOnBounds(transform.position);
        FXManager.Instance.AddFXAtPosition(FXManager.FxType.ShellHitExplosion, fxpos);
		Transform hitFire = FXManager.Instance.AddFXAtPosition(FXManager.FxType.Fire1, fxpos);
		// The fire is parented to the hit ship, so it moves with it.
		hitFire.parent = other.transform;

     
		if(info.Role == ShipInfo.RoleType.Player) {
			GameStats.currentConvoy.enemyShellsHit++;
			SoundManager.Instance.PlayClipAtPosition(gameObject.transform.position, "Explosion", 1000);
			Notifications.WarnPlayer("Shell hit!", "you were damaged by incoming artillery");
		} else {
			// Only non-player ships are given the fire effect to track.
			info.AddFireFX(hitFire);
			GameStats.currentConvoy.shellsHit++;
			Notifications.NotifyPlayer("Shell Hit!", "you have damaged " + info.GetDisplayName());
		}
        Destroy(gameObject);
    }

}

using UnityEngine;
using System.Collections.Generic;

// This script will set all the particles in a prefab or particle group to certain values,
// depending on certain things. For example, some particles should be larger as the ship goes faster.
// Also, some particles should only start being emitted from a certain depth.
public class ScaleParticles : MonoBehaviour {
    private float m_baseEmissionRate;
    private float m_baseSpeed;
    private float m_baseSize;

    private ShipInfo shipInfo;

    public bool m_disableAtMinDepth = true;
    public bool m_destroyAtMinDepth;
    public int m_minDepth;

    public bool m_disableAtMaxDepth;
    public bool m_destroyAtMaxDepth;
    public int m_maxDepth;

    public bool m_scaleByTime; // used for booms and things like that
    public float m_maxTime; // Timer for the above.

    public bool m_scaleBySpeed;

    public bool m_scaleEmissionRate;
    public bool m_scaleSpeed;
    public bool m_scaleSize;

    private float m_maxSpeed;

    private float m_updateTimer;
    private float m_scaleTimer;

    private List<ParticleSystem> m_particleSystems;

    void Start() {
        // Without ShipInfo the speed scaling uses 15 as the maximum speed.
        shipInfo = ShipInfo.Get( this );
        if ( shipInfo ) {
            m_maxSpeed = shipInfo.maxSpeed;
        } else {
            m_maxSpeed = 15f;
        }

        // Find all the particle system childern
        ParticleSystem[] partSyss = transform.GetComponentsInChildren<ParticleSystem>();

        m_particleSystems = new List<ParticleSystem>();
        m_particleSystems.AddRange( partSyss );

        // Add self to the list
        if ( GetComponent<ParticleSystem>() ) {
            m_particleSystems.Add( GetComponent<ParticleSystem>() );

            // cache the base values
            m_baseEmissionRate = GetComponent<ParticleSystem>().emissionRate;
            m_baseSpeed = GetComponent<ParticleSystem>().startSpeed;
            m_baseSize = GetComponent<ParticleSystem>().startSize;
        }

        if ( m_scaleByTime ) {
            // The timer starts full and counts down each frame, giving a scale from 1 down to 0.
            m_scaleTimer = m_maxTime;
        }
    }

    void Update() {

        // Reduce the scale timer every update
        if ( m_scaleByTime ) {
            m_scaleTimer -= Time.deltaTime;
        }
        
        // every so not every frame we set all the values
        m_updateTimer -= Time.deltaTime;
        // Settings are applied at most once per second to limit work; the first pass happens on
        // the first frame.
        if ( m_updateTimer > 0 ) {
            return;
        }
        m_updateTimer = 1f;

        // These should almost never be used.
        if ( m_destroyAtMinDepth && Mathf.Round( transform.position.y ) <= m_minDepth ||
            m_destroyAtMaxDepth && Mathf.Round( transform.position.y ) >= m_maxDepth ) {
            // Destruction is retried each second until every particle has died.
            DestroyWhenFinished();
            return;
        }

        bool emit = true;
        float scale = 1f;

        // calculate the scale value based on the values dependencies, like how fast the ship is going.
        if ( m_scaleBySpeed && shipInfo ) {
            // At half the maximum speed, emission rate, speed and size are halved; speeds above
            // the maximum scale past 1.
            scale = shipInfo.Speed / m_maxSpeed;
            // Speeds that round to zero stop emission even though scale is still set.
            emit = Mathf.Round( shipInfo.Speed ) > 0f;
        }

        // If scaling by time and the timer has stopped, then emission is false. Also, scale is set to 0, and all the particles die.
        if ( m_scaleByTime ) {
            if ( m_scaleTimer <= 0f ) {
                emit = false;
                scale = 0f;
            } else {
                scale = m_scaleTimer / m_maxTime;
            }
        }

        // These should almost never be used.
        if ( m_disableAtMinDepth ) {
            emit = emit && Mathf.Round( transform.position.y ) >= m_minDepth;
        }
        if ( m_disableAtMaxDepth ) {
            emit = emit && Mathf.Round( transform.position.y ) <= m_maxDepth;
        }

        // If this is false, turn everything off. This was supposed to be an optimization, made it just run slower it seems.
        if ( !GUIDebug.Instance.EmitParticles() ) {
            emit = false;
        }

        // If we have a particle system, then enable emitting and set our particle values.
        if ( particleSystem ) {
            particleSystem.enableEmission = emit;

            if ( m_scaleEmissionRate ) {
                particleSystem.emissionRate = m_baseEmissionRate * scale;
            }

            if ( m_scaleSpeed ) {
                particleSystem.startSpeed = m_baseSpeed * scale;
            }

            if ( m_scaleSize ) {
                particleSystem.startSize = m_baseSize * scale;
            }
        }
    }

    // If this is called, kill the particles and free them from their parents when ready, then delete gameobjects on the list when ready.
    private void DestroyWhenFinished() {

        bool allDone = true;

        // Loop through all the particle systems
        foreach ( ParticleSystem partSys in m_particleSystems ) {
            // Stopping emission lets live particles finish naturally rather than vanish.
            if ( partSys.enableEmission ) {
                partSys.enableEmission = false;
            }

            // If all the systems don't have 0 particles, the we aren't done being destroyed.
            if ( partSys.particleCount > 0 ) {
                allDone = false;
            }
        }

        // if all the particles are dead
        if ( allDone ) {

            // re-enable particle emission for all of them, so they don't stop emitting the next time they are used
            foreach ( ParticleSystem partSys in m_particleSystems ) {
                partSys.enableEmission = true;
            }

            FXManager.Instance.RemoveFX( transform );
        }
    }
}

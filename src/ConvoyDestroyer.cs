using UnityEngine;
using System;

public class ConvoyDestroyer : MonoBehaviour
{
    public float m_maxTurnRate;
    public float m_maxAcceleration;
    public float m_maxDeceleration;

    public int[] m_surfaceAttackSpeed;
    public float m_surfaceSightingDistance;
    public float m_surfaceAttackDistance;
    public float m_surfaceSteeringDistance;
    public float m_SurfaceAttackMinTime;

    public float m_collisionAvoidanceTime;
    public float m_targetSearchInterval;

    public float m_pingReplyDelayAt1000M;
    public float m_minSonarSpeed;
    public float m_maxSonarSpeed;
    public float m_subSpeedSonarDistanceBoost;
    public float m_subDepthSonarDistancePenalty;
    public float m_submergedDetectMaxDistance;
    public float m_submergedAttackMaxTime;
    public float m_submergedAttackSpeed;

    public float[] m_maxSearchTime;
    public float m_rejoinConvoySpeed;
    public float m_rejoinConvoyDistance;

    public float m_submergedListenSpeed;
    public float m_submergedListenMinTime;
    public float m_submergedListenMaxTime;

    public GameObject m_depthChargeObj;
    public float m_dropChargesSpeed;
    public float m_dropChargesMaxDistance;
    public float m_dropChargesMaxTime;
    public float m_dropChargeInterval;
    public GameObject m_dropChargePointLeft;
    public GameObject m_dropChargePointRight;
    public Vector3 m_dropChargeVelocityLeft;
    public Vector3 m_dropChargeVelocityRight;

    public float m_thermoclineMaxSonarRangeReduction;

    public float m_subSightedPositionErrorMax;
    public float m_sonarDetectChanceAtMinDist;
    public float m_sonarDetectChanceAtMaxDist;
    public float m_sonarPositionErrorMax;
    public float m_zigzagTime;
    public float m_zigzagAngle;
    public float m_decoyFurtherSuccessPercent;

    public int m_homeInShells;
    public float m_homeInError;

    // Internal /////////////////

    // The destroyer's state
    private float m_speed;
    private float m_desiredSpeed;
    private Vector3 m_desiredHeadingVector;
    public float m_currentTurnRate;

    private bool m_collisionAvoid;
    private float m_collisionAvoidTime;
    private float m_collisionAvoidSpeed;
    private Vector3 m_collisionAvoidHeadingVector;
    private enum e_collisionFacing {
        upAndRight = 0,
        downAndRight = 1,
        downAndLeft = 2,
        upAndLeft = 3
    };

    // Current state
    public enum e_destroyerState {
        idle,
        escort,
        startAttack,
        surfaceAttack,
        submergedAttack,
        submergedListen,
        dropCharges,
        rejoinConvoy,
        reorientConvoy
    };
    public e_destroyerState m_state;
    private float m_stateTime;

    // Target information
    private Vector3 m_targetPos;            // position we perceive the target to have
    private Vector3 m_targetPosAccurate;
    private Vector3 m_targetHeading;        // heading we perceive the target to be moving
    private float m_targetSpeed;           // speed we perceive the target to be moving
    private float m_targetTime;            // time that we last updated the target pos
    private enum e_targetStatus {
        none,
        surface,            // the target is on the surface in plain view
        submerged,          // the target is submerged
        decoy               // one or more decoys have been detected
    };
    private e_targetStatus m_targetStatus;

    // Player sub information
    private GameObject m_playerSub;             // pointer to the sub
    private SubInfo m_playerSubInfo;
    
    // Get information from other objects
    private Convoy m_convoyScript;
    private DeckGunFire m_deckGun;              // script for firing the deck gun

    // Stuff for the ping and reply
    private float m_pingReplyTime;
    private bool m_pingReply;

    // So sub detection not done every Update
    private float m_targetSearchTime;
    private bool m_searchedForTarget;           // true if the frame we did the search
    private float m_timeSinceTargetContact;
    private float m_timeSinceTargetOrDecoyContact;

    // Drop depth charges
    private float m_nextDepthChargeTime;
    private bool m_rightRack;

    // Structs to support structural integrity and collision avoidance
    private ShipInfo m_shipInfoScript;          // pointer to the ShipInfo component
    private float m_unitDamage;
    private float m_unitDamageSqrt;
    private Pathing m_pathingScript;            // pointer to the pathing component

    // For sound
    private static float m_lastPingSoundTime = 0f;
    private static float m_lastPingReplySoundTime = 0f;
    private float m_lastGeneralQuartersSound;
    private static float s_lastGeneralQuartersSound;
    private static bool s_alternateGeneralQuartersSound;

    // For homing shells
    private float m_currentZigzagTime;
    private bool m_currentZigzagSide;
    private int m_shellsFiredSinceAttackStart;
    private float m_shellLastFiredTime;

    // Initialize
    void Awake ()
    {
        GameObject Startup = GameObject.Find("Startup");
        m_convoyScript = Startup.GetComponent<Convoy>();

        m_shipInfoScript = GetComponent<ShipInfo>();
        m_pathingScript = GetComponent<Pathing>();
    }

    void Start()
    {
        m_state = e_destroyerState.escort;
        SetTargetStatus(e_targetStatus.none);
        SetState(e_destroyerState.escort);

        // Get the sub
        m_playerSub = GameObject.Find("Sub");
        m_playerSubInfo = m_playerSub.GetComponent<SubInfo>();

        // Create script for the DeckGun
        m_deckGun = GetComponent<DeckGunFire>();

        m_timeSinceTargetContact = 0.0f;
        m_timeSinceTargetOrDecoyContact = 0.0f;
        
        m_pingReply = false;
        m_pingReplyTime = 0.0f;

        m_targetSearchTime = UnityEngine.Random.Range(0.0f, m_targetSearchInterval);

        // Structural integrity
        m_unitDamage = 1.0f;
        m_unitDamageSqrt = 1.0f;

        m_collisionAvoid = false;
        m_currentTurnRate = 0.0f;

        // Drop charges
        m_rightRack = true;

        // sound
        m_lastPingSoundTime = 0.0f;
        m_lastPingReplySoundTime = 0.0f;
        m_lastGeneralQuartersSound = -100.0f;
        s_lastGeneralQuartersSound = -100.0f;
        s_alternateGeneralQuartersSound = false;

        // Shells
        m_currentZigzagSide = (UnityEngine.Random.Range(1, 10) > 5) ? true : false;
        m_currentZigzagTime = 0.0f;
        m_shellsFiredSinceAttackStart = 0;
        m_shellLastFiredTime = 0.0f;
    }

    // Update is called once per frame
    void Update ()
    {
        if (GameSettings.Instance.m_ignoreSub)
        {
            SetTargetStatus(e_targetStatus.none);
            if ((m_state != e_destroyerState.idle) &&
                (m_state != e_destroyerState.escort) &&
                (m_state != e_destroyerState.rejoinConvoy) &&
                (m_state != e_destroyerState.reorientConvoy))
            {
                SetState(e_destroyerState.rejoinConvoy);
            }
        }
        
        // Track how long it's been since the convoy lost contact with the sub. If it's been too
        // long, then have the convoy rejoin.
        UpdateTargetLostStatus();

        UpdatePingReply();
        UpdateState();
        UpdateSpeed();
        UpdateCollisionAvoidance();
        UpdateMovement();
    }

    //////////////////////////////////////////////////////////////////////////
    ///// movement regions
    
    void UpdateMovement()
    {
        // Explain to transform to take a turn if necessary and drive forward
        Vector3 headingVector = transform.TransformDirection(Vector3.forward);
        // Speed is applied along the current facing before the turn, so each frame moves along
        // last frame's heading.
        transform.position += m_speed * headingVector * Time.deltaTime;

        // Also make it turn
        float turnAmount = 0.0f;
        float desiredTurnRate = 0.0f;
        float turnAngle = 0.0f;
        float maxTurnRate = 1.0f;
        // Escort steers straight onto the convoy heading at a fixed 1 degree per second, ignoring
        // damage and collision avoidance; every other state uses the damage-scaled turn rate.
        if (m_state == e_destroyerState.escort)
        {
            // We turn fast when in escort state, but as if we're
            // turning on a screw -- we rotate rather than sliding
            maxTurnRate = 1.0f;

            // Determine the angle to turn
            if (Mathf.Abs(transform.rotation.eulerAngles.y - Convoy.Instance.m_heading) > 0.01f)
            {
                // The 0.01 degree check compares raw Euler Y against the convoy heading, so a
                // heading outside 0-360 never matches and keeps asking for a bearing.
                turnAngle = 
                    SubMovement.ComputeNewBearing(Convoy.Instance.m_heading,
                                                  transform);
            }
        }
        else
        {
            // We don't pay attention to collision avoidance if we're on the escort
            // because we're following the convoy's lead anyway. That and it would
            // probably introduce a lot of complications or possibilities for us to
            // end up in the wrong place on the convoy formation.

            maxTurnRate = m_maxTurnRate * m_unitDamageSqrt;

            // Check for a collision avoidance maneuver
            if (m_collisionAvoid)
            {
                turnAngle = GetXZVectorBearing(transform.forward, m_collisionAvoidHeadingVector);
            }
            else
            {
                turnAngle = GetXZVectorBearing(transform.forward, m_desiredHeadingVector);
            }
        }


        // Determine the desired turn rate, bounding it to the max turn rate
        if (Mathf.Abs(turnAngle) < maxTurnRate)
        {
            desiredTurnRate = turnAngle;
        }
        else
        {
            desiredTurnRate = maxTurnRate;
            if (turnAngle < 0.0f)
            {
                desiredTurnRate *= -1.0f;
            }
        }

        // Apply a simple movemnt model, which limits angular acceleration
        float turnRateDelta = desiredTurnRate - m_currentTurnRate;
        // Turn rate may change by at most 10 degrees per second per second, so the ship eases into
        // and out of turns instead of snapping.
        float angularVelocity = 10.0f * Time.deltaTime;
        if (Mathf.Abs(turnRateDelta) <= angularVelocity)
        {
            m_currentTurnRate = desiredTurnRate;
        }
        else
        {
            if (turnRateDelta < 0.0f)
            {
                angularVelocity *= -1.0f;
            }
            m_currentTurnRate += angularVelocity;
        }
        
        // Rotate the ship
        turnAmount = m_currentTurnRate * Time.deltaTime;
        // Rotation is about world-up only; the ship never pitches or rolls here.
        transform.Rotate(0.0f, turnAmount, 0.0f);
        m_shipInfoScript.CurrentTurnRate = m_currentTurnRate;

        // Prevent from rising too high when trying to avoid collisions
        Vector3 position = transform.position;
        // Y is capped at 0, so the hull can sink below the surface but never rises above it.
        position.y = Mathf.Min(0.0f, position.y);
        transform.position = position;
    }

    /// <summary>
    /// Counts down an active avoidance manoeuvre, and only when none is active and the ship still
    /// has health asks Pathing for a new collision. A new collision cannot override one already
    /// under way.
    /// </summary>
    void UpdateCollisionAvoidance()
    {
        // Track collision avoidance
        if (m_collisionAvoid==true)
        {
            m_collisionAvoidTime -= Time.deltaTime;
            if (m_collisionAvoidTime<=0.0f)
            {
                m_collisionAvoid = false;
            }
        }

        // Do collision checks
        if (!m_collisionAvoid && m_shipInfoScript.Health>0.0f)
        {
            // Make sure the pathing component knows how we're moving
            m_pathingScript.ReportSpeed(m_speed);
            m_pathingScript.ReportTurnRate(m_currentTurnRate);

            // Check for collisions
            GameObject collisionObj = null;
            Vector3 collisionPoint = Vector3.zero;
            float collisionDist = 0.0f;
            if (m_pathingScript.DetectCollisions(ref collisionObj,
                                                 ref collisionPoint,
                                                 ref collisionDist))
            {
                // Attempt to avoid collision                
                AvoidCollision(ref collisionObj, ref collisionPoint, collisionDist, m_currentTurnRate);
            }
        }
    }

    /// <summary>
    /// Starts an avoidance manoeuvre: hold current speed and steer toward our own starboard or port
    /// beam for a limited time. The sign of the beam vector picks the side.
    /// </summary>
    void AvoidCollision(ref GameObject collisionObj,
                        ref Vector3 initialCollisionPoint, 
                        float initialCollisionDist, float turnRate)
    {
        // Attempt to avoid a collision
        m_collisionAvoid = true;
        m_collisionAvoidSpeed = m_speed;
        m_collisionAvoidHeadingVector = transform.right;
        m_collisionAvoidTime = m_collisionAvoidanceTime;
        // A faster current turn gives a shorter manoeuvre, e.g. 5 deg/s gives 11 s. Below 1 deg/s
        // the inspector time is used, and the result is always capped at 20 s.
        if (m_currentTurnRate >= 1.0f)
        {
            m_collisionAvoidTime = 55.0f / m_currentTurnRate;
        }
        m_collisionAvoidTime = Mathf.Min(m_collisionAvoidTime, 20.0f);
        
        // Torpedoes are slightly more maneuverable, and we get a little more scared of them
        Torpedo torpPtr = collisionObj.GetComponent<Torpedo>();
        if (torpPtr != null)
        {
            // Against a torpedo we run 1.8x current speed; if we are stopped this is still zero.
            m_collisionAvoidSpeed *= 1.8f;
        }
           
        // Determine object facing
        e_collisionFacing collisionFacing;
        // Sort the other object's heading into quadrants relative to us: right or left of our
        // beam, and same or opposite direction of travel.
        if (Vector3.Dot(transform.right, collisionObj.transform.forward) >= 0.0f)
        {
            if (Vector3.Dot(transform.forward, collisionObj.transform.forward) >= 0.0f)
            {
                collisionFacing = e_collisionFacing.upAndRight;
            }
            else
            {
                collisionFacing = e_collisionFacing.downAndRight;
            }
        }
        else
        {
            if (Vector3.Dot(transform.forward, collisionObj.transform.forward) >= 0.0f)
            {
                collisionFacing = e_collisionFacing.upAndLeft;
            }
            else
            {
                collisionFacing = e_collisionFacing.downAndLeft;
            }
        }

        // Determine where our opponent is in relation to us
        int relativePos;
        Vector3 deltaPos = (collisionObj.transform.position - transform.position);
        Vector3 deltaPosDir = deltaPos.normalized;
        if (Vector3.Dot(transform.right, deltaPosDir) >= 0.0f)
        {
            // Object is to our right
            float dot = Vector3.Dot(transform.forward, deltaPosDir);
            // 0.707 is cos 45 degrees, so the bearing splits into 45-degree sectors: ahead,
            // forward of beam, aft of beam, astern.
            if (dot < -0.707f)
            {
                relativePos = 3;        // well astern
            }
            else if (dot < 0.0f)
            {
                relativePos = 2;        // aft of the beam
            }
            else if (dot < 0.707f)
            {
                relativePos = 1;        // forward of the beam
            }
            else
            {
                relativePos = 0;        // nearly dead ahead
            }
        }
        else
        {
            // Object is to our left
            float dot = Vector3.Dot(transform.forward, deltaPosDir);
            if (dot < -0.707f)
            {
                relativePos = 4;        // well astern
            }
            else if (dot < 0.0f)
            {
                relativePos = 5;        // aft of the beam
            }
            else if (dot < 0.707f)
            {
                relativePos = 6;        // forward of the beam
            }
            else
            {
                relativePos = 7;        // nearly dead ahead
            }
        }

        // Compute the sign to apply to that default turn
        float turnAmount = 1.0f;
        // A sign of -1 turns the beam vector to port, +1 keeps it to starboard. Objects on the
        // right send us left and vice versa. Ahead or astern, the other ship's facing picks the
        // side.
        switch (relativePos)
        {
            case 0:
                {
                    // Object is straight ahead, pick the "cheaper" turn
                    if (collisionFacing==e_collisionFacing.downAndLeft)
                    {
                        turnAmount = 1.0f;
                    }
                    else
                    {
                        turnAmount = -1.0f;
                    }
                    break;
                }
            case 1:
            case 2:
                {
                    turnAmount = -1.0f;
                    break;
                }
            case 3:
            case 4:
                {
                    if (collisionFacing==e_collisionFacing.upAndRight || collisionFacing==e_collisionFacing.downAndRight)
                    {
                        turnAmount = -1.0f;
                    }
                    else
                    {
                        turnAmount = 1.0f;
                    }
                    break;
                }
            case 5:
            case 6:
                {
                    turnAmount = 1.0f;
                    break;
                }
            case 7:
                {
                    if (collisionFacing==e_collisionFacing.downAndRight)
                    {
                        turnAmount = -1.0f;
                    }
                    else
                    {
                        turnAmount = 1.0f;
                    }
                    break;
                }
        }

        // Apply the sign
        m_collisionAvoidHeadingVector *= turnAmount;
    }
    
    //////////////////////////////////////////////////////////////////////////
    // ai update state regions

    float ComputeTurnAngle(Vector3 headingVector, float currentMaxTurnRate)
    {
        // Determine turn angle
        float turnAngle = GetXZVectorBearing(transform.forward, headingVector);

        // Determine maximum turn angle
        float maxTurnAmount = currentMaxTurnRate;
        if (turnAngle < 0.0f)
        {
            maxTurnAmount = -maxTurnAmount;
        }

        // Determine the angle to turn
        float desiredTurnAngle = maxTurnAmount * Time.deltaTime;
        float absDesired = Mathf.Abs(desiredTurnAngle);
        float absTurnAngle = Mathf.Abs(turnAngle);
        if (absTurnAngle < absDesired)
        {
            desiredTurnAngle = turnAngle;
        }

        return desiredTurnAngle;
    }

    /// <summary>
    /// True only in combat states, i.e. states the search timeout may break out of back to the
    /// convoy.
    /// </summary>
    public bool CanRejoinConvoy()
    {
        switch (m_state)
        {
            case e_destroyerState.idle:
            case e_destroyerState.escort:
            case e_destroyerState.rejoinConvoy:
            case e_destroyerState.reorientConvoy:
            {
                return false;
            }
            default:
            {
                return true;
            }
        }
    }

    void UpdateTargetLostStatus()
    {
        // When we can't find the target anymore, then call him gone and head
        // back to the convoy.

        m_timeSinceTargetContact += Time.deltaTime;
        m_timeSinceTargetOrDecoyContact += Time.deltaTime;
        // Decoy contacts also reset this timer, so a decoy in range keeps the ship hunting. The
        // difficulty casts to an index into m_maxSearchTime, which must hold an entry for every
        // difficulty.
        if ((m_timeSinceTargetOrDecoyContact > m_maxSearchTime[(int)GameSettings.Difficulty]) &&
            (CanRejoinConvoy()==true))
        {
            SetState(e_destroyerState.rejoinConvoy);
        }
    }

    public float GetLastSeenTime()
    {
        return m_timeSinceTargetContact;
    }

    void UpdateState()
    {
        // Track total time in state
        m_stateTime += Time.deltaTime;
        // Cleared every frame and set only on a frame that ran a search; UpdateSubmergedListen and
        // the debug GUI read it.
        m_searchedForTarget = false;

        // If we're totally destroyed, sit still
        if (m_unitDamage<float.Epsilon && m_state!=e_destroyerState.idle)
        {
            Debug.Log("Setting destroyer state to idle because m_unitDamage = " +
                        m_unitDamage + " (" + m_shipInfoScript.Health + "/" + m_shipInfoScript.maxHealth + ")");
            SetState(e_destroyerState.idle);
        }

        switch (m_state)
        {
            case e_destroyerState.idle:
                {
                    UpdateIdle();
                    break;
                }
            case e_destroyerState.escort:
                {
                    UpdateEscort();
                    break;
                }
            case e_destroyerState.startAttack:
                {
                    UpdateStartAttack();
                    break;
                }
            case e_destroyerState.surfaceAttack:
                {
                    UpdateSurfaceAttack();
                    break;
                }
            case e_destroyerState.submergedAttack:
                {
                    UpdateSubmergedAttack();
                    break;
                }
            case e_destroyerState.submergedListen:
                {
                    UpdateSubmergedListen();
                    break;
                }
            case e_destroyerState.dropCharges:
                {
                    UpdateDropCharges();
                    break;
                }
            case e_destroyerState.rejoinConvoy:
                {
                    UpdateRejoinConvoy();
                    break;
                }
            case e_destroyerState.reorientConvoy:
                {
                    UpdateReorientConvoy();
                    break;
                }
        }
    }

    void UpdateSpeed()
    {
        // Compute current unit damage state
        float oldUnitDamage = m_unitDamage;
        // Health ratio clamped to 0-1. The square root is recomputed only when the ratio changes,
        // since it is reused by speed, turn rate and the idle check.
        m_unitDamage = m_shipInfoScript.Health / m_shipInfoScript.maxHealth;
        m_unitDamage = Mathf.Clamp01(m_unitDamage);
        if (Mathf.Abs(m_unitDamage-oldUnitDamage)>float.Epsilon)
        {
            m_unitDamageSqrt = Mathf.Sqrt(m_unitDamage);
        }
        
        // Get the desired speed
        float desiredSpeed = m_desiredSpeed * m_unitDamageSqrt;
        if (m_collisionAvoid==true)
        {
            desiredSpeed = m_collisionAvoidSpeed;
        }
        
        // Apply acceleration or deceleration to get from current to desired
        float delta = desiredSpeed - m_speed;
        float maxDelta;
        if (delta>0.0f)
        {
            // Acceleration and deceleration both scale by the global speed multiplier, matching
            // desired speeds that SetDesiredSpeed already scaled.
            maxDelta = m_maxAcceleration * GameSettings.m_globalSpeedMultiplier * Time.deltaTime;
        }
        else
        {
            maxDelta = m_maxDeceleration * GameSettings.m_globalSpeedMultiplier * Time.deltaTime;
        }
        if (Mathf.Abs(delta)>maxDelta)
        {
            if (delta>0.0f)
            {
                m_speed += maxDelta;
            }
            else
            {
                m_speed -= maxDelta;
            }
        }
        else
        {
            m_speed = desiredSpeed;
        }
        m_shipInfoScript.SetSpeed(m_speed);
    }

    void UpdateIdle()
    {
        // Sit still, but periodically check to see if we're more together than the m_unitDamage flag
        // says.
        SetDesiredSpeed(0.0f);

        // Leaving idle always goes to escort, even if the ship was fighting before it was
        // disabled.
        if (m_unitDamage > float.Epsilon)
        {
            Debug.Log("Taking destroyer out of idle because m_unitDamage = " +
                        m_unitDamage + " (" + m_shipInfoScript.Health + "/" + m_shipInfoScript.maxHealth + ")");
            SetState(e_destroyerState.escort);
        }
    }

    void UpdateEscort()
    {
        if (UpdateTargetSearchTime()==true)
        {
            e_targetStatus targetStatus = UpdateTargetSearch(false);
            // While escorting, only a visual surface sighting counts; sonar and decoy results are
            // dropped so escorts do not break formation on sonar alone.
            if(targetStatus != e_targetStatus.submerged &&
                targetStatus != e_targetStatus.decoy)
            {
                // Only change the status if the target is showing, when in escort
                SetTargetStatus(targetStatus);
            }
            m_searchedForTarget = true;
        }

        // If we've found the target, render immediate attack
        if (m_targetStatus==e_targetStatus.surface)
        {
            // Update associated parameters to get a prediction
            // of where we think the sub will be when we get there
            UpdateTarget(m_playerSub.transform.position,
                         m_playerSub.transform.position,
                         m_playerSub.transform.forward,
                         m_playerSubInfo.Speed);
            // Goes straight to surfaceAttack, skipping startAttack, so contact timers are not
            // reset and time scale is not reset here.
            SetState(e_destroyerState.surfaceAttack);
        }
    }

    public void SetEscortSpeed()
    {
        if (m_state == e_destroyerState.escort)
        {
            // Dividing out the global multiplier undoes the multiply inside SetDesiredSpeed, so
            // the escort matches convoy speed exactly.
            SetDesiredSpeed(m_convoyScript.GetSpeed() / GameSettings.m_globalSpeedMultiplier);
        }
    }

    void UpdateStartAttack()
    {
        // A one-frame state: it resets time scale, then picks surface or submerged attack by the
        // sub's depth. Y at or above -2 counts as surfaced, the same line used everywhere in this
        // class.
        GameSettings.ResetTimeScale();
        // Immediately transition to another state
        if (m_playerSub.transform.position.y >= -2.0f)
        {
            SetState(e_destroyerState.surfaceAttack);
        }
        else
        {
            SetState(e_destroyerState.submergedAttack);
        }
    }

    void UpdateSurfaceAttack()
    {
        // Keep an eye on the target
        if (UpdateTargetSearchTime()==true)
        {
            SetTargetStatus(UpdateTargetSearch(true));
            m_searchedForTarget = true;
        }

        switch (m_targetStatus)
        {
            case e_targetStatus.submerged:
            case e_targetStatus.decoy:
            {
                // After a dive or decoy, keep the surface attack for at least
                // m_SurfaceAttackMinTime before changing to listening.
                if (m_stateTime > m_SurfaceAttackMinTime)
                {
                    SetState(e_destroyerState.submergedListen);
                }
                break;
            }
            case e_targetStatus.none:
            {
                // Losing sight only changes to listening if the sub actually dived. A surfaced sub
                // out of sight keeps us steering at the last estimate.
                if (m_playerSub.transform.position.y < -2.0f)
                {
                    SetState(e_destroyerState.submergedListen);
                }
                break;
            }
            default:
            {
                // Patrol alongside the target at a distance
                Vector3 alongsidePoint = GetPointAlongsideSubAtDistance(m_surfaceSteeringDistance);
                SetDesiredHeading(GetHeadingToTarget(alongsidePoint));

                // Shoot the deck gun from time to time
                float dist = GetEstimatedTargetDistance();
                if ((dist < m_surfaceAttackDistance) && m_deckGun.CanFire())
                {
                    // This acts a little "psychic" in that the boat sees an easy shot, fires, and then tracks the shell in
                    // flight. So it slightly cheats on projecting the sub's course.
                    Vector3 shellTarget = m_playerSub.transform.position;
                    float time = m_deckGun.GetTimeOfFlight(shellTarget);
                    // Leads the real sub position by its true forward speed times shell flight
                    // time, not the perceived track.
                    Vector3 travel = m_playerSub.transform.forward * SubMovement.Instance.m_speed * time;
                    shellTarget += travel;
                    shellTarget.y = 1.0f;
                    
                    // If the time between shots is too long, reset to non-homing
                    if ((Time.timeSinceLevelLoad - m_shellLastFiredTime) > 60.0f)
                    {
                        m_shellsFiredSinceAttackStart = 0;
                    }
                    m_shellLastFiredTime = Time.timeSinceLevelLoad;

                    // At night, more shells are needed to home in
                    int homeInShells = m_homeInShells;
                    if (GameSettings.Instance.m_timeOfDay==Lighting.e_TimeOfDay.Night)
                    {
                        homeInShells *= 2;
                    }

                    // Uses <=, so homeInShells+1 shells get scatter. Shot N has error
                    // m_homeInError*(1-N/homeInShells): with 4 shells and error 40, shot 0 is 40,
                    // shot 2 is 20 and shot 4 is 0. The distance factor scales it down further
                    // when close.
                    if (homeInShells > 0 && m_shellsFiredSinceAttackStart <= homeInShells)
                    {
                        // Determine the maxDevation, which is linearly related to the distance to the target
                        float targetDist = GetEstimatedTargetDistance();
                        float closeUp = targetDist / m_surfaceAttackDistance;
                        closeUp = Mathf.Clamp01(closeUp);
                        
                        // Reduce the "badness" of shots as we get closer (decrease the max deviation)
                        float maxDeviation = m_homeInError - ((m_homeInError * m_shellsFiredSinceAttackStart) / homeInShells);
                        maxDeviation *= closeUp;

                        // Offset the target position in a random direction
                        float theta = UnityEngine.Random.Range(0.0f, 2.0f*Mathf.PI);
                        Vector3 deviation = Vector3.zero;
                        deviation.x = Mathf.Sin(theta);
                        deviation.z = Mathf.Cos(theta);
                        deviation *= maxDeviation;
                        shellTarget += deviation;
                    }

                    // Fire
                    GameStats.currentConvoy.enemyShellsFired++;
                    
                    m_deckGun.FireDeckGun(shellTarget);
                    // Time scale is reset so the player is not fast-forwarding while a shell is in
                    // flight.
                    GameSettings.ResetTimeScale();
                    Notifications.WarnPlayer("Shell incoming!", m_shipInfoScript.GetDisplayName() + " has fired on you");
                    
                    // We have fired another shell
                    m_shellsFiredSinceAttackStart++;
                }
                break;
            }
        }
    }

    void UpdateSubmergedAttack()
    {
        // A surface status changes to surfaceAttack. Any other status, including none, keeps
        // running at the dead-reckoned estimate.
        switch (m_targetStatus)
        {
            case e_targetStatus.surface:
            {
                SetState(e_destroyerState.surfaceAttack);
                break;
            }
            default:
            {
                // Just zig zag a little. (well, a lot)
                UpdateZigzagHeading(GetHeadingToTarget(GetEstimatedTargetPos()));

                // As he gets close, drop depth charges, or stop and listen
                // if we've been at it too long.
                Vector3 estimatedTargetPos = GetEstimatedTargetPos();
                // Range is measured flat on the surface so target depth does not delay the charge
                // run.
                estimatedTargetPos.y = 0.0f;
                Vector3 delta = estimatedTargetPos - transform.position;
                if (delta.magnitude < m_dropChargesMaxDistance)
                {
                    SetState(e_destroyerState.dropCharges);
                }
                else if (m_stateTime > m_submergedAttackMaxTime)
                {
                    // We won't necessarily hear anything, but there's no point in
                    // waiting here forever.
                    SetState(e_destroyerState.submergedListen);
                }
                break;
            }
        }
    }

    void UpdateSubmergedListen()
    {
        // Check for updated position every so often
        if (Time.timeSinceLevelLoad > (DepthCharge.s_lastNoiseTime + 4.0f) &&
             UpdateTargetSearchTime()==true)
        {
            SetTargetStatus(UpdateTargetSearch(true));
            m_searchedForTarget = true;
        }

        // Play a noise while listening, to simulate the active sonar pings
        if (m_searchedForTarget==true)
        {
            PlayPing();
            if (GameSettings.Instance.m_visibleSonar)
            {
                Transform pingRing = FXManager.Instance.AddFXAtPosition(FXManager.FxType.PingRing, transform.position);
                float ringRadius = GetSubmergedDetectionDistance(m_playerSub.transform.position.y);
                // The visual ring uses the detection range for the sub's real depth, clamped to
                // between 1 and three times the base maximum.
                ringRadius = Mathf.Clamp(ringRadius, 1.0f, 3.0f*m_submergedDetectMaxDistance);
                pingRing.gameObject.GetComponent<PingRing>().m_maxRange = ringRadius;
            }
        }

        // If we can see the target's direct position, then immediately go into
        // attack. If we have a sonar contact, gather data for a while first.
        switch (m_targetStatus)
        {
            case e_targetStatus.surface:
            {
                SetState(e_destroyerState.surfaceAttack);
                return;
            }
            case e_targetStatus.submerged:
            case e_targetStatus.decoy:
            {
                // Turn toward the contact on each ping
                if (m_searchedForTarget==true)
                {
                    // Snap the heading to the contact only on ping frames; the zigzag below still
                    // overrides this frame's heading.
                    SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
                }
                // Holds a sonar contact for m_submergedListenMinTime to gather data before
                // committing to an attack run.
                if (m_stateTime > m_submergedListenMinTime)
                {
                    SetState(e_destroyerState.submergedAttack);
                    return;
                }
                break;
            }
        }

        // Head in the general direction of the sub
        SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
        
        // Zigzag around that heading while searching
        UpdateZigzagHeading(GetHeadingToTarget(GetEstimatedTargetPos()));

        // If we have a contact close by, drop charges
        Vector3 estimatedTargetPos = GetEstimatedTargetPos();
        estimatedTargetPos.y = 0.0f;
        Vector3 delta = estimatedTargetPos - transform.position;
        if (m_targetStatus==e_targetStatus.submerged || m_targetStatus==e_targetStatus.decoy)
        {
            if (delta.magnitude < m_dropChargesMaxDistance)
            {
                SetState(e_destroyerState.dropCharges);
            }
        }
        
        // Transition into attack once we've listened long enough
        if (m_stateTime > m_submergedListenMaxTime)
        {
            SetState(e_destroyerState.submergedAttack);
        }
    }

    void UpdateDropCharges()
    {
        Vector3 estimatedTarget = GetEstimatedTargetPos();
        Vector3 toTarget = (estimatedTarget - transform.position);
        float dot = Vector3.Dot(transform.forward, toTarget);
        // Keep steering for the target only while it is ahead. Once passed, hold course so the
        // ship runs over the spot instead of circling.
        if (dot > 0.0f)
        {
            SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
        }

        // The state change does not return, so one more charge may still drop this frame.
        if (m_stateTime > m_dropChargesMaxTime)
        {
            SetState(e_destroyerState.submergedListen);
        }

        // Drop charges on the sub in our present position (more or less)
        m_nextDepthChargeTime -= Time.deltaTime;
        // Interval is fixed per charge and the sides alternate. Entering this state sets the timer
        // to 0, so the first charge drops at once from the right rack on the first drop run.
        if (m_nextDepthChargeTime <= 0.0f)
        {
            m_nextDepthChargeTime = m_dropChargeInterval;
            if (m_rightRack)
            {
                // Fire right
                GameObject depthCharge = UnityEngine.Object.Instantiate(m_depthChargeObj, m_dropChargePointRight.transform.position, transform.rotation) as GameObject;
                DepthCharge dcScript = depthCharge.GetComponent<DepthCharge>();
                Vector3 velocity = transform.TransformDirection(m_dropChargeVelocityRight);
                dcScript.SetInitialVelocity(velocity);
                // Detonation depth comes from the estimate, which for sonar contacts holds the
                // true depth with only XZ error.
                dcScript.SetDetonationDepth(estimatedTarget.y);
            }
            else
            {
                // Fire left
                GameObject depthCharge = UnityEngine.Object.Instantiate(m_depthChargeObj, m_dropChargePointLeft.transform.position, transform.rotation) as GameObject;
                DepthCharge dcScript = depthCharge.GetComponent<DepthCharge>();
                Vector3 velocity = transform.TransformDirection(m_dropChargeVelocityLeft);
                dcScript.SetInitialVelocity(velocity);
                dcScript.SetDetonationDepth(estimatedTarget.y);
            }
            m_rightRack = !m_rightRack;
        }
    }

    void UpdateRejoinConvoy()
    {
        // Find the nearest transport [transport role] to us and rejoin formation
        ShipInfo nearestShipScript = m_convoyScript.FindNearestShip(transform.position, ShipInfo.RoleType.Transport);
        if (nearestShipScript)
        {
            // Alongside at a distance
            Vector3 alongsidePoint = GetPointAlongsideAtDistance(nearestShipScript.transform, 500.0f);
            UpdateTarget(alongsidePoint, alongsidePoint, nearestShipScript.transform.forward, nearestShipScript.Speed);
            SetDesiredHeading(GetHeadingToTarget(alongsidePoint));

            // If we're close to that ship, enter another state
            Vector3 delta = alongsidePoint - transform.position;
            if (delta.magnitude < m_rejoinConvoyDistance)
            {
                SetState(e_destroyerState.reorientConvoy);
            }
        }
        else
        {
            // No transport to join, just take up the convoy heading
            SetState(e_destroyerState.reorientConvoy);
        }
    }

    void UpdateReorientConvoy()
    {
        float desiredHeading = Convoy.Instance.m_heading;
        // A single wrap only corrects headings within one turn of 0-360.
        if (desiredHeading < 0.0f)
        {
            desiredHeading += 360.0f;
        }
        else if (desiredHeading >= 360.0f)
        {
            desiredHeading -= 360.0f;
        }
        SetDesiredHeading(desiredHeading);

        // If we've got the desired heading, transition again
        if (Mathf.Abs(desiredHeading - transform.rotation.eulerAngles.y)<5.0f)
        {
            SetState(e_destroyerState.escort);
        }
    }

    public void SetState(e_destroyerState newState)
    {
        // Keep track of the old state for transition actions
        e_destroyerState oldState = m_state;

        // Get it on
        m_state = newState;
        // State time is zeroed before the transition hooks so they all start from a clean timer.
        m_stateTime = 0.0f;
        switch (newState)
        {
            case e_destroyerState.idle:
            {
                TransitionToIdleState(oldState);
                break;
            }
            case e_destroyerState.escort:
            {
                TransitionToEscortState(oldState);
                break;
            }
            case e_destroyerState.startAttack:
            {
                TransitionToStartAttackState(oldState);
                break;
            }
            case e_destroyerState.surfaceAttack:
            {
                TransitionToSurfaceAttackState(oldState);
                break;
            }
            case e_destroyerState.submergedAttack:
            {
                TransitionToSubmergedAttackState(oldState);
                break;
            }
            case e_destroyerState.submergedListen:
            {
                TransitionToSubmergedListenState(oldState);
                break;
            }
            case e_destroyerState.dropCharges:
            {
                TransitionToDropChargesState(oldState);
                break;
            }
            case e_destroyerState.rejoinConvoy:
            {
                TransitionToRejoinConvoyState(oldState);
                break;
            }
            case e_destroyerState.reorientConvoy:
            {
                TransitionToReorientConvoyState(oldState);
                break;
            }
        }

        // General quarters sounds only on the move from a non-combat state into a combat state,
        // never between combat states.
        if (EnteringBattle(oldState, newState) == true)
        {
            PlayGeneralQuartersSound();
        }
    }

    void TransitionToIdleState(e_destroyerState oldState)
    {
    }

    void TransitionToEscortState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_convoyScript.GetSpeed() / GameSettings.m_globalSpeedMultiplier);
        SetDesiredHeading(m_convoyScript.GetHeading());
    }

    void TransitionToStartAttackState(e_destroyerState oldState)
    {
        m_timeSinceTargetContact = 0.0f;
        m_timeSinceTargetOrDecoyContact = 0.0f;
    }

    void TransitionToSurfaceAttackState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_surfaceAttackSpeed[(int)GameSettings.Difficulty]);
        SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
    }

    void TransitionToSubmergedAttackState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_submergedAttackSpeed);
        SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
    }

    void TransitionToSubmergedListenState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_submergedListenSpeed);
        SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
    }

    void TransitionToDropChargesState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_dropChargesSpeed);
        SetDesiredHeading(GetHeadingToTarget(GetEstimatedTargetPos()));
        m_nextDepthChargeTime = 0.0f;
    }

    void TransitionToRejoinConvoyState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_rejoinConvoySpeed);
    }

    void TransitionToReorientConvoyState(e_destroyerState oldState)
    {
        SetDesiredSpeed(m_rejoinConvoySpeed);
    }

    void SetDesiredHeading(float heading)
    {
        // Compass heading in degrees, 0 along +Z and 90 along +X, as a flat unit vector.
        m_desiredHeadingVector .x = Mathf.Sin(heading * (Mathf.PI / 180.0f));
        m_desiredHeadingVector .z = Mathf.Cos(heading * (Mathf.PI / 180.0f));
        m_desiredHeadingVector .y = 0.0f;
    }

    void SetDesiredSpeed(float speed)
    {
        // Every desired speed is stored pre-scaled by the global multiplier; callers pass unscaled
        // values.
        m_desiredSpeed = speed * GameSettings.m_globalSpeedMultiplier;
    }

    void UpdateZigzagHeading(float heading)
    {
        // Zigzag runs on every difficulty except Easy. The side flips every m_zigzagTime
        // seconds, offsetting the heading by plus or minus m_zigzagAngle.
        if (GameSettings.Difficulty!=GameSettings.e_Difficulty.Easy)
        {
            m_currentZigzagTime -= Time.deltaTime;
            if (m_currentZigzagTime<=0.0f)
            {
                // Reset current zigzag time
                m_currentZigzagTime = m_zigzagTime;

                // Flip zigzag direction
                m_currentZigzagSide = !m_currentZigzagSide;
                
            }

            // Mark off the angle
            float angleOff = m_zigzagAngle;
            if (m_currentZigzagSide==true)
            {
                angleOff = -angleOff;
            }
            heading += angleOff;

            // Wrap it back into the right zone
            if (heading < 0.0f)
            {
                heading += 360.0f;
            }
            else if (heading >= 360.0f)
            {
                heading -= 360.0f;
            }
        }

        SetDesiredHeading(heading);
    }

    /// <summary>
    /// Signed angle from start to end on the XZ plane in degrees, from -180 to 180, positive
    /// clockwise seen from above.
    /// </summary>
    float GetXZVectorBearing(Vector3 start, Vector3 end)
    {
        start.y = 0.0f;
        end.y = 0.0f;
        float dot = Vector3.Dot(end.normalized, start.normalized);
        // Dot products of unit vectors can stray just past +-1 through rounding; Acos would return
        // NaN there.
        if (dot>1.0f)
        {
            return 0.0f;
        }
        else if (dot < -1.0f)
        {
            return 180.0f;
        }
        float bearing = Mathf.Acos(dot) * Mathf.Rad2Deg;

        Vector3 normal;
        // Normal points to start's right; a positive dot with end means end lies clockwise.
        normal.x = start.z;
        normal.z = -start.x;
        normal.y = 0.0f;
        float dot2 = Vector3.Dot(normal, end);
        if ( dot2 < 0.0f)
        {
            return -bearing;
        }
        return bearing;
    }

    /// <summary>
    /// Compass heading from us to a point, 0-360 with 0 at +Z and 90 at +X. A zero-length offset
    /// normalizes to zero and gives 90.
    /// </summary>
    float GetHeadingToTarget(Vector3 targetPos)
    {
        Vector3 toTarget = (targetPos - transform.position);
        toTarget.y = 0.0f;
        Vector3 refVector = Vector3.forward;

        float dot = Vector3.Dot(toTarget.normalized, refVector.normalized);
        if (dot>1.0f)
        {
            return 0.0f;
        }
        else if (dot < -1.0f)
        {
            return 180.0f;
        }
        float heading = Mathf.Acos(dot) * Mathf.Rad2Deg;

        // Verify that we're going the right way
        Vector3 refVector2 = Vector3.right;
        float dot2 = Vector3.Dot(refVector2, toTarget);
        if (dot2 < 0.0f)
        {
            heading = 360.0f - heading;
        }

        return heading;
    }

    e_targetStatus UpdateTargetSearch(bool setInfo)
    {
        // If cheating is on, we never detect the sub
        if (GameSettings.Instance.m_ignoreSub)
        {
            return e_targetStatus.none;
        }

        // Decide how far we can see, based on where the target is
        if (m_playerSub.transform.position.y >= -2.0f)
        {
            // See if we can see him, from his present position

            // Determine visual range, only reduced at night and if not attacking
            float sightingDist = m_surfaceSightingDistance;
            // Night halves sighting range except when already in surfaceAttack, so a sub in view
            // stays tracked.
            if (GameSettings.Instance.m_timeOfDay == Lighting.e_TimeOfDay.Night &&
                m_state!=e_destroyerState.surfaceAttack)
            {
                sightingDist *= 0.5f;
            }
            
            // See if we can see the sub
            Vector3 deltaPos = (m_playerSub.transform.position - transform.position);
            if (deltaPos.magnitude < sightingDist)
            {
                if (setInfo==true)
                {
                    UpdateTarget(m_playerSub.transform.position,
                                 m_playerSub.transform.position,
                                 m_playerSub.transform.forward,
                                 m_playerSubInfo.Speed);
                }
                return e_targetStatus.surface;
            }
        }
        else
        {
            bool foundDecoy = false;

            // See if we can detect the sub, from his present orientation
            Vector3 estimatedPos = m_playerSub.transform.position;
            Vector3 estimatedHeading = m_playerSub.transform.forward;
            float estimatedSpeed = m_playerSubInfo.Speed;

            // But first see if there are any decoys. If we think any decoy is closer than the
            // actual sub, then go with the decoy.
            Vector3 subDeltaPos = (m_playerSub.transform.position - transform.position);
            Vector3 decoyDeltaPos;
            if (Decoy.m_decoys != null)
            {
                for (int i = 0; i < Decoy.m_decoys.Count; i++)
                {
                    Decoy decoy = (Decoy.m_decoys[i] as Decoy);
                    decoyDeltaPos = (decoy.transform.position - transform.position);
                    if ((decoyDeltaPos.sqrMagnitude < subDeltaPos.sqrMagnitude) ||
                        UnityEngine.Random.Range(0.0f, 100.0f) < m_decoyFurtherSuccessPercent)
                    {
                        estimatedPos = decoy.transform.position;
                        // A decoy contact reports a random heading and a speed of 0-6, so dead
                        // reckoning drifts off the decoy.
                        Vector2 dir = UnityEngine.Random.insideUnitCircle;
                        estimatedHeading.x = dir.x;
                        estimatedHeading.z = dir.y;
                        estimatedHeading.y = 0.0f;
                        estimatedSpeed = UnityEngine.Random.Range(0.0f, 6.0f);
                        subDeltaPos = decoyDeltaPos;
                        foundDecoy = true;
                        break;
                    }
                }
            }
            
            // Calculate the sub-surface detection distance
            float maxDist = GetSubmergedDetectionDistance(estimatedPos.y);
            if (subDeltaPos.magnitude < maxDist)
            {
                // Report whether the contact is a decoy or the sub
                e_targetStatus returnStatus = (foundDecoy==true) ? e_targetStatus.decoy : e_targetStatus.submerged;

                // Make sonar detection not 100% at the limit of our distance
                if (m_state==e_destroyerState.submergedListen)
                {
                    float coeff = subDeltaPos.magnitude / maxDist;
                    float deltaChance = m_sonarDetectChanceAtMinDist - m_sonarDetectChanceAtMaxDist;
                    float minChanceOfRange = m_sonarDetectChanceAtMinDist - (deltaChance * coeff);
                    float detect = UnityEngine.Random.Range(0.0f, 100.0f);
                    if (detect > minChanceOfRange)
                    {
                        returnStatus = e_targetStatus.none;
                    }
                }
                
                if (setInfo==true)
                {
                    // Randomize the position of the target
                    if (returnStatus==e_targetStatus.submerged || returnStatus==e_targetStatus.decoy)
                    {
                        // The perceived position gets up to m_sonarPositionErrorMax of XZ error;
                        // the accurate position keeps the truth for the sonar FX.
                        Vector2 offset = UnityEngine.Random.insideUnitCircle * m_sonarPositionErrorMax;
                        Vector3 sonarPos = estimatedPos;
                        sonarPos.x += offset.x;
                        sonarPos.z += offset.y;
                        UpdateTarget(sonarPos, estimatedPos, estimatedHeading, estimatedSpeed);
                    }
                }
                return returnStatus;
            }
        }
        return e_targetStatus.none;
    }

    bool UpdateTargetSearchTime()
    {
        m_targetSearchTime -= Time.deltaTime;
        if (m_targetSearchTime<=0.0f)
        {
            // The interval restarts from its full value, so leftover overshoot is dropped. Start
            // gives each destroyer a random first delay so searches do not all fall on one frame.
            m_targetSearchTime = m_targetSearchInterval;
            return true;
        }
        return false;
    }

    Vector3 GetPointAlongsideSubAtDistance(float distance)
    {
        Vector3 deltaPos = transform.position - GetEstimatedTargetPos();
        // The beam direction uses the sub's real right vector but the estimated position, so the
        // sub turning flips our side.
        float dot = Vector3.Dot(m_playerSub.transform.right, deltaPos);
        Vector3 alongsideDir = m_playerSub.transform.right * distance;
        if (dot<0.0f)
        {
            alongsideDir = -alongsideDir;
        }
        return GetEstimatedTargetPos() + alongsideDir;
    }

    Vector3 GetPointAlongsideAtDistance(Transform otherTransform, float distance)
    {
        Vector3 deltaPos = transform.position - otherTransform.position;
        float dot = Vector3.Dot(otherTransform.right, deltaPos);
        Vector3 alongsideDir = otherTransform.right * distance;
        if (dot<0.0f)
        {
            alongsideDir = -alongsideDir;
        }
        return otherTransform.position + alongsideDir;
    }

    float GetSubmergedDetectionDistance(float targetDepth)
    {
        // Clamp the sonar's speed correction factor into the 0-1 range
        float speed = 1.0f;
        // Sonar degrades with own speed: full at or below the min sonar speed, falling linearly to
        // zero at the max. The check uses the unscaled min but the ramp uses scaled values, so the
        // two match only with a multiplier of 1.
        if (m_speed > m_minSonarSpeed)
        {
            float globalMinSonarSpeed = m_minSonarSpeed * GameSettings.m_globalSpeedMultiplier;
            float globalMaxSonarSpeed = m_maxSonarSpeed * GameSettings.m_globalSpeedMultiplier;
            float deltaSonarSpeed = globalMaxSonarSpeed - globalMinSonarSpeed;
            speed = m_speed - globalMinSonarSpeed;
            speed = deltaSonarSpeed - speed;
            speed /= deltaSonarSpeed;
            speed = Mathf.Clamp01(speed);
        }

        // Determine how much a fast, noisy sub boosts our range
        float subSpeed = Mathf.Abs(SubMovement.m_speedValue);
        // Boost only above a speed value of 0.66: 0.66 gives none and about 0.99 or more gives the
        // full m_subSpeedSonarDistanceBoost.
        subSpeed -= 0.66f;
        subSpeed *= 3.0f;
        subSpeed = Mathf.Clamp01(subSpeed);
        subSpeed *= m_subSpeedSonarDistanceBoost;

        // Determine how much to penalize us for sub depth (we're not going to detect a deep sub)
        float subDepthCoeff = targetDepth / SubMovement.GetMaxDepth();
        subDepthCoeff *= -m_subDepthSonarDistancePenalty;


        // Determine a penalty related to how far the target is into the thermocline
        float thermoclinePenalty = 0.0f;
        if (Thermocline.m_thickness > 0.0f)
        {
            // The deeper the sub is within the thermocline, the
            // less sonar that will be reflected up to us.
            float thermoclineNearness = -targetDepth - Thermocline.m_startDepth;
            thermoclineNearness = Mathf.Clamp(thermoclineNearness, 0.0f, Thermocline.m_thickness);
            thermoclineNearness /= Thermocline.m_thickness;

            // Apply the thermocline penalty
            thermoclinePenalty = -m_thermoclineMaxSonarRangeReduction * thermoclineNearness;
        }

        // Total up and clamp the calculation to remain positive
        float totalDist = (m_submergedDetectMaxDistance + 
                          subSpeed +
                          subDepthCoeff +
                          thermoclinePenalty) * speed;
        // Penalties can push range negative; it is floored at 0 so nothing is detected.
        if (totalDist < 0.0f)
        {
            totalDist = 0.0f;
        }

        // Return the result
        return totalDist;
    }

    /// <summary>
    /// External sighting report. It is ignored when idle or when the sub is being ignored, and it
    /// blurs the position by up to m_subSightedPositionErrorMax.
    /// </summary>
    public void SubSighted(Vector3 position)
    {
        // If cheating is on, we never get contact from the regular eyes or radar
        if (GameSettings.Instance.m_ignoreSub)
        {
            return;
        }

        // Protect from no state case (when destroyer is damaged, towed, scuttled)
        if (m_state==e_destroyerState.idle)
        {
            return;
        }

        // Determine a random position for the sub
        Vector2 offset = UnityEngine.Random.insideUnitCircle * m_subSightedPositionErrorMax;
        Vector3 actualPos = position;
        actualPos.x += offset.x;
        actualPos.z += offset.y;

        // Determine whether to replace target -- if the target is not connected to
        // a sub or is further away than the newly seen sub, or we're searching the
        // rejoin convoy, then we should use it.
        Vector3 deltaPos1 = (actualPos - m_playerSub.transform.position);
        Vector3 deltaPos2 = (m_targetPos - m_playerSub.transform.position);
        bool rejoining = false;
        if (m_state==e_destroyerState.escort ||
            m_state==e_destroyerState.rejoinConvoy ||
            m_state==e_destroyerState.reorientConvoy)
        {
            rejoining = true;
        }
        
        // Outside the escort states the report only replaces the target if it is closer to the
        // real sub than the current estimate, so a worse report cannot degrade a good track.
        if (rejoining==true || deltaPos1.magnitude < deltaPos2.magnitude)
        {
            UpdateTarget(actualPos, position, m_playerSub.transform.forward, m_playerSubInfo.Speed);

            if (m_playerSub.transform.position.y >= -2.0f)
            {
                SetTargetStatus(e_targetStatus.surface);
            }
            else
            {
                SetTargetStatus(e_targetStatus.submerged);
            }
        }

        // In escort state, we immediately transition to attack
        if (m_state==e_destroyerState.escort ||
            m_state==e_destroyerState.rejoinConvoy ||
            m_state==e_destroyerState.reorientConvoy)
        {
            // Any sighting while escorting or rejoining starts an attack; in combat states it only
            // updates the target.
            SetState(e_destroyerState.startAttack);
        }
    }

    void SetTargetStatus(e_targetStatus newStatus)
    {
        m_targetStatus = newStatus;

        // Any contact, including a decoy, resets the search timer
        switch (m_targetStatus)
        {
            case e_targetStatus.surface:
            case e_targetStatus.submerged:
            case e_targetStatus.decoy:
            {
                m_timeSinceTargetOrDecoyContact = 0.0f;
                break;
            }
        }

        // Zero some things on contact
        switch (m_targetStatus)
        {
            case e_targetStatus.surface:
            case e_targetStatus.submerged:
            {
                m_timeSinceTargetContact = 0.0f;
                break;
            }
        }
    }

    public void UpdateTarget(Vector3 position, Vector3 accuratePos, Vector3 heading, float speed)
    {
        m_targetPos = position;
        m_targetPosAccurate = accuratePos;
        m_targetHeading = heading;
        m_targetSpeed = speed;
        m_targetTime = Time.timeSinceLevelLoad;
    }

    Vector3 GetEstimatedTargetPos()
    {
        // Dead reckoning: last fix plus heading times speed times elapsed time, e.g. speed 5 for
        // 10 s along +Z gives 50 units north. The heading is not normalized, so a decoy's random
        // heading shortens travel.
        float deltaTime = Time.timeSinceLevelLoad - m_targetTime;
        Vector3 travel = m_targetHeading * deltaTime * m_targetSpeed;
        return m_targetPos + travel;
    }

    float GetEstimatedTargetDistance()
    {
        return (GetEstimatedTargetPos() - transform.position).magnitude;
    }

    public string GetName()
    {
        return m_shipInfoScript.Name;
    }

    void OnGUI()
    {
        // Debug overlay only in the overhead camera with debug display on. Rows step 12 px below
        // the ship's screen position.
        if (CameraSelect.m_currentCameraType!=CameraSelect.CameraType.Chart)
        {
            return;
        }

        if (!GameSettings.Instance.m_displayDebug)
        {
            return;
        }

        Vector3 screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(transform.position);
        GUI.contentColor = Color.black;
        Rect rect = new Rect(screenPos.x, Screen.height - screenPos.y, 600.0f, 20.0f);
        GUI.Label(rect, m_shipInfoScript.Name);
        rect.y += 12;

        if (m_collisionAvoid)
        {
            GUI.Label(rect, "State: Avoid Collision");
        }
        else
        {
            GUI.Label(rect, "State: " + m_state.ToString());
        }
        rect.y += 12;
        
        GUI.Label(rect, "Speed: " + Mathf.RoundToInt(m_speed) + ", Health: " + Mathf.RoundToInt(m_unitDamage * 100.0f) + "%");
        Vector3 toSub = transform.position - m_playerSub.transform.position;
        rect.y += 12;
        GUI.Label(rect, "Dist:" + Mathf.RoundToInt(toSub.magnitude) + ", Sonar Range: " + Mathf.RoundToInt(GetSubmergedDetectionDistance(m_playerSub.transform.position.y)));
        rect.y += 12;
        GUI.Label(rect, "Status: " + m_targetStatus + ", Seen: " + Mathf.RoundToInt(m_timeSinceTargetContact) + ", Decoy: " + Mathf.RoundToInt(m_timeSinceTargetOrDecoyContact));
        if (m_searchedForTarget)
        {
            rect.y += 12;
            GUI.Label(rect, "Searched");
        }

        // Draw the target
        screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(m_targetPos);
        rect.x = screenPos.x;
        rect.y = Screen.height - screenPos.y;
        GUI.Label(rect, "+T+");
    
        // Draw the estimated target
        screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(GetEstimatedTargetPos());
        rect.x = screenPos.x;
        rect.y = Screen.height - screenPos.y;
        GUI.Label(rect, "+E+");

        if (m_state==e_destroyerState.rejoinConvoy || m_state==e_destroyerState.reorientConvoy)
        {
            ShipInfo targetShip = m_convoyScript.FindNearestShip(transform.position, ShipInfo.RoleType.Transport);
            if (targetShip)
            {
                screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(targetShip.transform.position);
                rect.x = screenPos.x;
                rect.y = Screen.height - screenPos.y;
                GUI.Label(rect, "Rejoining This");
            }
        }
    }

    void PlayPing()
    {
        float dt = Time.timeSinceLevelLoad - m_lastPingSoundTime;
        // The ping timestamp is static, so all destroyers together ping no more than once per 0.1
        // s.
        if (dt >= 0.1f)
        {   
            m_lastPingSoundTime = Time.timeSinceLevelLoad;
            SoundManager.Instance.PlayClipOnGameObject(gameObject, "SonarPing", 2000, true);
        }

        if (m_targetStatus==e_targetStatus.submerged ||
            m_targetStatus==e_targetStatus.decoy)
        {   
            // A new echo is queued only once the previous reply has played, so counters and
            // warnings fire once per echo, not per frame.
            if (m_pingReply == false)
            {
                // Track the number of times the player has been pinged
                if (m_targetStatus==e_targetStatus.submerged)
                {
                    GameStats.currentConvoy.subPinged++;
                    
                    if (GameSettings.Instance.m_visibleSonar)
                    {
                        Notifications.WarnPlayer("Pinged!", "an enemy escort has spotted you on sonar");
                    }
                    GameSettings.ResetTimeScale();
                }
                else
                {
                    GameStats.currentConvoy.decoyPinged++;
                }

                // Play a response sound, delayed by the distance to the
                // target over the ping speed
                Vector3 deltaPos = m_targetPos - transform.position;
                // Echo delay is perceived range over ping speed, a one-way time.
                float delayTime = deltaPos.magnitude / PingRing.m_pingSpeed;
                PlayPingReply(delayTime);
    
                if (GameSettings.Instance.m_visibleSonar)
                {
                    // Show a visual bounce on the sonar
                    Vector3 reflectionPoint = m_targetPosAccurate;
                    reflectionPoint.y = 0.0f;
                    Transform pingReply = FXManager.Instance.AddFXAtPosition(FXManager.FxType.PingReply, reflectionPoint);
                    PingRingReply prrScript = pingReply.gameObject.GetComponent<PingRingReply>();
                    prrScript.ShowPingBounce(delayTime, deltaPos.magnitude, transform.position);
                }
            }
        }
    }

    void PlayPingReply(float delayTime)
    {
        m_pingReplyTime = delayTime;
        m_pingReply = true;
    }

    void UpdatePingReply()
    {
        if (m_pingReply==true)
        {
            m_pingReplyTime -= Time.deltaTime;

            if (m_pingReplyTime<0.0f)
            {
                // Play the reply sound
                m_pingReplyTime = 0.0f;
                m_pingReply = false;   

                float dt = Time.timeSinceLevelLoad - m_lastPingReplySoundTime;
                // The reply timestamp is static too, so echoes from many escorts play no more than
                // once per second across all of them.
                if (dt >= 1.0f)
                {
                    m_lastPingReplySoundTime = Time.timeSinceLevelLoad;
                    SoundManager.Instance.PlayClipOnGameObject(gameObject, "PingReply3", 2000, true);
                }
            }
        }
    }

    bool EnteringBattle(e_destroyerState oldState, e_destroyerState newState)
    {
        // Play general quarters sound
        switch (oldState)
        {
            case e_destroyerState.startAttack:
            case e_destroyerState.surfaceAttack:
            case e_destroyerState.submergedAttack:
            case e_destroyerState.submergedListen:
            case e_destroyerState.dropCharges:
            {
                return false;
            }
        }
        switch (newState)
        {
            case e_destroyerState.startAttack:
            case e_destroyerState.surfaceAttack:
            case e_destroyerState.submergedAttack:
            case e_destroyerState.submergedListen:
            case e_destroyerState.dropCharges:
            {
                return true;
            }
            default:
            {
                return false;
            }
        }
    }

    void PlayGeneralQuartersSound()
    {
        float dtLocal = Time.timeSinceLevelLoad - m_lastGeneralQuartersSound;
        float dtGlobal = Time.timeSinceLevelLoad - s_lastGeneralQuartersSound;
        // At most one call per destroyer per 60 s and one per 10 s across all destroyers; the two
        // clips alternate globally.
        if (dtLocal < 60.0f || dtGlobal < 10.0f)
        {
            return;
        }
        m_lastGeneralQuartersSound = Time.timeSinceLevelLoad;
        s_lastGeneralQuartersSound = Time.timeSinceLevelLoad;

        if (s_alternateGeneralQuartersSound)
        {
            SoundManager.Instance.PlayClipOnGameObject(gameObject, "GeneralQuarters2", 3500, true);
        }
        else
        {
            SoundManager.Instance.PlayClipOnGameObject(gameObject, "GeneralQuarters1", 3500, true);
        }
        s_alternateGeneralQuartersSound = !s_alternateGeneralQuartersSound;
    }

    public bool OkayToDisengage()
    {
        // Disengage when not engaged, or when the seen timer has reached the search limit.
        return !IsEngaged() || UnitTimeToDisengage() < float.Epsilon;
    }

    public float UnitTimeToDisengage()
    {
        // If it's not really attacking right now, it's not engaged
        if (m_state == e_destroyerState.escort || 
            m_state == e_destroyerState.idle ||
            m_state == e_destroyerState.rejoinConvoy ||
            m_state == e_destroyerState.reorientConvoy)
        {
            return 0.0f;
        }

        // Decide when to disengage
        float unitTime = 1.0f - (m_timeSinceTargetContact / m_maxSearchTime[(int)GameSettings.Difficulty]);
        unitTime = Mathf.Clamp01(unitTime);
        return unitTime;
    }

    public bool IsEngaged()
    {
        switch (m_state)
        {
            case e_destroyerState.idle:
            case e_destroyerState.escort:
            case e_destroyerState.rejoinConvoy:
            case e_destroyerState.reorientConvoy:
            {
                return false;
            }
        }
        return true;
    }

    public bool IsSurfaceAttack()
    {
        return m_state == e_destroyerState.surfaceAttack;
    }
}

/*
 * Drives the player submarine. FixedUpdate applies engine thrust, drag, yaw torque, sideways
 * damping and a righting torque to the Rigidbody, then SetDepth adds vertical forces that pull the
 * hull toward the selected entry of a static list of target depths. Update copies the transform
 * into the position and rotation fields, fades the engine, wind, water and ambient sounds by
 * depth, reads keyboard input and taps on the chart view, limits throttle by damage and battery,
 * and drains or recharges the battery on SubInfo. Many fields are static, so the static depth
 * helpers rely on Awake having built the depth list first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubMovement : MonoBehaviour
{
	/// <summary>
	/// Moved each physics step by SetPeriscopeHeight toward one of m_periscopeHeights; Start also
	/// takes the periscope AudioSource from it.
	/// </summary>
	public GameObject m_Periscope;	// Periscope mesh

	private GameObject m_PeriscopeCamera;
	public static AudioSource m_periscopeSound;
	/// <summary>
	/// x is the lowered height and y the raised one, chosen by m_scopeUp.
	/// </summary>
	private Vector2 m_periscopeHeights = new Vector2(1f,7.75f);

	public bool m_scopeUp = true;
	/// <summary>
	/// True while the periscope camera is at or below y = 0; Update compares it with the previous
	/// frame to detect the scope breaking the surface.
	/// </summary>
	public bool m_scopeSubmerged;
	/// <summary>
	/// Set in SetDepth from positiony, so it reflects the position cached in the last Update, not
	/// the current physics state.
	/// </summary>
	public bool m_surfaced;
	public bool m_submerged;
	public float        m_maxThrottle = 1f;
	/// <summary>
	/// Half of SubInfo.maxSpeed, set in Start; Update uses it as the speed cap whenever the rounded
	/// depth is below zero.
	/// </summary>
	public static float m_maxSpeedSubmerged;
	public float        m_throttle;
	public float        rotationx;
	public float        rotationy;
	public float        rotationz;
	public float        positionx;
	public float        positiony;
	public float        positionz;

	/// <summary>
	/// Forward component of velocity in local space; negative when moving astern.
	/// </summary>
	public float m_speed;
	/// <summary>
	/// m_speed divided by the current max speed, set in Update; it weights dive-plane effectiveness
	/// and the steering rate.
	/// </summary>
	public static float m_speedValue;
	public static float m_currentMaxSpeed;

	/// <summary>
	/// Negative y values from 0 down to -300; every index into it goes through SetTargetDepthIndex,
	/// which clamps to the list bounds.
	/// </summary>
	public static List<int> m_depthTargets;
	/// <summary>
	/// Index 9 holds -200. Dive stops here; CrashDive is the way past it.
	/// </summary>
	public static int m_maxSafeDepthTargetindex;
	/// <summary>
	/// Always the list value at m_targetDepthIndex, kept in step by SetTargetDepthIndex.
	/// </summary>
	public static int m_targetDepth;
	public static int m_targetDepthIndex;
	
	/// <summary>
	/// Base tuning values; EnginePower and DiveThrust scale the first and last by
	/// GameSettings.m_globalSpeedMultiplier, and m_maxDiveSpeed is the vertical speed at which dive
	/// drag cancels dive thrust.
	/// </summary>
	private static int m_enginePower		= 15;
	private static float m_maxYawRate 		= 1f;
	public static float m_drag	        = 0.25f;
	public static float m_maxDiveSpeed		= 5f;
	private static float m_diveThrust		= 3.75f;

	public static float m_diveSpeed;
    public static bool m_bottomed;
    /// <summary>
    /// Recomputed every physics step in SetDepth from the distance to the target depth.
    /// </summary>
    public static DiveState m_diveState;
    /// <summary>
    /// Seconds spent shallower than -2; a value of exactly 0 marks the first step after surfacing
    /// and starts the deck gun timer.
    /// </summary>
    public static float m_surfaceTime;

    /// <summary>
    /// Values written by SetDepth and drawn by OnGUI; the text array is indexed by the diveDebug
    /// enum, so both must keep the same order.
    /// </summary>
    float[] m_diveDebug;
    string[] m_diveDebugText;

	/// <summary>
	/// Speed ratio clamped to 0.5..1; it scales yaw so the boat turns at least half rate when slow
	/// or stopped.
	/// </summary>
	public static float m_controlRateSpeedFactor;

	/// <summary>
	/// Radius in world units on the sea plane around the sub; a tap inside it stops the engine
	/// instead of steering.
	/// </summary>
	private float m_touchDeadZone = 30f;

    public float m_touchReverseZoneWidth;

    public static bool m_touchControl;
    /// <summary>
    /// Compass bearing of the tapped point, 0..360, with 0 along world +z and 90 along +x.
    /// </summary>
    public static float m_touchTargetAngle;
    /// <summary>
    /// Signed turn in degrees from the current heading to m_touchTargetAngle, as returned by
    /// ComputeNewBearing.
    /// </summary>
    private static float m_touchBearing;
    private Vector3 m_touchStartPos;
    private float m_maxSwipeLength;
    private Plane m_seaPlane;
    private float m_touchTime;
	/// <summary>
	/// Yaw torque fed to the Rigidbody in FixedUpdate; set by touch steering, scaled and zeroed in
	/// Update.
	/// </summary>
	public static float m_rotationAmount;
	
	AudioSource m_waterSound;
	AudioSource m_windSound;
	AudioSource m_dieselEngineSound;
	public static AudioSource m_electricEngineSound;
    AudioSource m_underwaterAmbientSound;
	/// <summary>
	/// Target pitch from throttle; the actual engine pitch eases toward it.
	/// </summary>
	float m_enginePitch;

	SubDamage m_subDamage;
	Rigidbody m_rigidbody;
	static SubMovement instance;
	
	public enum DiveState
	{
		diving  = 0,
		level,
		surfacing
	}

	/// <summary>
	/// Indices into m_diveDebug; num is the entry count used to size the array.
	/// </summary>
	private enum diveDebug
	{
		vThrust = 0,
		diveDrag,
		sinkForce,
		diveThrust,
		nearTargetFactor,
		speedFactor,
		yVel,
		sinkRate,
		sinkSpeedFactor,
		num
	}

	/// <summary>
	/// Scales how far ahead the righting torque projects the current spin.
	/// </summary>
	public float stability = 0.3f;
	
	/// <summary>
	/// Looks up the SubMovement on the object named "Sub" and caches it after the first hit;
	/// returns null while no such object exists.
	/// </summary>
	public static SubMovement Instance
	{
		get
		{
			if (instance == null) 
			{
				GameObject sub = GameObject.Find ("Sub");
				if (sub) 
				{
					instance = sub.GetComponent<SubMovement> ();
				}
			}
			
			return instance;
		}
	}

	void Awake ()
    {
		m_subDamage = GetComponent<SubDamage> ();

		m_rigidbody = GetComponent<Rigidbody> ();
		// Fixed unit inertia tensor so the torque values used in FixedUpdate produce the same
		// angular response on every axis regardless of collider shape.
		m_rigidbody.inertiaTensor = new Vector3(1, 1, 1);
		// Set up object for reading sea level
		m_seaPlane = new Plane(Vector3.up, Vector3.zero);

		// Set up target depths list
		m_depthTargets = new List<int>();
		// Depths step by 10 or 25 m to -200, then by 10 m to -300, twenty entries in total.
		m_depthTargets.Add( 0);
		m_depthTargets.Add( -10);
		m_depthTargets.Add( -25);
		m_depthTargets.Add( -50);
		m_depthTargets.Add( -75);
		m_depthTargets.Add(-100);
		m_depthTargets.Add(-125);
		m_depthTargets.Add(-150);
		m_depthTargets.Add(-175);
		m_depthTargets.Add(-200);
        m_depthTargets.Add(-210);
        m_depthTargets.Add(-220);
        m_depthTargets.Add(-230);
        m_depthTargets.Add(-240);
        m_depthTargets.Add(-250);
		m_depthTargets.Add(-260);
		m_depthTargets.Add(-270);
		m_depthTargets.Add(-280);
		m_depthTargets.Add(-290);
		m_depthTargets.Add(-300);
		
		m_targetDepthIndex = 0; 
		m_maxSafeDepthTargetindex = 9;//200m

		// Starting submerged picks index 1, -10 m, which AscendToPeriscopeDepth also targets.
		if (GameSettings.Instance.m_startSubmerged)
		{
			m_targetDepthIndex = 1;
		}

		m_targetDepth = m_depthTargets[m_targetDepthIndex];
		// Moves the sub straight to the starting target depth so it does not have to dive there.
		transform.Translate( 0, m_targetDepth, 0);

		// Update reads this camera's height to tell when the periscope goes under or comes out of
		// the water.
		m_PeriscopeCamera = GameObject.Find( "PeriscopeCamera");

        m_diveDebug = new float[(int)diveDebug.num];
        m_diveDebugText = new string[] { "vThrust", "diveDrag", "sinkForce", "diveThrust", "nearTargetFactor", "speedFactor", "yVel", "sinkRate", "sinkSpeedFactor" };
	}

	// Use this for initialization
	void Start ()
	{
		// Read from SubInfo.maxSpeed, which SubInfo.Start also rescales by the global speed
		// multiplier.
		m_maxSpeedSubmerged = SubInfo.Instance.maxSpeed/2f;
		m_throttle          = 0f;

		m_scopeUp  = true;

		//get access to sound sources
		m_waterSound 			= transform.Find("Sounds/WaterSound").GetComponent<AudioSource>();
		m_windSound 			= transform.Find("Sounds/WindSound").GetComponent<AudioSource>();
		m_dieselEngineSound 	= transform.Find("Sounds/DieselEngineSound").GetComponent<AudioSource>();
		m_electricEngineSound 	= transform.Find("Sounds/ElectricEngineSound").GetComponent<AudioSource>();
        m_underwaterAmbientSound = transform.Find("Sounds/UnderwaterAmbientSound").GetComponent<AudioSource>();
		m_periscopeSound        = m_Periscope.GetComponent<AudioSource>();
		
		// One step toward the scope's target height, using this frame's Time.deltaTime.
		SetPeriscopeHeight();
		
		Convoy convoy = GameObject.Find("Startup").GetComponent<Convoy>();	
	
		// When a convoy exists, the sub starts turned toward the nearest ship, and both the bridge
		// and periscope camera pans are set to the same heading so the views match the bow.
		if( convoy)
		{
			ShipInfo target = convoy.FindNearestShip( transform.position);
			
			if( target)
			{
				// Yaw of the direction to the target, e.g. a ship due along +x gives 90.
				float angle = Quaternion.LookRotation(target.gameObject.transform.position - transform.position).eulerAngles.y;

				transform.eulerAngles = new Vector3( 0, angle, 0);
				
				// Sync cameras with boat direction
				GameObject mainCam = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Bridge);
				
				CameraPan panner = mainCam.GetComponent<CameraPan>();
				panner.SetPanAngle( angle);
				
				GameObject periscopeCam = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Periscope);
				panner = periscopeCam.GetComponent<CameraPan>();
				panner.SetPanAngle( angle);
				
			}
        }

		m_touchControl = false;
	}
	
	public static float EnginePower
	{
		get
		{
			// With the base of 15 and a multiplier of 2, this returns 30.
			return ( m_enginePower*GameSettings.m_globalSpeedMultiplier);
		}
	}

	public static float DiveThrust
	{
		get 
		{
			return ( m_diveThrust*GameSettings.m_globalSpeedMultiplier);
		}
	}
	
    /// <summary>
    /// Positive metres below the surface, 0 when there is no sub.
    /// </summary>
    public static float Depth
    {
		get
		{
			if( !Instance)
			{
				return 0;
			}

       		return Mathf.Abs( Instance.transform.position.y);
		}
    }

	public static float TargetDepth
	{
		get
		{
			// Positive metres; the stored list values are negative.
			return Mathf.Abs( m_depthTargets[m_targetDepthIndex]);
		}
	}
	
	/// <summary>
	/// Not clamped here; Update clamps m_throttle to the current maximum every frame.
	/// </summary>
	public static void ThrottleOffset( float offset)
	{
		Instance.m_throttle+=offset;
	} 
	
	public static void SetThrottle( float value)
	{
		Instance.m_throttle = value;
	}
	
    /// <summary>
    /// Moves the scope at up to 1 unit per second along its local z axis while measuring the gap on
    /// local y; within 0.001 of the target it stops.
    /// </summary>
    private void SetPeriscopeHeight()
    {
        float periscopeMoveRate = 1f;
		float targetPeriscopeHeight;
		
		if( m_scopeUp)
		{
			targetPeriscopeHeight = m_periscopeHeights.y;
		}
		else
		{
			targetPeriscopeHeight = m_periscopeHeights.x;
		}
		
		float moveDistance = targetPeriscopeHeight - m_Periscope.transform.localPosition.y;
		
		if( Mathf.Abs( moveDistance) < 0.001)
		{
			return;
		}
		
		float moveStep = periscopeMoveRate;
		
		// Once the gap is under 1 unit the step is the signed remaining distance, still multiplied
		// by Time.deltaTime below, so the last stretch closes in proportion to what remains.
		if( moveStep > Mathf.Abs(moveDistance))
		{
			moveStep = moveDistance;
		}
		else if( moveDistance < 0)
		{
			moveStep *= -1f;
		}

        m_Periscope.transform.Translate(0f, 0f, (moveStep * Time.deltaTime));
    }

	/// <summary>
	/// Runs each physics step after the horizontal forces; it sets the dive state, switches
	/// cameras, applies the vertical forces, caps the sub at sea level and tracks surface time.
	/// </summary>
	private void SetDepth()
	{
        m_surfaced = ( (Instance.positiony > -2f));
		m_submerged = ! m_surfaced;

        // How close are we to target depth?
        float nearTargetRange = 7.5f;
        // Positive means the target is deeper. Target -50 at -20 gives (50-20)/7.5 = 4, clamped to
        // 1 for full dive thrust; at -47 it gives 0.4; at -55 it gives -0.67, pushing upward.
        float nearTargetFactor = Mathf.Clamp((Mathf.Abs(m_targetDepth) - Mathf.Abs(positiony)) / nearTargetRange, -1f, 1f);

        m_diveState = DiveState.level;

        // A band of ±0.1, i.e. within 0.75 m of the target, counts as level.
        if( nearTargetFactor < -0.1)// Going to surface
        {
            m_diveState = DiveState.surfacing;
        }
        else if( nearTargetFactor > 0.1)// Going to go deeper
        {
            m_diveState = DiveState.diving;
        }

        // The klaxon is requested while within 1 m of the surface and diving.
        if( transform.position.y >= -1 && (m_diveState == DiveState.diving))
        {
            SoundManager.Instance.PlayClipOnGameObject( this.gameObject, "DiveKlaxon", 1000, false);
        }

        // None of the camera switching happens while the chart view is active.
        if ((CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart))
        {
            // Start chart cam when surfaces
            if (CameraSelect.m_currentCamera.transform.position.y <= 0)
            {
                CameraSelect.SelectCamera(CameraSelect.CameraType.Chart);
            }

            // Return to first Person camera when appropriate
            if ((m_diveState == DiveState.diving) && (CameraSelect.IsFirstPersonCamera()))
            {
                if (CameraSelect.m_currentCameraType != CameraSelect.GetCurrentFirstPersonCameraType())
                {
                    CameraSelect.SelectCamera(CameraSelect.GetCurrentFirstPersonCameraType());
                }
            }

            if (m_diveState == DiveState.surfacing)
            {
                // While surfacing, the view moves from periscope to bridge once the bridge camera
                // is more than 1 m above water.
                if (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope)
                {
                    GameObject mainCam = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Bridge);

                    if (mainCam)
                    {
                        if (mainCam.transform.position.y > 1)
                        {
                            CameraSelect.SelectCamera(CameraSelect.CameraType.Bridge);
                        }
                    }
                }
            }
        }
        
        float vel = m_rigidbody.velocity.y;
        // Damaged dive planes and low speed weaken vertical control. Undamaged at half speed:
        // Lerp(0.66, 1, 0.5) = 0.83; stopped it bottoms out at 0.66.
        float damageFactor = 1f-SubDamage.Instance.GetDamageLevel( SubDamage.e_Location.divePlanes);
        float speedFactor = Mathf.Lerp(0.66f, 1f, damageFactor * m_speedValue);
        float vThrust = DiveThrust * speedFactor;
        float maxDiveSpeed = m_maxDiveSpeed * speedFactor;
        float sinkSpeedFactor = 10;
        float diveDrag;
        
        // Fraction of the allowed dive speed already reached; thrust is scaled by 1 minus this, so
        // it fades to zero at maxDiveSpeed. E.g. maxDiveSpeed 4.15 and a speed of 2 leave about
        // 52% of thrust.
        diveDrag = Mathf.Abs(vel) / maxDiveSpeed;

        // Reset drag in direction of target
        if( ((vel < 0) && (nearTargetFactor < 0)) || ((vel > 0) && (nearTargetFactor > 0)))
        {
            diveDrag = 0;
        }

        Vector3 rigidbodyForce;
        rigidbodyForce = (-Vector3.up * (vThrust * nearTargetFactor * Mathf.Clamp01(1f - diveDrag)));

        // Damps vertical velocity, strongest at the target where the factor is 0: falling at 1 m/s
        // gives an upward 10; at a factor of ±1 it vanishes. An exact zero is replaced by a slight
        // upward push of 0.1.
        float sinkForce = (sinkSpeedFactor*-vel) * (1f-Mathf.Abs(nearTargetFactor));
        if( sinkForce == 0)
        {
            sinkForce = 0.1f;
        }

        Vector3 extraForce = Vector3.up * sinkForce;
        
        float diveThrust = 50f;

        // Flooding damage sets a sink speed; the downward push of up to 50 is full at rest and
        // drops to zero once the sub falls at that speed.
        float sinkRate = SubDamage.m_sinkRate * SubDamage.Instance.GetDamageLevel(SubDamage.e_Location.flooding);
        float sinkSpeedFactor2 = 0;

        if (sinkRate > 0f)
        {
            sinkSpeedFactor2 = (1 - Mathf.Clamp01(Mathf.Abs(vel) / sinkRate));
        }

        Vector3 extraForce2 = -Vector3.up * (diveThrust * sinkSpeedFactor2);

        m_rigidbody.AddForce(rigidbodyForce + extraForce + extraForce2);
        
        // Snapshot for the OnGUI overlay, stored by enum index.
        m_diveDebug[(int)diveDebug.vThrust] = rigidbodyForce.y;
        m_diveDebug[(int)diveDebug.diveDrag] = extraForce.y;
        m_diveDebug[(int)diveDebug.sinkForce] = extraForce2.y;
        m_diveDebug[(int)diveDebug.diveThrust] = vThrust;
        m_diveDebug[(int)diveDebug.nearTargetFactor] = nearTargetFactor;
        m_diveDebug[(int)diveDebug.speedFactor] = diveDrag;
        m_diveDebug[(int)diveDebug.yVel] = vel;
        m_diveDebug[(int)diveDebug.sinkRate] = sinkRate;
        m_diveDebug[(int)diveDebug.sinkSpeedFactor] = sinkSpeedFactor2;
        
		// The sub can never rise above y = 0.
		if ( transform.position.y > 0)
		{
			transform.position = new Vector3( transform.position.x, 0, transform.position.z);
		}

        if (transform.position.y > -2f)
        {
            // Switch on Deck gun when surfaced
            if( m_surfaceTime == 0f)
            {
                // Starts the deck gun cooldown once per surfacing, since m_surfaceTime is zero
                // only on the first step above -2.
                GUI2D.Instance.m_deckGunTimer.StartTimer(SubWeapons.m_deckGunSurfaceCooldown);
            }

            m_surfaceTime += Time.deltaTime;
        }
        else
        {
            // Switch off Deck gun when subby
            m_surfaceTime = 0f;
        }

        SetPeriscopeHeight();
	}
	
	/// <summary>
	/// Stops on the max safe index only when exactly on it; from deeper indices reached by
	/// CrashDive it keeps stepping down until the list end clamps it.
	/// </summary>
	public static void Dive()
	{
		if( m_targetDepthIndex != m_maxSafeDepthTargetindex)
		{
			SetTargetDepthIndex( m_targetDepthIndex+1);
		}
	}
	
	public static void CrashDive()
	{
		// From at or above the safe depth it jumps straight to index 10 (-210) and sounds the
		// alarm; deeper, it steps one further.
		if( m_targetDepthIndex <= m_maxSafeDepthTargetindex)
		{
			SetTargetDepthIndex( m_maxSafeDepthTargetindex+1);
			
			SoundManager.Instance.PlayClip( "WhoopAlarm1");
		}
		else
		{
			SetTargetDepthIndex(m_targetDepthIndex + 1);
		}
	}
	
	public static void Ascend()
	{
		// At index 0 the clamp in SetTargetDepthIndex keeps the target at the surface.
		SetTargetDepthIndex( m_targetDepthIndex-1);
	}

	public static void AscendToPeriscopeDepth()
	{
		// Only ascends; from index 0 or 1 it does nothing and plays no bell.
		if( m_targetDepthIndex > 1)
		{
			SetTargetDepthIndex( 1);
			
			SoundManager.Instance.PlayClip( "BellSignal2");
		}
	}
	
	/// <summary>
	/// Clamps to 0..Count-1, e.g. 25 becomes 19 (-300) and -1 becomes 0, then refreshes
	/// m_targetDepth.
	/// </summary>
	public static void SetTargetDepthIndex( int depthIndex)
	{
		m_targetDepthIndex = depthIndex;
		
		if( m_targetDepthIndex > m_depthTargets.Count-1)
		{
			m_targetDepthIndex = m_depthTargets.Count-1;
		}
		
		if( m_targetDepthIndex <0)
		{
			m_targetDepthIndex = 0;
		}
		
		m_targetDepth = m_depthTargets[ m_targetDepthIndex];
	}
	
	/// <summary>
	/// Does nothing once the sub is destroyed; otherwise applies the horizontal physics and then
	/// SetDepth.
	/// </summary>
	void FixedUpdate()
	{
		if( SubDamage.Instance.m_subDestroyed)
		{
			return;
		}

        m_speed = transform.InverseTransformDirection( m_rigidbody.velocity).z;
		float velRatio = 0f;

		// Throttle opposing the current motion keeps velRatio at 0, so full engine force acts to
		// reverse it.
		bool reversing = ((m_throttle < 0f) && (m_speed > 0f));
        reversing |= ((m_throttle > 0f) && (m_speed < 0f));

        if ( ! reversing)
        {
            // How close speed is to the throttle's share of max speed. Max 10, throttle 0.5 and
            // speed 4 give 4/5 = 0.8, leaving 20% of engine force. With throttle 0 the ratio is
            // unused because no thrust is added.
            velRatio = Mathf.Abs( m_speed) / (m_currentMaxSpeed * Mathf.Abs( m_throttle));
		}
		
		velRatio = Mathf.Clamp01( velRatio);
		
        Vector3 drag = -m_rigidbody.velocity * m_drag;
        Vector3 rigidbodyForce = Vector3.zero;

        if( (m_throttle != 0f) && (m_speed < m_currentMaxSpeed))
        {
            rigidbodyForce = transform.forward * EnginePower * m_throttle * (1f-velRatio);
            // Offsets the drag added below by the throttle fraction, e.g. at throttle 0.5 half the
            // drag remains.
            rigidbodyForce -= drag * m_throttle;
		}

        if( m_speed > m_currentMaxSpeed)
        {
            // Above max speed drag is multiplied 1000 times, so any excess is damped almost at
            // once.
            drag *= 1000f; // Make up for reduce level of acceleration above max speed
        }

        m_rigidbody.AddForce(rigidbodyForce + drag);

        m_rigidbody.AddTorque( transform.TransformDirection(Vector3.up) * m_rotationAmount);
        
        // Slip reduction
        float slipSpeed = transform.InverseTransformDirection(m_rigidbody.velocity).x;

        if (Mathf.Abs(slipSpeed) > 0f)
        {
            // Apply a drag across the boat
            Vector3 slipDragVec = Vector3.right * -slipSpeed * 500f;
            m_rigidbody.AddRelativeForce(slipDragVec);
        }

        // Stop spinning
        Vector3 finalVector = Quaternion.AngleAxis(m_rigidbody.angularVelocity.magnitude * Mathf.Rad2Deg * stability * 10f,  m_rigidbody.angularVelocity) * transform.up;
        Vector3 torqueVector = Vector3.Cross(finalVector, Vector3.up);
        m_rigidbody.AddTorque(torqueVector * 10);

        // Publishes this step's forward speed on SubInfo.
        SubInfo.Instance.Speed = m_speed;
        
		SetDepth();
	}

    void Update ()
    {
    	if( SubDamage.Instance.m_subDestroyed)
    	{
    		return;
    	}

        // Cached each frame; SetDepth reads positiony from here rather than from the transform.
        rotationx = transform.eulerAngles.x;
        rotationy = transform.eulerAngles.y;
        rotationz = transform.eulerAngles.z;
        positionx = transform.position.x;
        positiony = transform.position.y;
        positionz = transform.position.z;

        // Reset first person camera when periscope surfaces/submerges
        bool wasscopeSubmerged = m_scopeSubmerged;
        m_scopeSubmerged = (( m_PeriscopeCamera.transform.position.y <= 0f));

        // Resets the first person camera when the periscope camera comes out of the water.
        if (wasscopeSubmerged && ( ! m_scopeSubmerged))
        {
            CameraSelect.Reset1PCamera();
        }

        // 1 at the surface, falling to 0 at 5 m and staying 0 deeper; at -2 it is 0.6.
        float surfaceFactor = Mathf.Lerp(1f, 0f, Mathf.Abs(transform.position.y / 5f));
        float soundFactorChart = 1f;

        // Wind and water sounds drop to a tenth in the chart and periscope views.
        if ((CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart) || (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope))
        {
            soundFactorChart = 0.1f;
        }

        float changeRate = 0.2f * Time.deltaTime;

        // Deeper than 1.25 m the diesel fades out and the electric motor fades with throttle;
        // shallower the reverse. At exactly 0.75 neither branch runs.
        if( surfaceFactor < 0.75f)
        {
            if (m_dieselEngineSound.volume > 0f)
            {
                m_dieselEngineSound.volume -= changeRate;
            }

            if( Mathf.Abs(m_throttle) < 0.05f)
            {
                m_electricEngineSound.volume -= changeRate;
            }
            else
            {
                m_electricEngineSound.volume += changeRate;
            }
        }
        
        if( surfaceFactor > 0.75f)
        {
            if (m_electricEngineSound.volume > 0f)
            {
                m_electricEngineSound.volume -= changeRate;
            }

            if (m_dieselEngineSound.volume < 1f)
            {
                m_dieselEngineSound.volume += changeRate;
            }
        }

        m_windSound.volume = (surfaceFactor * soundFactorChart * 0.75f);
		m_waterSound.volume = Mathf.Lerp(0f, 1f, (m_speed/SubInfo.Instance.maxSpeed*surfaceFactor*soundFactorChart));
        m_underwaterAmbientSound.volume = (0.3f * (1f - surfaceFactor));

        // Ambient pitch falls from 1 at the surface to 0.65 at 200 m and stays there deeper.
        float underwaterPitch = Mathf.Lerp(1f, 0.65f, Mathf.Abs(transform.position.y / 200f));
        m_underwaterAmbientSound.pitch = underwaterPitch;

        float minPitch = 0.5f;
		float maxPitch = 1.4f;
		
		m_enginePitch = Mathf.Lerp( minPitch, maxPitch, Mathf.Abs( m_throttle));
		float enginePitch = m_dieselEngineSound.pitch;

		// Pitch eases toward the throttle target at 0.2 per second; both engines share it.
		if( enginePitch < m_enginePitch)
		{
			enginePitch += changeRate;
		}
		if( enginePitch > m_enginePitch)
		{
			enginePitch -= changeRate;
		}

		m_dieselEngineSound.pitch = enginePitch;
		m_electricEngineSound.pitch = enginePitch;
		
		// Lower max speed when submerged
		m_currentMaxSpeed = SubInfo.Instance.maxSpeed;
		
		// Rounded, so anything below -0.5 uses the submerged cap.
		if( Mathf.Round(positiony) < 0)
		{
			m_currentMaxSpeed = m_maxSpeedSubmerged;
		}
	
		m_speedValue = m_speed/m_currentMaxSpeed;
		m_controlRateSpeedFactor = Mathf.Clamp( m_speedValue, 0.5f, 1f);		

		// Touch input and steering run before the keyboard check, so keyboard steering can still
		// cancel touch control this frame.
		UpdateTouchInput();
		UpdateTouchSteering();
		float mouseAxisH = Input.GetAxis("Horizontal");

        // Disable touch steering if hit keyboard steering buttons
		if( mouseAxisH != 0f)
		{
			m_touchControl = false;
            GUI2D.Instance.SetRudder(mouseAxisH);
		}

        // Releasing A or D stops the turn.
        if ((Input.GetKeyUp(KeyCode.A)) || ((Input.GetKeyUp(KeyCode.D))))
        {
            m_rotationAmount = 0f;
        }
	
		// Scales the steering value in place; with a speed ratio of 0.3 the factor clamps to 0.5
		// and halves it.
		m_rotationAmount *= m_maxYawRate * m_controlRateSpeedFactor;
		
		SubDamage.e_DamageState rudderDamage = m_subDamage.GetDamageState( SubDamage.e_Location.rudder);
		
		if( rudderDamage >= SubDamage.e_DamageState.offline)
		{
			m_rotationAmount = 0;
		}
		else if( rudderDamage == SubDamage.e_DamageState.damaged)
		{
			m_rotationAmount *= 0.5f;
		}
		
		// change engine power up and down
		if( Input.GetKeyDown( KeyCode.W) || Input.GetKeyDown( KeyCode.UpArrow))
		{
			// Each press adds a third of full throttle; three presses reach 0.99.
			m_throttle += 0.33f;
		}	
		else if( Input.GetKeyDown( KeyCode.S) || Input.GetKeyDown( KeyCode.DownArrow))
		{
			m_throttle -= 0.33f;
		}
	
		m_maxThrottle = 1f;
	
		SubDamage.e_DamageState engineDamage;

        // Below -0.5 the electric motors' damage limits throttle, otherwise the diesel engines'.
        if (positiony < -0.5f)
        {
            engineDamage = m_subDamage.GetDamageState(SubDamage.e_Location.motors);
        }
        else
        {
            engineDamage = m_subDamage.GetDamageState(SubDamage.e_Location.engines);
        }

		if( engineDamage >= SubDamage.e_DamageState.offline)
		{
			m_maxThrottle = 0f;
		}
		else if( engineDamage == SubDamage.e_DamageState.damaged)
		{
			m_maxThrottle = 0.5f;
		}

        // Cut throttle if no battery left
        if( SubInfo.Instance.m_batteryLife <= 0)
        {
            m_maxThrottle = 0f;
        }

		// Applies the damage and battery limits, and also bounds offsets from ThrottleOffset and
		// SetThrottle.
		m_throttle = Mathf.Clamp( m_throttle, -m_maxThrottle, m_maxThrottle);

        // Update Battery level
        float batteryDamage = m_subDamage.GetDamageLevel(SubDamage.e_Location.batteries);
        // SubInfo.MaxBatteryLife converts minutes to seconds, divided by the speed multiplier; 30
        // minutes at multiplier 1 gives 1800, and 25% battery damage lowers the cap to 1350.
        float maxBattery = SubInfo.MaxBatteryLife * (1f - batteryDamage);

        if (SubInfo.Instance.m_batteryLife > maxBattery)
        {
            SubInfo.Instance.m_batteryLife = maxBattery;
        }

        // Submerged, full throttle drains one unit per second; near the surface the charge rate
        // refills it, with any overshoot trimmed to the cap next frame.
        if( surfaceFactor < 0.75f)
        {
            if( SubInfo.Instance.m_batteryLife > 0f)
            {
                SubInfo.Instance.m_batteryLife -= Time.deltaTime * Mathf.Abs( m_throttle);
            }
        }
        else
        {
            if( SubInfo.Instance.m_batteryLife < maxBattery)
            {
                SubInfo.Instance.m_batteryLife += (SubInfo.BatteryChargeRate * Time.deltaTime);
            }
        }
	}
	

	/// <summary>
	/// Turns toward the touch target, capping the turn at the yaw rate: with a cap of 0.5, a
	/// bearing of -30 gives -0.5 and 0.2 stays 0.2.
	/// </summary>
	private void UpdateTouchSteering()
	{
		if( ! m_touchControl)
        {
			return;
		}

        m_touchBearing = ComputeNewBearing(m_touchTargetAngle);

        float newAngle = m_touchBearing;
        float maxYawRate = m_maxYawRate * m_controlRateSpeedFactor;

        if (Mathf.Abs(newAngle) >= maxYawRate) 
        {
            if (newAngle < 0) 
            {
                maxYawRate = -maxYawRate;
            }
            m_rotationAmount = maxYawRate;
        }
        else
        {
            m_rotationAmount = newAngle;
        }
    }

	private void UpdateTouchInput()
	{		
		// Taps steer only in the chart view; bridge and periscope views ignore them.
		if( CameraSelect.m_currentCamera == null)
		{
			return;
		}

        // Allow touch control from camera intersection?
        switch (CameraSelect.m_currentCameraType)
        {
            case CameraSelect.CameraType.Chart:
                UpdateMapCameraTouchInput();
                break;
            case CameraSelect.CameraType.Bridge:
            case CameraSelect.CameraType.Periscope:
                break;
        }
	}

    /// <summary>
    /// On a completed tap, casts the camera ray onto the sea plane at y = 0 and turns the hit point
    /// into a compass bearing for steering.
    /// </summary>
    private void UpdateMapCameraTouchInput()
    {
        Vector3 newTouchPos = Vector3.zero;

        if( ! UpdateTouchTapCheck(ref newTouchPos))
        {
            return;
        }

        m_touchControl = true;

        Ray currentTouchRay = CameraSelect.m_currentCamera.GetComponent<Camera>().ScreenPointToRay(newTouchPos);
        float distance;
        
        if(m_seaPlane.Raycast(currentTouchRay, out distance))
        {
            Vector3 intersectPoint = currentTouchRay.GetPoint(distance);
            Vector3 direction = intersectPoint - transform.position;
            direction.y = 0;

            // Stop if under dead zone
            if (direction.magnitude < m_touchDeadZone)
            {
                m_throttle = 0f;
                m_touchControl = false;
                return;
            }

            // Atan2(x, z) measures clockwise from +z: direction (1, 0, -1) gives 135, and (-1, 0,
            // 0) gives -90, turned into 270 below.
            m_touchTargetAngle = Mathf.Rad2Deg * Mathf.Atan2(direction.normalized.x, direction.normalized.z);
            
            // Convert to 0-360 bearing
            if (m_touchTargetAngle < 0) 
            {
                m_touchTargetAngle = 360 + m_touchTargetAngle;
            }
            m_touchBearing = ComputeNewBearing(m_touchTargetAngle);
        }
        else
        {
            m_touchControl = false;
        }
    }

    /// <summary>
    /// Returns true only on the release of a press that stayed within 1 pixel of its start; presses
    /// over the GUI and every other phase return false and clear the swipe state.
    /// </summary>
    private bool UpdateTouchTapCheck(ref Vector3 newTouchPos)
    {
        newTouchPos = Vector3.zero;

        if (Input.GetMouseButton(0) || 
            (Input.GetMouseButtonUp(0) &&
            (Time.timeScale > 0f)   ))
        {
            newTouchPos = Input.mousePosition;
        }
        else
        {
            m_maxSwipeLength = 0f;
            m_touchTime = 0f;
            return false;
        }

        // Test if hitting GUI
        if( GUI2D.Instance.TouchedGUI())
        {
            m_maxSwipeLength = 0f;
            m_touchTime = 0f;
            return false;
        }

        // A single touch supplies its own phase; otherwise the phase comes from mouse button
        // events, and a held mouse button counts as Moved.
        TouchPhase touchPhase = TouchPhase.Ended;

        if (Input.touchCount == 1)
        {
            touchPhase = Input.GetTouch(0).phase;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            touchPhase = TouchPhase.Began;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            touchPhase = TouchPhase.Ended;
        }
        else
        {
            touchPhase = TouchPhase.Moved;
        }

        switch (touchPhase)
        {
            case TouchPhase.Began:
                // Records where the press began so later frames can measure the swipe.
                m_touchStartPos = newTouchPos;
                m_maxSwipeLength = 0f;
                m_touchTime = 0f;
                return false;
            case TouchPhase.Moved:
                Vector3 swipeLength = newTouchPos - m_touchStartPos;
                
                if( swipeLength.magnitude > m_maxSwipeLength)
                {
                    m_maxSwipeLength = swipeLength.magnitude;
                }

                m_touchTime += Time.deltaTime;

                return false;
            case TouchPhase.Canceled:
            // A cancelled touch is judged like a release.
            case TouchPhase.Ended:
                // Exit if not a tap
                if (m_maxSwipeLength > 1f)
                {
                    m_maxSwipeLength = 0f;
                    m_touchTime = 0f;
                    return false;
                }
                m_touchTime = 0f;
                break;
            default:
                // Reached for Stationary touches, which reset the hold time.
                m_touchTime = 0f;
                return false;
        }

        return true;
    }

    private bool IsTapAndHold()
    {
        // True for a press held over 0.2 s without moving more than 1 pixel.
        return (m_touchTime > 0.2f) && (m_maxSwipeLength <= 1f);
    }

	// Compute the amount to turn to face target
    public float ComputeNewBearing(float targetAngle)
    {
		return ComputeNewBearing( targetAngle, transform);
	}
	
	// Compute the amount to turn to face target
    public static float ComputeNewBearing(float targetAngle, Transform xform)
    {
        // Convert target angle target vector in 3D
        Vector3 targetAngle3D;
        // Bearing as a flat unit vector: 90 gives (1, 0, 0).
        targetAngle3D.x = Mathf.Sin(targetAngle * Mathf.Deg2Rad);
        targetAngle3D.z = Mathf.Cos(targetAngle * Mathf.Deg2Rad);
        targetAngle3D.y = 0;

        // Convert current boat direction to 2D plane
        Vector3 transformForward = xform.TransformDirection(Vector3.forward);
        transformForward.y = 0;
        float dotResult = Vector3.Dot(targetAngle3D.normalized, transformForward.normalized);

        // Keeps Acos within its domain when rounding pushes the dot product past ±1.
        if (dotResult > 1f)
        {
            return 0f;
        }
        else if (dotResult < -1f)
        {
            return 180f;
        }

        // Current angle from boat's forward vector
        float newAngle = Mathf.Acos(dotResult) * Mathf.Rad2Deg;

        // Back up - front filter compensation
        Vector3 transformRight = xform.TransformDirection(Vector3.right);
        transformRight.y = 0;
        float rightDot = Vector3.Dot(transformRight, targetAngle3D);

        // The sign comes from the right vector: heading 0 with target 270 gives a dot of 0, so 90,
        // and a right dot of -1, so -90.
        if (rightDot < 0f)
        {
            return -newAngle;
        }

        return newAngle;
    }

    public float GetTouchTargetAngle()
    {
        return m_touchTargetAngle;
    }

    public void SetTouchTargetAngle(float angle)
    {
        // Enables touch steering, which UpdateTouchSteering uses from the next Update.
        m_touchControl = true;
        m_touchTargetAngle = angle;
    }

    public bool IsTouchControlled()
    {
        return m_touchControl;
    }

    public static float GetTouchBearing()
    {
        return m_touchBearing;
    }

    public static float GetMaxDepth()
    {
        // Returns the list value, -200, not a positive depth.
        return m_depthTargets[m_maxSafeDepthTargetindex];
    }
	
	void OnGUI()
	{
		// Debug overlay only in the chart view with debug display enabled, drawn at the sub's
		// screen position.
		if( CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
		{
			return;
		}

        if (!GameSettings.Instance.m_displayDebug)
        {
            return;
        }

        Vector3 screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(transform.position);
        float healthPercent = (100f * SubInfo.Instance.Health / SubInfo.Instance.maxHealth);
		GUI.contentColor = Color.black;
		// Screen y is flipped because GUI coordinates start at the top left.
		Rect guiRect = new Rect(screenPos.x, Screen.height - screenPos.y, 300, 20);
        GUI.Label(guiRect, "Speed: " + m_speed.ToString("n2") + ", Max: " + m_currentMaxSpeed.ToString("n2") +
            ", Val: " + m_speedValue.ToString("n2"));
		guiRect.y += 12f;
		GUI.Label(guiRect, "EnginePower:" + EnginePower);
        guiRect.y += 12f;
        GUI.Label(guiRect, "Depth: " + Mathf.RoundToInt(-transform.position.y) + ", Health: " + Mathf.RoundToInt(healthPercent) + "%");
        guiRect.y += 12f;

        // One label for each of the nine debug values, in enum order.
        for (uint i = 0; i < (int)diveDebug.num; ++i)
        {
            guiRect.y += 12f;
            GUI.Label(guiRect, m_diveDebugText[i] + ": " + m_diveDebug[i].ToString("n4"));
        }
    }
}

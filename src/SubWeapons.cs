/*
 * Runs the submarine's torpedoes, deck gun and decoys from one component reached through Instance.
 * Awake sets ammunition from SubInfo limits, then overrides it from patrol totals or challenge
 * settings, and builds the bow and aft tube lists. The first Update loads those tubes. After that,
 * each Update picks a target by raycasting from the current camera. With computer targeting on, it
 * computes a lead bearing through GetTorpedoSolutionBearing. It then reloads tubes through
 * UpdateTorpedoTubes and reads Fire1 to call FireDeckGun or FireTorpedo. An m_activeTorpedoTube of
 * 0 selects the bow tubes and launch point, and 1 selects the aft ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SubWeapons : MonoBehaviour
{
	public static float m_targetLockTime = 5.0f;
	public static float m_targetLockHoldTime = 5.0f;
	public static float m_targetUnlockTime = 10.0f;

	/// <summary>
	/// Zeroed each frame while computer targeting is on, then copied from a visible target ship;
	/// GetTorpedoFireDir uses the computed bearing only when this is at least 1.
	/// </summary>
	public float m_targetAccuracy;
	/// <summary>
	/// Seconds the same target has stayed selected; reset to 0 when the target changes or is lost.
	/// </summary>
	float m_targetTimer;

	public bool m_torpedosEnabled;
	/// <summary>
	/// Cleared at the start of every Update; only the computer-targeting branch sets it, and only
	/// while a target object is held.
	/// </summary>
	public bool m_torpedosTargeted;
	public bool m_deckGunEnabled;

	public int m_torpedoCount;
	/// <summary>
	/// Torpedoes sitting in tubes; UpdateTorpedoTubes reloads only while m_torpedoCount is larger
	/// than this.
	/// </summary>
	int m_loadedTorpedoCount;
	public int m_shellCount;

	/// <summary>
	/// Seconds the sub must have been surfaced, per SubMovement.m_surfaceTime, before the deck gun
	/// enables; Awake sets it to 10.
	/// </summary>
	public static float m_deckGunSurfaceCooldown;

	public GameObject m_decoy;
	public int m_decoyCount;
	public static float m_decoyLoadTime = 30.0f;
	/// <summary>
	/// Counts down in Update; FireDecoy refuses while it is above zero.
	/// </summary>
	public float m_decoyLoadTimer;

	public GameObject m_torpedo;
	/// <summary>
	/// Launch points indexed by m_activeTorpedoTube: 0 for the bow and 1 for the aft.
	/// </summary>
	public Transform[] m_torpedoTubes;
	public int m_activeTorpedoTube;
	
	public float m_torpedoBaseSpeed;
	public List<TorpedoTube> m_TorpedoTubesBow;
	public List<TorpedoTube> m_TorpedoTubesAft;
	/// <summary>
	/// -1 when that end has no tube to load; recomputed every frame.
	/// </summary>
	public int m_LoadingBowTorpedoTubeIdx;
	public int m_LoadingAftTorpedoTubeIdx;
	/// <summary>
	/// Maximum angle in degrees between aim and tube, used by GetFireAngleIsValid.
	/// </summary>
	public int m_torpedoFireAngleLimit;
	
	/// <summary>
	/// Shared by all torpedoes; Start sets it to the base speed times the global speed multiplier.
	/// </summary>
	public static float m_torpedoSpeed;
	private float m_torpedoLoadTime;
	private float m_torpedoBowLoadTimer;
	private float m_torpedoAftLoadTimer;

	DeckGunFire m_deckGunScript;

	public GameObject m_lastTargetObject;
	public GameObject m_targetObject;
	public ShipInfo m_targetShipInfo;
	/// <summary>
	/// Degrees of yaw added to the active tube's heading to lead the target.
	/// </summary>
	public float m_targetSolution;
	/// <summary>
	/// World point of the last raycast hit on the target.
	/// </summary>
	Vector3 m_targetRaycast;

	private static SubWeapons instance;
	/// <summary>
	/// Lazily finds the component on the "Sub" object; if there is none, it creates a new object
	/// with a fresh SubWeapons, so callers get a component rather than null.
	/// </summary>
	public static SubWeapons Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject subObject = GameObject.Find( "Sub" );
				if( subObject )
				{
					instance = subObject.GetComponent<SubWeapons>();
				}

				if( instance == null )
				{
					GameObject supportSystemObject = new GameObject( "SubWeapons" ); 
					instance = supportSystemObject.AddComponent<SubWeapons> ();
				}
			}
			
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		// Drops the cached static reference when the application quits.
		instance = null;
	}

	void Awake()
	{
		m_torpedosEnabled = true;
		m_deckGunEnabled = true;

		// Defaults from SubInfo, replaced below in patrol or challenge mode.
		m_torpedoCount = SubInfo.Instance.m_maxTorpedoCount;
		m_shellCount = SubInfo.Instance.m_maxShellCount;
		m_decoyCount = SubInfo.Instance.m_maxDecoyCount;

		if( GameSettings.PatrolMode() )
		{
			// A zero maximum marks the first patrol run, so the SubInfo limits are stored once;
			// the counts are then always read back from Patrol, which carries ammunition between
			// runs.
			if( Patrol.Instance.m_maxTorpedoes == 0 )
			{
				// first time play through - initialize
				Patrol.Instance.m_maxTorpedoes = SubInfo.Instance.m_maxTorpedoCount;
				Patrol.Instance.m_maxShells = SubInfo.Instance.m_maxShellCount;
				
				Patrol.Instance.m_torpedoes = SubInfo.Instance.m_maxTorpedoCount;
				Patrol.Instance.m_shells = SubInfo.Instance.m_maxShellCount;
				Patrol.Instance.m_decoys = SubInfo.Instance.m_maxDecoyCount;
			}
			
			m_torpedoCount = Patrol.Instance.m_torpedoes;
			m_shellCount = Patrol.Instance.m_shells;
			m_decoyCount = Patrol.Instance.m_decoys;
		}
		else if( GameSettings.ChallengeMode() )
		{
			Challenge challenge = GameSettings.GetChallenge();
			// -1 keeps the SubInfo default; any other value, including 0, overrides it.
			if( challenge.torpedoCount > -1 )
			{
				m_torpedoCount = challenge.torpedoCount;
			}
			if( challenge.shellCount > -1 )
			{
				m_shellCount = challenge.shellCount;
			}
			if( challenge.decoyCount > -1 )
			{
				m_decoyCount = challenge.decoyCount;
			}
		}

		m_deckGunSurfaceCooldown = 10.0f;
		
		m_TorpedoTubesBow = new List<TorpedoTube>();
		m_TorpedoTubesAft = new List<TorpedoTube>();
		
		// One tube object per tube in SubInfo; each starts unloaded and offline until InitTubes
		// runs.
		for( int i = 0; i < SubInfo.Instance.m_torpedoTubeBowCount; ++i )
		{
			m_TorpedoTubesBow.Add( new TorpedoTube( SubDamage.e_Location.bowTorpedo ) );
		}
		for( int i = 0; i < SubInfo.Instance.m_torpedoTubeAftCount; ++i )
		{
			m_TorpedoTubesAft.Add( new TorpedoTube( SubDamage.e_Location.aftTorpedo ) );
		}
		
		m_torpedoLoadTime = 15.0f;
		m_torpedoBowLoadTimer = 0.0f;
		m_torpedoAftLoadTimer = 0.0f;
		m_torpedoFireAngleLimit = 20;
		m_activeTorpedoTube = 0;
		
		m_deckGunScript = GetComponent<DeckGunFire>();

		// Switching to the Chart view restores m_targetObject from the held ShipInfo, because no
		// raycast runs in that view to refresh it.
		Messenger.AddListener<CameraSelect.CameraType>( "camera changed", CameraChanged );
	}

	void Start()
	{
		m_torpedoSpeed = m_torpedoBaseSpeed * GameSettings.m_globalSpeedMultiplier;
		// Bit mask that makes the targeting raycast hit only the Enemy layer.
		m_enemyMask = 1 << LayerMask.NameToLayer("Enemy");
	}

	bool m_tubesInitialized = false;
	/// <summary>
	/// Fills tubes bow first, then aft, one torpedo each, until the count runs out; tubes in a
	/// destroyed section are skipped. For example, 4 bow tubes, 2 aft tubes and 5 torpedoes load
	/// every bow tube and one aft tube. Tubes skipped here keep online false, and
	/// UpdateTorpedoTubes reloads only online tubes.
	/// </summary>
	void InitTubes()
	{
		int torpedoCount = m_torpedoCount;
		for( int i = 0; i < SubInfo.Instance.m_torpedoTubeBowCount; ++i )
		{
			if( torpedoCount > 0 && SubDamage.Instance.GetDamageState( SubDamage.e_Location.bowTorpedo ) != SubDamage.e_DamageState.destroyed )
			{
				m_TorpedoTubesBow[i].loaded = true;
				m_TorpedoTubesBow[i].online = true;
				m_loadedTorpedoCount++;
				torpedoCount--;
			}
		}
		for( int i = 0; i < SubInfo.Instance.m_torpedoTubeAftCount; ++i )
		{
			if( torpedoCount > 0 && SubDamage.Instance.GetDamageState( SubDamage.e_Location.aftTorpedo ) != SubDamage.e_DamageState.destroyed )
			{
				m_TorpedoTubesAft[i].loaded = true;
				m_TorpedoTubesAft[i].online = true;
				m_loadedTorpedoCount++;
				torpedoCount--;
			}
		}

		m_tubesInitialized = true;
	}

	void CameraChanged( CameraSelect.CameraType newCameraType )
	{
		if( newCameraType == CameraSelect.CameraType.Chart && m_targetShipInfo )
		{
			TargetShip( m_targetShipInfo );
		}
	}

	/// <summary>
	/// Sets the object and its ShipInfo together so the two stay paired.
	/// </summary>
	public void TargetShip( ShipInfo targetShip )
	{
		m_targetObject = targetShip.gameObject;
		m_targetShipInfo = targetShip;
	}

	/// <summary>
	/// Returns false when no decoys are left or one is still reloading; on success it spawns the
	/// decoy at the sub and starts the 30-second reload.
	/// </summary>
	public bool FireDecoy()
	{
		if( m_decoyCount == 0 || m_decoyLoadTimer > 0.0f )
		{
			return false;
		}

		SoundManager.Instance.PlayClip( "DecoyLaunch" );
		PoolMgr.Pool.Spawn( m_decoy.transform, transform.position, Quaternion.identity );
		m_decoyLoadTimer = SubWeapons.m_decoyLoadTime;
		m_decoyCount--;
		GameStats.currentConvoy.decoysFired++;

		return true;
	}

	/// <summary>
	/// Uses manual aim unless there is a target, accuracy is at least 1, the periscope is above
	/// water and targeting is on. Manual aim is the tube's heading in the Chart view and the
	/// camera's heading otherwise. Otherwise it yaws the active tube's heading by m_targetSolution,
	/// so a tube at 90 degrees with a solution of -12 fires at 78 degrees.
	/// </summary>
	public Quaternion GetTorpedoFireDir()
	{
		Quaternion fireDir;
		if( m_targetObject == null || m_targetAccuracy < 1.0f || SubMovement.Instance.m_scopeSubmerged || !m_torpedosTargeted )
		{
			if( CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart )
			{
				fireDir = m_torpedoTubes[m_activeTorpedoTube].rotation;
			}
			else
			{
				fireDir = CameraSelect.m_currentCamera.transform.rotation;
			}

			return fireDir;
		}

		Vector3 targetDir = m_torpedoTubes[m_activeTorpedoTube].rotation.eulerAngles;
		targetDir += new Vector3( 0.0f, m_targetSolution, 0.0f );
		fireDir = Quaternion.Euler( targetDir );

		return fireDir;
	}

	/// <summary>
	/// Must be run as a coroutine: it fires three torpedoes one second apart at -3, 0 and +3
	/// degrees of yaw around a direction sampled once at the start. Each shot can still be dropped
	/// if torpedoes become disabled in between.
	/// </summary>
	public IEnumerator FireTorpedoSpread() {
		float spreadAngle = 3.0f;
		float interval = 1.0f;
		Vector3 rotation = new Vector3( 0.0f, spreadAngle, 0.0f );
		Vector3 fireDir = GetTorpedoFireDir().eulerAngles;

		FireSingleTorpedo( Quaternion.Euler( fireDir - rotation ) );
		yield return new WaitForSeconds( interval );
		FireSingleTorpedo( Quaternion.Euler( fireDir ) );
		yield return new WaitForSeconds( interval );
		FireSingleTorpedo( Quaternion.Euler( fireDir + rotation ) );

		GameStats.currentConvoy.spreadsFired++;
	}

	public void FireTorpedo()
	{
		FireSingleTorpedo( GetTorpedoFireDir() );
	}

	/// <summary>
	/// Does nothing while disabled. Otherwise it consumes a torpedo and unloads the first loaded
	/// tube at the active end. It then adds a random yaw of up to 0.66 degrees either way and
	/// spawns the torpedo from the pool at the active launch point.
	/// </summary>
	public void FireSingleTorpedo(Quaternion fireDir)
	{
		if( m_torpedosEnabled == false )
		{
			return;
		}

		m_torpedoCount--;
		m_loadedTorpedoCount--;
		GameStats.currentConvoy.torpedoesFired++;
		
		if( m_activeTorpedoTube == 0 ) //BOW
		{
			//Decrement the count on the first loaded tube
			foreach( TorpedoTube tube in m_TorpedoTubesBow )
			{
				if( tube.loaded == true ) 
				{
					tube.loaded = false; 
					break; 
				}
			}
		}
		else //AFT
		{
			foreach( TorpedoTube tube in m_TorpedoTubesAft )
			{
				if( tube.loaded == true ) 
				{
					tube.loaded = false; 
					break; 
				}
			}
		}

		// apply spin to torpedoes
		float spinAngle = Random.Range( -0.66f, 0.66f );
		Vector3 spinAngles = fireDir.eulerAngles;
		spinAngles.y += spinAngle;
		fireDir.eulerAngles = spinAngles;

		GameObject torpedoObj = PoolMgr.Pool.Spawn( m_torpedo.transform, m_torpedoTubes[m_activeTorpedoTube].position, fireDir ).gameObject;
		Torpedo torpedo = torpedoObj.GetComponent<Torpedo>();
		torpedo.SetSpeed( m_torpedoSpeed );
		// Homing is assigned using the ship's own accuracy, and the torpedo is added to that
		// ship's list of incoming torpedoes.
		if( m_targetShipInfo && m_targetShipInfo.m_targetAccuracy >= 1.0f ) {
			torpedo.m_targetShip = m_targetShipInfo;
			m_targetShipInfo.m_targetedTorpedoes.Add(torpedo);
		}
		torpedo.SetLaunchPos( transform.position );
		// The torpedo takes the sub's layer.
		torpedoObj.layer = gameObject.layer;
		SoundManager.Instance.PlayClipOnGameObject( m_torpedoTubes[m_activeTorpedoTube].gameObject, "TorpedoFiring1", 800, true );
	}

	/// <summary>
	/// Returns false only when the gun is disabled or the view is Chart.
	/// </summary>
	public bool FireDeckGun()
	{
		if( m_deckGunEnabled == false )
		{
			return false;
		}

		if( CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart )
		{
			return false;
		}

		Vector3 targetPos;
		GameObject bridgeObject = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Bridge);

		// The aim point is the target's position, or the raycast hit point if that is farther from
		// the sub. For a ship, a lead is added. The ship's heading is scaled by the shell flight
		// time and projected onto the bridge camera's level forward. With a flight time of 4 and a
		// target heading 60 degrees off the bridge's level view, the aim moves 4 × cos 60 = 2
		// units along the view.
		if( m_targetObject )
		{
			targetPos = m_targetObject.transform.position;

			Vector3 targetDiff = targetPos - transform.position;
			Vector3 raycastDiff = m_targetRaycast - transform.position;
			if( raycastDiff.sqrMagnitude > targetDiff.sqrMagnitude ) {
				targetPos = m_targetRaycast;
			}

			ShipInfo targetShip = m_targetObject.GetComponent<ShipInfo>();
			if( targetShip )
			{
				float timeOfFlight = m_deckGunScript.GetTimeOfFlight( targetPos );
				Vector3 dir = m_targetObject.transform.forward * timeOfFlight;

				float fdot = Vector3.Dot( dir, bridgeObject.transform.forward );
				dir = bridgeObject.transform.forward;
				dir.y = 0.0f;
				dir *= fdot;

				targetPos += dir;
			}

			// The aim height is fixed at 1 whatever the target's height.
			targetPos.y = 1.0f;
		}
		else
		{
			// With no target, it aims 1000 units ahead of the sub along the bridge camera's level
			// forward.
			targetPos = bridgeObject.transform.forward;
			targetPos.y = 0.0f;
			targetPos *= 1000.0f;
			targetPos += transform.position;
		}

		// A shell is used, and the cooldown timer for the current difficulty starts, only when
		// DeckGunFire accepts the shot; the timer is skipped once shells run out.
		if( m_deckGunScript.FireDeckGun( targetPos, bridgeObject.transform.forward ) )
		{
			m_shellCount--;

			GameStats.currentConvoy.shellsFired++;

			CameraShake.ShakeCamera( 0.5f );

			if( m_shellCount > 0 )
			{
				GUI2D.Instance.m_deckGunTimer.StartTimer( GUI2D.Instance.m_deckGun.m_cooldownTime[(int)GameSettings.Difficulty] );
			}
		}

		// This returns true whenever the gun was enabled and the view was not Chart, even if
		// DeckGunFire declined the shot.
		return true;
	}

	/// <summary>
	/// Set in Start.
	/// </summary>
	int m_enemyMask;

	void Update()
	{
		// Tubes are loaded on the first frame rather than in Awake.
		if( !m_tubesInitialized )
		{
			InitTubes();
		}

		// With computer targeting off, this stays false, so GetTorpedoFireDir always uses manual
		// aim.
		m_torpedosTargeted = false;

		if( m_decoyLoadTimer > 0.0f )
		{
			m_decoyLoadTimer -= Time.deltaTime;
		}

		// TARGETING
		Vector3 fwd;
		Vector3 pos;
		if( CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart )
		{
			fwd = transform.forward;
			pos = transform.position;
			// The Chart camera does no raycast. Its origin is raised 10 units and used only for the
			// arc check and tube choice.
			pos.y += 10.0f;
		}
		else
		{
			fwd = CameraSelect.m_currentCamera.transform.forward;
			pos = CameraSelect.m_currentCamera.transform.position;
		}

		// perform raycast for targeting enemies
		bool hitPoint = false;
		if( CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart )
		{
			RaycastHit hit;
			// Casts up to the camera's far clip distance against the Enemy layer; a hit counts
			// only when the collider has a ShipCollision with m_sight set.
			if( Physics.Raycast( pos, fwd, out hit, CameraSelect.m_currentCamera.camera.farClipPlane, m_enemyMask ) )
			{
				ShipCollision collision = hit.collider.GetComponent<ShipCollision>();
				if( collision && collision.m_sight )
				{
					m_targetShipInfo = ShipInfo.Get(collision);
					m_targetObject = m_targetShipInfo.gameObject;
					m_targetRaycast = hit.point;
					hitPoint = true;
				}
			}

			// if we failed to refresh our raycast make sure our previously targeted object is in our firing arc
			// failing that, clear it
			if( !hitPoint && m_targetObject != null )
			{
				Vector3 diff = m_targetObject.transform.position - transform.position;
				// The firing arc is 20 degrees from the view direction, measured from the sub, so
				// a target 25 degrees off is dropped.
				if( Vector3.Angle( fwd, diff ) > 20.0f )
				{
					m_targetObject = null;
					m_lastTargetObject = null;
				}
			}
		}

		if( GameSettings.Instance.m_computerTargeting )
		{
			//Calculate Target Solution
			if( m_targetObject )
			{
				m_targetSolution = GetTorpedoSolutionBearing( m_targetObject, m_torpedoSpeed );

				//Try to swap out our torpedo fire tubes as is sensible
				if( m_targetObject != m_lastTargetObject )
				{
					if( CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart )
					{
						// For a new target outside Chart, looking more than 90 degrees away from
						// the bow selects the aft tubes; for example, a view 120 degrees off the
						// bow selects aft. In Chart the current choice is kept.
						float ff = Mathf.Abs( Vector3.Angle( fwd, transform.forward ) );
						if( ff > 90.0f )
						{ 
							m_activeTorpedoTube = 1;
						}
						else
						{ 
							m_activeTorpedoTube = 0;
						}
					}
					m_lastTargetObject = m_targetObject;
					m_targetTimer = 0.0f;
				}
				else 
				{
					m_targetTimer += Time.deltaTime;
				}
			}
			else
			{
				m_targetTimer = 0.0f;
				m_targetShipInfo = null;
			}

			m_targetAccuracy = 0.0f;
			if( m_targetShipInfo )
			{
				// A target that is not Visible loses its ShipInfo and accuracy, but m_targetObject
				// is kept.
				if( !m_targetShipInfo.Visible )
				{
					m_targetShipInfo = null;
				}
				else
				{
					m_targetAccuracy = m_targetShipInfo.m_targetAccuracy;
				}
			}

			m_torpedosTargeted = m_targetObject != null;
		}

		// Torpedo readiness is computed before this frame's reload. The deck gun needs an
		// undamaged gun, enough surfaced time and at least one shell.
		m_torpedosEnabled = GetTorpedoesEnabled();
		UpdateTorpedoTubes();
		m_deckGunEnabled = SubDamage.Instance.GetDamageState( SubDamage.e_Location.deckGun ) != SubDamage.e_DamageState.destroyed &&
										SubMovement.m_surfaceTime >= SubWeapons.m_deckGunSurfaceCooldown && m_shellCount > 0;

		// While Fire1 is held on the Bridge view with the gun enabled, FireDeckGun is called every
		// frame; otherwise a torpedo fires only on the frame the button goes down.
		if( Input.GetButton( "Fire1" ) )
		{
			if( m_deckGunEnabled && CameraSelect.m_currentCameraType == CameraSelect.CameraType.Bridge )
			{
				FireDeckGun();
			}
			else if( Input.GetButtonDown( "Fire1" ) )
			{
				FireTorpedo();
			}
		}
	}
	
	/// <summary>
	/// While spare torpedoes remain, each end loads its first unloaded online tube, one tube at a
	/// time, with bow and aft timing in parallel. Each load takes 15 seconds, so two empty ends
	/// with two spares both finish after 15 seconds.
	/// </summary>
	void UpdateTorpedoTubes(){
		
		//Update Bow Tubes
		m_LoadingBowTorpedoTubeIdx = -1;
		m_LoadingAftTorpedoTubeIdx = -1;

		//Make sure we need to load any torpedoes (i.e we havent filled the tubes already for the last patrol and not fired our torps yet)
		if( m_torpedoCount - m_loadedTorpedoCount > 0 ) 
		{
			//find loading tube idx
			for( int i = 0; i < SubInfo.Instance.m_torpedoTubeBowCount; ++i )
			{
				if( m_TorpedoTubesBow[i].loaded == false && m_TorpedoTubesBow[i].online == true )
				{
					m_LoadingBowTorpedoTubeIdx = i;
					break;
				}
			}
			
			//Load a torpedo in that tube
			if( m_LoadingBowTorpedoTubeIdx > -1 )
			{
				m_torpedoBowLoadTimer += Time.deltaTime;
				if( m_torpedoBowLoadTimer >= m_torpedoLoadTime )
				{
					SoundManager.Instance.PlayClipOnGameObject( gameObject, "LoadTorpedo", 1000, false );
					
					m_TorpedoTubesBow[m_LoadingBowTorpedoTubeIdx].loaded = true;
					m_loadedTorpedoCount++;
					m_torpedoBowLoadTimer = 0.0f;
				}
			}
			else
			{
				m_torpedoBowLoadTimer = 0.0f;
			}
			
			//Update Aft Tubes
			//find loading tube idx
			for( int i = 0; i < SubInfo.Instance.m_torpedoTubeAftCount; ++i )
			{
				if( m_TorpedoTubesAft[i].loaded == false && m_TorpedoTubesAft[i].online == true )
				{
					m_LoadingAftTorpedoTubeIdx = i;
					break;
				}
			}
			
			//Load a torpedo in that tube
			if( m_LoadingAftTorpedoTubeIdx > -1 )
			{
				m_torpedoAftLoadTimer += Time.deltaTime;
				if( m_torpedoAftLoadTimer >= m_torpedoLoadTime )
				{
					SoundManager.Instance.PlayClipOnGameObject( gameObject, "LoadTorpedo", 1000, false );
					
					m_TorpedoTubesAft[m_LoadingAftTorpedoTubeIdx].loaded = true;
					m_loadedTorpedoCount++;
					m_torpedoAftLoadTimer = 0.0f;
				}
			}
			else
			{
				m_torpedoAftLoadTimer = 0.0f;
			}

			// HUD info for torpedo tubes
			bool canFire = false;
			// The HUD shows the active end's reload progress only when none of its tubes is
			// loaded; for example, a timer of 6 shows 1 - 6/15 = 0.6.
			float timer = m_torpedoBowLoadTimer;
			List<TorpedoTube> tubes = m_TorpedoTubesBow;
			if( m_activeTorpedoTube == 1 )
			{
				timer = m_torpedoAftLoadTimer;
				tubes = m_TorpedoTubesAft;
			}

			foreach( TorpedoTube tube in tubes )
			{
				if( tube.loaded )
				{
					canFire = true;
					break;
				}
			}

			if( !canFire )
			{
				GUI2D.Instance.m_torpedoTimer.SetState( 1.0f - (timer / m_torpedoLoadTime) );
			}
			else
			{
				GUI2D.Instance.m_torpedoTimer.Clear();
			}
		}
		else
		{
			// With no spares left, the timer display is cleared.
			GUI2D.Instance.m_torpedoTimer.Clear();
		}
	}
	
	/// <summary>
	/// With a held target, computer targeting on and the periscope up, the angle is valid when the
	/// solution is within the limit, so -25 fails and 15 passes. The Chart view is always valid.
	/// Otherwise the camera must point within the limit of the active tube.
	/// </summary>
	public bool GetFireAngleIsValid()
	{
		if( m_targetObject && GameSettings.Instance.m_computerTargeting && !SubMovement.Instance.m_scopeSubmerged )
		{
			return Mathf.Abs( m_targetSolution ) <= m_torpedoFireAngleLimit;
		}

		if( CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart )
		{
			return true;
		}

		float angle = Vector3.Angle( CameraSelect.m_currentCamera.transform.forward, m_torpedoTubes[m_activeTorpedoTube].forward );
		return angle <= m_torpedoFireAngleLimit;
	}

	/// <summary>
	/// Requires an online, loaded tube at the active end. Outside Chart with computer targeting, it
	/// also requires a target, and in every case a valid fire angle.
	/// </summary>
	private bool GetTorpedoesEnabled()
	{
		//Find out if any tubes are loaded and accessible
		bool canFire = false;

		if( m_activeTorpedoTube == 0 ) //BOW
		{
			foreach( TorpedoTube tube in m_TorpedoTubesBow )
			{
				if( tube.online == true && tube.loaded == true )
				{
					canFire = true;
					break;
				}
			}
		}
		else //AFT
		{
			foreach( TorpedoTube tube in m_TorpedoTubesAft )
			{
				if( tube.online == true && tube.loaded == true )
				{
					canFire = true;
					break;
				}
			}
		}

		if( CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart && GameSettings.Instance.m_computerTargeting )
		{
			canFire &= m_torpedosTargeted;
		}

		canFire &= GetFireAngleIsValid();

		return canFire;
	}
	
	/// <summary>
	/// Returns the yaw to add to the active tube's heading to intercept the target. The aim point
	/// lies 0.167 ship lengths ahead of the target's centre. The lead angle phi is atan(Vt·sinθ /
	/// (Vtorp − Vt·cosθ)), where θ is the angle between the line of sight and the target's heading.
	/// For a crossing target at 5 and a torpedo at 20, phi = atan(5/20) ≈ 14 degrees. Phi is added
	/// to the line of sight's signed angle from the tube.
	/// </summary>
	public float GetTorpedoSolutionBearing( GameObject targetObj, float torpedoSpeed ) {
		
		ShipInfo targetObjShipInfo = targetObj.GetComponent<ShipInfo>();
		if( targetObjShipInfo == null ) {
			// Non-ships get a bearing of 0.
			return 0.0f;
		}
		
		Vector3 forwardMod = targetObj.transform.forward * (targetObjShipInfo.Length * 0.167f);
		Vector3 targetPointPos = forwardMod + targetObj.transform.position;
		
		Vector3 torpedoToTarget = targetPointPos - m_torpedoTubes[m_activeTorpedoTube].transform.position;
		
		torpedoToTarget.Normalize();	
		Vector3 perp = new Vector3();
		perp.x = torpedoToTarget.z;
		perp.y = 0;
		// The line of sight turned 90 degrees to its right in the horizontal plane.
		perp.z = -torpedoToTarget.x; 
		
		
		float angToTarget = Vector3.Dot(torpedoToTarget, targetObj.transform.forward);
		
		float theta = Mathf.Acos( angToTarget );  //in radians
		float sinTheta = Mathf.Sin( theta );
		
		float targetShipSpeed = targetObjShipInfo.Speed;
		
		float Vt_sin = sinTheta * targetShipSpeed;
		float Vtorp2 = torpedoSpeed - (angToTarget * targetShipSpeed);
		
		
		// Returns 0 when the closing speed is effectively zero.
		if( Vtorp2 <= float.Epsilon && Vtorp2 >= -float.Epsilon ) {
			return 0.0f; //prevents divide by 0
		}
		
		float phi_deg = 180.0f / Mathf.PI * Mathf.Atan( Vt_sin / Vtorp2 );
		
		
		float dotProd = Vector3.Dot( perp, targetObj.transform.forward );
		// The lead is positive when the target moves to the right of the line of sight.
		if( dotProd < 0.0f ) { 
			phi_deg = -phi_deg;
		}
		
		Vector3 torpedoTubeFwd = transform.forward;
		Vector3 torpedoTubeRight = transform.right;
		// Aft tubes measure angles from the reversed hull axes.
		if( m_activeTorpedoTube > 0 )
		{
			torpedoTubeFwd *= -1.0f;
			torpedoTubeRight *= -1.0f;
		}
		

		float theta_deg = 180.0f / Mathf.PI * Mathf.Acos(Vector3.Dot(torpedoToTarget, torpedoTubeFwd));
		
		float phiDotProd = Vector3.Dot( torpedoToTarget, torpedoTubeRight );
		if( phiDotProd < 0.0f ) {
			theta_deg = -theta_deg;
		}
		
		float thetaOffset = ( theta_deg + phi_deg ); 
		
		// Sums above 180 wrap to the negative side, so 200 becomes -160.
		if( thetaOffset > 180.0f ) {
			thetaOffset = -360.0f + thetaOffset;
		}
		
		return thetaOffset;
	}

	/// <summary>
	/// A tube can be fired only when it is both loaded and online; location records which damage
	/// section it belongs to.
	/// </summary>
	public class TorpedoTube
	{
		public SubDamage.e_Location location;
		public bool loaded;		//Bool for if the tube is loaded or not
		public bool online;		//Bool if the tube is online or offline. 
		
		public TorpedoTube( SubDamage.e_Location loc )
		{
			location = loc;
		}
	}
}

/*
 * Tracks damage to the sub as a list of locations, and runs repairs, crush depth and
 * damage-indicator layout for the sub found by the name "Sub". Damage enters through DamageTaken,
 * which spreads hits over random locations and may add flooding. Each hit raises a location's
 * remaining repair time, and Update repairs one chosen location at a time by subtracting frame
 * time. Awake fills m_locations in e_Location order, so later code indexes the list by casting the
 * enum. Start then applies patrol-mode destroyed locations and rolls the crush depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SubDamage : MonoBehaviour
{
    #region Public Variables

    /// <summary>
    /// Fraction of a location's repair time added per hit. With 0.3, a 120 s location gains 36 s
    /// per hit: 36, 72, 108, then it is capped at 120 on the fourth hit.
    /// </summary>
    public static float m_damageIncrement = 0.3f;
    public static float m_sinkRate = 10f;

    public bool m_subDestroyed;

    // the current repair position
    public int m_currentRepairLocationIdx;

    /// <summary>
    /// Default repair time in seconds for locations built without an explicit time. It is also the
    /// base for flooding's repair-time growth in DamageLocation.
    /// </summary>
    private static float m_repairTime = 120.0f;
    private static int minCrushDepth = 230;
    private static int maxCrushDepth = 295;

    // list of all locations
    public List<LocationDamage> m_locations;

    #endregion

    #region Private Variables

    // Internal link so all other classes can reference the SubDamage object without a namespace
    private static SubDamage instance;
    // maximum damage that can be sustained to the sub
    private float m_maxDamage;
    /// <summary>
    /// Time of the last alarm, so the alarm plays at most once per second however many hits arrive.
    /// </summary>
    private float m_lastAlarmTime;
    
    // position of the actual crush
    private Vector3 m_crushPosition;
   
    /// <summary>
    /// Depth, as a positive value of -y, at which Update implodes the sub. It is rolled in Start
    /// through SetCrushDepth.
    /// </summary>
    private int m_CrushDepth;

    // crush sound when the depth gets over the crush depth
    private AudioSource m_depthCrushSounds01;
    private AudioSource m_depthCrushSounds02;
    
    #endregion

    #region Properties

    /// <summary>
    /// Looks up the SubDamage on the object named "Sub" the first time and caches it. It returns
    /// null while no such object exists and keeps retrying on later calls.
    /// </summary>
    public static SubDamage Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject subClone = GameObject.Find("Sub");
                if (subClone != null)
                {
                    instance = subClone.GetComponent<SubDamage>();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads the cached field directly, so the Instance getter must have run at least once before
    /// this is used.
    /// </summary>
    public static bool Destroyed
    {
        get { return instance.m_subDestroyed; }
    }

    #endregion

    #region Structs / Enums

    /// <summary>
    /// Order matters because code compares states with &gt; and &gt;=: fine &lt; damaged &lt;
    /// offline &lt; destroyed.
    /// </summary>
    public enum e_DamageState
    {
        // no damage = fine
        fine,
        // some damage = Damaged
        damaged,
        // when damaged all the way = Offline
        offline,
        /// <summary>
        /// Only destructible locations at full damage reach this state. Repair target selection
        /// skips such locations.
        /// </summary>
        destroyed,
    }

    /// <summary>
    /// Values must match the order in which Awake adds locations, since m_locations is indexed by
    /// casting an e_Location to int.
    /// </summary>
    public enum e_Location
    {
    	flooding,
        motors,
        divePlanes,
        rudder,
        batteries,
        engines,
        bowTorpedo,
        sonar,
        periscope,
        deckGun,
        aftTorpedo
    }

    /// <summary>
    /// repairTimeRemaining is the underlying value. damageLevel is derived from it as a 0 to 1
    /// fraction of repairTime, and damageState is derived from damageLevel.
    /// </summary>
    public class LocationDamage
    {
        public string name;
        public e_DamageState damageState;
        public float damageLevel;
        public e_Location location;

        public float repairTime;
        private float repairTimeRemaining;

        public DamageIndicator GUIdamageIndicator;

        // flooding and can be destroyed
        public bool destructible;

        public string description;
        
        /// <summary>
        /// can this location only be repaired when sub is on surface?
        /// </summary>
        public bool surfaceRepairOnly;

        /// <summary>
        /// Takes its own repair time and is never surface-only. Awake uses it only for flooding,
        /// which it makes non-destructible so full flooding ends up offline rather than destroyed.
        /// </summary>
        public LocationDamage(string theName, e_Location theLocation, bool destructibleLocation, float timeToRepair,
            string description)
        {
            this.Init(theName, theLocation, destructibleLocation, timeToRepair, description, false);
        }

        /// <summary>
        /// Builds a destructible location with the default repair time that may be limited to
        /// surface repair.
        /// </summary>
        public LocationDamage(string theName, e_Location theLocation, string description, bool surfaceRepairOnly)
        {
            this.Init(theName, theLocation, true, SubDamage.m_repairTime, description, surfaceRepairOnly);
        }

        public LocationDamage(string theName, e_Location theLocation, string description)
        {
            this.Init(theName, theLocation, true, SubDamage.m_repairTime, description, false);
        }

        private void Init(string theName, e_Location theLocation, bool destructibleLocation, float timeToRepair,
            string theDescription, bool surf)
        {
            this.name = theName;
            this.damageLevel = 0.0f;
            this.damageState = e_DamageState.fine;
            this.location = theLocation;
            this.repairTime = timeToRepair;
            this.repairTimeRemaining = 0.0f;
            this.GUIdamageIndicator = null;
            this.destructible = destructibleLocation;
            this.description = theDescription;

            // On Easy the surface-only limit is dropped. Difficulty is read only at construction.
            if (GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
                surfaceRepairOnly = false;
            else
                surfaceRepairOnly = surf;
        }

        private void SetDamageLevel()
        {
            // For example, 60 s remaining of a 120 s repair gives damageLevel 0.5 and state
            // damaged.
            this.damageLevel = this.repairTimeRemaining / this.repairTime;

            if (this.damageLevel == 0.0f)
            {
                this.damageState = e_DamageState.fine;
            }
            else if (this.damageLevel >= 1.0f)
            {
                if (this.destructible == true)
                {
                    this.damageState = e_DamageState.destroyed;
                }
                else
                {
                    this.damageState = e_DamageState.offline;
                }
            }
            else if (this.damageLevel > 0.0f)
            {
                this.damageState = e_DamageState.damaged;
            }

            if (GUIdamageIndicator)
                GUIdamageIndicator.SetStatus(this);

            // toggle torp bow status
            if (this.location == e_Location.bowTorpedo)
            {
                // Takes tubes offline from the highest index down, one per share of damage. With 4
                // tubes each covers 0.25, so damageLevel 0.3 gives ceil(1.2) = 2: tubes 3 and 2 go
                // offline while 1 and 0 stay online.
                float percentPerTube = 1f / SubInfo.Instance.m_torpedoTubeBowCount;
                int num = Mathf.CeilToInt(damageLevel / percentPerTube);

                for (int i = SubInfo.Instance.m_torpedoTubeBowCount - 1; i >= 0; i--)
                {
                    // damageLevel 
                    if ((SubInfo.Instance.m_torpedoTubeBowCount - i) <= num)
                        SubWeapons.Instance.m_TorpedoTubesBow[i].online = false;
                    else
                        SubWeapons.Instance.m_TorpedoTubesBow[i].online = true;
                }
            }

            // aft tube
            if (this.location == e_Location.aftTorpedo)
            {
                // Any damage disables the single aft tube at index 0. It comes back only when
                // damage reaches exactly zero.
                if (damageLevel > 0)
                    SubWeapons.Instance.m_TorpedoTubesAft[0].online = false;
                else
                    SubWeapons.Instance.m_TorpedoTubesAft[0].online = true;
            }
        }

        /// <summary>
        /// Jumps straight to full damage, which gives destroyed for destructible locations and
        /// offline otherwise.
        /// </summary>
        public void Destroy()
        {
            this.repairTimeRemaining = this.repairTime;
            this.SetDamageLevel();
        }

        /// <summary>
        /// Adds one increment and clamps at repairTime, so damageLevel never exceeds 1.
        /// </summary>
        public void Damage()
        {
            this.repairTimeRemaining += this.repairTime * SubDamage.m_damageIncrement;

            if (this.repairTimeRemaining > this.repairTime)
            {
                this.repairTimeRemaining = this.repairTime;
            }

            this.SetDamageLevel();
        }

        /// <summary>
        /// Counts down by frame time and does nothing once already at zero. A 120 s location at
        /// full damage needs 120 s as the repair target to clear.
        /// </summary>
        public void Repair()
        {
            if (this.repairTimeRemaining > 0.0f)
            {
                this.repairTimeRemaining -= Time.deltaTime;

                if (this.repairTimeRemaining < 0.0f)
                {
                    this.repairTimeRemaining = 0.0f;
                }

                this.SetDamageLevel();
            }
        }
    }

    #endregion

    #region Unity Functions

    // Use this for initialization
    void Awake()
    {
        // subcrush
        m_depthCrushSounds01 = transform.Find("Sounds/DepthCrushSounds01").GetComponent<AudioSource>();
        m_depthCrushSounds02 = transform.Find("Sounds/DepthCrushSounds02").GetComponent<AudioSource>();

        // The order of these Adds must follow e_Location, because Start, DamageLocation and the
        // getters index the list by the enum value.
        this.m_locations = new List<LocationDamage>();

        // Flooding starts at 45 s and is non-destructible, so at full damage it goes offline and
        // stays repairable. DamageLocation can lengthen its repair time.
        this.m_locations.Add(new LocationDamage("Flooding", e_Location.flooding, false, 45, "Taking on water; Causes your sub to sink uncontrollably."));
        this.m_locations.Add(new LocationDamage("Motors", e_Location.motors, "Reduces maximum throttle/speed when underwater."));
        this.m_locations.Add(new LocationDamage("Dive Planes", e_Location.divePlanes, "reduces your dive and ascend rate.", true));
        this.m_locations.Add(new LocationDamage("Rudder", e_Location.rudder, "Reduces your turn rate.", true));
        this.m_locations.Add(new LocationDamage("Batteries", e_Location.batteries, "reduces battery capacity. Even after repair, battery power won't be restored until you can recharge them on the surface."));
        this.m_locations.Add(new LocationDamage("Engines", e_Location.engines, "Reduces maximum throttle/speed when surfaced."));
        this.m_locations.Add(new LocationDamage("Bow Torpedoes", e_Location.bowTorpedo, "reduces the number of bow torpedo tubes available for firing."));
        this.m_locations.Add(new LocationDamage("Sonar", e_Location.sonar, "reduces your listening perception range when periscope is submerged."));
        this.m_locations.Add(new LocationDamage("Periscope", e_Location.periscope, "reduces your spotting perception range when periscope is raised.", true));
        this.m_locations.Add(new LocationDamage("Deck Gun", e_Location.deckGun, "prevents use of the deck gun.", true));
        this.m_locations.Add(new LocationDamage("Aft Torpedoes", e_Location.aftTorpedo, "prevents use of the aft torpedo tube."));
        
        // Each damageLevel tops out at 1, so the total can reach one per location. DamageLocation
        // uses this to normalise flooding's repair-time growth.
        this.m_maxDamage = this.m_locations.Count;
    }

    void Start()
    {
    	// Reapplies locations recorded as destroyed for the patrol. This relies on the list Awake
    	// has already built.
    	if (GameSettings.PatrolMode())
    	{
    		foreach(e_Location loc in Patrol.Instance.m_subDestroyedLocations)
    		{
    			Debug.Log ("Destroying " + loc.ToString());
    			m_locations[(int)loc].Destroy();
    		}
    	}

        // -1 means no repair target; DoLocationRepairs picks one on its first frame.
        this.m_currentRepairLocationIdx = -1;
        m_lastAlarmTime = Time.timeSinceLevelLoad;
        
        SetCrushDepth();
    }
    
	public void SetCrushDepth()
	{
		// Integer Random.Range excludes its upper bound, so the crush depth falls between 230 and
		// 294.
		m_CrushDepth = Random.Range(minCrushDepth, maxCrushDepth);
	}

    public static void CrushSub()
    {
    	// Runs the crush coroutine on the sub's own component. Repeated calls do nothing more,
    	// since iCrushSub skips its body once m_subDestroyed is set.
    	Instance.StartCoroutine(Instance.iCrushSub());
    }
    
    /// <summary>
    /// Crushes the sub and ends the game
    /// </summary>
    IEnumerator iCrushSub()
    {
    	if (!m_subDestroyed)
    	{
			GameSettings.ResetTimeScale();
			// Set before the popup is awaited, so Update freezes the sub at m_crushPosition and
			// later CrushSub calls skip this block.
			m_subDestroyed = true;

			m_crushPosition = transform.position;

			SubMovement.m_electricEngineSound.Stop();
			m_depthCrushSounds02.Play();
			

			// close all GUI Objects
			GUIItem.CloseAll();
			GUIShipInfo.Instance.Hide();

            // spawn an implosion object
            // some areas may have different Implosion effects
			ImplosionEffect.Implode();
			Debug.Log("Implosion! You're dead!");

			// this does a popup that says you've been destoyed
			yield return StartCoroutine(GUIInfoBox.Instance.Display("Your sub has exceeded its crush depth and imploded. You and your valiant crew are dead."));

			// end the game
			StartCoroutine(GameSettings.Instance.GameOver (GameSettings.e_MissionEndState.Sunk));
    	}

		yield return 0;
    }

    // Update is called once per frame
    void Update()
    {
    	// if we're destroyed, we just reset position and
    	// all functions below this don't do anything
    	if (m_subDestroyed)
    	{
			// Pins the sub at the implosion point every frame and skips repairs and indicator
			// layout.
			transform.position = m_crushPosition;
			return;
		}
		
		// Turns height into a positive depth; for example, y = -250 gives 250.
		float curDepth = -transform.position.y;

        DoLocationRepairs();
        
        // if close to crush depth... make noises
        if (curDepth > -(SubMovement.m_depthTargets[SubMovement.m_maxSafeDepthTargetindex] + 1))
        {
        	// Starts the creak at full volume only when it is not already playing, so it is not
        	// restarted every frame.
        	if (!m_depthCrushSounds01.isPlaying)
        	{
        		m_depthCrushSounds01.volume = 1;
        		m_depthCrushSounds01.Play();
        	}
        		
        	// if depth is > crush depth
        	if (curDepth >= m_CrushDepth)
        		CrushSub();
        }
        else if (m_depthCrushSounds01.isPlaying)
        {
        	// fade out the sounds
        	m_depthCrushSounds01.volume -= 0.1f * Time.deltaTime;
        	
        	// Fades by 0.1 volume per second, so from full volume the creak stops after about ten
        	// seconds.
        	if (m_depthCrushSounds01.volume <= 0)
        		m_depthCrushSounds01.Stop();
        }
        
        // StartCoroutine runs iCrushSub up to its first yield right away, so a crush this frame
        // has already set m_subDestroyed. This check then stops indicator layout in the same
        // frame.
        if (m_subDestroyed)
        	return;

        // Stacks visible indicators from y = 300 in 32-unit steps, walking the list backwards. For
        // example, with only motors and sonar damaged, sonar gets 300 and motors 332.
        float curY = 300.0f;
        for (int i = this.m_locations.Count - 1; i >= 0; i--)
        {
            LocationDamage part = this.m_locations[i];

            // Every location must have its GUIdamageIndicator assigned by now, since it is used
            // without a check.
            GameObject gameObj = part.GUIdamageIndicator.gameObject;

            if (part.damageState != e_DamageState.fine)
            {
                if (gameObj.activeInHierarchy == false)
                {
                    gameObj.SetActive(true);
                }

                part.GUIdamageIndicator.m_yPos = curY;
                curY += 32.0f;
            }
            else
            {
                if (gameObj.activeInHierarchy == true)
                {
                    gameObj.SetActive(false);
                }
            }
        }
    }

    #endregion

    #region Other Functions

    /// <summary>
    /// Clears the repair marker on the old target before marking the new one. The index must be -1
    /// (no target) or a valid list index.
    /// </summary>
    public void SetRepairLocation(int locIdx)
    {
        // mark current repair target to off
        if (m_currentRepairLocationIdx > -1)
        {
            m_locations[m_currentRepairLocationIdx].GUIdamageIndicator.SetRepairState(false);
        }

        this.m_currentRepairLocationIdx = locIdx;

        // mark current repair target to on
        if (m_currentRepairLocationIdx > -1)
        {
            m_locations[m_currentRepairLocationIdx].GUIdamageIndicator.SetRepairState(true);
        }
	}

    public void SetRepairLocation(e_Location loc)
    {
        this.SetRepairLocation((int)loc);
    }

    /// <summary>
    /// Picks the first location in list order that is damaged or offline, skipping surface-only
    /// ones while submerged, or -1 if none qualifies. It calls SetRepairLocation only when the
    /// choice changes.
    /// </summary>
    private void SetNextRepairLocation()
    {
        int chosenIndex = -1;

        for (int i = 0; i < m_locations.Count; i++)
        {
            LocationDamage part = m_locations[i];
            
            // look for damage
            if (part.damageState > e_DamageState.fine && part.damageState != e_DamageState.destroyed)
            {
            	// if part can only be repaired on the surface, but sub is submerged
            	if (part.surfaceRepairOnly)
            	{
            		if (SubMovement.Instance.m_submerged)
            			continue;
            	}
            	
				chosenIndex = i;
                break;
            }

        }

        if (this.m_currentRepairLocationIdx != chosenIndex)
        {
            SetRepairLocation(chosenIndex);
        }
    }

    /// <summary>
    /// Per-frame repair step. It makes sure a target exists, and moves on with a bell, without
    /// repairing that frame, once the target is fine or destroyed. It also switches away from
    /// surface-only targets while submerged, then repairs whatever is current.
    /// </summary>
    public void DoLocationRepairs()
    {
        if (this.m_currentRepairLocationIdx == -1)
        {
            SetNextRepairLocation();
        }

        e_DamageState repairDamageState = e_DamageState.fine;

        if (this.m_currentRepairLocationIdx > -1)
        {
            repairDamageState = this.m_locations[this.m_currentRepairLocationIdx].damageState;

            if (repairDamageState == e_DamageState.fine || repairDamageState == e_DamageState.destroyed)
            {
                SoundManager.Instance.PlayClip("BellSignal2");
                SetNextRepairLocation();
                return;
            }
            
            // if this part can only be repaired on the surface and we're submerged
            if (m_locations[this.m_currentRepairLocationIdx].surfaceRepairOnly)
            {
            	// Switching here keeps a surface-only part from being repaired while submerged.
            	// Either another part takes over or the target becomes -1.
            	if (SubMovement.Instance.m_submerged)
            	{
            		SetNextRepairLocation();
            	}
            }
        }

        if (this.m_currentRepairLocationIdx > -1)
        {
            if (this.m_locations[this.m_currentRepairLocationIdx].damageState == e_DamageState.destroyed)
            {
                this.m_locations[this.m_currentRepairLocationIdx].GUIdamageIndicator.SetRepairState(false);
                return;
            }

            this.m_locations[this.m_currentRepairLocationIdx].Repair();
        }
    }

    public void DamageLocation(e_Location loc)
    {
        LocationDamage part = m_locations[(int)loc];

        part.Damage();
        
        // if periscope, need to do special stuff
        if (loc == e_Location.periscope)
        {
        	// if periscope is damaged, then put us into chart
        	if (part.damageState >= e_DamageState.offline)
        	{
        		if (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope)
        			CameraSelect.SelectCamera(CameraSelect.CameraType.Chart);
        	}
        }

        // if flooding (water) damage, then force submerge
        if (loc == e_Location.flooding)
        {
            // A flooding hit while the target depth index is 0 moves the target to index 1.
            if (SubMovement.m_targetDepthIndex == 0)
                SubMovement.SetTargetDepthIndex(1);

            // Difficulty's enum value plus one, so the lowest-valued difficulty gives factor 1.
            float repairFactor = (int)GameSettings.Difficulty + 1;

            // determine how bad the water level is
            // higher increases repair time
            float overallDam = 0;
            foreach (LocationDamage dam in m_locations)
            {
                overallDam += dam.damageLevel;
            }

            // The total includes this hit's flooding increase. For example, factor 2 with total
            // level 3.3 over 11 locations gives 120 × 2 × 0.3 = 72 s, replacing 45 s. Repair time
            // only grows here, and remaining time is kept, so the level drops when it is next
            // recomputed.
            float amt = SubDamage.m_repairTime * repairFactor * (overallDam / m_maxDamage);

            if (amt > part.repairTime)
            {
                part.repairTime = amt;
            }
        }

        if (Time.timeSinceLevelLoad - m_lastAlarmTime > 1f)
        {
            m_lastAlarmTime = Time.timeSinceLevelLoad;
            SoundManager.Instance.PlayClip("WhoopAlarm1");
        }

        // Re-evaluates the repair target after every hit, which can move repairs to an earlier
        // location in list order.
        this.SetNextRepairLocation();
    }

    public void DamageRandomLocation(float damage)
    {
        // Hits one or two random locations, since integer Random.Range excludes 3, and the same
        // location can be hit twice. Each hit is one fixed Damage increment.
        int reps = UnityEngine.Random.Range(1, 3);
        damage = damage / reps;

        for (int i = 1; i <= reps; i++)
        {
            int index = UnityEngine.Random.Range(0, m_locations.Count);

            this.DamageLocation(m_locations[index].location);
        }
    }

    public void DamageTaken(int damage)
    {
        GameSettings.ResetTimeScale();
        CameraShake.ShakeCamera();

        if (GameSettings.Instance.m_godMode == true)
            return;

        // Integer division gives one random pass per full 25 damage, so 25 gives one pass and 60
        // gives two. Under 25 hits no random location but can still flood. God mode returns after
        // the camera shake.
        for (int i = 1; i <= damage / 25; i++)
        {
            this.DamageRandomLocation(0.5f);
        }

        // chance of flooding
        int thresh = 25;
        if (SubMovement.Instance.positiony < -5)
            thresh = 50;

        // Random.Range(1, 100) returns 1 to 99. A threshold of 25 floods on 74 of 99 values, and
        // 50 (when positiony is below -5) on 49 of 99.
        int rand = Random.Range(1, 100);
        if (rand > thresh)
        {
            DamageLocation(e_Location.flooding);
        }
    }

    public e_DamageState GetDamageState(e_Location loc)
    {
        return m_locations[(int)loc].damageState;
    }

    public float GetDamageLevel(e_Location loc)
    {
        return m_locations[(int)loc].damageLevel;
    }

    #endregion
}

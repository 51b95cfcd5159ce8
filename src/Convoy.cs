/*
 * Builds, steers and tracks a convoy of ships and acts as the scene-wide access point for it,
 * found through the component on the "Startup" object. On Start it either adopts an existing
 * "Convoy" object from the scene or spawns transports in a grid and escorts around its edge, all
 * parented to one root object, then removes ships above the current difficulty and sets the shared
 * speed. Other scripts read the shared m_heading and m_speed each frame, and ConvoyCargoShip
 * steers and paces itself by them. About once a second SlowUpdate averages the ships' positions,
 * recalls escorts once they can disengage, and then follows scene waypoints or zigzags. Damage and
 * sinking callbacks alert the escorts and recompute the speed, and once every ship is gone a
 * coroutine ends the game after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Convoy : MonoBehaviour {
	/// <summary>
	/// Applied as a uniform localScale to each ship that AddShip spawns.
	/// </summary>
	public float m_shipScale = 2;

	/// <summary>
	/// Ships read this as their target speed; SetSpeed lowers it to the slowest undamaged ship's
	/// maxSpeed.
	/// </summary>
	public float m_speed = 20;					// Start at 20 knots -- This may be changed in ship database
	/// <summary>
	/// Seconds between SlowUpdate runs; the zigzag timer counts down by one per run.
	/// </summary>
	private const float m_slowUpdateInterval = 1;	// Run every 1 seconds	
	/// <summary>
	/// A countdown that SlowUpdate reduces by Time.deltaTime, so with 1 here the first run comes
	/// after roughly one second of frames.
	/// </summary>
	private float m_lastSlowUpdate = 1;				// Force first run

	/// <summary>
	/// x is the column spacing along local x and y is the row spacing along local -z; both are used
	/// in Create's grid.
	/// </summary>
	Vector2 m_shipSpacing = new Vector2(600,1000);
	
	/// <summary>
	/// Every ship in the convoy, escorts included; m_convoyDestroyers holds the ConvoyDestroyer
	/// components of the escorts.
	/// </summary>
	[HideInInspector]
	public List<ShipInfo> m_convoyShips;
	[HideInInspector]
	public List<ConvoyDestroyer> m_convoyDestroyers;
	[HideInInspector]
	public float m_heading;
	public enum e_convoyState {cruise, flee};	// for future use
	[HideInInspector]
	public e_convoyState m_state;
	/// <summary>
	/// Spawned ships are parented here, so moving and rotating the root after spawning carries the
	/// whole formation along.
	/// </summary>
	GameObject m_convoyRoot;					// All transforms are children of this
	
	/// <summary>
	/// Init fills this with four false entries.
	/// </summary>
	List<bool> m_cornerEscorts;					// Keep track of corner positions that are taken by destroyers
	/// <summary>
	/// SetNextZigZagTime multiplies the value drawn from this range by 60 to get timer units, so
	/// 1.5 to 2 gives 90 to 120 slow updates.
	/// </summary>
	Vector2 m_zigZagTimeRange;					// Range, in seconds of when to change directions
	/// <summary>
	/// Reduced by 1 on each SlowUpdate, which is about once per second.
	/// </summary>
	float m_zigZagTimer;						// Timer that counts down until we zig
	/// <summary>
	/// Random.Range with ints excludes the maximum, so each axis is offset by -100 to 99.
	/// </summary>
	int m_PlacementSlop = 100;					// Each ship is placed a short random distance away from its grid location
	/// <summary>
	/// The sign flips after every turn, so the turns alternate between +45 and -45 degrees.
	/// </summary>
	int m_zigZagTurnAmount = 45;				// Amount to turn when zigging and zagging

	/// <summary>
	/// Receives every spawned ship's name and is passed to GetRandomName for the next ship; Init
	/// replaces it with an empty list.
	/// </summary>
	private ArrayList m_usedShipNames;			// Track which names have already been used

	// Data describing a convoy
	public class ConvoyClass
	{
		public Vector3 position;
		public int heading;
		public List<int> ShipTypes;
		public List<Vector3> shipPositions;		// list of relative position for each ship
	}
	
	/// <summary>
	/// Grows by Time.deltaTime on every Update.
	/// </summary>
	public float m_encounterTime;	//How long the sub has been engaged in combat
	
	/// <summary>
	/// Visited in order by SlowUpdate; the index wraps to 0 past the end, so the route loops.
	/// </summary>
	private List<Vector3> m_wayPoints = new List<Vector3>();
	private int m_wayPointIndex;
	/// <summary>
	/// The averaged fleet position from GetConvoyPosition, refreshed each SlowUpdate before
	/// steering uses it.
	/// </summary>
	private Vector3 m_position;

	private static Convoy instance = null;

	/// <summary>
	/// Looks up lazily and caches the Convoy on the object named "Startup"; it stays null if that
	/// object is missing, and the static helpers dereference it.
	/// </summary>
	public static Convoy Instance 
	{
		get 
		{
			// instance will only be null if the object is not created yet.
			if ( instance == null ) 
			{
				GameObject stateObj = GameObject.Find("Startup");
				if ( stateObj ) 
				{
					instance = stateObj.GetComponent<Convoy>();
				} 
			}
			return instance; 
		}
	}
	
	/// <summary>
	/// Clears the cached static reference so a stale component is not returned later.
	/// </summary>
	public void OnApplicationQuit() {
		// release reference on exit
		instance = null;
	}
	
	void Awake()
	{
		Init();
	}
	
	/// <summary>
	/// Destroys every ship through FXManager, then Init replaces all lists with empty ones; the
	/// root object and the waypoints reset to empty.
	/// </summary>
	public static void Destroy() {
		if(Instance.m_convoyShips != null) {
			foreach(ShipInfo ship in instance.m_convoyShips) {
				FXManager.Instance.SafeDestroy(ship.transform);
			}
			Instance.Init();
		}
	}
	
	/// <summary>
	/// New lists replace the old ones rather than clearing them, so a caller still holding an old
	/// list keeps its contents.
	/// </summary>
	void Init() {
		m_usedShipNames = new ArrayList();
		m_convoyShips = new List<ShipInfo>();
		m_convoyDestroyers = new List<ConvoyDestroyer>();
		m_cornerEscorts = new List<bool>();
		m_wayPoints = new List<Vector3>();
		for(int i = 0; i < 4; i++)
		{
			m_cornerEscorts.Add(false);
		}
		m_zigZagTimeRange = new Vector2(1.5f, 2);
	}
	
	// Use this for initialization
	void Start () {
		// Difficulty must be applied first, because GetShipCounts, Create and
		// PurgeShipsByDifficulty all read GameSettings.Difficulty.
		GameSettings.ApplyDifficulty();
		
		DepthCharge.s_lastNoiseTime = 0f;	// Don't delay nearby subs' noise.
		
		// A convoy already placed in the scene takes precedence, so random spawning happens only
		// when no "Convoy" object exists.
		if(!GetExistingConvoy())
			CreateNewConvoy();
				
		// The purge runs on both adopted and spawned convoys, and before SetSpeed, so removed
		// ships cannot cap the speed.
		PurgeShipsByDifficulty();
		
		SetSpeed();
		SetNextZigZagTime();
	}
	
	void PurgeShipsByDifficulty() {
		// Ships are collected first and removed afterwards, because removing from m_convoyShips
		// while iterating over it would throw.
		List<ShipInfo> shipsToDelete = new List<ShipInfo>();
		foreach(ShipInfo ship in m_convoyShips) {
			if(ship.m_minDifficulty > GameSettings.Difficulty) {
				shipsToDelete.Add(ship);
			}
		}
		
		foreach(ShipInfo ship in shipsToDelete) {
			RemoveShip(ship);
			// The one-argument call resolves to UnityEngine.Object.Destroy, not to the
			// parameterless static Destroy of this class.
			Destroy(ship.gameObject);
		}
	}
	
	/// <summary>
	/// Adopts a hand-built convoy: the heading comes from the root's y rotation, and every ShipInfo
	/// child is registered; escorts that carry a ConvoyDestroyer are also listed and reset to idle.
	/// </summary>
	bool GetExistingConvoy()
	{
		if(GameObject.Find("Convoy") != null)
		{
			m_convoyRoot = GameObject.Find("Convoy");
			m_heading = m_convoyRoot.transform.eulerAngles.y;
			ShipInfo[] convoyShips = m_convoyRoot.GetComponentsInChildren<ShipInfo>();
			foreach(ShipInfo ship in convoyShips)
			{
				ship.AddTouchCollision();

				ship.m_convoy = this;
				m_convoyShips.Add(ship);
				
				if(ship.Role == ShipInfo.RoleType.Escort)
				{
					ConvoyDestroyer convoyDestroyer = ship.gameObject.GetComponent<ConvoyDestroyer>();
					if (convoyDestroyer)
					{
						m_convoyDestroyers.Add(convoyDestroyer);	
						convoyDestroyer.m_state = ConvoyDestroyer.e_destroyerState.idle;
					}
					
				}
			}
			return true;
		}
	
		return false;
	}

	// Initialize Convoy Ship List
	void CreateNewConvoy() {
		Vector2 shipCounts;

		if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.Patrol) {
			shipCounts = Patrol.m_convoyShipCounts;
		} else if(GameSettings.Instance.m_gameType == GameSettings.e_GameType.Tutorial) {
			shipCounts = Vector2.zero;
		} else {
			shipCounts = GetShipCounts();
		}

		if(shipCounts.x > 0 || shipCounts.y > 0) {
			Create(shipCounts);
			GameStats.AddConvoy();
			// Only ships at or below the current difficulty are counted as encountered.
			foreach(ShipInfo convoyShip in m_convoyShips) {
				// Ships that PurgeShipsByDifficulty removes next are not met.
				if(convoyShip.m_minDifficulty <= GameSettings.Difficulty)
					GameStats.AddShipEncountered(convoyShip);
			}
		}
	}
	
	/// <summary>
	/// Returns null when the database has no prefab for the role and level. The ship spawns at
	/// world (x,0,y) under a root still at the origin, so its later local offset equals this grid
	/// position.
	/// </summary>
	private ShipInfo AddShip(ShipInfo.RoleType Role, int Level, Vector2 position) {
		GameObject shipPrefab = ShipDatabase.Instance.Get(Role, Level);
		Vector3 startPosition = new Vector3(position.x, 0, position.y);
		
		if(shipPrefab) {
			GameObject spawnedShip = Instantiate(shipPrefab, startPosition, Quaternion.identity) as GameObject;
			spawnedShip.transform.localScale = new Vector3(m_shipScale, m_shipScale, m_shipScale);
			ShipInfo ship = spawnedShip.GetComponent<ShipInfo>();
			ship.m_convoy = this;
			ship.Name = ship.GetRandomName(m_usedShipNames);
			ship.Role =  Role;
			m_usedShipNames.Add(ship.Name);
			ship.AddTouchCollision();
			ship.AddSound();
			spawnedShip.transform.parent = m_convoyRoot.transform;
			m_convoyShips.Add(ship);
			
			if(Role == ShipInfo.RoleType.Escort)
				m_convoyDestroyers.Add(spawnedShip.GetComponent<ConvoyDestroyer>());
			
			return ship;
		}
		return null;
	}
	
	//  whaleShark chance == 0 ... Never 
	// whaleShark chance != 0 ... on average, 1 out of every whaleShark chances will get a whaleShark
	public ShipInfo AddShip(ShipInfo.RoleType Role, Vector2 position, int whaleChance) {
		return AddShip(Role, position, whaleChance, ShipDatabase.m_maxLevel);
	}
	
	/// <summary>
	/// Transports draw two independent values in 1..5 and become level 1 when they match, a 1 in 5
	/// chance. A whale draws two values in 1..whaleChance-1, a 1 in 11 chance for 12, and when it
	/// matches it overrides that to level 2. Other roles are level 0 on Easy, or 0..maxLevel-1 from
	/// Medium up.
	/// </summary>
	public ShipInfo AddShip(ShipInfo.RoleType Role, Vector2 position, int whaleChance, int maxLevel) {
		int level = 0;
		if(Role == ShipInfo.RoleType.Transport) {
			if(maxLevel > 0) {
				if(UnityEngine.Random.Range(1,6) == UnityEngine.Random.Range(1, 6))
						level = 1;
				if(whaleChance > 0 && maxLevel > 1 && UnityEngine.Random.Range(1,whaleChance) == UnityEngine.Random.Range(1, whaleChance))
					level = 2;
			}
		} else {
			if(GameSettings.Difficulty == GameSettings.e_Difficulty.Easy) {
				level = 0;
			} else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Medium) {
				level = UnityEngine.Random.Range(0, maxLevel);
			}
		}
		
		return AddShip(Role, level, position);
	}
	
	/// <summary>
	/// Example with difficulty value d=1 outside patrol: draw 4 gives a range of 4/2+1=3 to 4+1=5,
	/// so the second count is 3 or 4. These bounds use the first draw, before patrol mode may raise
	/// a low draw to 1. Early patrol encounters instead use d to d plus the encounter count.
	/// </summary>
	public static Vector2 GetShipCounts() {
		// Calculate # of Transports and Cruise Ships
		int minRange = 0;
		int maxRange = 6;
		if(GameSettings.PatrolMode() && Patrol.Instance.m_convoySpotted) {
			minRange = 5;
			maxRange = 9;
		}
		
		int simpleTransports = UnityEngine.Random.Range(minRange, maxRange);	// upper bound is exclusive
		int minTransports = simpleTransports / 2;
		minTransports += Mathf.Clamp((int) GameSettings.Difficulty, 0, 2);
		int maxTransports = simpleTransports + Mathf.Clamp((int) GameSettings.Difficulty, 0, 2);
		if(GameSettings.PatrolMode() && GameSettings.Difficulty < GameSettings.e_Difficulty.Hard) {
			if(simpleTransports < 3)
				simpleTransports = 1;
			if(Patrol.Instance.m_encounterCount <= 4) {
				minTransports = Mathf.Clamp((int) GameSettings.Difficulty, 0, 2);
				maxTransports = Mathf.Clamp((int) GameSettings.Difficulty, 0, 2) + Patrol.Instance.m_encounterCount;
			}
		}
		
		// When the minimum equals the maximum, Unity's int Range returns the minimum.
		int cruiseShips = UnityEngine.Random.Range(minTransports, maxTransports);	// upper bound is exclusive
		// This guarantees at least one ship.
		if(simpleTransports == 0 && cruiseShips == 0)
			simpleTransports = 1;
		
		return new Vector2(simpleTransports, cruiseShips);
	}
		
	public void Create(Vector3 startPosition, float startHeading, Vector2 shipCounts) {
		Create(startPosition, startHeading, shipCounts, ShipDatabase.m_maxLevel);
	}
	
	/// <summary>
	/// Transports fill a ceil(sqrt(n)) square grid column by column: 5 transports give a 3x3 grid
	/// of 9 slots, and the first 5 are used. The heading wrap handles a single turn only, so it
	/// covers inputs from -360 to 720.
	/// </summary>
	public void Create(Vector3 startPosition, float startHeading, Vector2 shipCounts, int maxLevel)
	{		
		m_speed = 20f;		// start off slowish
		m_heading = startHeading;
		if(m_heading < 0)			// Keep heading between 0-360
			m_heading += 360;
		else if(m_heading >= 360)
			m_heading -= 360;
			
		m_convoyRoot = new GameObject();
		m_convoyRoot.name = "Convoy";
		
		int numTransports = (int) shipCounts.x;
		int numEscorts = (int) shipCounts.y;
		int shipGridDimension = (int) Mathf.Ceil(Mathf.Sqrt(numTransports));
		
		// Both ranges start at (0,0), so the bounding box always contains the origin; grid rows
		// spread along +x and -z from it.
		Vector2 xRange = new Vector2();
		Vector2 zRange = new Vector2();
			
		//  grid size of (shipGridDimension x shipGridDimension)
		List<Vector2> shipPosList = new List<Vector2>();

		for(int i = 1; i <= shipGridDimension; i++) {		// for each column
			for(int j = 1; j <= shipGridDimension; j++) {	// for each row
				Vector2 pos = new Vector2(m_shipSpacing.x * (i-1), -m_shipSpacing.y * (j-1));
				pos.x += UnityEngine.Random.Range(-m_PlacementSlop, m_PlacementSlop);
				pos.y += UnityEngine.Random.Range(-m_PlacementSlop, m_PlacementSlop);
				shipPosList.Add(pos);
			}
		}

		int highLevelCount = 0;
		for(int i = 0; i < numTransports; i++) {
			Vector2 shipPos = shipPosList[i];
			// The base whale chance is 12, halved to 6 once the patrol has spotted a convoy, and
			// disabled once two level-2 ships exist or when maxLevel is 1 or less.
			int whaleChance = 12;
			if(maxLevel > 1) {
				if(GameSettings.PatrolMode() && Patrol.Instance.m_convoySpotted)
					whaleChance /= 2;

				if(highLevelCount >= 2)
					whaleChance = 0;
			} else {
				whaleChance = 0;
			}

			ShipInfo ship = AddShip(ShipInfo.RoleType.Transport, shipPos, whaleChance, maxLevel);
			if(ship.Level >= 2)
				highLevelCount++;

			// Track for perimeter
			if(shipPos.x < xRange.x)
				xRange.x = shipPos.x;
			if(shipPos.x > xRange.y)
				xRange.y = shipPos.x;
			if(shipPos.y < zRange.x)
				zRange.x = shipPos.y;
			if(shipPos.y > zRange.y)
				zRange.y = shipPos.y;
		}

		// Add more destroyers on higher difficulties
		if(highLevelCount > 0) {
			if(GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
				numEscorts += 1;
			else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Hard)
				numEscorts += highLevelCount;
		}

		List<Vector2> escortPosList = new List<Vector2>();
		
		int destroyerSpacing = 400;
		float zRangeDiff = zRange.y - zRange.x;
		// Example: a z span of 2000 gives floor(2000/400)-1=4 intervals and 8 slots. The loop then
		// runs for i=5..8 and adds 8 side positions, plus 4 corners, which is never fewer than
		// numEscorts.
		int zRangeDestroyerIntervals = Mathf.FloorToInt(zRangeDiff / destroyerSpacing) - 1;
		int minGridIntervalsForAllEscorts = zRangeDestroyerIntervals * 2;
		if(numEscorts > minGridIntervalsForAllEscorts)
			minGridIntervalsForAllEscorts = numEscorts;

		// Positions step down the z span in 400-unit steps on both x flanks; on reaching the
		// bottom they wrap to the top and move another 400 outward.
		float curZ = zRange.y;
		float FrontOffset = (xRange.y + destroyerSpacing);
		float RearOffset = (xRange.x - destroyerSpacing);
		// Start at 5 because 4 corner spots are gonna be taken
		for(int i = 5; i <= minGridIntervalsForAllEscorts; i++) {
			escortPosList.Add(new Vector2(FrontOffset, curZ));
			escortPosList.Add(new Vector2(RearOffset, curZ));
			
			curZ -= destroyerSpacing;
			if(curZ <= zRange.x) {
				curZ = zRange.y;
				FrontOffset += destroyerSpacing;
				RearOffset -= destroyerSpacing;
			}
		}
		
		// The four corners are inserted at the front after Shuffle, so the first four escorts
		// always take the corners regardless of the shuffle.
		escortPosList.Shuffle();

		escortPosList.Insert(0, new Vector2(xRange.y + destroyerSpacing, zRange.y + destroyerSpacing));
		escortPosList.Insert(0, new Vector2(xRange.x - destroyerSpacing, zRange.x - destroyerSpacing));
		escortPosList.Insert(0, new Vector2(xRange.y + destroyerSpacing, zRange.x - destroyerSpacing));
		escortPosList.Insert(0, new Vector2(xRange.x - destroyerSpacing, zRange.y + destroyerSpacing));

		for(int i = 0; i < numEscorts; i++) {
			Vector2 shipPos = escortPosList[i];
			AddShip(ShipInfo.RoleType.Escort, shipPos, 0);	// don't need level here
		}
		
		// Moving and rotating the root after spawning turns the local grid into the requested
		// heading and position.
		m_convoyRoot.transform.position = startPosition;
		m_convoyRoot.transform.Rotate(0, m_heading, 0);
		foreach(ShipInfo ship in m_convoyShips) {
			ship.Speed = m_speed;
		}
		
		string s = "Created Convoy at " + m_convoyRoot.transform.position + ", heading " + m_heading + ", speed " + m_speed + "\n";
		foreach(ShipInfo info in m_convoyShips) {
			s += "\t" + info.Type + " " + info.Name + "\n";
		}
		Debug.Log(s);
	}

	/// <summary>
	/// Each coordinate is in minRange..maxRange-1, and Range(1,10)&gt;5 flips its sign on 4 of 9
	/// values. The heading first points at the origin, then turns away by 30 up to the difficulty
	/// limit, for example 30..89 degrees on Medium, to a random side.
	/// </summary>
	public void Create(Vector2 shipCounts) {
		// On Sim difficulty the convoy spawns farther away (2100-2500 vs 1200-2500)
		// Early patrol encounters on easier difficulties spawn closer
		int minRange = 1200;
		int maxRange = 2500;

		if(GameSettings.PatrolMode() && GameSettings.Difficulty < GameSettings.e_Difficulty.Hard) {
			if(Patrol.Instance.m_encounterCount <= 2)
				maxRange = 1500;
		}

		if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Sim) {
			minRange = 2100;
			maxRange = 2500;
		}
		
		// Max/min values distance from origin
		int x = UnityEngine.Random.Range(minRange, maxRange);
		int z = UnityEngine.Random.Range(minRange, maxRange);
		
		// Direction to place Convoy
		if(UnityEngine.Random.Range(1,10) > 5) x = x * -1;
		if(UnityEngine.Random.Range(1,10) > 5) z = z * -1;
		
		// Convoy is automatically positioned towards center of map
		Vector3 SpawnedPosition = new Vector3(x, 0, z);
		// Both coordinates are at least 1200 from zero, so the look direction is never a zero
		// vector.
		float ConvoyHeading = Quaternion.LookRotation(Vector3.zero - SpawnedPosition).eulerAngles.y;
		if(ConvoyHeading > 360) ConvoyHeading -= 360;
		
		// Offset convoy's heading towards center of map
		int maxHeadingOffset = 60;
		if(GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
			maxHeadingOffset = 90;
		else if(GameSettings.Difficulty == GameSettings.e_Difficulty.Hard)
			maxHeadingOffset = 120;
		else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Sim)
			maxHeadingOffset = 180;

		int headingOffset = UnityEngine.Random.Range(30, maxHeadingOffset);	// Max exclusive
		if(UnityEngine.Random.Range(0f,1f) > 0.5)
			headingOffset *= -1;		
		ConvoyHeading += headingOffset;

		Create(SpawnedPosition, ConvoyHeading, shipCounts);
	}
	
	public float GetSpeed() {
		return m_speed;
	}

    // Set the speed of the convoy
	public void SetSpeed()
	{
		SetSpeed(24);
	}
	
	// Set the speed of the convoy
	public void SetSpeed(float speed)
	{
		m_speed = speed;
		
		int numTransports = 0;					// Fine (and better) tuned transports ignore crippled ones
		int numDamagedTransports = 0;			// Damaged Transports
		float fastestDamagedTransportSpeed = 0;
		
		foreach(ShipInfo ship in m_convoyShips)
		{
			// Only an exact ratio of 1.0 counts as undamaged.
			if(ship.Health/ship.maxHealth == 1.0f)	// Ship isn't damaged
			{
				if(ship.Role == ShipInfo.RoleType.Transport)
					numTransports++;
				
				if(ship.maxSpeed < m_speed)
					m_speed = ship.maxSpeed;
			} 
			else 
			{
				if(ship.Role == ShipInfo.RoleType.Transport)
				{
					numDamagedTransports++;
					// This keeps the fastest damaged transport, and that speed is
					// used only when every transport is damaged.
					if(ship.maxSpeed > fastestDamagedTransportSpeed)
						fastestDamagedTransportSpeed = ship.maxSpeed;
				}
			}
		}
		
		if(numTransports == 0 && numDamagedTransports > 0) // All transports are crippled, slow ships down to slowest boat!
		{
			m_speed = fastestDamagedTransportSpeed;
		}
		
		// Escorts recompute their own speed after the convoy value is final.
		foreach(ConvoyDestroyer convoyDestroyer in m_convoyDestroyers)
		{
			convoyDestroyer.SetEscortSpeed();
		}
	}
		
	// Randomly determine when to switch directions
	private void SetNextZigZagTime() {
		float randomTime = UnityEngine.Random.Range(m_zigZagTimeRange.x, m_zigZagTimeRange.y);
		m_zigZagTimer = randomTime * 60;
	}
	
	/// <summary>
	/// Averages ships that are moving at 1 or more and have health above zero. If none qualify, the
	/// origin is returned, and with one ship the division is skipped.
	/// </summary>
	Vector3 GetConvoyPosition() {
		Vector3 result = new Vector3();
		int num = 0;
		foreach(ShipInfo ship in m_convoyShips) {
			if(ship.Speed < 1)
				continue;

			if(ship.Health <= 0)
				continue;

			result += ship.transform.position;
			++num;
		}

		if(num > 1)
			result /= num;
		result.y = 0f; // prevent height change while moving

		return result;
	}
	
	// Update is called once per frame
	void Update () {
		m_encounterTime += Time.deltaTime;
		
		SlowUpdate();
	}
	
	// Handle periodic updates
	void SlowUpdate()
	{		
		// The countdown and its test share one expression, so the timer drops every frame and the
		// body runs only once it reaches zero.
		if( (m_lastSlowUpdate -= Time.deltaTime) > 0f )
		{
			return;
		}
				
		m_lastSlowUpdate = m_slowUpdateInterval;
		
		// The position must be refreshed first, because SetDestination steers from m_position.
		m_position = GetConvoyPosition();
		
		if(DestroyersAreEngaged()) {
			float unitTimeToDisengage = ComputeUnitTimeToDisengage();
			// Escorts are recalled only when no destroyer reports a disengage time above
			// float.Epsilon.
			if(unitTimeToDisengage < float.Epsilon) {
				StopHunting();
			}
		}
		
		// Waypoints override zigzagging; an index out of range wraps to 0, so external changes to
		// the list cannot overrun it.
		if(m_wayPoints.Count > 0) {
			if(m_wayPointIndex < 0)
				m_wayPointIndex = 0;

			if(m_wayPointIndex >= m_wayPoints.Count)
				m_wayPointIndex = 0;
					
			Vector3 targetPos = m_wayPoints[m_wayPointIndex];
			SetDestination(targetPos);
			
			float threshold = 100f;
			// Arriving within 100 units advances the index, and the new heading takes effect on
			// the next slow update.
			if(Vector3.Distance(m_position, targetPos) < threshold) {
				m_wayPointIndex++;				
			}	
		} else if(GameSettings.Instance.m_convoyZigZag) {
			m_zigZagTimer -= 1;
			if(m_zigZagTimer <= 0) {
				SetHeading(m_heading + m_zigZagTurnAmount);
				m_zigZagTurnAmount *= -1;
				SetNextZigZagTime();
			}
		}
	}
	
	/// <summary>
	/// Creates the list on first use; Instance must resolve or this throws.
	/// </summary>
	public static void AddWaypoint(Vector3 waypoint) {
		if(Instance.m_wayPoints == null)
			Instance.m_wayPoints = new List<Vector3>();
		
		Instance.m_wayPoints.Add(waypoint);
	}
	
	// Returns:
	//   <0 : a is before b
	//   =0 : a = b
	//   >0 : a is after b
	private static int NameCompare(Transform a, Transform b) {
		System.Collections.CaseInsensitiveComparer comparer;
		comparer = new System.Collections.CaseInsensitiveComparer( );
		return comparer.Compare( a.name, b.name);
	}

	/// <summary>
	/// Existing waypoints are cleared first; a missing root leaves the list empty, so the convoy
	/// falls back to zigzagging.
	/// </summary>
	public static void GetWaypointsFromScene(string rootName) {
		Instance.m_wayPoints.Clear();
		
		GameObject root = GameObject.Find(rootName);
		if(root) {
			// sort the array by name
			List<Transform> children = new List<Transform>();
			foreach(Transform child in root.transform) {
				children.Add(child);
			}
			children.Sort(NameCompare);

			foreach(Transform child in children) {
				AddWaypoint(child.position);
			}
		}
	}
	
	public static void GetWaypointsFromScene() {
		GetWaypointsFromScene("Waypoints");
	}
	
	/// <summary>
	/// One wrap step: -45 becomes 315 and 395 becomes 35.
	/// </summary>
	public void SetHeading(float newHeading) {
		m_heading = newHeading;
		if(m_heading < 0)			// Keep heading between 0-360
			m_heading += 360;
		else if(m_heading >= 360)
			m_heading -= 360;
	}
		
	public void SetDestination(Vector3 targetPos) {
		SetHeading(GetHeadingToTarget(targetPos));
	}
	
	float GetHeadingToTarget(Vector3 to) {
		return GetHeadingToTarget(m_position, to);
	}
	
	/// <summary>
	/// Atan2(x,z) gives a compass bearing where +z is 0 and +x is 90. A target toward -x yields
	/// -90, which SetHeading turns into 270; a zero direction yields 0.
	/// </summary>
	float GetHeadingToTarget(Vector3 from, Vector3 to) {
		Vector3 targetDir = to - from;
		return Mathf.Rad2Deg * Mathf.Atan2(targetDir.normalized.x, targetDir.normalized.z);
	}
	
	public int GetHeading() {
		return (int) m_heading;
	}
	
	// Shuffle an arrayList
	public void Shuffle(ArrayList obj) {
		for(int i = 0; i < obj.Count; i++){
			object swap = obj[i];
			int swapper = Random.Range(0,obj.Count);
			obj[i] = obj[swapper];
			obj[swapper] = swap;
		}
	}
	
	/// <summary>
	/// Every escort and each non-escort ship with ConvoyArmedShip receives the damaged ship's
	/// sighting. SetSpeed then runs again, because a damaged ship no longer caps the speed.
	/// </summary>
	public void ConvoyDamaged(ShipInfo damagedShip) {
		foreach(ShipInfo ship in m_convoyShips) {
			if(ship.Role == ShipInfo.RoleType.Escort) {
				ConvoyDestroyer destroyer = ship.GetComponent<ConvoyDestroyer>();
				destroyer.SubSighted(damagedShip.GetSubSighting());
			} else {
				ConvoyArmedShip armedShip = ship.GetComponent<ConvoyArmedShip>();
				if(armedShip) {
					armedShip.SubSighted(damagedShip.GetSubSighting());
				}
			}
		}
		
		SetSpeed();
	}

	public void AlertNearbyEscorts(Vector3 position, float range) {
		// Comparing squared lengths avoids a square root; a ship exactly at range counts.
		float sqrRange = range * range;
		foreach(ShipInfo ship in m_convoyShips) {
			if(ship.Role == ShipInfo.RoleType.Escort) {
				Vector3 vecDiff = ship.transform.position - position;
	            if (vecDiff.sqrMagnitude <= sqrRange)
	            {
					// within range
	            	ConvoyDestroyer destroyer = ship.GetComponent<ConvoyDestroyer>();
					destroyer.SubSighted(position);
				}					
			}
		}
	}

	public void AlertEscorts(Vector3 position) {
		foreach(ShipInfo ship in m_convoyShips) {
			if(ship.Role == ShipInfo.RoleType.Escort) {
				ConvoyDestroyer destroyer = ship.GetComponent<ConvoyDestroyer>();
				destroyer.SubSighted(position);
			}
		}
	}
	
	/// <summary>
	/// Waits delayTime seconds, then starts GameOver as a coroutine on this object.
	/// </summary>
	public IEnumerator ConvoySunk(int delayTime) {
		yield return new WaitForSeconds(delayTime);
		Debug.Log("Convoy Sunk, ending encounter.");
		StartCoroutine(GameSettings.Instance.GameOver(GameSettings.e_MissionEndState.ConvoyDestroyed));
	}
	
	public static void RemoveShip(ShipInfo ship) {
		Instance.m_convoyShips.Remove(ship);
		if(ship.Role == ShipInfo.RoleType.Escort) {
			Instance.m_convoyDestroyers.Remove(ship.gameObject.GetComponent<ConvoyDestroyer>());
		}
	}
	
	/// <summary>
	/// The ship is removed before SetSpeed, so the sunk ship no longer limits the speed. The
	/// delayed end starts only when the list is empty and the game is not a tutorial.
	/// </summary>
	public void ShipSunk(ShipInfo sunkenShip) {
		RemoveShip(sunkenShip);

		SetSpeed(); // fastest, unless something is damaged

		if(GameSettings.PatrolMode()) {
			GameStats.AddShipSunk(sunkenShip);
		}
	
		if(m_convoyShips.Count == 0 && GameSettings.Instance.m_gameType != GameSettings.e_GameType.Tutorial)	// All Ships have been sunk, signify end of encounter
		{
			StartCoroutine(ConvoySunk(25)); // delay the completion of the mission
		}
	}
	
	// Find the nearest ship with no regard for (ship) role
	public ShipInfo FindNearestShip(Vector3 position) {
		return FindNearestShip(position, ShipInfo.RoleType.None);
	}
	
	// Find the nearest ship with a role, or null if non left.
    public ShipInfo FindNearestShip(Vector3 position, ShipInfo.RoleType role) {
        ShipInfo closest = null;
        float minDistance = 0;

		foreach(ShipInfo ship in m_convoyShips) {
            if (role != ShipInfo.RoleType.None)
            {
				if(ship.Role != role)
                {
                    continue;
                }
			}

			Vector3 diff = ship.transform.position - position;
			if (closest == null || diff.magnitude < minDistance)
			{
				closest = ship;
				minDistance = diff.magnitude;
			}
		}
		
		return closest;
	}
    
    public bool DestroyersAreEngaged() {
    	foreach(ConvoyDestroyer destroyer in m_convoyDestroyers) {
    		if(destroyer.IsEngaged()) {
    			return true;
    		}
    	}
    	
    	return false;
    }
    
    public void StopHunting() {
    	foreach(ConvoyDestroyer destroyer in m_convoyDestroyers) {
    		if(destroyer.CanRejoinConvoy()) {
    			destroyer.SetState(ConvoyDestroyer.e_destroyerState.rejoinConvoy);
    		}
    	}
    }
	
    /// <summary>
    /// Returns the largest value any destroyer reports, floored at 0; an empty list gives 0.
    /// </summary>
    public float ComputeUnitTimeToDisengage() {
    	float maxActual = 0.0f;
    	
    	foreach(ConvoyDestroyer destroyer in m_convoyDestroyers) {
    		float actual = destroyer.UnitTimeToDisengage();
    		if(actual > maxActual) {
    			maxActual = actual;
    		} 
    	}
    	
    	return maxActual;
    }
}

/*
 * Holds the persistent state of one war patrol on the map in a single singleton that survives
 * scene loads: position, destination, progress, ammunition, fuel, damage and encounter timing.
 * Init seeds a fresh patrol from the chosen difficulty. Save and Load write and read the same
 * fields in a fixed order under the "patrolSave" key, and the version is also kept under its own
 * key so CheckSavedPatrolVersion can test it first. In a combat scene, Save first pulls the live
 * ammunition counts and damage from SubWeapons and SubDamage. The map icon and GUI drive the fuel,
 * refuel and resupply helpers, and UpdateScoreCard rebuilds the score card from GameStats convoy
 * records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Patrol : MonoBehaviour
{
	private static Patrol instance;
	/// <summary>
	/// Finds the scene object named "Patrol", or creates one, so this never returns null; Awake
	/// then keeps that object across scene loads.
	/// </summary>
	public static Patrol Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject found = GameObject.Find("Patrol");
				if (found)
					instance = found.GetComponent<Patrol>();
				if (instance == null)
					instance = new GameObject("Patrol").AddComponent<Patrol>();
			}
			return instance;
		}
	}
	
	public const string m_saveEncrypt = "?encrypt=true&password=SAVE_PASSWORD_PLACEHOLDER";
	
	/// <summary>
	/// Written as the first field of the save and also under its own key, where
	/// CheckSavedPatrolVersion compares it against this value.
	/// </summary>
	public const int m_patrolVersion = 3;
	/// <summary>
	/// Converts real seconds to game seconds for the encounter countdown: while moving, one real
	/// second removes 600 from m_timeToNextEncounter.
	/// </summary>
	public const int m_gameSpeed = 600;
	public float m_baseMoveSpeed = 18.0f;
	public float m_moveSpeed;
	/// <summary>
	/// Fuel units; at the moving burn rate of 1 per real second, a full tank lasts 113 seconds of
	/// travel.
	/// </summary>
	public const float m_maxFuelCapacity = 113.0f;
	public const float m_refuelAmount = 0.25f;
	/// <summary>
	/// Minutes of game time; SetNextEncounterTime multiplies by 60, giving a countdown between 2880
	/// and 7200 game seconds.
	/// </summary>
	public Vector2 m_encounterTimeMinMax = new Vector2(48.0f, 120.0f);
	
	public string m_name;
	public float m_progress;
	public Vector3 m_position;						// current sub position
	public Vector3 m_targetDestination;				// current sub destination
	public string m_startTime;
	public List<int> m_usedPoints;
	public int m_resupplyCount;
	public List<int> m_resupplyPoints;
	public List<int> m_convoyReports;
	public List<int> m_convoyReportTimes;
	public int m_encounterCount;
	public static Vector2 m_convoyShipCounts;
	public SubInfo m_subInfo;
	public SubInfo.SubType m_subType;
	
	public List<SubDamage.e_Location> m_subDestroyedLocations;
	
	public int m_maxTorpedoes;
	public int m_maxShells;
	public int m_maxDecoys;
	
	public int m_torpedoes;
	public int m_shells;
	public int m_decoys;
	
	public float m_fuel;
	
	public bool m_convoySpotted = false;
	public float m_timeToNextEncounter = 0.0f;
	public int m_nextConvoyReportedTime = 0;
	
	public enum PatrolEndState { None, Complete, Sunk, Quit }
	public PatrolEndState m_endState = PatrolEndState.None;
	
	////////////////////////////////////////////////////////////////////////////////////
	// Variables
	////////////////////////////////////////////////////////////////////////////////////
	static public string pkb64p3 = "PUBLIC_KEY_PART3_PLACEHOLDER";
	/// <summary>
	/// PatrolSubIcon uses the static rate both as a fuel factor and as the scale on the encounter
	/// countdown while stopped. A stopped sub therefore burns 0.1 fuel per second, and its
	/// countdown runs at a tenth of the moving speed.
	/// </summary>
	public static float m_fuelBurnRateMoving = 1.0f;	// fuel lost per sec
	public static float m_fuelBurnRateStatic = 0.1f;
	
	////////////////////////////////////////////////////////////////////////////////////
	// Functions
	////////////////////////////////////////////////////////////////////////////////////
	
	////////////////////////////////////////////////////////////////////////////////////
	public void OnApplicationQuit()
	{
		// Clears the static reference so a later access does not return a destroyed object.
		instance = null;
	}
	
	/////////////////////////////////////////////////////////////////////
	public void Init()
	{
		// Overwrites every field for a new patrol. Load also calls this first and then replaces
		// the saved fields, so the maximum counts and fresh lists still come from here.
		GameSettings.Instance.m_gameType = GameSettings.e_GameType.Patrol;
		LoadingScreen.LevelName = "Patrol";
		
		m_name = "War Patrol";
		// Difficulty picks the name suffix, the resupply count and the starting and maximum
		// ammunition; Sim and anything above it share the Hard values, so Difficulty must be set
		// before Init runs.
		if(GameSettings.Difficulty == GameSettings.e_Difficulty.Easy)
		{
			m_name += ", September 1940";
			m_resupplyCount = 7;
			m_torpedoes = m_maxTorpedoes = 25;
			m_shells = m_maxShells = 185;
			m_decoys = m_maxDecoys = 10;
		}
		else if(GameSettings.Difficulty == GameSettings.e_Difficulty.Medium)
		{
			m_name += ", July 1942";
			m_resupplyCount = 5;
			m_torpedoes = m_maxTorpedoes = 20;
			m_shells = m_maxShells = 185;
			m_decoys = m_maxDecoys = 7;
		}
		else if(GameSettings.Difficulty == GameSettings.e_Difficulty.Hard)
		{
			m_name += ", November 1944";
			m_resupplyCount = 4;
			m_torpedoes = m_maxTorpedoes = 15;
			m_shells = m_maxShells = 185;
			m_decoys = m_maxDecoys = 5;
		}
		else if(GameSettings.Difficulty >= GameSettings.e_Difficulty.Sim)
		{
			m_name += ", March 1945";
			m_resupplyCount = 4;
			m_torpedoes = m_maxTorpedoes = 15;
			m_shells = m_maxShells = 185;
			m_decoys = m_maxDecoys = 5;
		}
		
		m_progress = 0;
		m_fuel = m_maxFuelCapacity;
		
		m_subDestroyedLocations = new List<SubDamage.e_Location>();
		m_resupplyPoints = new List<int>();
		m_convoyReports = new List<int>();
		m_convoyReportTimes = new List<int>();
		m_startTime = System.DateTime.Now.ToString();
		
		// With the default base speed of 18, this gives 27 map units per real second.
		m_moveSpeed = m_baseMoveSpeed * 1.5f;
		SetNextEncounterTime();
	}
	
	/////////////////////////////////////////////////////////////////////
	public static bool SavedPatrolExists()
	{
		return ES2.Exists("patrolSave");
	}
	
	/////////////////////////////////////////////////////////////////////
	public static void DeleteSave()
	{
		ES2.Delete("patrolSave");
	}
	
	/////////////////////////////////////////////////////////////////////
	public bool Save()
	{
		bool saved = true;
		// Nothing is written for a sunk patrol, nor before Init has run and set a name.
		if(m_endState == PatrolEndState.Sunk)
			return false;
		
		if(m_name == null)
			return false;
		
		// In a combat scene the live weapon counts and destroyed locations hold the current
		// values, so they are copied back before writing.
		if(LoadingScreen.CombatLevelLoaded)
		{
			m_torpedoes = SubWeapons.Instance.m_torpedoCount;
			m_shells = SubWeapons.Instance.m_shellCount;
			m_decoys = SubWeapons.Instance.m_decoyCount;
			
			m_subDestroyedLocations.Clear();
			foreach(SubDamage.LocationDamage locationDamage in SubDamage.Instance.m_locations)
			{
				if(locationDamage.damageState == SubDamage.e_DamageState.destroyed)
					m_subDestroyedLocations.Add(locationDamage.location);
			}
		}
		
		try
		{
			// Kept under its own key so the version can be checked without opening patrolSave.
			ES2.Save(m_patrolVersion, "PatrolVersion");
			using(ES2Writer writer = ES2Writer.Create("patrolSave", GameSettings.Instance.m_ES2Settings))
			{
				// The write order here must match the read order in Load exactly; adding or
				// reordering a field means changing both methods and m_patrolVersion together.
				writer.Write(m_patrolVersion);
				writer.Write(m_name);
				writer.Write((int)GameSettings.Difficulty);
				writer.Write(m_startTime);
				writer.Write(m_progress);
				writer.Write(m_position);
				writer.Write(m_targetDestination);
				writer.Write(m_resupplyPoints);
				
				writer.Write(m_convoyReports);
				writer.Write(m_convoyReportTimes);
				
				writer.Write(m_encounterCount);
				writer.Write((int)m_subType);
				writer.Write(m_torpedoes);
				writer.Write(m_shells);
				writer.Write(m_decoys);
				writer.Write(m_fuel);
				writer.Write((int)m_endState);
				
				writer.Write(m_timeToNextEncounter);
				writer.Write(m_nextConvoyReportedTime);
				
				// Enum values are stored as ints.
				List<int> destroyedLocations = new List<int>();
				foreach(SubDamage.e_Location location in m_subDestroyedLocations)
					destroyedLocations.Add((int)location);
				writer.Write(destroyedLocations);
				
				writer.Save(false);
			}
		}
		catch(System.Exception exc)
		{
			Debug.LogError("Patrol.Save error: " + exc.ToString());
			saved = false;
		}
		
		// Runs even when writing failed.
		GameStats.Instance.Save();
		
		// If the sub was destroyed in combat, the save just written is removed, so that patrol
		// cannot be continued.
		if(LoadingScreen.CombatLevelLoaded && SubDamage.Instance.m_subDestroyed)
			DeleteSave();
		
		return saved;
	}
	/////////////////////////////////////////////////////////////////////
	public static bool CheckSavedPatrolVersion()
	{
		// Returns false both when no version key exists and when the stored version differs from
		// m_patrolVersion.
		bool isCorrectVersion = false;
		
		string key = "PatrolVersion";
		if(ES2.Exists(key))
		{
			int patrolVersion = ES2.Load<int>(key);
			if(patrolVersion == m_patrolVersion)
				isCorrectVersion = true;
		}
		
		return isCorrectVersion;
	}
	/////////////////////////////////////////////////////////////////////
	public static bool Load()
	{
		if(!ES2.Exists("patrolSave"))
			return false;
		
		using(ES2Reader reader = ES2Reader.Create("patrolSave", GameSettings.Instance.m_ES2Settings))
		{
			// Read to advance the reader past it; this method does not compare it.
			int patrolVersion = reader.Read<int>();
			string name = reader.Read<string>();
			// Difficulty is restored before Init, which reads it to set the maximums. Init's
			// defaults, including the suffixed name and start time, are then overwritten by the
			// saved values.
			GameSettings.Difficulty = (GameSettings.e_Difficulty)reader.Read<int>();
			Instance.Init();
			Instance.m_name = name;
			GameSettings.Instance.m_gameType = GameSettings.e_GameType.Patrol;
			Instance.m_startTime = reader.Read<string>();
			Instance.m_progress = reader.Read<float>();
			Instance.m_position = reader.Read<Vector3>();
			Instance.m_targetDestination = reader.Read<Vector3>();
			Instance.m_resupplyPoints = reader.ReadList<int>();
			
			Instance.m_convoyReports = reader.ReadList<int>();
			Instance.m_convoyReportTimes = reader.ReadList<int>();
			
			Instance.m_encounterCount = reader.Read<int>();
			Instance.m_subType = (SubInfo.SubType)reader.Read<int>();
			Instance.m_torpedoes = reader.Read<int>();
			Instance.m_shells = reader.Read<int>();
			Instance.m_decoys = reader.Read<int>();
			Instance.m_fuel = reader.Read<float>();
			Instance.m_endState = (PatrolEndState)reader.Read<int>();
			
			Instance.m_timeToNextEncounter = reader.Read<float>();
			instance.m_nextConvoyReportedTime = reader.Read<int>();
			
			// Init created an empty list, so the restored locations are added into it.
			List<int> destroyedLocations = reader.ReadList<int>();
			foreach(int location in destroyedLocations)
				Instance.m_subDestroyedLocations.Add((SubDamage.e_Location)location);
		}
		
		GameStats.Instance.Load();
		Debug.Log("Continuing patrol from " + Instance.m_progress);
		
		return true;
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		DontDestroyOnLoad(this);
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	public void SetNextEncounterTime()
	{
		m_timeToNextEncounter = Random.Range(m_encounterTimeMinMax.x * 60.0f, m_encounterTimeMinMax.y * 60.0f);
	}
	public int GetResupplyDuration()
	{
		// Example: two destroyed locations give 720 + 480 = 1200 minutes.
		int time = 720;		// mins
		time += (m_subDestroyedLocations.Count * 240);
		
		return time;		// 12 hours + 4 hours for each destroyed station
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	public static IEnumerator Refuel(float duration)
	{
		// Adds a quarter tank (28.25), clamped to capacity, so from 100 fuel only 13 is added.
		// Fuel rises in proportion to how far m_progress has advanced toward startProgress +
		// duration, so the coroutine ends only as progress advances, and the range ring is redrawn
		// each frame.
		float startFuel = Instance.m_fuel;
		float addFuel = m_refuelAmount * m_maxFuelCapacity;
		
		if((startFuel + addFuel) > m_maxFuelCapacity)
			addFuel = m_maxFuelCapacity - startFuel;
		
		float endFuel = startFuel + addFuel;
		
		float startProgress = Instance.m_progress;
		float endProgress = startProgress + duration;
		
		// When the tank is already full, endFuel equals the current fuel and the loop is skipped.
		while(Instance.m_fuel < endFuel)
		{
			float progVal = (Instance.m_progress - startProgress) / (endProgress - startProgress);
			
			Instance.m_fuel = startFuel + (addFuel * progVal);
			PatrolSubIcon.Instance.UpdateFuelRangeRing();
			
			yield return 0;
		}
		
		// Sets the exact target, removing any overshoot from a final progVal above 1.
		Instance.m_fuel = endFuel;
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	public void Resupply()
	{
		// Repairs all destroyed locations, refills ammunition to the difficulty maximums, counts
		// the resupply and saves at once.
		m_subDestroyedLocations.Clear();
		
		m_torpedoes = m_maxTorpedoes;
		m_shells = m_maxShells;
		m_decoys = m_maxDecoys;
		
		GameStats.Instance.resupplies++;
		
		Save();
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	public static void UpdateScoreCard()
	{
		// The list is replaced first, so the card is left empty when GameStats holds no convoys.
		ScoreCard.Instance.m_shipsSunk = new List<ScoreCard.ScoreShip>();
		
		if(GameStats.Instance.Convoys == null)
			return;
		
		foreach(GameStats.ConvoyStats convoyStats in GameStats.Instance.Convoys)
		{
			// gameStartTime is in minutes and day is 1-based: 2000 minutes is 1 day 9 h 20 min,
			// which gives day 2.
			System.TimeSpan time = System.TimeSpan.FromMinutes(convoyStats.gameStartTime);
			int day = time.Days + 1;
			
			// The array index is the ship type passed to ShipDatabase.GetShipInfo, and one card
			// entry is added for each ship of that type sunk.
			for(int s=0; s<convoyStats.shipTypesEncountered.Length; s++)
			{
				ShipInfo shipInfo = ShipDatabase.GetShipInfo(s);
				
				for(int sunk=0; sunk<convoyStats.shipTypesSunk[s]; sunk++)
				{
					ScoreCard.AddShip(day.ToString(), shipInfo.Type, shipInfo.Displacement, shipInfo.Role);
				}
			}
		}
	}
	
	
	////////////////////////////////////////////////////////////////////////////////////
	public static void BurnFuel(float amount)
	{
		// Subtracts with no clamp; PatrolSubIcon calls this every frame with real-time amounts.
		Instance.m_fuel -= amount;
	}
	
	
	public static float GetFuelRange()
	{
		// Distance reachable at the moving burn rate: fuel divided by burn per second, times speed
		// per second. A full tank at default speed gives 113 / 1 × 27 = 3051 map units.
		return Instance.m_fuel / Patrol.m_fuelBurnRateMoving * Instance.m_moveSpeed;
	}
}

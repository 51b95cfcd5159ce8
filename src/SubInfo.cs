using UnityEngine;

public class SubInfo : ShipInfo
{
	public enum SubType
	{
		TypeVIIc = 0,
	}
	
	public SubType  m_Type;				// Specific type of submarine

	// Weapons
	public int      m_maxDepth;			// Max depth tolerated by design
	public int      m_torpedoTubeBowCount;	// Number of torpedo tubes at bow
	public int      m_torpedoTubeAftCount;	// Number of torpedo tubes at rear
	public int		m_maxTorpedoCount;			// Max number of reserve torpedos
	public int		m_maxShellCount;		// Max number of reserve Shells (deck gun)
	public int      m_maxDecoyCount;        // Max number of Decoys it can carry
	
	// Power settings
	public float m_maxBatteryLife;  // Max battery life in minutes at full speed
	public float m_batteryLife;     // Current battery life in minutes
	public float m_batteryChargeRate;// Charge rate in % per second when on surface
	
	// Stealth
	public float    m_detectibility;    // How easy it is to detect submarine
	
	// Singleton
	private static SubInfo instance;
	public static SubInfo Instance
	{
		get
		{
			if( instance == null)
			{
				GameObject sub = GameObject.Find( "Sub");
				if( sub)
				{
					instance = sub.GetComponent<SubInfo>();
				}
			}

			return instance;
		}
	}

	public static float MaxBatteryLife
	{
        // Converts minutes to seconds and scales by the inverse of the global speed multiplier,
        // e.g. 30 minutes at multiplier 2 gives 30 * 0.5 * 60 = 900.
        get { return ( Instance.m_maxBatteryLife * (1f/GameSettings.m_globalSpeedMultiplier) * 60f); }
    }

    public static float BatteryChargeRate
    {
        // Charge rate grows with the global speed multiplier, so a faster game recharges faster
        // per second.
        get { return ( Instance.m_batteryChargeRate * GameSettings.m_globalSpeedMultiplier); }
    }

	public void OnApplicationQuit()
	{
		// Clears the cached singleton so a stale component is not reused after the scene is torn
		// down.
		instance = null;
	}
	
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		Health = maxHealth;
        // Scaled once here, so Start must run only once or the speed multiplies again.
        maxSpeed *= GameSettings.m_globalSpeedMultiplier;
        // Starts with a full battery in the same units as MaxBatteryLife.
        m_batteryLife = MaxBatteryLife;
	}
}

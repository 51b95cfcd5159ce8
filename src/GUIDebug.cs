/*
 * Draws a debug overlay with Unity's immediate-mode GUI. It keeps a moving average of frame time
 * over six frames and shows it with submarine movement and health values. Buttons toggle
 * particles, damage the sub, time a loop of water-height queries and flip game-setting flags.
 * Start sizes the buttons from the screen and fills the frame buffer, and Update keeps the average
 * current. OnGUI rebuilds the text list on every call and draws anything only when debug display
 * is on and the game is in neither patrol nor challenge mode.
 */
using UnityEngine;
using System.Collections;

public class GUIDebug : MonoBehaviour 
{
	private bool m_showParticles = true;
	public Material m_waterBasic;

	static ArrayList m_DebugItems;

	int m_buttonWidth;
	int m_buttonHeight;

	Rect m_debugButtonRect;
	Rect m_particleButtonRect;
	Rect m_waterButtonRect;

	ShipInfo m_shipInfo;

	// Frame time average.
	float[] m_frameTimes;
	float m_frameSum;
	int m_frameTime;
	int m_frameIndex;
	int m_frameNum;
	float m_frameNumInv;

	
	// Update is called once per frame
	void Update () 
	{
		// The buffer works as a ring. The oldest sample is subtracted before the new one is stored
		// and added, so the sum always covers the last m_frameNum samples without summing them
		// again.
		m_frameSum -= m_frameTimes[m_frameIndex];
		m_frameTimes[m_frameIndex] = Time.smoothDeltaTime;
		m_frameSum += m_frameTimes[m_frameIndex];

		m_frameIndex++;
		if(m_frameIndex >= m_frameNum)
			m_frameIndex = 0;

		// For example, six samples of 0.016 s give a sum of 0.096. Multiplied by 1/6 and by 1000,
		// that is 16 ms, with the fraction dropped by the int cast.
		m_frameTime = (int)(1000.0f*m_frameSum*m_frameNumInv);
	}

	public void OnGUI()
	{
		// OnGUI can run more than once per frame, and the list is rebuilt from scratch on each
		// call.
		m_DebugItems = new ArrayList();

		if(m_frameTime > 0)
		{
			// The check above keeps this integer division from dividing by zero. A 16 ms frame
			// shows as 62 FPS.
			int the_fps= 1000/m_frameTime;

			m_DebugItems.Add( "Frame Time:  " + m_frameTime + " mSec" );
			m_DebugItems.Add( "FPS: " + the_fps );
		}

		m_DebugItems.Add("Heading:\t\t\t" + SubMovement.Instance.rotationy ); 
		m_DebugItems.Add("Pos X:\t\t\t" + SubMovement.Instance.positionx );
		m_DebugItems.Add("Pos Z:\t\t\t" + SubMovement.Instance.positionz );
		m_DebugItems.Add("Throttle:\t\t\t" + SubMovement.Instance.m_throttle);
		m_DebugItems.Add ("Speed:\t\t\t" + SubMovement.Instance.m_speed.ToString("F2") + "/" + SubMovement.m_currentMaxSpeed.ToString("F2"));
		m_DebugItems.Add("Depth:\t\t\t" + Mathf.Round(SubMovement.Instance.positiony));
		m_DebugItems.Add("Dive State:\t\t" + SubMovement.m_diveState.ToString());
		m_DebugItems.Add ("Dive Speed:\t\t" + SubMovement.m_diveSpeed);
		m_DebugItems.Add("Health:\t\t\t" + m_shipInfo.Health + " / " + m_shipInfo.maxHealth);

		
		// The list is filled before this return, but in these modes nothing is drawn.
		if (GameSettings.PatrolMode() || GameSettings.ChallengeMode())
		{
			return;
		}

		// Buttons are stacked in a left column, with each step down equal to the button height
		// plus a 4 pixel gap.
		Rect debugRect = new Rect(0,0, m_buttonWidth, m_buttonHeight);

		if (GameSettings.Instance.m_displayDebug)
		{
			if( GUI.Button(debugRect, "Toggle Particles"))
			{
				m_showParticles = !m_showParticles;
			}
			
			debugRect.y += m_buttonHeight + 4;
			
			if( GUI.Button(debugRect, "Random Damage Sub") )
				m_shipInfo.ApplyDamage( 25 );

			debugRect.y += m_buttonHeight + 4;
			
			if( GUI.Button(debugRect, "Location Damage") )
			{
				m_damageDebug = !m_damageDebug;
			}
			
			debugRect.y += m_buttonHeight + 4;
			
			if( GUI.Button(debugRect, "Implode Sub") )
				SubDamage.CrushSub();
			
			debugRect.y += m_buttonHeight + 4;
			
			if( GUI.Button(debugRect, "Perf test") )
				perfTest();
			
			debugRect.y += m_buttonHeight + 4;
			
			string ignorestring;
			if( !GameSettings.Instance.m_ignoreSub )
			{
				ignorestring = "Ignore Sub";
			}
			else
			{
				ignorestring = "Attack Sub";
			}
			
			if( GUI.Button(debugRect, ignorestring) )
				GameSettings.Instance.m_ignoreSub = !GameSettings.Instance.m_ignoreSub;
			
			debugRect.y += m_buttonHeight + 4;
			
			string godmodestring;
			if( GameSettings.Instance.m_godMode )
			{
				godmodestring = "Turn Off God Mode";
			}
			else
			{
				godmodestring = "Turn On God Mode";
			}
			
			if( GUI.Button(debugRect, godmodestring) )
				GameSettings.Instance.m_godMode = !GameSettings.Instance.m_godMode;
			
			debugRect.y += m_buttonHeight + 4;
			
			GUI.contentColor = Color.green;
			int y_offset = 10;
			// The labels form a second column at x = button width, starting 10 pixels down and 20
			// pixels apart.
			for( int i = 0 ; i < m_DebugItems.Count ; i++ )
			{
				GUI.Label( new Rect( m_buttonWidth, y_offset, 500, 20 ), m_DebugItems[i] as string );
				y_offset += 20;
			}
			
			GUI.contentColor = Color.white;
			
			if( m_damageDebug )
			{
				Rect locDamageButtonRect = new Rect(m_buttonWidth, 0, m_buttonWidth, m_buttonHeight);
				
				// Adds one button per e_Location value, stacked like the left column and starting
				// at the top of the second column.
				foreach(SubDamage.e_Location loc in System.Enum.GetValues(typeof(SubDamage.e_Location)))
				{

					if( GUI.Button(locDamageButtonRect, "Damage " + loc.ToString() ) )
						SubDamage.Instance.DamageLocation(loc);
					
					locDamageButtonRect.y += m_buttonHeight + 4;
				}
			}
		}
	}

	public bool EmitParticles()
	{
		return m_showParticles;
	}

	/// <summary>
	/// Sets how many water-height queries perfTest makes. A value of zero or less makes none.
	/// </summary>
	public int m_perfTestCount;

	private double perfTest()
	{
		double before = Time.realtimeSinceStartup;
		int loop_count = m_perfTestCount;
		Vector3 pos = new Vector3(55.0f,55.0f,0); //  just any old point on the ocean
		for(int element = 1; element <= loop_count; ++element)
		{
			OceanSelector.GetWaterHeight( pos );
		}
		double after = Time.realtimeSinceStartup;
		double delta = after-before;
		// Logs the HD water setting with the loop count and timings, so runs with and without HD
		// water can be compared.
		Debug.Log("HD Water: " + GameSettings.Instance.m_HDWater + "  " + loop_count + " = " + before + " - " + after + " = " + delta);
		return delta;
	}

	// Damage UI
	bool m_damageDebug;

	private static GUIDebug instance;
	public static GUIDebug Instance
	{
		get {
			if (instance == null)
			{
				GameObject obj = GameObject.Find("GUI2D");
				if (obj)
					instance = obj.GetComponent<GUIDebug> ();
				if (instance == null)
				{
					obj = new GameObject("GUI2D");
					instance = obj.AddComponent<GUIDebug>();
				}
			}

			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		// Clears the cached static on quit, so no stale instance is returned afterwards.
		instance = null;
	}

	void Start()
	{
		// Buttons take 15% of the screen width and 8% of its height, so a 1920×1080 screen gives
		// 288×86 pixel buttons.
		m_buttonWidth =(int)(Screen.width*0.15f);
		m_buttonHeight  =(int)(Screen.height*0.08f);

		m_shipInfo = GameObject.Find ("Sub").GetComponent<ShipInfo> ();

		m_frameNum = 6;
		m_frameNumInv = 1.0f/m_frameNum;
		m_frameTimes = new float[m_frameNum];
		for(int index = 0 ; index < m_frameNum ; index++ )
			m_frameTimes[index] = 0;

		m_frameIndex = 0;
		m_frameTime = 0;
	}
}

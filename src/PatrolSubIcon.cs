/*
 * Moves the submarine icon on the patrol map toward a destination set by clicking, and runs the
 * fuel burn and encounter countdown in Patrol each frame. It also writes the icon's position back
 * into Patrol so it is saved. Trigger volumes start GUIPatrol's resupply and return-to-base
 * sequences or record the convoy spot the icon is inside. StopSub and StartSub pause movement from
 * outside, and the fuel range ring is redrawn from Patrol.GetFuelRange.
 */
using UnityEngine;

public class PatrolSubIcon : MonoBehaviour
{
	/// <summary>
	/// Set while the icon is inside a convoy spot area and cleared when it leaves.
	/// </summary>
	public static ConvoySpotMarker m_currentConvoySpot;
	
	private static PatrolSubIcon instance;
	/// <summary>
	/// Only looks up an existing object named PatrolSubIcon, so this returns null when none is in
	/// the scene.
	/// </summary>
	public static PatrolSubIcon Instance
	{
		get
		{
			if(instance == null)
			{
				GameObject go = GameObject.Find("PatrolSubIcon");
				if(go)
					instance = go.GetComponent<PatrolSubIcon>();
			}
			
			return instance;
		}
	}
	
	private GameObject m_subIcon;
	private GameObject m_mapCamera;
	private GameObject m_GUICam;
	private DiscGenerator m_fuelRangeDisc;
	private CharacterController m_controller;
	
	private bool m_subStopped = false;
	
	////////////////////////////////////////////////////////////////////////////////////
	public void OnApplicationQuit()
	{
		instance = null;
	}
	
	/////////////////////////////////////////////////////////////////////
	void OnTriggerEnter(Collider theCollider)
	{
		if(theCollider.name == "ResupplyMarkerSphere")
		{
			// The marker sphere is a child, and its parent marker object is handed to GUIPatrol.
			StartCoroutine(GUIPatrol.Instance.Resupply(theCollider.transform.parent.gameObject));
		}
		else if(theCollider.name == "ConvoySpotArea")
		{
			m_currentConvoySpot = theCollider.transform.parent.GetComponent<ConvoySpotMarker>();
			// Entering a convoy area caps the encounter countdown at 600 game seconds, about one
			// real second of movement at game speed 600; a shorter countdown is left as it is.
			Patrol.Instance.m_timeToNextEncounter = Mathf.Clamp(Patrol.Instance.m_timeToNextEncounter, 0.0f, 10.0f * 60.0f);
		}
		else if(theCollider.name == "HomeBaseMarkerSphere")
		{
			StartCoroutine(GUIPatrol.Instance.ReturnedToBase());
		}
	}
	
	void OnTriggerExit(Collider theCollider)
	{
		if(theCollider.name == "ConvoySpotArea")
			m_currentConvoySpot = null;
	}
	
	/////////////////////////////////////////////////////////////////////
	void Start()
	{
		m_subIcon = GameObject.Find("PatrolSubIcon");
		m_mapCamera = GameObject.Find("MapCamera");
		m_GUICam = GameObject.Find("GUICamera");
		m_fuelRangeDisc = GameObject.Find("FuelRangeDisc").GetComponent<DiscGenerator>();
		m_controller = GetComponent<CharacterController>();
		
		// A zero position means nothing was restored, so the scene placement is kept; otherwise
		// the loaded position is applied.
		if(Patrol.Instance.m_position != Vector3.zero)
			m_subIcon.transform.position = Patrol.Instance.m_position;
			
		// With no destination, the sub targets the point where it already stands, so it does not
		// move.
		if(Patrol.Instance.m_targetDestination == Vector3.zero)
			Instance.SetDestination(m_subIcon.transform.position);
	}
	
	/////////////////////////////////////////////////////////////////////
	public static void StopSub()
	{
		Instance.m_subStopped = true;
	}
	/////////////////////////////////////////////////////////////////////
	public static void StartSub()
	{
		Instance.m_subStopped = false;
	}
	
	/////////////////////////////////////////////////////////////////////
	public void SetDestination(Vector3 pos)
	{
		Patrol.Instance.m_targetDestination = pos;
		// Flattened to z 0, the map plane the icon moves on.
		Patrol.Instance.m_targetDestination.z = 0;
		GUIPatrol.Instance.m_destinationMarker.position = Patrol.Instance.m_targetDestination;
		GUIPatrol.Instance.m_destinationMarker.gameObject.SetActive(true);
	}
	
	/////////////////////////////////////////////////////////////////////
	void Update()
	{
		if(GameSettings.Instance.m_paused)
			return;
			
		if(m_subStopped)
			return;
		
		// incase of clicking off the gui screen
		if(Input.GetMouseButton(0))
		{
			// Holding the button keeps updating the destination every frame.
			Vector3 mp = Input.mousePosition;
			
			// see if we have clicked on gui elements
			bool clickedGUI = false;
			
			RaycastHit hit;
			// A hit through the GUI camera within 100 units on a collider tagged GUI counts as an
			// interface click and sets no destination.
			Ray ray = m_GUICam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			
			if(Physics.Raycast(ray, out hit, 100.0f))
			{
				if(hit.collider.tag == "GUI")
					clickedGUI = true;
			}
			
			if(!clickedGUI)
			{
				// Projects the mouse onto the map camera's near clip plane; SetDestination then
				// drops z.
				Vector3 newPoint = m_mapCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(mp.x, mp.y, m_mapCamera.GetComponent<Camera>().nearClipPlane));
				
				SetDestination(newPoint);
			}
		}
		
		// Game-time step for the countdown: a 1/60 s frame at game speed 600 is 10 game seconds.
		float deltaTimeTemp = Time.deltaTime * Patrol.m_gameSpeed;
		
		// Farther than 0.5 units away, the sub moves at m_moveSpeed per real second through the
		// CharacterController and burns 1 fuel per second; within 0.5 it counts as arrived.
		if(Vector3.Distance(m_subIcon.transform.position, Patrol.Instance.m_targetDestination) > 0.5f)
		{
			Vector3 direction = Patrol.Instance.m_targetDestination - m_subIcon.transform.position;
			direction.Normalize();
			direction *= Patrol.Instance.m_moveSpeed * Time.deltaTime;
			m_controller.Move(direction);
			
			Patrol.BurnFuel(Patrol.m_fuelBurnRateMoving * Time.deltaTime);
			Patrol.Instance.m_timeToNextEncounter -= deltaTimeTemp;
		}
		else
		{
			// On arrival the destination marker is hidden, and both the fuel burn and the
			// countdown run at a tenth of their moving rates.
			if(GUIPatrol.Instance.m_destinationMarker.gameObject.activeSelf)
				GUIPatrol.Instance.m_destinationMarker.gameObject.SetActive(false);
			
			Patrol.BurnFuel(Patrol.m_fuelBurnRateMoving * Patrol.m_fuelBurnRateStatic * Time.deltaTime);
			Patrol.Instance.m_timeToNextEncounter -= (deltaTimeTemp * Patrol.m_fuelBurnRateStatic);
		}
		
		UpdateFuelRangeRing();
		
		// Copied every frame so Patrol.Save records the latest position.
		Patrol.Instance.m_position = m_subIcon.transform.position;
	}
	
	public void UpdateFuelRangeRing()
	{
		// Also called each frame by Patrol.Refuel, so the ring follows fuel added while stopped.
		float range = Patrol.GetFuelRange();
		
		m_fuelRangeDisc.SetDiameter(range - 5, range);
	}
}

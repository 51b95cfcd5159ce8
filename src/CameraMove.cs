using UnityEngine;

public class CameraMove : MonoBehaviour
{
	public float m_minHeight;
	public float m_maxHeight;
	public float m_scrollWheelZoomRate;
	
	private Vector3 m_swipeStartPos;
	private Vector3 m_swipeStartOffset;
	private Vector3 m_swipeOffset;
	private Vector3 m_swipeScale;
	private float m_zoomY;
	private Camera m_mapCamera;
	
	private Plane m_seaPlane;
	
	private bool m_GUIButtonPressed;
	private Vector3 m_fixedCameraRot;

	private static CameraMove instance;

	/// <summary>
	/// Uses the component on MapCamera if one exists, otherwise creates a new object carrying one.
	/// </summary>
	public static CameraMove Instance {
		get {
			if (instance == null) {
				var go = GameObject.Find("MapCamera");
				if (go != null) instance = go.GetComponent<CameraMove>();
				if (instance == null) instance = new GameObject("CameraMove").AddComponent<CameraMove>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Clears the static so a later lookup doesn't return a destroyed component.
	/// </summary>
	public void OnApplicationQuit() {
		instance = null;
	}
	
	void Awake()
	{
		// Start overwrites this with half the maximum height.
		m_zoomY = m_minHeight;
	}
	
	// Use this for initialization
	void Start () 
	{
		m_mapCamera = CameraSelect.m_cameras[(int)CameraSelect.CameraType.Chart].GetComponent<Camera>();	
		m_swipeOffset = Vector3.zero;
		m_swipeStartOffset = Vector3.zero;
		
		m_zoomY = m_maxHeight / 2.0f;
		m_seaPlane = new Plane(Vector3.up, Vector3.zero);
		
		CenterOnPoint(0.0f, 0.0f);
		m_fixedCameraRot = new Vector3(90,0,0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Ignores input while the map camera is off or time is stopped.
		if(!m_mapCamera.enabled || Time.timeScale < float.Epsilon)
			return;		
		
		UpdateZoom();
		UpdateSwipe();
		// Position is rebuilt from the sub every frame, then shifted by the pan. Update subtracts
		// the offset, so the map follows the pointer.
		transform.position = new Vector3(SubMovement.Instance.positionx, transform.position.y, SubMovement.Instance.positionz);
		m_mapCamera.orthographicSize = m_zoomY;										//Set orthographic size
		transform.position -=  m_swipeOffset + m_swipeStartOffset;							//Apply swipe offset
	}
	
	public void CenterOnPoint(float x, float y)
	{
		m_swipeOffset = new Vector3(x, 0.0f, y);
		m_swipeStartOffset = Vector3.zero;
	}
	
	public void CenterMap()
	{
		m_swipeOffset = Vector3.zero;
		m_swipeStartOffset = Vector3.zero;
	}
	
	void UpdateSwipe()		//Translate map by mouse drag on PC and finger swipe on iOS
	{
		if(GameSettings.MouseUI)
		{
			if(Input.GetMouseButtonDown(0))						//On left mouse button down
			{
				// Kept for the whole press, so a drag that began on the GUI never pans the map.
				m_GUIButtonPressed = GUI2D.Instance.TouchedGUI();
				if(m_GUIButtonPressed)
					return;
				SetSwipeStart(Input.mousePosition);				//Reset mouse click origin
			}
			else if(Input.GetMouseButton(0))					//If left mouse button still pressed
			{
				if(m_GUIButtonPressed)
					return;
				UpdateSwipeOffset(Input.mousePosition);			//Calculate new offset
			}
			else if(Input.GetMouseButtonUp(0))
			{
				if(m_GUIButtonPressed)
					return;
				UpdateSwipeOffset(Input.mousePosition);
			}
		}
		else
		{
			// Three or more touches are ignored.
			if(Input.touchCount >= 1 && Input.touchCount <= 2)		//If user is pressing at least once
			{
				// When the first finger lifts while two are down, the other finger becomes the new
				// origin so the map doesn't jump.
				if(Input.GetTouch(0).phase == TouchPhase.Ended && Input.touchCount > 1)		//If fingers released from glass
				{
					if(m_GUIButtonPressed)
						return;
					SetSwipeStart(Input.GetTouch(1).position);					//Reset swipe origin
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Began)						//If fingers first contact glass
				{
					m_GUIButtonPressed = GUI2D.Instance.TouchedGUI();						//Detect if pressing on GUI
					if(m_GUIButtonPressed)
						return;																//Stop if pressing on GUI
					SetSwipeStart(Input.GetTouch(0).position);							//Set swipe origin
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Moved)						//Else if finger is currently contacting
				{
					if(m_GUIButtonPressed)
						return;																//Stop if pressing on GUI
					// Two fingers are a pinch, handled in UpdateZoom.
					if(Input.touchCount > 1)												//Ignore swiping if using 2 input points
						return;
					UpdateSwipeOffset(Input.GetTouch(0).position);							//Calculate current swipe delta
				}
			}
		}
	}
	
	void SetSwipeStart(Vector3 swipeStart)		//Set origin of 2D swipe relative to 3D coordinates and detect intersection plane properly
	{
		if(CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)									//If using map camera
			CameraSelect.m_currentCamera.transform.localEulerAngles = m_fixedCameraRot;
		m_swipeStartPos = swipeStart;																	//Set swipe start
		m_swipeScale = Vector3.zero;																	//Set swipe scale temporarily to zero to avoid erroneous calculations
		Vector3 screenPoint;
		// The ray starts 10 pixels off centre. The hit point's offset from the camera times 0.1
		// gives world units per pixel in x and z.
		screenPoint.x = Screen.width * 0.5f + 10.0f;													//Raytrace from a point offset slightly from the center of the screen
		screenPoint.y = Screen.height * 0.5f + 10.0f;
		screenPoint.z = 0.0f;

		Ray seaPlaneRay = m_mapCamera.ScreenPointToRay(screenPoint);									//Get ray from the map camera to screen position
		float intersection;
		if(m_seaPlane.Raycast(seaPlaneRay, out intersection))											//If the ray intersects the plane then calculate scale properly
		{
			Vector3 hitPoint = seaPlaneRay.GetPoint(intersection);										//Compute hit point of sea plane
			m_swipeScale = (hitPoint - transform.position) * 0.1f;										//Calculate swipe scale accordingly
			// Folds the finished drag into the start offset so the next drag continues from where
			// the last one ended.
			m_swipeStartOffset = m_swipeOffset + m_swipeStartOffset;									//Add current swipe offset to new offset so that it doesn't jump to the origin
			m_swipeOffset = Vector3.zero;																//Zero current swipe offset to start from scratch
		}
		else
			Debug.Log("Raycast failed!\n");
	}
	
	void UpdateSwipeOffset(Vector3 swipePos)	//Apply offset onto 3D map camera coordinates and scale it properly
	{
		// Screen y becomes world z. Example: a 50-pixel drag at 0.2 units per pixel pans 10 units.
		Vector3 diffVec = swipePos - m_swipeStartPos;								//Calculate swipe delta position
		m_swipeOffset = diffVec;													//Set swipe offset
		m_swipeOffset.z = m_swipeOffset.y;											//Set Vector3 (x,0,y)
		m_swipeOffset.y = 0.0f;
		m_swipeOffset.x *= m_swipeScale.x;											//Scale X coordinate
		m_swipeOffset.z *= m_swipeScale.z;											//Scale Z coordinate
		m_swipeOffset.y = 0.0f;														//Ensure that the Y coordinate is always zero
	}
	
	void UpdateZoom()		//Zoom map in and out according to user pinching screen pinching user gesture
	{
		if(Input.GetAxis("Mouse ScrollWheel") != 0.0f)
		{
			// Scrolling forward gives a positive amount, which zooms in.
			ZoomY(Input.GetAxis("Mouse ScrollWheel") * m_scrollWheelZoomRate);
		}
		else if(Input.touchCount == 2)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)		//If either finger moved
			{
				Vector3 firstPos = Input.GetTouch(0).position - Input.GetTouch(1).position;
				// Finger separation this frame minus last frame's, positive when the fingers
				// spread apart.
				Vector3 secondPos = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
				
				float zoomAmount = firstPos.magnitude - secondPos.magnitude;
				
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer
				   || Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.MetroPlayerARM
				   || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86)
				{
					// These platforms use a five-fold pinch rate.
					zoomAmount *= 5.0f;
				}
				
				ZoomY(zoomAmount);
			}
		}
	}
	
	/// <summary>
	/// Positive amounts shrink the orthographic size, which zooms in. The result is always clamped
	/// to the min and max heights.
	/// </summary>
	public void ZoomY(float zoomAmount)		//Zoom in and out by some amount
	{
		m_zoomY -= zoomAmount;
		
		if(m_zoomY < m_minHeight)
			m_zoomY = m_minHeight;
		else if(m_zoomY > m_maxHeight)
			m_zoomY = m_maxHeight;
	}
}

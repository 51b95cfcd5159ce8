using UnityEngine;

public class CameraPan : MonoBehaviour {	
	public float m_swipeRate = 100;
	private bool m_swiping;
	private Vector3 m_swipeStart;
	private Vector3 m_touchPos;
	private float m_panAngle;
	private float m_startPanAngle;
	public enum e_Panning {None, Right, Left};
	public e_Panning m_panState;
	
	private void Start() {
		m_swiping = false;
		m_panState = e_Panning.None;
	}
	
	private void Update() {
		// first person cameras only!
		if(!CameraSelect.IsFirstPersonCamera())
			return;
		
		// ignore input if paused
		if(Time.timeScale < float.Epsilon) {
			m_swiping = false;
			return;
		}
		
		Vector3 touchPos = Vector3.zero;
		if(Input.GetMouseButton(0))
			touchPos = Input.mousePosition;
		
		// no touch, trigger last-known state off
		else {
			// Re-applying the stored angle each idle frame holds the view on its heading while the
			// parent rotates.
			m_swiping = false;
			UpdatePanAngle();
			return;
		}
		
		m_touchPos = touchPos;
		
		if(!m_swiping) {
			// ignore input over GUI
			if(GUI2D.Instance.TouchedGUI()) {
				UpdatePanAngle();
				return;
			}
			
			// start swipe
			m_swiping = true;
			m_swipeStart = m_touchPos;
			// Angles are measured from the swipe start rather than accumulated per frame, so the
			// pan stays proportional to total finger travel.
			m_startPanAngle = m_panAngle;
		}
		
		// handle ongoing swipe
		else {
			// get swipe distance
			Vector3 swipeVector = m_touchPos - m_swipeStart;
			
			// Normalising by screen width makes a full-width swipe pan m_swipeRate degrees on any
			// resolution; e.g. 540 px on a 1080 px screen at rate 100 gives 50 degrees.
			float panNormal = swipeVector.x / Screen.width;
			float panDelta = panNormal * m_swipeRate;
			
			// set rotationm, starting from when swipe was started in case of invert pan
			if(GameSettings.Instance.m_invertPan)
				m_panAngle = m_startPanAngle - panDelta;
			else
				m_panAngle = m_startPanAngle + panDelta;
			
			// wrap up
			if(m_panAngle < 0)
				m_panAngle = 360 + m_panAngle;
			else if(m_panAngle >= 360)
				m_panAngle -= 360;
			
			// safe fail
			if(m_panAngle < 0 || m_panAngle >= 360)
				m_panAngle = 0;
			
			UpdatePanAngle();
		}
	}
	
	/// <summary>
	/// Points the camera along the horizontal heading m_panAngle, where 0 degrees faces +z and 90
	/// degrees faces +x, keeping its own height.
	/// </summary>
	public void UpdatePanAngle() {
		Vector3 newPanDir = new Vector3();
		newPanDir.x = Mathf.Sin(m_panAngle * Mathf.Deg2Rad);
		newPanDir.z = Mathf.Cos(m_panAngle * Mathf.Deg2Rad);
		newPanDir.y = 0;
		newPanDir += transform.position;
		transform.LookAt(newPanDir);
	}
	
	public void SetPanAngle(float panAngle) {
		m_panAngle = panAngle;
		UpdatePanAngle();
	}
	
	public float GetPanAngle() {
		return m_panAngle;
	}
}

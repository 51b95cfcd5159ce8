/*
 * Shakes a camera for a short time by adding a temporary component that wobbles the camera's local
 * rotation and removes itself. A static ShakeCamera call attaches it and sets its intensity. Each
 * unpaused frame, Update lowers the intensity by the elapsed time, so an intensity of 2 shakes for
 * about two seconds before the component destroys itself.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
	public float m_intensity;			// set this to whatever you want
	public bool m_returnToFixedRotation;
	public Vector3 m_fixedRotation;	// used when m_returnToFixedRotation is set
	private float m_timer;
	private Vector3 m_offset;
	private Vector3 m_newRot;
	private float m_amplitudeX = 2f;
	private float m_amplitudeY = 0.5f;
	private float m_freqX = 80f;
	private float m_freqY = 40f;
	
	// use this to assign the default script attached to the main camera
	public static void ShakeCamera(GameObject camera, float intensity) {
		// In god mode no shake component is added at all.
		if(GameSettings.Instance.m_godMode)
			return;
		// Every call adds a separate component, so overlapping calls stack their offsets on the
		// same camera.
		CameraShake shake = camera.AddComponent<CameraShake>();
		shake.m_intensity = intensity;
		GameObject mainCameraObject = CameraSelect.m_cameras[(int)CameraSelect.CameraType.Chart];
		// The chart camera is matched by name and shakes around a fixed (90,0,0) rotation, so it
		// settles back to that angle once the shake ends.
		if(camera.name == mainCameraObject.name) {
			shake.m_fixedRotation = new Vector3(90,0,0);
			shake.m_returnToFixedRotation = true;
		}
	}
	
	public static void ShakeCamera(float intensity) {
		ShakeCamera(CameraSelect.m_currentCamera, intensity);
	}
	
	public static void ShakeCamera() {
		ShakeCamera(CameraSelect.m_currentCamera, 2);
	}
	
	private void Start() {
		m_timer = 0;
	}
	
	public void Update() {
		if(GameSettings.Instance.m_paused)
			return;
		m_timer += Time.deltaTime;
		m_intensity -= Time.deltaTime;
		if(m_intensity < 0) {
			m_intensity = 0;
		}
		
		float vertAmp = m_amplitudeX * Mathf.Cos (m_timer * m_freqX);
		float horiAmp = m_amplitudeY * Mathf.Sin (m_timer * m_freqY);
		// The offset scales with the remaining intensity: x swings by up to 2 degrees at 80 rad/s,
		// while y and z share one 0.5-degree swing at 40 rad/s.
		m_offset = m_intensity * new Vector3(vertAmp, horiAmp, horiAmp );
		
		if(m_returnToFixedRotation)
			m_newRot = m_fixedRotation + m_offset;
		else
			m_newRot = transform.localEulerAngles + m_offset;
		
		transform.localEulerAngles = m_newRot;
		
		// determine when to destroy this script.
		if(m_intensity == 0) {
			Object.Destroy(this);
		}
	}
}

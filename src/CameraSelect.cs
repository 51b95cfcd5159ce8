using UnityEngine;
using System.Collections.Generic;

public class CameraSelect : MonoBehaviour {
	public enum CameraType { Chart=0, Periscope=1, Bridge=2, DeckGun=3 }
	public static GameObject m_currentCamera = null;
	public static int m_CurrentCameraIndex = 0;
	public static List<GameObject> m_cameras;
	public static CameraType m_currentCameraType;
	
	public static int m_zoomLevel = 0;
	public static bool m_goToPeriscopeWhenReady = false;
	
	// 3 zoom levels for periscope zoom
	public static int[] m_PeriscopeZoomFOVs = {45,30,20};
	
	// 4 zoom levels for bridge camera
	public static int[] m_BridgeZoomFOVs = {60,45,25,15};
	
	// Load cameras into array
	void Awake() {
		// List order must match the CameraType values, because cameras are looked up by
		// (int)camType.
		m_cameras = new List<GameObject>();
		m_cameras.Add(GameObject.Find("Main Camera"));
		m_cameras.Add(GameObject.Find("PeriscopeCamera"));
		m_cameras.Add(GameObject.Find("BridgeCamera"));
		m_cameras.Add(GameObject.Find("DeckGunCamera"));
		
		// select starting camera
		if(GameSettings.Instance.m_startSubmerged)
			SelectCamera(CameraType.Periscope);
		else
			SelectCamera(CameraType.Bridge);
	}
	
	void Start() {
	}
	
	void Update() {
		// go to periscope when done raising it
		if(m_goToPeriscopeWhenReady && !SubMovement.Instance.m_scopeSubmerged) {
			m_goToPeriscopeWhenReady = false;
			ToggleCamera();
		}
	}
	
	// returns false if unavailable to use for camera toggle.
	public static bool GetPeriscopeEnabled() {
		// The scope counts as usable once the hull is within half a unit of the periscope depth
		// target or above it.
		bool submerged = SubMovement.Instance.positiony >=
			SubMovement.m_depthTargets[1]-0.5f;
		bool damaged = SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) >= SubDamage.e_DamageState.offline;
		return submerged && !damaged;
	}
	
	public static CameraType GetCurrentFirstPersonCameraType() {
		// Reports periscope while still descending, so the chart toggle during a dive goes to the
		// scope, or to the chart if the scope damage state is 2 or more.
		if(SubMovement.Instance.m_submerged || SubMovement.m_diveState == SubMovement.DiveState.diving) {
			// submerging, scope readout available
			if(SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) >= SubDamage.e_DamageState.offline)
				return CameraType.Chart;
			else
				return CameraType.Periscope;
		} else
			return CameraType.Bridge;
	}
	
	// toggle between bridge/chart and periscope/chart
	public static void ToggleCamera() {
		CameraType selectedFirstPersonCamera;
		if(m_currentCameraType != CameraType.Chart)
			selectedFirstPersonCamera = CameraType.Chart;
		else
			selectedFirstPersonCamera = GetCurrentFirstPersonCameraType();
		
		// raise the periscope first, switch once it is up
		if(selectedFirstPersonCamera == CameraType.Periscope &&
			!SubMovement.Instance.m_scopeUp) {
			// The camera stays on its current view here; Update switches to the scope once
			// m_scopeSubmerged clears.
			SubMovement.Instance.m_scopeUp = true;
			m_goToPeriscopeWhenReady = true;
			SubMovement.m_periscopeSound.Play();
			if(SubMovement.Instance.m_scopeUp)
				GUI2D.Instance.m_periscopeUpTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
			else
				GUI2D.Instance.m_periscopeDownTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
			// Reselects the current camera so that zoom, lighting and GUI refresh without changing
			// the view yet.
			selectedFirstPersonCamera = m_currentCameraType;
		}
		
		SelectCamera(selectedFirstPersonCamera);
	}
	
	// zoom for gizmo
	public static void Zoom(int zoomAmount) {
		if(m_currentCameraType == CameraType.Chart) {
			// The chart zoom works on height, so each zoom step moves the chart camera by 400
			// units.
			CameraMove.Instance.ZoomY(zoomAmount * 400);
			return;
		}
		
		// determine zoom fov array
		int[] zoomFOVs = new int[0];
		if(m_currentCameraType == CameraType.Periscope)
			zoomFOVs = m_PeriscopeZoomFOVs;
		else if(m_currentCameraType == CameraType.Bridge)
			zoomFOVs = m_BridgeZoomFOVs;
		else // cannot zoom external first person cameras
			return;
			
		// Clamps to the table for the current view; e.g. bridge level 3 plus 1 stays at 3 (15
		// degree FOV).
		int intendedZoom = Mathf.Clamp(m_zoomLevel+zoomAmount, 0, zoomFOVs.Length - 1);
		// prevent zoom if lost periscope
		if(m_currentCameraType == CameraType.Periscope) {
			// Any periscope damage, even the lowest state, locks the zoom level, and this happens
			// before the FOV is applied.
			if(SubDamage.Instance.GetDamageState(SubDamage.e_Location.periscope) > SubDamage.e_DamageState.fine)
				return;
		}
		// prevent zoomed in near field clipping
		else if(m_currentCameraType == CameraType.Bridge) {
			if(intendedZoom == 0)
				m_currentCamera.GetComponent<Camera>().nearClipPlane = 0.5f;
			else
				m_currentCamera.GetComponent<Camera>().nearClipPlane = 4f;
		}
		else // otherwise camera not zoomable
			return;
		
		// update gizmo when zoomed
		if(GUI2D.Instance.m_ZoomText) {
			GUI2D.Instance.m_ZoomText.text = (intendedZoom+1).ToString() + "X";
			GUI2D.Instance.m_ZoomText.Commit();
		}
		
		// set camera to match
		m_currentCamera.GetComponent<Camera>().fieldOfView = zoomFOVs[intendedZoom];
		m_zoomLevel = intendedZoom;
	}
	
	// switch to the given camera
	public static void SelectCamera(CameraType camType) {
		int newCameraIndex = (int)camType;
		CameraType oldCameraType = m_currentCameraType;
		GameObject newCamera = m_cameras[newCameraIndex];
		
		// don't select an underwater camera
		if(newCamera.transform.position.y < 0) {
			Debug.Log("Camera type " + camType +
				" was under water at depth " + newCamera.transform.position.y + ".\n");
			return;
		}
		
		// store indices for retrieval
		m_CurrentCameraIndex = newCameraIndex;
		
		// toggle object
		newCamera.GetComponent<Camera>().enabled = true;
		m_currentCamera = newCamera;
		m_currentCameraType = camType;
		
		// event messaging
		Messenger.Broadcast<CameraSelect.CameraType>("camera changed", m_currentCameraType);
		
		// select appropriate GUI
		PerCameraVisibility.SetPerCameraVisibility();
		
		// keep zoom level only between first person views
		if(!(IsFirstPersonCamera(oldCameraType) && IsFirstPersonCamera(camType)))
			m_zoomLevel = 0;
		
		// call zoom to adjust settings
		Zoom(0);
		
		// set lighting after zoom changes
		Lighting.Instance.SetCameraLighting();
		
		// deactivate others
		for(int i=0; i<m_cameras.Count; i++) {
			// The new camera is enabled before the others are disabled, so at no point are all
			// cameras off.
			if(i != m_CurrentCameraIndex)
				m_cameras[i].GetComponent<Camera>().enabled = false;
		}
		
		// clear auto target
		SubWeapons.Instance.m_lastTargetObject = null;
	}
	
	// wrapper used to align camera panning while changing or resetting camera
	public static void Reset1PCamera() {
		// update bridge position
		CameraPan bridgePanScript = m_cameras[(int)CameraType.Bridge].GetComponent<CameraPan>();
		if(bridgePanScript) {
			bridgePanScript.SetPanAngle(SubMovement.Instance.rotationy);
		}
		
		// update periscope position
		bridgePanScript = m_cameras[(int)CameraType.Periscope].GetComponent<CameraPan>();
		if(bridgePanScript) {
			bridgePanScript.SetPanAngle(SubMovement.Instance.rotationy);
		}
	}
	
	// expose object for given index
	public static GameObject GetCameraOfType(CameraType camType) {
		return m_cameras[(int)camType];
	}
	
	// catch views able to be panned
	public static bool IsFirstPersonCamera(CameraType camType) {
		return camType == CameraType.Bridge ||
			camType == CameraType.Periscope ||
			camType == CameraType.DeckGun;
	}
	public static bool IsFirstPersonCamera() {
		return IsFirstPersonCamera(m_currentCameraType);
	}
}

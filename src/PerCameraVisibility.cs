/*
 * Shows or hides an object's renderers depending on whether the active camera type is one of those
 * listed in m_cameraTypes.
 */
using UnityEngine;

public class PerCameraVisibility : MonoBehaviour
{
	public CameraSelect.CameraType[] m_cameraTypes;
	
	/////////////////////////////////////////////////////////////////////
	void Start()
	{
		SetPerCameraVisibility(this);
	}
	
	/////////////////////////////////////////////////////////////////////
	void OnSpawned()
	{
		// Runs again when a pooled instance is spawned, so a reused instance picks up the current
		// camera type.
		SetPerCameraVisibility(this);
	}
	
	/////////////////////////////////////////////////////////////////////
	public static void SetPerCameraVisibility(PerCameraVisibility PCV)
	{
		// An empty m_cameraTypes leaves active false, so the object is hidden under every camera.
		bool active = false;
		
		foreach(CameraSelect.CameraType type in PCV.m_cameraTypes)
		{
			if(type == CameraSelect.m_currentCameraType)
			{
				active = true;
				break;
			}
		}
		
		Rendering.SetRendererState(PCV.gameObject, active);
	}
	
	/////////////////////////////////////////////////////////////////////
	public static void SetPerCameraVisibility()
	{
		// Reapplies the rule to every active instance in the loaded scenes; call this after
		// CameraSelect.m_currentCameraType changes.
		PerCameraVisibility[] PCVs = FindObjectsOfType(typeof(PerCameraVisibility)) as PerCameraVisibility[];
		
		foreach(PerCameraVisibility PCV in PCVs)
			SetPerCameraVisibility(PCV);
	}
};

/*
 * Draws the predicted torpedo path on the chart view as two line segments from the active tube: a
 * submerged leg up to where the torpedo is expected to reach the surface, then a surfaced leg out
 * to its full-lifetime range. The work runs at most every 0.25 seconds and only while the chart
 * camera is selected. Line, marker and label colours blend with the sub's depth, and distance
 * markers are rotated to face the firing direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class TorpedoTrack : MonoBehaviour
{
	public Color m_submergedLineColor;
	public Color m_surfacedLineColor;
	public Color m_deepLineColor;
	
	private float m_updateFreq;
	private LineGenerator m_lineSubmerged;
	private LineGenerator m_lineSurfaced;
	public float m_lineWidth = 4.0f;
	
	private Transform m_timeMarkersRoot;
	private List<Transform> m_timeMarkers;
	private List<tk2dTextMesh> m_timeMarkerTexts;
	private float m_lastSlowUpdate;
	
	private void Start()
	{
		m_updateFreq = 0.25f;
		m_lastSlowUpdate = 0.0f;
		m_lineSubmerged = transform.FindChild("LineSubmerged").GetComponent<LineGenerator>();
		m_lineSurfaced = transform.FindChild("LineSurfaced").GetComponent<LineGenerator>();
		
		// Set the "marching ants" effect on surfaced torp track line
		m_lineSurfaced.m_taperAmount = 0.75f;
		m_lineSurfaced.m_taperLength = 0.1f;
		
		// Set the "home/finish" marker
		m_lineSurfaced.m_taperAmount = 0.75f;
		m_lineSurfaced.m_taperLength = 0.5f;
		
		m_timeMarkersRoot = transform.FindChild("TimeMarkers");
		m_timeMarkers = new List<Transform>();
		m_timeMarkerTexts = new List<tk2dTextMesh>();
		// Each child of TimeMarkers is named by its distance, and its first child's text shows the
		// run time to that distance.
		foreach (Transform t in m_timeMarkersRoot)
		{
			m_timeMarkers.Add(t);
			m_timeMarkerTexts.Add(t.GetChild(0).GetComponent<tk2dTextMesh>());
			int dist = 0;
			// A name that does not parse leaves dist at 0, which gives a duration of -1.
			int.TryParse(t.name, out dist);
			float duration = (dist / SubWeapons.m_torpedoSpeed) - 1;		// 1 second burn time
			m_timeMarkerTexts[m_timeMarkerTexts.Count - 1].text = Clock.TimeToString(duration, false);
		}

		SlowUpdate();
	}
	
	/// <summary>
	/// Turns pitch (x) and yaw (y) in degrees into a unit direction; z rotation has no effect.
	/// </summary>
	private Vector3 EulerVector(Vector3 euler)
	{
		float x = euler.x * Mathf.Deg2Rad;
		float y = euler.y * Mathf.Deg2Rad;
		
		return new Vector3(Mathf.Cos(x) * Mathf.Sin(y), Mathf.Sin(x), Mathf.Cos(x) * Mathf.Cos(y));
	}

	void Update()
	{
		SlowUpdate();
	}
	
	private void SlowUpdate()
	{
		if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
		{
			return;
		}
		
		// Countdown that starts at 0, so the first call made in chart view always redraws.
		m_lastSlowUpdate -= Time.deltaTime;
		if (m_lastSlowUpdate > 0)
		{
			return;
		}
		m_lastSlowUpdate = m_updateFreq;
			
		//lerping from sub pos to depth charge limit.
		float depthPos = Mathf.Abs(SubMovement.Instance.positiony) / Mathf.Abs(SubMovement.m_depthTargets[SubMovement.m_depthTargets.Count-1]);
			
		//lerping from sub colour to depth charge colour
		Color newColour = Color.Lerp(m_submergedLineColor, m_deepLineColor, depthPos); 
		// Only the RGB comes from the blend; each renderer keeps its own alpha.
		newColour.a = m_lineSubmerged.GetComponent<Renderer>().material.color.a;
		m_lineSubmerged.GetComponent<Renderer>().material.color = newColour;

		newColour.a = m_lineSurfaced.GetComponent<Renderer>().material.color.a;
		m_lineSurfaced.GetComponent<Renderer>().material.color = newColour;
		
		foreach (tk2dTextMesh t in m_timeMarkerTexts)
		{
			newColour.a = t.color.a;
			t.color = newColour;
		}
		
		Transform t0 = SubWeapons.Instance.m_torpedoTubes[SubWeapons.Instance.m_activeTorpedoTube];
		Vector3 start = t0.position;
		Vector3 forward = t0.forward;
		if (SubWeapons.Instance.m_torpedosTargeted)
		{
			// GetTorpedoFireDir returns a rotation, applied here to local forward to get the aimed
			// direction.
			forward = SubWeapons.Instance.GetTorpedoFireDir() * new Vector3(0, 0, 1);
		}
		
		//rotate all markers to point where the torpedoes fire.
		m_timeMarkersRoot.forward = forward;
		
		//rotate all markers so they face sideways to the direction they fire, and set their colour.
		Vector3 markerRotation = new Vector3(270, 180, 0);
		foreach(Transform m in m_timeMarkers)
		{
			m.rotation = Quaternion.Euler(markerRotation);
			m.GetComponent<Renderer>().material.color = newColour;
		}

		// Calculate time to turning point
		float speedAtDepth = -SubMovement.Instance.positiony / (Torpedo.m_maxClimbRate * GameSettings.m_globalSpeedMultiplier);
		
		float distToTravel = SubWeapons.m_torpedoSpeed * speedAtDepth;
		
		Vector3 step1 = start + forward * distToTravel;
		// Surfaced leg ends at torpedo speed times the unscaled maximum lifetime.
		Vector3 step2 = start + forward * (SubWeapons.m_torpedoSpeed * Torpedo.m_maxLifetime);
		
		float tubeHeight = 4;
		
		// All three points are flattened to one height so the track lies level on the chart.
		start.y = tubeHeight;
		step1.y = tubeHeight;
		step2.y = tubeHeight;
		
		m_lineSubmerged.BuildLine(start, step1, m_lineWidth);
		m_lineSurfaced.BuildLine(step1, step2, m_lineWidth);
	}
}

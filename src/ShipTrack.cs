/*
 * Projects the current target ship's path ahead in a straight line, laying timed markers and line
 * segments along it. Start caches the LineSegments children and one TimeMarkers child per time
 * increment in child order, so each root needs at least nine children. Update then repositions all
 * of them each frame from the target's position, forward vector and Speed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShipTrack : MonoBehaviour
{
	private class TimeMarkerClass
	{
		public Transform xform;
		public tk2dTextMesh timeMesh;
		public float time;
		
		/// <summary>
		/// Formats as minutes:seconds, so 60 gives "01:00" and 5 gives "00:05".
		/// </summary>
		public void SetTime(float newTime)
		{
			time = newTime;
			
			TimeSpan ts = TimeSpan.FromSeconds(time);
			string newText = string.Format("{0:D2}:{1:D2}",ts.Minutes, ts.Seconds);
			
			timeMesh.text = newText;
		}
	}
	
	private Transform m_timeMarkersRoot;
	private Transform m_lineSegmentsRoot;
	public Transform m_targetShip;
	private ShipInfo m_targetShipInfo;
	private List<TimeMarkerClass> m_timeMarkers;
	private List<LineGenerator> m_lineSegments;
	
	//DEBUG only
	public float turnMult;
	
	void Start()
	{
		//Time Increments in seconds
		int[] timeMarkerIncrements = {5, 10, 15, 20, 25, 30, 40, 50, 60};
		
		//Cache Line Segment GameObject
		m_lineSegments = new List<LineGenerator>();
		m_lineSegmentsRoot = transform.FindChild("LineSegments");
		foreach(Transform segment in m_lineSegmentsRoot)
		{
			m_lineSegments.Add(segment.GetComponent<LineGenerator>());
		}
		
		m_timeMarkers = new List<TimeMarkerClass>();
		m_timeMarkersRoot = transform.FindChild("TimeMarkers");
		
		for(int i = 0; i < timeMarkerIncrements.Length; ++i)
		{
			Transform markerXform = m_timeMarkersRoot.GetChild(i);
			TimeMarkerClass marker = new TimeMarkerClass();
			marker.xform = markerXform;
			marker.timeMesh = markerXform.FindChild("Time").GetComponent<tk2dTextMesh>();
			marker.SetTime(timeMarkerIncrements[i]);
			m_timeMarkers.Add(marker);
		}
	}
	
	void Update()
	{
		m_targetShipInfo = SubWeapons.Instance.m_targetShipInfo;
		
		bool shouldBeActive = true;
		// Outside periscope view the track stays active even with no target; inside it, the track
		// needs a visible target that is not sinking.
		if(CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope)
		{
			shouldBeActive = m_targetShipInfo != null;
			if(shouldBeActive)
				shouldBeActive &= m_targetShipInfo.Visible && !m_targetShipInfo.IsSinking();
		}
		
		m_timeMarkersRoot.gameObject.SetActive(shouldBeActive);
		m_lineSegmentsRoot.gameObject.SetActive(shouldBeActive);
		
		if(!m_targetShipInfo) {return;}
		m_targetShip = m_targetShipInfo.transform;
		
		Vector3 posIter = m_targetShip.position;
		posIter.y = 4f; //Offset upwards a bit to prevent Z-fighting
		
		float timeIter = 0;
		
		Vector3 rotIter = m_targetShip.forward;
		
		float speedIter = m_targetShipInfo.Speed;
		// Each marker lies Speed × elapsed seconds along the heading from the previous one, and
		// segment i joins consecutive points. With Speed 10, the 5 s marker is 50 units ahead and
		// the 10 s marker 100 units ahead.
		for(int i = 0; i < m_timeMarkers.Count; ++i)
		{
			TimeMarkerClass marker = m_timeMarkers[i];
			
			//Linear forward-movement
			Vector3 pos = posIter + rotIter * speedIter * (marker.time - timeIter);
			
			marker.xform.position = pos;
	
			//Build line along route
			LineGenerator line = m_lineSegments[i];
			line.BuildLine(posIter, pos, 3f);
			
			posIter = pos;
			timeIter = marker.time;
		}
	}
	
	
	/// <summary>
	/// Null clears both references. Otherwise the ShipInfo is read from the given transform itself,
	/// not from its parents.
	/// </summary>
	void SetTargetShip(Transform shipxform)
	{
		if(shipxform == null)
		{
			m_targetShip = null;
			m_targetShipInfo = null;
			return;
		}
		
		m_targetShip = shipxform;
		m_targetShipInfo = m_targetShip.GetComponent<ShipInfo>();
	}
}

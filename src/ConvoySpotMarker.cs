/*
 * Shows a fading marker at a resupply point where a convoy was reported. Add spawns it under the
 * "Convoy Spotted Markers" object and sets its birth time, Update fades it as Patrol progress
 * advances, and Remove destroys it and drops the matching report from Patrol's paired lists.
 */
using UnityEngine;

public class ConvoySpotMarker : MonoBehaviour {

	private GameObject disc;
	private tk2dTextMesh label;
	private Color discclr;
	private Color labelclr;
	
	public float m_birthtime = -1;
	/// <summary>
	/// Counted in the same units as Patrol.Instance.m_progress, 240 * 60 = 14400; the marker is
	/// gone once progress has moved this far past m_birthtime.
	/// </summary>
	private static int m_lifetime = 240 * 60;

	void Awake () {
		disc = transform.FindChild("Disc").gameObject;
		label = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
		discclr = disc.GetComponent<Renderer>().material.GetColor("_TintColor");
		labelclr = label.color;
	}
	
	void Update () {
		if (m_birthtime < 0 ) {
			return;
		}
		
		// Example: birth time 1000 and progress 8200 give 1 - 7200/14400 = 0.5.
		float alpha = 1.0f - (Patrol.Instance.m_progress - m_birthtime)/m_lifetime;
		if (alpha <= 0) {
			Remove();
			return;
		}
		
		// The disc is kept at half the label's opacity.
		discclr.a = alpha/2;
		labelclr.a = alpha;
		
		disc.GetComponent<Renderer>().material.SetColor("_TintColor", discclr);
		label.color = labelclr;
	}
	
	public static void Add(int idx, int birthtime) {
		Vector3 pos = GUIPatrol.Instance.m_resupplyPointParent.GetChild(idx).position;
		GameObject geo = (GameObject)Instantiate(GUIPatrol.Instance.m_ConvoySpotMarker, pos, Quaternion.identity);
		ConvoySpotMarker marker = geo.GetComponent<ConvoySpotMarker>();
		marker.m_birthtime = birthtime;

		GameObject markerParent = GameObject.Find("Convoy Spotted Markers");
		// The name stores the resupply index so that Remove can parse it back.
		geo.name = idx.ToString();
		geo.transform.parent = markerParent.transform;
		
		geo.transform.localScale *= UnityEngine.Random.Range(0.8f, 1.33f);
	}
	
	public void Remove() {
		Destroy(gameObject);
		int idx = -1;
		int.TryParse(gameObject.name, out idx);
		int at = Patrol.Instance.m_convoyReports.IndexOf(idx);
		// m_convoyReports and m_convoyReportTimes share indices, so both lose the same slot.
		if (at >= 0) {
			Patrol.Instance.m_convoyReports.RemoveAt(at);
			Patrol.Instance.m_convoyReportTimes.RemoveAt(at);
		}
	}

}

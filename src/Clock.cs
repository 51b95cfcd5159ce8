/*
 * Shows the convoy encounter time on a clock face and in text, refreshing once per interval rather
 * than every frame. It also offers static helpers that split seconds into hours, minutes and
 * seconds and format them as "hh:mm:ss".
 */
using UnityEngine;

public class Clock : MonoBehaviour {
	// gui stuff
	const float m_clockUpdateInterval = 1;
	Transform m_hoursHand, m_minutesHand, m_secondsHand;
	tk2dTextMesh m_time;
	/// <summary>
	/// The countdown starts at a full interval, so the first refresh comes after one second.
	/// </summary>
	float m_lastClockUpdate = m_clockUpdateInterval;
	
	private void Start() {
		m_minutesHand = transform.FindChild("Minutes");
		m_secondsHand = transform.FindChild("Seconds");
		m_time = transform.FindChild("Time").GetComponent<tk2dTextMesh>();
	}
	
	private void Update() {
		ClockUpdate(Convoy.Instance.m_encounterTime);
	}
	
	private void ClockUpdate(float time) {
		m_lastClockUpdate -= Time.deltaTime;
		if(m_lastClockUpdate > 0)
			return;
		m_lastClockUpdate = m_clockUpdateInterval;
		
		// The time is rounded to whole seconds before display.
		time = Mathf.RoundToInt(time);
		Vector3 vTime = secondsToTimeSegments(time);
		
		Vector3 angles = new Vector3(0, 180, 0);
		// Six degrees per unit turns 60 seconds or 60 minutes into one full turn.
		angles.z = vTime.z*6;
		m_secondsHand.localEulerAngles = angles;
		angles.z = vTime.y*6;
		m_minutesHand.localEulerAngles = angles;
		m_time.text = TimeToString(vTime);
	}
	
	private static Vector3 secondsToTimeSegments(float time) {
		// For 3725 seconds: seconds 5, minutes 62.08 wrapped to 2, hours 1, which formats as
		// "01:02:05".
		float seconds = Mathf.Repeat(time, 60);
		int minutes = (int)Mathf.Repeat(time/60, 60);
		int hours = (int)(time/3600);
		return new Vector3(hours, minutes, seconds);
	}
	
	public static string TimeToString(Vector3 vTime, bool decimalSeconds) {
		string secondsStr;
		if(decimalSeconds)
			secondsStr = vTime.z.ToString("00.00");
		else
			secondsStr = vTime.z.ToString("00");
		return vTime.x.ToString("00") + ":" + vTime.y.ToString("00") + ":" + secondsStr;
	}
	public static string TimeToString(Vector3 vTime) {
		return TimeToString(vTime, false);
	}
	
	public static string TimeToString(float time, bool decimalSeconds) {
		return TimeToString(secondsToTimeSegments(time), decimalSeconds);
	}
	public static string TimeToString(float time) {
		return TimeToString(time, false);
	}
}

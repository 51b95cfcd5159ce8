/*
 * Shows one line of notification text over a background sprite and fades both out. The static
 * NotifyPlayer overloads add each call to a shared history list, store the latest headline, build
 * a color-tagged string and pass it to SetText, which refills the fade counter. Update counts that
 * down and turns it into alpha. The history list is created in Start, so the static calls need
 * Start to have run and a "NotificationBar" object in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles on screen notifications
///     requests to update text
/// </summary>
public class Notifications : MonoBehaviour
{
	#region vars
	private static Notifications instance = null;
	public static Notifications Instance
	{
		get
		{
			// If no "NotificationBar" object exists, this stays null and the search runs again on
			// the next access.
			if (instance == null)
			{
				GameObject notificationBar = GameObject.Find("NotificationBar");
				if (notificationBar)
				{
					instance = notificationBar.GetComponent<Notifications>();
				}
			}
			return instance;
		}
	}
	
	public void OnApplicationQuit()
	{
		// Clearing the cached static means a later access searches the scene again instead of
		// reusing a destroyed component.
		instance = null;
	}
	
	public class NotificationClass
	{
		public string headline;
		public string info;
		public Color headlineColor; 
	};
	
	public static List<NotificationClass> m_notificationHistory;
	
	private tk2dSlicedSprite m_BG;
	private tk2dTextMesh m_text;
	
    //--show time
	private float m_fadeCounter;
	private float m_fadeTime = 16.0f;
	#endregion
	
	#region Anticheat
	public static string pkMb64p5 = "ANTICHEAT_KEY_PLACEHOLDER";
	public static string m_latestHeadline = string.Empty;
	#endregion
	
	// Use this for initialization
	void Start()
	{		
		m_BG = transform.FindChild("BG").GetComponent<tk2dSlicedSprite>();
		m_text = transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		SetTransparency(0);
		
		// Start creates a new list, so any history recorded before this point is replaced.
		m_notificationHistory = new List<NotificationClass>();
	}

	// Update is called once per frame
	void Update()
	{
		//if we're done showing notifications, fade out!
		if (m_fadeCounter > 0)
		{
			m_fadeCounter -= Time.deltaTime;
		}
		// With a fade time of 16, the counter at 16 gives 2, which is clamped to 1. The text stays
		// opaque until the counter drops below 8, then fades linearly; a counter of 4 gives alpha
		// 0.5.
		SetTransparency(Mathf.Clamp01(m_fadeCounter * 2.0f / m_fadeTime));
	}
	
	//=================================================
	static void SetText(string text)
	{
		Instance.m_text.text = text;
		Instance.m_text.Commit();
		// Each new message restarts the full display time, even if an earlier one is still fading.
		Instance.m_fadeCounter = Instance.m_fadeTime;
	}
	
	//=================================================
    void SetTransparency(float val)
    {
        //--change bg transparency
        Color col = m_BG.color;
        // Only alpha changes; the sprite and text keep their own RGB.
        col.a = val;
        m_BG.color = col;

        //--change font color
        col = m_text.color;
        col.a = val;
        m_text.color = col;
    }
	
	//=================================================
	public static void NotifyPlayer(string headline, string info, Color headlineColor)
	{
		// Add notification to history
		NotificationClass obj = new NotificationClass();
		obj.headline = headline;
		obj.info = info;
		obj.headlineColor = headlineColor;
		m_notificationHistory.Add(obj);
		
		// Latest Headline
		m_latestHeadline = obj.headline;

		// The headline gets its color's tag and the info gets white's tag, separated by one space.
		var headlineColorString = Colors.ColorToHex(headlineColor);
		var infoColorString = Colors.ColorToHex(Color.white);

		var completeText = headlineColorString + headline + " " + infoColorString + info;
		SetText(completeText);
	}

	//=================================================
	public static void WarnPlayer(string headline, string info)
	{
		// Warnings use red headlines; the two-argument NotifyPlayer uses green.
		NotifyPlayer(headline, info, Color.red);
		
	}

	//=================================================
	public static void NotifyPlayer(string headline, string info)
	{
		NotifyPlayer(headline, info, Color.green);
	}

	//=================================================
	public static void NotifyPlayer(string text)
	{
		// Info is empty here, so the text ends with a white tag after the space.
		NotifyPlayer(text, string.Empty, Color.white);
	}
}

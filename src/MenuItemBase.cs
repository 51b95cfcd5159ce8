/*
 * Base behaviour for one menu entry. Init puts the entry's object under the parent menu's root,
 * centres it on half the GUICamera native width plus the menu offset, sizes the optional "BG"
 * sprite and applies text and tint. m_itemObj must already be set when Init runs, as
 * MenuSlider.Init does. UpdateText turns the entry edge-on and restarts its timer, and
 * SetRotation, called repeatedly, swings it flat over m_rotateInTime seconds, playing a sound
 * once.
 */
using UnityEngine;

public class MenuItemBase : MonoBehaviour {
	
	internal float m_rotateInTime = 0.15f;
	internal string text;
	internal int width;
	internal int height;
	internal int m_xPosition;
	internal int m_yPosition;
	internal Menu parentMenu;
	internal float m_rotateTimer;
	internal float m_startTime;
	private bool m_soundPlayed;
	internal BoxCollider m_collider;
	internal GameObject m_itemObj;
	internal tk2dSlicedSprite m_background;
	internal tk2dTextMesh m_textMesh;
	
	static internal Vector2 defaultSize = new Vector2(600,100);

	internal void Init(Menu parent, string theText, int theWidth, int theHeight, string methodName, bool enabled) {
		
		parentMenu = parent;
		width = theWidth;
		height = theHeight;

		// The horizontal centre is half the native width, so a width of 1024 gives 512 before the
		// menu offset is added.
		m_xPosition = (int)GameObject.Find("GUICamera").GetComponent<tk2dCamera>().NativeResolution.x / 2;
		m_xPosition += (int)parent.m_menuOffset.x;

		// attach to menu root
		m_itemObj.transform.parent = parentMenu.m_menuRootObj.transform;
		m_itemObj.transform.position = Vector3.zero;
		
		// The entry starts at 90 degrees about X, edge-on to the camera, until SetRotation turns
		// it flat.
		m_itemObj.transform.eulerAngles = new Vector3(90,0,0);
		
		m_collider = m_itemObj.GetComponent<BoxCollider>();
		Transform bg = m_itemObj.transform.FindChild("BG");
		// "BG" is optional; without it m_background stays null, which SetEnabled checks before
		// tinting.
		if (bg) {
			m_background = bg.GetComponent<tk2dSlicedSprite>();
			m_background.dimensions = new Vector2(width, height);
		}
		
		m_textMesh = m_itemObj.transform.FindChild("Text").GetComponent<tk2dTextMesh>();
		SetText(theText);
		SetEnabled(enabled);
	}
	
	public void SetRotation() {
		// Before m_startTime nothing happens, so entries with different start times animate one
		// after another.
		if (Time.realtimeSinceStartup >= m_startTime) {

			if (!m_soundPlayed) {

				SoundManager.Instance.PlayClip("KnifeSlash", 0.5f);

				m_soundPlayed = true;
			}

			m_rotateTimer = Time.realtimeSinceStartup - m_startTime;

			// Time is measured unscaled. With 0.075s elapsed and m_rotateInTime 0.15, rot is 0.5
			// and the angle is 45 degrees; past 0.15s it clamps at 0, flat.
			float rot = 1.0f - (m_rotateTimer / m_rotateInTime);

			if (rot < 0.0f) rot= 0.0f;

			float rotX = 90.0f * rot;

			m_itemObj.transform.eulerAngles = new Vector3(rotX, 0, 0);
		}
	}
	
	public void UpdateText(string theText) {
		SetText(theText);
		m_itemObj.transform.eulerAngles = new Vector3(90,0,0);
		m_soundPlayed = false;
		m_startTime = Time.realtimeSinceStartup;
	}
	
	public void SetText(string theText) {
		
		m_textMesh.text = theText;
	}
	
	public void SetPosition(int ypos, int column) {
		m_yPosition = ypos;
		
		int xpos = m_xPosition;
		
		// Column 1 moves the entry left and column 2 moves it right by half of width plus a 20
		// gap; width 600 on centre 512 gives 202 or 822. Column 0 or any other value stays
		// centred.
		if (column > 0) {
			if (column == 1) xpos = m_xPosition - (width + 20) / 2;
			else if (column == 2) xpos = m_xPosition + (width + 20) / 2;
		}
		
		m_itemObj.transform.localPosition = new Vector3(xpos, ypos, 0);
	}
	
	public void SetPosition(int ypos) {
		SetPosition(ypos, 0);
	}

	public void SetEnabled(bool state) {
		
		Color tint;
		
		if (state) {
			tint = Color.white;
			tint.a = 1;
		}
		else {
			// A disabled entry has its background dimmed to 65% brightness at alpha 0.75; the text
			// mesh keeps its colour.
			tint = Color.white * 0.65f;
			tint.a = 0.75f;
		}
		
		if (m_background) {
			m_background.color = tint;
		}
	}
}

/*
 * Provides a message box on top of GUIItem that shows typed text, an optional OK button and an
 * optional sprite. Show sizes the background and picks the background with a button or the one
 * without. It then shifts the box sideways from its starting x and opens it. Display wraps Show in
 * a coroutine that waits until m_OK is set and then closes the box, so callers can yield on it.
 * The shorter overloads fill in the default size, zero offset, default text size and no sprite,
 * and most of them also show the OK button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUIInfoBox : GUIItem
{
	public bool m_OK;
	Transform m_OKButton;
	tk2dSlicedSprite m_BGNoButton;
	float m_startX;

	public static Vector2 m_defaultSize = new Vector2(1000, 400);

	private static GUIInfoBox instance;
	public static GUIInfoBox Instance
	{
		get {
			if (instance == null)
			{
				GameObject obj = GameObject.Find("GUIInfoBox");
				if (obj)
					instance = obj.GetComponent<GUIInfoBox> ();
				if (instance == null)
				{
					// If no scene object exists, the box is made from the prefab manager's
					// GUIInfoBox prefab.
					obj = Instantiate(PrefabManager.GetPrefab( PrefabManager.e_Prefab.GUIInfoBox )) as GameObject;
					instance = obj.GetComponent<GUIInfoBox>();
				}
			}
			
			return instance;
		}
	}

	protected override void Awake()
	{
		m_OKButton = transform.FindChild ("OKButton");
		// The OK button is added to the bottom anchors before base.Awake records the anchors'
		// starting heights, so it follows the bottom edge as the background grows.
		m_anchorBottom.Add (m_OKButton);
		m_BGNoButton = transform.FindChild ("BGNoButton").GetComponent<tk2dSlicedSprite>();
		m_startX = transform.position.x;

		base.Awake();
	}

	void OKButtonPressed()
	{
		m_OK = true;
	}

	public void SetSize(Vector2 size)
	{
		m_BG.dimensions = size;
		// The wrap width leaves 20 units less than the box width for text.
		m_textMesh.wordWrapWidth = (int)size.x - 20;

		// The default 1000×400 size gives -200 + 50 = -150, which puts the button 50 units above
		// the bottom edge.
		int okplus = -((int)size.y/2) + 50; 
		m_OKButton.SetLocalY(okplus);
	}

	public void Show(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName)
	{
		m_textString = text;
		m_textSize = textSize;
		SetSize(size);
		m_OK = false;
		// Only one of the two backgrounds is active. The plain background m_BG and the OK button
		// are shown together.
		m_OKButton.gameObject.SetActive(showOKButton);
		m_BGNoButton.gameObject.SetActive(!showOKButton);
		m_BG.gameObject.SetActive(showOKButton);

		// The offset is taken from the box's starting place, so repeated calls on the same box do not
		// add up.
		transform.position = new Vector3(m_startX + xOffset, transform.position.y, transform.position.z);

		if (spriteName != null)
		{
			SetSprite (spriteName);
		}

		Open ();
	}

	public void Show(string text, Vector2 size, int xOffset)
	{
		Show (text, size, xOffset, GUIItem.m_defaultTextSize, true, null);
	}

	public void Show(string text, bool showOKButton)
	{
		Show (text, m_defaultSize, 0, GUIItem.m_defaultTextSize, showOKButton, null);
	}

	public void Show(string text)
	{
		Show (text, true);
	}
	
	public IEnumerator Display(string text, Vector2 size, int xOffset, float textSize, bool showOKButton, string spriteName)
	{
		Show (text, size, xOffset, textSize, showOKButton, spriteName);

		// Show resets m_OK, so this loop ends only when OKButtonPressed or other code sets it to
		// true.
		while(m_OK == false)
		{
			yield return 0;
		}
		
		Close ();
	}

	public IEnumerator Display(string text, bool showOKButton)
	{
		yield return StartCoroutine( Display (text, m_defaultSize, 0, GUIItem.m_defaultTextSize, showOKButton, null) );
	}

	public IEnumerator Display(string text)
	{
		yield return StartCoroutine( Display(text, true) );
	}

	public IEnumerator Display(string text, Vector2 size)
	{
		yield return StartCoroutine( Display (text, size, 0, GUIItem.m_defaultTextSize, true, null) );
	}

	public IEnumerator Display(string text, int xOffset)
	{
		yield return StartCoroutine( Display (text, m_defaultSize, xOffset, GUIItem.m_defaultTextSize, true, null) );
	}

	public IEnumerator Display(string text, float textSize)
	{
		yield return StartCoroutine( Display (text, m_defaultSize, 0, textSize, true, null) );
	}

	public IEnumerator Display(string text, float textSize, string layerName)
	{
		// The layer is applied to the box and all its children before it is displayed.
		if (layerName != null)
		{
			SetLayer(layerName);
		}

		yield return StartCoroutine( Display (text, m_defaultSize, 0, textSize, true, null) );
	}

	public IEnumerator Display(string text, string spriteName)
	{
		yield return StartCoroutine( Display (text, m_defaultSize, 0, GUIItem.m_defaultTextSize, true, spriteName) );
	}
}

/*
 * Serves as the base behaviour for popup GUI panels. Opening scales the panel up from zero, typing
 * reveals its text a character at a time with a typewriter sound, and closing scales it down and
 * destroys the object. Open and Close call SetState, which runs each state's entry work. Update
 * advances scaling and typing on real time, so time scale does not affect them. SetText,
 * SetTexture and SetSprite resize the background vertically and move anchored children, so top
 * items follow the top edge and bottom items follow the bottom edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIItem : MonoBehaviour
{
	// Public //
	public float m_scaleTime = 0.125f;
	public float m_textTypeTime = 0.125f;
	public static float m_typeSpeed = 80;

	public static float m_defaultTextSize = 1.25f;

	// Internal //
	internal float m_scale;
	internal float m_scaleTimer;
	internal float m_scaleStartTime;

	public string m_textString;
	public float m_textSize;
	internal float m_textTypeTimer;
	internal float m_textTypeStartTime;

	internal Transform m_imageTexture;
	internal Material m_imageTextureMaterial;
	internal tk2dSlicedSprite m_imageSprite;

	internal tk2dTextMesh m_textMesh;
	internal tk2dSlicedSprite m_BG;
	internal float m_textMeshStartHeight;
	internal float m_BGStartHeight;

	/// <summary>
	/// Panels start closed and move to opening only through Open.
	/// </summary>
	internal e_State m_state = e_State.closed;
	
	internal List<Transform> m_anchorTop = new List<Transform>();
	internal List<Transform> m_anchorBottom = new List<Transform>();

	private List< float > m_anchorTopStartYPos;
	private List< float > m_anchorBottomStartYPos;

	private GameObject m_typingSoundObj;

	public enum e_State
	{
		opening,
		typing,
		open,
		closing,
		closed,
	}

	/// <summary>
	/// Holds the positions of '^' in m_textString, each taken as the start of a six-character
	/// colour code during typing.
	/// </summary>
	private List<int> m_colorIndexes;

	// Sorta kinda sets up functions //
	internal void SetState(e_State newState)
	{
		m_state = newState;

		switch (newState)
		{
		case e_State.opening:
			// Get the indexes of the color codes in the text
			m_colorIndexes = new List<int>();
			// The loop stops one character short, so a '^' in the last position is not recorded.
			for (int i = 0; i < m_textString.Length - 1; i++)
			{
				if (m_textString[i].ToString() == "^")
				{
					m_colorIndexes.Add(i);
				}
			}

			break;
		case e_State.typing:
			SoundManager.Instance.PlayClip ("SingleBell");
			m_typingSoundObj = SoundManager.Instance.PlayClip ("TypewriterLoop", true);
			m_textTypeStartTime = Time.realtimeSinceStartup;
			break;
		case e_State.open:
			break;
		case e_State.closing:
			break;
		case e_State.closed:
			// Reaching closed destroys the panel, so an Instance getter builds a fresh one on its
			// next use.
			Destroy (gameObject);
			break;
		}

		// Moving to any state other than typing stops the typewriter loop.
		if (m_state != e_State.typing)
		{
			SoundManager.Instance.StopClip(m_typingSoundObj);
		}
	}

	protected virtual void Awake()
	{
		// The panel starts at zero scale and stays invisible until the opening scale-up.
		transform.localScale = new Vector3(0,0,0);

		m_textSize = m_defaultTextSize;

		Transform textTransform = transform.FindChild("TextMesh");
		if (textTransform)
		{
			m_textMesh = textTransform.GetComponent<tk2dTextMesh>();
			// Measures the height of one line of sample text as the baseline for how far longer
			// text grows the panel.
			m_textMeshStartHeight = m_textMesh.GetEstimatedMeshBoundsForString("poop").size.y;
			m_anchorTop.Add(m_textMesh.transform);
		}

		m_BG = transform.FindChild("BG").GetComponent<tk2dSlicedSprite>();
		m_BGStartHeight = m_BG.dimensions.y;

		m_imageTexture = transform.FindChild("ImageTexture");
		if (m_imageTexture)
		{
			m_imageTextureMaterial = m_imageTexture.renderer.material;
			m_anchorTop.Add(m_imageTexture);		
		}

		Transform imageSpriteTransform = transform.FindChild("ImageSprite");
		if (imageSpriteTransform)
		{
			m_imageSprite = imageSpriteTransform.GetComponent<tk2dSlicedSprite>();
			m_anchorTop.Add(imageSpriteTransform);		
		}

		m_anchorTopStartYPos = new List< float >();
		m_anchorBottomStartYPos = new List< float >();
		// The start-height lists match the anchor lists index by index. Anchors added after Awake
		// must go through AnchorTop or AnchorBottom to keep them matched.
		foreach (Transform anchorTop in m_anchorTop)
		{
			m_anchorTopStartYPos.Add(anchorTop.localPosition.y);
		}
		foreach (Transform anchorBottom in m_anchorBottom)
		{
			m_anchorBottomStartYPos.Add(anchorBottom.localPosition.y);	
		}
	}

	protected virtual void Update()
	{
		if (m_state == e_State.opening || m_state == e_State.closing)
		{
			m_scaleTimer = Time.realtimeSinceStartup - m_scaleStartTime;
			// With m_scaleTime at 0.125, 0.0625 s after the start gives a scale of 0.5. When
			// closing, that becomes 1 − 0.5 = 0.5.
			m_scale = m_scaleTimer / m_scaleTime;
			if (m_scale > 1.0f)
			{
				m_scale = 1.0f;
			}
			if (m_state == e_State.closing)
			{
				m_scale = 1.0f - m_scale;
				if (m_scale < 0.01f)
				{
					// The scale is held at 0.01 on the last frame instead of 0.
					m_scale = 0.01f;
					SetState(e_State.closed);
				}
			}
			else if (m_state == e_State.opening && m_scale == 1.0f)
			{
				SetState(e_State.typing);
			}

			transform.localScale = new Vector3(m_scale,m_scale,m_scale);
		}
		else if (m_state == e_State.typing)
		{
			m_textTypeTimer = Time.realtimeSinceStartup - m_textTypeStartTime;

			// At 80 characters per second, 0.5 s of typing shows the first 40 characters.
			int char_count = (int)(m_textTypeTimer * m_typeSpeed);
			if (char_count >= m_textString.Length)
			{
				char_count = m_textString.Length;
				SetState(e_State.open);
			}

			// color stuff
			string lastColor = "^cFFF0";
			string endColor = "^cFFFF";
			foreach (int index in m_colorIndexes)
			{
				// If the cut falls inside a six-character colour code, it moves past the code so
				// the code is never split. For example, a code at index 10 with a count of 12
				// gives 16.
				if (char_count >= index && char_count <= index + 5)
				{
					char_count = index + 6; // to be under the color we're on
				}
			}

			string visibleString = m_textString.Substring(0, char_count);
			string hiddenString = m_textString.Substring(char_count);

			// Strips the colour codes from the hidden part so all of it stays in lastColor.
			while (hiddenString.IndexOf("^") > 0)
			{
				int shiftAmount = hiddenString.IndexOf("^");
				hiddenString = hiddenString.Substring(0, shiftAmount) + hiddenString.Substring(shiftAmount + 6);
			}

			// The whole string stays laid out, with the revealed part in endColor and the rest in
			// lastColor.
			SetText(endColor + visibleString + lastColor + hiddenString);
		}
	}


	public void SetText(string text)
	{
		if (m_textMesh)
		{
			m_textMesh.text = text;
			this.SetVSize();
		}
	}

	internal void SetTexture(string textureName)
	{
		Texture2D texture = Resources.Load<Texture2D>(textureName);
		m_imageTexture.localScale = new Vector3(texture.width, texture.height, 1);
		m_imageTextureMaterial.mainTexture = texture;
		m_imageTexture.gameObject.SetActive(true);

		SetVSize();
	}

	internal void SetSprite(string textureName)
	{
		m_imageSprite.SetSprite(textureName);
		Bounds spriteBounds = m_imageSprite.CurrentSprite.GetBounds();
		m_imageSprite.dimensions = new Vector2(spriteBounds.extents.x * 2, spriteBounds.extents.y * 2);
		m_imageSprite.gameObject.SetActive(true);

		SetVSize ();
	}

	private void SetVSize()
	{
		// Measures the full formatted text rather than only the revealed part, so the size does
		// not change while typing.
		float newMeshHeight = m_textMesh.GetEstimatedMeshBoundsForString(m_textMesh.FormatText(m_textString)).size.y;
		float additionalHeight = 0;

		if (m_imageTexture && m_imageTexture.gameObject.activeSelf)
		{
			additionalHeight = m_imageTextureMaterial.mainTexture.height;
		}
		if (m_imageSprite && m_imageSprite.gameObject.activeSelf)
		{
			// When both a texture and a sprite are active, the sprite's height is the one used.
			additionalHeight = m_imageSprite.dimensions.y;
		}
		newMeshHeight += additionalHeight;

		// For example, with a start height of 30, text measuring 90 and no image, the change is
		// 60. The background grows by 60, top anchors move up 30 and bottom anchors move down 30.
		float heightChange = newMeshHeight - m_textMeshStartHeight;

		m_BG.dimensions = new Vector2(m_BG.dimensions.x, m_BGStartHeight + heightChange);

		// Anchor top
		float BGTopChange = ((m_BG.dimensions.y - m_BGStartHeight) / 2);
		for ( int i = 0 ; i < m_anchorTop.Count ; ++i )
		{
			float anchorTopItemChange = m_anchorTopStartYPos[i] + BGTopChange;
			m_anchorTop[i].localPosition = new Vector3(m_anchorTop[i].localPosition.x, anchorTopItemChange, m_anchorTop[i].localPosition.z);
		}

		// Anchor Bottom
		float BGBottomChange = heightChange / 2;
		for ( int i = 0 ; i < m_anchorBottom.Count ; ++i )
		{
			float anchorBottomItemChange = m_anchorBottomStartYPos[i] - BGBottomChange;
			m_anchorBottom[i].localPosition = new Vector3(m_anchorBottom[i].localPosition.x, anchorBottomItemChange, m_anchorBottom[i].localPosition.z);
		}

		// Push text down after we set anchors
		if (additionalHeight > 0)
		{
			Vector3 textMeshLocalPos = m_textMesh.transform.localPosition;
			textMeshLocalPos.y -= additionalHeight;

			m_textMesh.transform.localPosition = textMeshLocalPos;
		}
	}

	internal void AnchorTop(Transform obj)
	{
		// If the list of top Transforms contains this one, return
		if (m_anchorTop.Contains(obj))
		{
			return;
		}

		// else, add a new top and save the current y position
		m_anchorTop.Add(obj);
		// The current y is saved with the new anchor so later resizes offset it from here.
		m_anchorTopStartYPos.Add(obj.localPosition.y);
	}

	internal void AnchorBottom(Transform obj)
	{
		// If the list of bottom Transforms contains this one, return
		if (m_anchorBottom.Contains(obj))
		{
			return;
		}
		
		// else, add a new bottom and save the current y position
		m_anchorBottom.Add(obj);
		m_anchorBottomStartYPos.Add(obj.localPosition.y);

	}

	internal void Open()
	{
		// The text is cleared before opening, so old text is not shown while the panel scales up.
		SetText(string.Empty);
		SetState(e_State.opening);

		gameObject.SetActive(true);

		if (m_textMesh)
		{
			m_textMesh.scale = new Vector3(m_textSize, m_textSize, m_textSize);
		}

		m_scaleStartTime = Time.realtimeSinceStartup;
	}

	internal void Close()
	{
		// A panel already closing or closed is left alone, so its shrink timer is not restarted.
		if (m_state != e_State.closed && m_state != e_State.closing)
		{
			SetState(e_State.closing);
			m_scaleStartTime = Time.realtimeSinceStartup;
		}
	}

	public static void CloseAll()
	{
		// Goes through each Instance getter, which creates any panel that does not exist and then
		// starts closing it.
		GUIInfoBox.Instance.Close ();
		GUIProgressBar.Instance.Close ();
		GUIYesNoBox.Instance.Close ();
		GUIDamageMap.Instance.Close ();
	}

	public void Hide()
	{
		Vector3 newPosition = transform.position;
		newPosition.z = -200;
		transform.position = newPosition;
	}

	public void Unhide()
	{
		// Takes the info box's position and sets z to -25, with -200 used for Hide.
		Vector3 newPosition = GUIInfoBox.Instance.transform.position;
		newPosition.z = -25;
		transform.position = newPosition;
	}

	public void SetLayer(string layerName)
	{
		int newLayer = LayerMask.NameToLayer(layerName);
		this.gameObject.layer = newLayer;
		
		// Passing true includes inactive children, so hidden parts such as the OK button change
		// layer too.
		Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allChildren)
		{
			child.gameObject.layer = newLayer;
		}
	}
}

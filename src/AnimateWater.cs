using UnityEngine;

public class AnimateWater : MonoBehaviour {
	Texture2D[] m_waterTexture;		//Array to hold water tecture
	Texture2D[] m_waterNormal;		//Array to hold normal water texture
	int m_textureIndex;				//Number indicating which water texture in the array to draw
	GameObject m_playerSub;			//The player sub script
	
	public float m_scrollSpeed;		//Scroll speed of waves while player is moving
	public float m_idleScrollSpeed;	//Scroll speed of waves while player is idle (not moving forward or backward)
	public static float m_waterRadius;		//Radius of the awater surface
	public static float m_waterRadiusInv;	//Inverse of the radius of the water surface
	
	Vector2 m_waterScroll;			//The amount of water texture offset

	void Awake ()
	{
		// Frames are named frame_0001 to frame_0064, and slot i-1 holds frame i. A missing
		// resource leaves a null slot.
		int numTextures = 64;		//64 separate frames

		m_waterTexture = new Texture2D[numTextures];		//Allocate 64 slots in array for water color textures
		m_waterNormal = new Texture2D[numTextures];			//Allocate 64 slots in array for normal textrues
		for (int i=1; i<=numTextures; ++i) {				//Load all 64 textures into arrays
			m_waterTexture[i-1] = (Texture2D)Resources.Load("waterA_col/frame_" + i.ToString("D4"), typeof(Texture2D));
			m_waterNormal[i-1] = (Texture2D)Resources.Load("waterA_nor/frame_" + i.ToString("D4"), typeof(Texture2D));
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// Must run before the surface is scaled, because the scale uses the radius.
		ComputeWaterRadius();
		
		GameObject go = GameObject.Find("OceanSurface");
		
		if (go)
		{
			go.transform.localScale = new Vector3(m_waterRadius, m_waterRadius, m_waterRadius);
		}
		
		m_textureIndex = 0;								//Initialize texture index to start of array
		
		m_waterScroll.x = 0.0f;							//Initialize U scroll
		m_waterScroll.y = 0.0f;							//Initialize V scroll
		
		// About 30 frame changes per second, independent of the Update rate, so the 64 frames loop
		// roughly every 2.1 seconds.
		InvokeRepeating("IncrementWater", 0.0f, 0.033f);		//Change water textures at a fixed rate
		m_playerSub = GameObject.Find("Sub");
	}

	void IncrementWater()
	{
		++m_textureIndex;												//Advance to the next texture
		// Wraps to the first frame so the cycle repeats.
		if(m_textureIndex >= m_waterTexture.GetLength(0))				//If changed to next texture out of bounds then set to first in array
			m_textureIndex = 0;	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The water stops scrolling while the map camera is active.
		if(CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)
			return;
		// The first term scrolls along the sub's heading, scaled by its speed. The idle term
		// scrolls perpendicular to the heading, so the waves drift even at zero speed.
		m_waterScroll.x += Time.deltaTime * (m_playerSub.transform.forward.x * SubMovement.Instance.m_speed * m_scrollSpeed - m_playerSub.transform.forward.z * m_idleScrollSpeed);		//Translate U
		m_waterScroll.y += Time.deltaTime * (m_playerSub.transform.forward.z * SubMovement.Instance.m_speed * m_scrollSpeed + m_playerSub.transform.forward.x * m_idleScrollSpeed);		//Translate V
		
		// Both maps get the same offset so the colour and normals stay aligned.
		renderer.material.SetTextureOffset("_MainTex", m_waterScroll);			//Set color texture offset
		renderer.material.SetTextureOffset("_BumpMap", m_waterScroll);			//Set normal map offset
		renderer.material.mainTexture = m_waterTexture[m_textureIndex];			//Swap color texture
		renderer.material.SetTexture("_BumpMap", m_waterNormal[m_textureIndex]);//Swap normal map
	}
	
	public void ComputeWaterRadius()
	{
		m_waterRadius = 1000.0f;

		// Inverse is cached so callers can multiply instead of divide.
		m_waterRadiusInv = 1.0f / m_waterRadius;
	}
}

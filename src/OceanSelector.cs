/*
 * Chooses high- or low-detail water at startup from GameSettings and answers water-height queries.
 * Start hides the unused water children, then caches the visible water object and a WaterMesh. The
 * static GetWaterHeight goes through the scene-lookup singleton to the instance method. That
 * method returns 0 for points more than 250 units from this object.
 */
using UnityEngine;

public class OceanSelector : MonoBehaviour {

	/// <summary>
	/// Static, so every caller shares the mesh that Start assigns.
	/// </summary>
	static WaterMesh m_waterMesh;

	GameObject m_waterObj;

	//==================================================
	public static GameObject WaterObj {
		get {
			return Instance.m_waterObj;
		}
	}

	//--singleton instance
	private static OceanSelector instance = null;
	public static OceanSelector Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject oceanSurface = GameObject.Find("OceanSurface");
				if (oceanSurface)
				{
					instance = oceanSurface.GetComponent<OceanSelector>();
				}
			}
			return instance;
		}
	}
	
	public void OnApplicationQuit()
	{
		instance = null;
	}

	//==================================================
	void Start () {
		// Water_SM2 is hidden only in the low-detail branch; in HD mode it keeps whatever active
		// state it already has.
		if( GameSettings.Instance.m_HDWater ){
			transform.FindChild("Water_Low").gameObject.SetActive( false );
			m_waterObj = transform.FindChild("Water_High").gameObject;
			// Height lookup still reads the low-detail water's mesh.
			m_waterMesh = transform.FindChild("Water_Low").GetComponent<WaterMesh>();
		}
		else{
			transform.FindChild("Water_High").gameObject.SetActive( false );
			transform.FindChild("Water_SM2").gameObject.SetActive( false );
			m_waterObj = transform.FindChild("Water_Low").gameObject;
			m_waterMesh = m_waterObj.GetComponent<WaterMesh>();
		}
	}

	//==================================================
	float GetWaterHeightAtPos( Vector3 inputPos )
	{
		float height = 0;
		// The offset subtracts only this object's position; its rotation and scale are not
		// applied.
		Vector3 localPos = inputPos - this.transform.position;
		// 62500 is 250 squared. A point at (300,0,0) relative to this object gives 90000, so its
		// height is 0.
		if( localPos.sqrMagnitude > 62500 ){
			return 0;
		}

		height = m_waterMesh.GetHeightAtPoint( localPos );
		return height;
	}

	//==================================================
	public static float GetWaterHeight( Vector3 inputPos )
	{
		return Instance.GetWaterHeightAtPos( inputPos );
	}
}

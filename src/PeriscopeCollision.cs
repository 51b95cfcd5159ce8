/*
 * Damages the periscope when another collider touches it near the surface and warns the player. A
 * broken-glass overlay is shown in periscope view whenever the periscope has any damage.
 */
using UnityEngine;

public class PeriscopeCollision : MonoBehaviour
{
	/// <summary>
	/// Static, so SetGlassCubeMap can reach it without an instance; each Awake replaces it with the
	/// scene's PeriscopeBrokenGlass.
	/// </summary>
	private static GameObject m_PeriscopeDamageObj;
	
	void OnTriggerEnter(Collider coll)
	{
		// Contacts are ignored for objects named TouchSphere, in god mode, and when the periscope
		// is below y −4.
		if(coll.gameObject.name == "TouchSphere")
			return;
		
		if(GameSettings.Instance.m_godMode)
			return;
		
		if(transform.position.y < -4.0f)
			return;
		
		SubDamage.Instance.DamageLocation(SubDamage.e_Location.periscope);
		
		Notifications.WarnPlayer("Periscope rammed!", "a ship has hit your periscope");
	}
	
	void Awake()
	{
		m_PeriscopeDamageObj = GameObject.Find("PeriscopeBrokenGlass");
	}
	
	void Start()
	{
		// Found in Awake and hidden here, so it must start active in the scene for GameObject.Find
		// to locate it.
		m_PeriscopeDamageObj.SetActive(false);
	}
	
	void Update()
	{
		// Visible only in periscope view with a damage level above zero; SetActive is called only
		// when this changes.
		bool active = (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Periscope &&
					SubDamage.Instance.GetDamageLevel(SubDamage.e_Location.periscope) > 0.0f);
		
		if(m_PeriscopeDamageObj.activeSelf != active)
			m_PeriscopeDamageObj.SetActive(active);
	}
	
	public static void SetGlassCubeMap(Cubemap cubemap)
	{
		m_PeriscopeDamageObj.GetComponent<Renderer>().material.SetTexture("_Cube", cubemap);
	}
};

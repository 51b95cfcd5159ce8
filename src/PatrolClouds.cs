/*
 * Drifts a cloud layer sideways and fades it with the map's time of day, reading GUIPatrol's
 * daylight and light values every frame.
 */
using UnityEngine;

public class PatrolClouds : MonoBehaviour
{
	public Vector2 m_opacity = new Vector2(0, 0.3f);
	public float m_xOffset = 0;
	public float m_shiftXOffset = 0;
	
	private Material m_mat;
	
	private Vector3 m_basePos;
	private Color m_baseColor;
	
	void Start()
	{
		m_basePos = transform.localPosition;
		// Renderer.material gives this object its own material instance, so changing its colour
		// leaves other clouds sharing the asset unchanged.
		m_mat = gameObject.GetComponent<Renderer>().material;
		m_baseColor = m_mat.color;
	}
	
	void Update()
	{
		// The offset sweeps from shift − xOffset to shift + xOffset as daylight goes from 0 to 1;
		// with xOffset 10, shift 2 and daylight 0.5, the offset is 2.
		float valX = Mathf.Lerp(-m_xOffset + m_shiftXOffset, m_xOffset + m_shiftXOffset, GUIPatrol.Instance.m_daylightValue);
		
		transform.localPosition = m_basePos + new Vector3(valX, 0, 0);
		
		// Alpha follows the current light between m_opacity.x and m_opacity.y, which is 0 to 0.3
		// by default.
		m_baseColor.a = Mathf.Lerp(m_opacity.x, m_opacity.y, GUIPatrol.Instance.m_currentLightValue);
		m_mat.color = m_baseColor;
	}
}

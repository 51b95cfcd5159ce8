/*
 * Tints the chart material by the submarine's depth and sets its second texture's tiling from the
 * chart camera's zoom. It works only while the chart camera is active.
 */
using UnityEngine;

public class ChartMaterial : MonoBehaviour {
	private Camera m_cam;
	public Material m_material;
	public Color m_minDepthColorSurfaced = Color.white;
	public Color m_minDepthColorSubmerged = new Color(0.75f, 0.75f, 0.8215f);
	public Color m_maxDepthColor = new Color(0.3515f, 0.3515f, 0.5f);
	public Color m_minDepthColor;
	float m_currentZoom;
	
	private void Start() {
		m_cam = CameraSelect.GetCameraOfType(CameraSelect.CameraType.Chart).GetComponent<Camera>();
		m_minDepthColor = m_minDepthColorSubmerged;
	}
	
	private void Update() {
		if(!m_material)
			return;
		if(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
			return;
		
		// tint by depth
		if(Perception.m_submerged)
			m_minDepthColor = m_minDepthColorSubmerged;
		else
			m_minDepthColor = m_minDepthColorSurfaced;
		// Depth runs 0 to -200, so y=-100 gives 0.5. Color.Lerp clamps, so positions above 0 use
		// the shallow colour and those below -200 use the deep colour.
		float alpha = SubMovement.Instance.positiony/(-200);
		Color blend = Color.Lerp(m_minDepthColor, m_maxDepthColor, alpha);
		m_material.color = blend;
		
		// no need to change scale unless zoom changes
		if(m_cam.orthographicSize == m_currentZoom)
			return;
		m_currentZoom = m_cam.orthographicSize;
		
		// Later checks override earlier ones, so the smallest matching threshold wins. A size of
		// 400 gives tiling 10, and a size above 1700 gives 2.
		int amount = 2;
		if(m_cam.orthographicSize <= 2500)
			amount = 2;
		if(m_cam.orthographicSize <= 1700)
			amount = 3;
		if(m_cam.orthographicSize <= 900)
			amount = 5;
		if(m_cam.orthographicSize <= 500)
			amount = 10;
		if(m_cam.orthographicSize <= 200)
			amount = 30;
		
		m_material.SetTextureScale("_Texture2", new Vector2(amount, amount));
	}
}

/*
 * Draws a flashing rectangular bracket on the chart from its child meshes, which act as four
 * corners. SetSize places the corners around the centre and scales them. While flashing, Update
 * pulses each corner's scale and transparency over the flash period.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChartBracket : MonoBehaviour {
	public bool m_flash = true;
	public float m_flashTime = 1;
	private float m_flashTimer = 0;
	private bool m_flashDirection = true;
	
	public Color m_color = Color.red;
	public float m_bracketSize, m_width, m_length;
	private List<Transform> m_bracketMeshes;
	
	private void Start() {
		// grab brackets
		m_bracketMeshes = new List<Transform>();
		// The first four children are taken to be the corners, in the order used by SetSize.
		foreach(Transform mesh in transform)
			m_bracketMeshes.Add(mesh);
		
		SetSize(m_bracketSize, m_width, m_length);
		SetColor(m_color);
	}
	
	void SetColor(Color clr) {
		foreach(Transform mesh in m_bracketMeshes)
			mesh.GetComponent<Renderer>().material.color = clr;
	}
	
	// scale and position mesh
	public void SetSize(float s, float w, float l) {
		// A negative size keeps the current corner scale and moves only the corners.
		if(s >= 0)
			SetBracketSize(s);
		 // Width and length are full extents, halved to corner offsets: w=10, l=20 puts corners at
		 // x ±5 and z ±10.
		 w /= 2;
		 l /= 2;
		// resize by moving corners
		m_bracketMeshes[0].localPosition = new Vector3(-w,0,l);
		m_bracketMeshes[1].localPosition = new Vector3(w,0,l);
		m_bracketMeshes[2].localPosition = new Vector3(w,0,-l);
		m_bracketMeshes[3].localPosition = new Vector3(-w,0,-l);
	}
	
	void SetSize(float w, float l) {
		SetSize(-1, w, l);
	}
	
	void SetBracketSize(float size) {
		foreach(Transform mesh in m_bracketMeshes)
			mesh.transform.localScale = new Vector3(size, size, size);
	}
	
	void Update() {
		// flash to draw attention
		if(m_flash) {
			m_flashTimer += Time.deltaTime;
			if(m_flashTimer >= m_flashTime) {
				// The direction flips every m_flashTime seconds, so the pulse ramps one way and
				// then the other.
				m_flashDirection = !m_flashDirection;
				m_flashTimer = 0;
			}
			
			float amount = m_flashTimer/m_flashTime;
			if(m_flashDirection)
				amount = 1 - amount;
			
			// Size ranges from 0.75 to 1.25 of the base size. With a base of 4 and an amount of
			// 0.5, the size stays at 4.
			float size = Mathf.Lerp(m_bracketSize*0.75f, m_bracketSize*1.25f, amount);
			SetBracketSize(size);
			// The alpha follows the same amount, so the bracket is most opaque when largest in the
			// falling phase and when smallest in the rising phase.
			m_color.a = amount;
			SetColor(m_color);
		}
	}
}

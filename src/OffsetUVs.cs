/*
 * Scrolls and rotates a mesh's UV coordinates every frame. Start copies the mesh's UVs once.
 * Update shifts that array by the offset speed times frame time, rotates each UV around a center
 * that moves with the scroll, and writes the array back.
 */
using UnityEngine;

public class OffsetUVs : MonoBehaviour {
	
	public Vector2 m_rotationCenter = new Vector2( 0.5f, 0.5f );
	public Vector2 m_offsetSpeed;
	public float m_rotateSpeed;
	public string m_texture = "_MainTex";
	
	Material m_mat;
	Mesh m_mesh;
	Vector2 m_rotCenter;
	
	Vector2[]	m_uvs;
	
	//=====================================================//
	void Start () {
		m_mat = gameObject.GetComponent<Renderer>().material;
		m_mesh = GetComponent<MeshFilter>().mesh;
		// The working center drifts, so the public field keeps its set value.
		m_rotCenter = m_rotationCenter;
		
		m_uvs = m_mesh.uv;
	}
	
	//=====================================================//
	void Update () {
		Vector2 posOffset = m_offsetSpeed * Time.deltaTime;
		
		// The centre moves with the UVs, by +posOffset.
		m_rotCenter += posOffset;

		float degreeRotation = 0;
		if( m_rotateSpeed != 0 ){
			// m_rotateSpeed is in degrees per second.
			degreeRotation = m_rotateSpeed * Time.deltaTime;
		}
		
		for( int i = 0; i < m_uvs.Length; ++i ){
			if( m_rotateSpeed != 0 ){
				m_uvs[i] = Rotate( m_uvs[i], degreeRotation, m_rotCenter );
			}

			m_uvs[i] += posOffset;
		}
		
		// Mesh.uv returns a copy, so the edited array has to be assigned back for the change to
		// show.
		m_mesh.uv = m_uvs;
	}

	//=====================================================//
	Vector2 Rotate( Vector2 input, float angle, Vector2 center )
	{
		// Rotating (1,0.5) by 90 degrees around (0.5,0.5): the offset (0.5,0) becomes (0,0.5), and
		// adding the center back gives (0.5,1).
		input -= center;

		float cosAngle = Mathf.Cos( angle * Mathf.Deg2Rad );
		float sinAngle = Mathf.Sin( angle * Mathf.Deg2Rad );

		//--counter-clockwise rotation
		Vector2 temp = new Vector2(
										( input.x * cosAngle - input.y * sinAngle ),
										( input.x * sinAngle + input.y * cosAngle )
								);
		temp += center;

		return temp;
	}
}

/*
 * Keeps an object resting on the water each frame. It either moves its whole transform to the
 * water height plus m_offset or, with m_deformVerts set, bends every mesh vertex onto the surface.
 */
using UnityEngine;

public class AttachToWaterSurface : MonoBehaviour {
	public bool m_deformVerts;
	public float m_offset;
	private Mesh m_mesh;
	private Vector3[] m_verts;
	
	void Start ()
	{
		if(m_deformVerts)
		{
			m_mesh = GetComponent<MeshFilter>().mesh;
			m_verts = m_mesh.vertices;
		}
	}
	
	void Update ()
	{
		if(m_deformVerts)
		{
			for (int k=0; k < m_verts.Length; ++k)
			{
				Vector3 vertPosWorld = transform.TransformPoint(m_verts[k]);
				vertPosWorld.y = OceanSelector.GetWaterHeight(vertPosWorld) + m_offset;
				// Only the world-space height changes, so each vertex keeps its x and z.
				m_verts[k] = transform.InverseTransformPoint(vertPosWorld);
			}

			m_mesh.vertices = m_verts;
			// Bounds are refreshed so culling sees the new vertex heights.
			m_mesh.RecalculateBounds();
		}
		else
		{
			Vector3 newPos = transform.position;
			newPos.y = OceanSelector.GetWaterHeight(transform.position) + m_offset;
			transform.position = newPos;
		}
	}
}

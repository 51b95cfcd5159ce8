using UnityEngine;

/// <summary>
/// Ring or sector mesh in the object's x-z plane: a band between m_innerRadius and m_outerRadius
/// that starts at the object's forward axis and sweeps clockwise (seen from above), or
/// anticlockwise when m_reverse is set. An inner radius of 0 gives a filled sector.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class DiscGenerator : MonoBehaviour
{
	public float m_innerRadius = 0.0f;
	public float m_outerRadius = 1.0f;
	public bool m_reverse;

	// segments of a full circle; a part circle uses its share of them
	public int m_segments = 64;

	// swept fraction of the full circle, 0..1
	public float m_arcLength = 1.0f;

	private Mesh m_mesh;

	void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
	}

	void Start()
	{
		UpdateMesh();
	}

	/// <summary>
	/// Sets the band from its inner and outer diameters.
	/// </summary>
	public void SetDiameter(float inner, float outer)
	{
		m_innerRadius = inner / 2f;
		m_outerRadius = outer / 2f;
		UpdateMesh();
	}

	/// <summary>
	/// Sweep in degrees; 180 is a half circle.
	/// </summary>
	public void SetArcDegrees(float degrees)
	{
		SetArcLength(degrees / 360f);
	}

	/// <summary>
	/// Sweep as a fraction of the full circle; 0 shows nothing.
	/// </summary>
	public void SetArcLength(float length)
	{
		m_arcLength = Mathf.Clamp01(length);
		UpdateMesh();
	}

	public void Clear()
	{
		if (m_mesh)
		{
			m_mesh.Clear();
		}
	}

	public void UpdateMesh()
	{
		if (m_mesh == null)
		{
			m_mesh = GetComponent<MeshFilter>().mesh;
		}
		m_mesh.Clear();

		if (m_arcLength <= 0f || m_outerRadius <= m_innerRadius)
		{
			return;
		}

		// Example: a quarter circle of a 64 segment disc gets 16 segments.
		int segments = Mathf.CeilToInt(m_segments * m_arcLength);
		if (segments < 1)
		{
			segments = 1;
		}

		float sweep = m_arcLength * Mathf.PI * 2f;
		if (m_reverse)
		{
			sweep = -sweep;
		}

		// One inner and one outer vertex per step along the arc.
		Vector3[] verts = new Vector3[(segments + 1) * 2];
		Vector2[] uv = new Vector2[(segments + 1) * 2];
		for (int i = 0; i <= segments; i++)
		{
			float angle = sweep * i / segments;
			Vector3 dir = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
			verts[i * 2] = dir * m_innerRadius;
			verts[i * 2 + 1] = dir * m_outerRadius;
			float u = (float)i / segments;
			uv[i * 2] = new Vector2(u, 0f);
			uv[i * 2 + 1] = new Vector2(u, 1f);
		}

		// Clockwise seen from above; a reversed sweep swaps the winding so it still faces up.
		int[] faces = new int[segments * 6];
		for (int i = 0; i < segments; i++)
		{
			int inner0 = i * 2;
			int outer0 = i * 2 + 1;
			int inner1 = i * 2 + 2;
			int outer1 = i * 2 + 3;
			faces[i * 6] = inner0;
			faces[i * 6 + 1] = m_reverse ? outer1 : outer0;
			faces[i * 6 + 2] = m_reverse ? outer0 : outer1;
			faces[i * 6 + 3] = inner0;
			faces[i * 6 + 4] = m_reverse ? inner1 : outer1;
			faces[i * 6 + 5] = m_reverse ? outer1 : inner1;
		}

		m_mesh.vertices = verts;
		m_mesh.uv = uv;
		m_mesh.triangles = faces;
		m_mesh.RecalculateBounds();
	}
}

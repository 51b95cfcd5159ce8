using UnityEngine;

/// <summary>
/// Low-detail ocean ("Water_Low"): a grid whose heights follow two crossing sine swells moving
/// with game time. GetHeightAtPoint gives the same surface height to the objects riding on it.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class WaterMesh : MonoBehaviour
{
	// half the width of the grid, in the units GetHeightAtPoint takes
	public float m_halfSize = 250.0f;
	// grid cells along each side
	public int m_resolution = 32;

	// main swell
	public float m_waveHeight = 0.6f;
	public float m_waveLength = 80.0f;
	public float m_waveSpeed = 6.0f;
	public Vector2 m_waveDirection = new Vector2(1.0f, 0.3f);

	// smaller cross swell
	public float m_crossWaveHeight = 0.25f;
	public float m_crossWaveLength = 31.0f;
	public float m_crossWaveSpeed = 4.0f;
	public Vector2 m_crossWaveDirection = new Vector2(-0.4f, 1.0f);

	private Mesh m_mesh;
	private Vector3[] m_verts;

	void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
	}

	void Start()
	{
		BuildGrid();
	}

	/// <summary>
	/// Height of the surface at a point given relative to the ocean's centre (only x and z count).
	/// </summary>
	public float GetHeightAtPoint(Vector3 point)
	{
		float time = Time.time;
		return Swell(point, m_waveDirection, m_waveHeight, m_waveLength, m_waveSpeed, time)
			+ Swell(point, m_crossWaveDirection, m_crossWaveHeight, m_crossWaveLength, m_crossWaveSpeed, time);
	}

	// One travelling sine wave: with a length of 80 and a speed of 6 a crest passes every 13.3 s.
	private float Swell(Vector3 point, Vector2 direction, float height, float length, float speed, float time)
	{
		if (length <= 0f)
		{
			return 0f;
		}

		float dirLength = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
		if (dirLength <= 0f)
		{
			return 0f;
		}
		float distance = (point.x * direction.x + point.z * direction.y) / dirLength;
		float phase = (distance - speed * time) * (2f * Mathf.PI / length);
		return height * Mathf.Sin(phase);
	}

	private void BuildGrid()
	{
		if (m_mesh == null || m_resolution < 1)
		{
			return;
		}

		int side = m_resolution + 1;
		m_verts = new Vector3[side * side];
		Vector2[] uv = new Vector2[side * side];
		for (int z = 0; z < side; z++)
		{
			for (int x = 0; x < side; x++)
			{
				float u = (float)x / m_resolution;
				float v = (float)z / m_resolution;
				m_verts[z * side + x] = new Vector3(Mathf.Lerp(-m_halfSize, m_halfSize, u), 0f, Mathf.Lerp(-m_halfSize, m_halfSize, v));
				uv[z * side + x] = new Vector2(u, v);
			}
		}

		// Two triangles per cell, clockwise seen from above.
		int[] faces = new int[m_resolution * m_resolution * 6];
		int f = 0;
		for (int z = 0; z < m_resolution; z++)
		{
			for (int x = 0; x < m_resolution; x++)
			{
				int i = z * side + x;
				faces[f++] = i;
				faces[f++] = i + side;
				faces[f++] = i + side + 1;
				faces[f++] = i;
				faces[f++] = i + side + 1;
				faces[f++] = i + 1;
			}
		}

		m_mesh.Clear();
		m_mesh.vertices = m_verts;
		m_mesh.uv = uv;
		m_mesh.triangles = faces;
		m_mesh.RecalculateBounds();
	}

	void Update()
	{
		if (m_verts == null)
		{
			return;
		}

		for (int i = 0; i < m_verts.Length; i++)
		{
			m_verts[i].y = GetHeightAtPoint(m_verts[i]);
		}
		m_mesh.vertices = m_verts;
	}
}

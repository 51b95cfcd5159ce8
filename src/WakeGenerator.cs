using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trail of foam left on the water behind a torpedo or the sub: a strip through the points the
/// object passed, widening and fading out over m_lifetime seconds.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class WakeGenerator : MonoBehaviour
{
	public float m_lifetime = 10.0f;
	public float m_startWidth = 2.0f;
	public float m_endWidth = 8.0f;
	public float m_segmentSpacing = 5.0f;
	// height of the strip; the wake lies on the surface whatever the depth of its object
	public float m_surfaceHeight = 0.1f;
	public Color startColor = Color.white;

	private Mesh m_mesh;

	/// <summary>
	/// Index 0 holds the newest segment and the last entry the oldest.
	/// </summary>
	private List<WakeSegment> Segments = new List<WakeSegment>();

	private float m_time;

	void OnSpawned()
	{
		m_time = 0f;
		Segments.Clear();
	}

	void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
	}

	public void Clear()
	{
		if (m_mesh)
		{
			m_mesh.Clear();
		}
		Segments.Clear();
	}

	void LateUpdate()
	{
		m_time += Time.deltaTime;

		// Segments age out oldest first.
		while (Segments.Count > 0 && m_time > Segments[Segments.Count - 1].time + m_lifetime)
		{
			Segments.RemoveAt(Segments.Count - 1);
		}

		Vector3 position = transform.position;
		position.y = m_surfaceHeight;

		Vector3 forward = transform.forward;
		forward.y = 0;

		if (Segments.Count == 0 || (Segments[0].point - position).sqrMagnitude > m_segmentSpacing * m_segmentSpacing)
		{
			WakeSegment section = new WakeSegment();
			section.point = position;
			// Left of the direction of travel, level with the water.
			section.leftDir = Vector3.Cross(forward, Vector3.up).normalized;
			section.time = m_time;
			Segments.Insert(0, section);
		}

		m_mesh.Clear();

		// A strip needs at least two segments.
		if (Segments.Count < 2)
		{
			return;
		}

		Vector3[] verts = new Vector3[Segments.Count * 2];
		Color32[] colours = new Color32[Segments.Count * 2];
		Vector2[] uv = new Vector2[Segments.Count * 2];

		Matrix4x4 localSpaceTransform = transform.worldToLocalMatrix;

		for (int i = 0; i < Segments.Count; i++)
		{
			WakeSegment sec = Segments[i];
			float age = (m_time - sec.time) / m_lifetime;
			if (age > 1f)
			{
				age = 1f;
			}

			// Example: half way through its life a 2 to 8 wide wake is 5 wide.
			float width = Mathf.Lerp(m_startWidth, m_endWidth, age);

			verts[i * 2] = localSpaceTransform.MultiplyPoint(sec.point + sec.leftDir * (width / 2f));
			verts[i * 2 + 1] = localSpaceTransform.MultiplyPoint(sec.point - sec.leftDir * (width / 2f));

			float v = sec.time / 8f;
			uv[i * 2] = new Vector2(v, 1f);
			uv[i * 2 + 1] = new Vector2(v, 0f);

			// Fades out linearly over its life; the newest segment is hidden so the wake does not
			// start with a hard edge.
			float alpha = 1f - age;
			if (i == 0)
			{
				alpha = 0f;
			}
			colours[i * 2] = startColor * alpha;
			colours[i * 2 + 1] = startColor * alpha;
		}

		int[] faces = new int[(Segments.Count - 1) * 6];
		for (int i = 0; i < Segments.Count - 1; i++)
		{
			int left0 = i * 2;
			int right0 = i * 2 + 1;
			int left1 = i * 2 + 2;
			int right1 = i * 2 + 3;
			faces[i * 6] = left0;
			faces[i * 6 + 1] = right0;
			faces[i * 6 + 2] = right1;
			faces[i * 6 + 3] = left0;
			faces[i * 6 + 4] = right1;
			faces[i * 6 + 5] = left1;
		}

		m_mesh.vertices = verts;
		m_mesh.colors32 = colours;
		m_mesh.uv = uv;
		m_mesh.triangles = faces;
		m_mesh.RecalculateBounds();
	}

	public class WakeSegment
	{
		public Vector3 point;
		public Vector3 leftDir;
		public float time;
	}
}

using UnityEngine;

/// <summary>
/// Flat strip mesh from one point to another, lying level (in x and z) for the chart. Over the last
/// m_taperLength of its length it narrows by m_taperAmount, which makes an arrow-like end.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class LineGenerator : MonoBehaviour
{
	// fraction of the width lost at the end: 0.75 leaves a quarter of the width
	public float m_taperAmount = 0.0f;
	// fraction of the length over which the strip narrows
	public float m_taperLength = 0.0f;

	private Mesh m_mesh;

	void Awake()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
	}

	public void BuildLine(Vector3 from, Vector3 to, float width)
	{
		if (m_mesh == null)
		{
			m_mesh = GetComponent<MeshFilter>().mesh;
		}
		m_mesh.Clear();

		Vector3 dir = to - from;
		dir.y = 0;
		if (dir.sqrMagnitude < 0.0001f)
		{
			return;
		}
		dir.Normalize();

		// Points to the right of the direction of travel, seen from above.
		Vector3 side = Vector3.Cross(Vector3.up, dir) * (width / 2f);

		float taperLength = Mathf.Clamp01(m_taperLength);
		float endScale = 1f - Mathf.Clamp01(m_taperAmount);
		bool tapered = taperLength > 0 && endScale < 1f;

		// Pairs of left and right points along the line: start, taper start (if any), end.
		int pairs = tapered ? 3 : 2;
		Vector3[] verts = new Vector3[pairs * 2];
		Vector2[] uv = new Vector2[pairs * 2];
		float[] along = tapered ? new float[] { 0f, 1f - taperLength, 1f } : new float[] { 0f, 1f };
		float[] scale = tapered ? new float[] { 1f, 1f, endScale } : new float[] { 1f, 1f };

		Matrix4x4 localSpaceTransform = transform.worldToLocalMatrix;

		for (int i = 0; i < pairs; i++)
		{
			Vector3 centre = Vector3.Lerp(from, to, along[i]);
			verts[i * 2] = localSpaceTransform.MultiplyPoint(centre - side * scale[i]);
			verts[i * 2 + 1] = localSpaceTransform.MultiplyPoint(centre + side * scale[i]);
			uv[i * 2] = new Vector2(along[i], 0f);
			uv[i * 2 + 1] = new Vector2(along[i], 1f);
		}

		// Two triangles per pair of pairs, wound clockwise seen from above.
		int[] faces = new int[(pairs - 1) * 6];
		for (int i = 0; i < pairs - 1; i++)
		{
			int left0 = i * 2;
			int right0 = i * 2 + 1;
			int left1 = i * 2 + 2;
			int right1 = i * 2 + 3;
			faces[i * 6] = left0;
			faces[i * 6 + 1] = left1;
			faces[i * 6 + 2] = right1;
			faces[i * 6 + 3] = left0;
			faces[i * 6 + 4] = right1;
			faces[i * 6 + 5] = right0;
		}

		m_mesh.vertices = verts;
		m_mesh.uv = uv;
		m_mesh.triangles = faces;
		m_mesh.RecalculateBounds();
	}
}

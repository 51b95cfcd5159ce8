/*
 * Builds a wake mesh that trails behind a moving object and fades as it ages. Each LateUpdate
 * records a segment whenever the object has moved more than the segment spacing from the newest
 * one, and drops segments older than the lifetime. It then rebuilds the whole mesh from the list,
 * which is kept newest first. Each segment gives four vertices forming two bands, one on each side
 * of the path, that widen with age, drift outward and fade in then out. Start reads settings from
 * GameSettings and can preroll a trail behind the start position.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class WaveGenerator : MonoBehaviour
{
    public float m_maxWidth = 100.0f;
    public float m_lifetime = 20.0f;
    private float m_SegmentSpacing = 10.0f;
    private float m_waveSpeed = 2.0f;
	public Color startColor = Color.white;
	private float m_opacityPeak = 0.25f;
	public float m_waveStartOffset;

	public bool m_preRoll;

	private Mesh m_mesh;

	private List<TrailSegment> Segments = new List<TrailSegment>();

	private int m_index;

	private Vector3 m_position;

	private Matrix4x4 m_localSpaceTransform;

	private Vector3 m_rotation;

	private float m_time;

	void OnSpawned()
	{
		// Resetting m_time restarts the clock that segment times and ages are measured against.
		m_time = 0f;
	}

    void Awake()
    {
        m_mesh = GetComponent<MeshFilter>().mesh;
    }

    void OnDestroy()
    {
        // The mesh copy made by reading .mesh is this object's own.
        Destroy(m_mesh);
    }

    void Start()
    {
	    m_lifetime = GameSettings.Instance.m_waveLifetime;
        m_SegmentSpacing = GameSettings.Instance.m_waveSegmentSpacing;
		m_position = transform.position;

		if (m_preRoll)
		{
			float timeBetweenSections = 10; //prerolling at ten updates per second

			// With lifetime 20 and spacing 10 this gives 20*10/10 = 20 segments, placed 10 to 200
			// units behind the start position.
			int totalNumber = (int)(m_lifetime * timeBetweenSections / m_SegmentSpacing);
			// Counting down while inserting at the front leaves the nearest segment (i = 1) at
			// index 0, matching the newest-first order LateUpdate expects.
			for(int i = totalNumber; i > 0; i--)
			{
				TrailSegment section = new TrailSegment();
				Vector3 startPoint = m_position - transform.forward * m_SegmentSpacing * i;
				section.point = startPoint;
				section.leftDir = transform.TransformDirection(Vector3.left);
				// Times are backdated, so the farthest segment is a full lifetime old. Its xOffset
				// is advanced as if it had drifted outward for that long.
				section.time = m_time - (m_lifetime / totalNumber * i);
				section.xOffset = m_waveStartOffset + (m_waveSpeed * Mathf.Abs(section.time));
				section.index = m_index;
				Segments.Insert(0, section);

				m_index++;
			}

			m_index++;
		}
    }

    public void Clear()
    {
        if(m_mesh)
        {
            m_mesh.Clear();
        }
        Segments.Clear();
    }

    void LateUpdate()
    {
		m_time += Time.deltaTime;
		m_position = transform.position;

		// Keeping only the yaw keeps leftDir horizontal.
		m_rotation = transform.rotation.eulerAngles;
		m_rotation.z = 0;
		m_rotation.x = 0;
		transform.eulerAngles = m_rotation;

		// The last entry is the oldest, so removing from the end stops at the first segment still
		// within its lifetime.
		while (Segments.Count > 0 && m_time > Segments[Segments.Count - 1].time + m_lifetime)
		{
			Segments.RemoveAt(Segments.Count - 1);
		}

        float sqrDist = 0;
        if (Segments.Count > 0)
        {
            sqrDist = (Segments[0].point - m_position).sqrMagnitude;
        }

        bool playerInWater = (gameObject.transform.position.y > -4.0f) && (gameObject.transform.position.y < 5.0f);

        // A new segment is added only while y is between -4 and 5. Comparing squared distances
        // avoids a square root; spacing 10 means more than 100.
        if (playerInWater && (Segments.Count == 0 || sqrDist > m_SegmentSpacing * m_SegmentSpacing))
		{
			TrailSegment section = new TrailSegment();
			section.point = m_position;
			section.leftDir = transform.TransformDirection(Vector3.left);
			section.xOffset = m_waveStartOffset;
			section.time = m_time;
			section.index = m_index;
			Segments.Insert(0, section);

			m_index++;
		}

        // A parentless trail with at most one segment is destroyed instead of drawn.
        if (Segments.Count <= 1 && gameObject.transform.parent == null) //won't destroy a child, just the wave trail master object
        {
            Destroy(gameObject);
            return;
        }

		m_mesh.Clear();

		if (Segments.Count < 2)
		{
			return;
		}

		int verticesPerSegment = 4;

        // build new mesh
        Vector3[] verts = new Vector3[Segments.Count * verticesPerSegment];
        Color32[] colours = new Color32[Segments.Count * verticesPerSegment];
		Vector2[] uv = new Vector2[Segments.Count * verticesPerSegment];
        
		// Segment points are stored in world space but mesh vertices are in object space, so every
		// vertex is converted with this matrix.
		m_localSpaceTransform = transform.worldToLocalMatrix;

		for(int i = 0; i < Segments.Count; i++)
		{
			TrailSegment sec = Segments[i];
			// TrailSegment is a class, so this change persists and bands drift outward at
			// m_waveSpeed per second; at speed 2, after 3 s the offset has grown by 6.
			sec.xOffset += m_waveSpeed * Time.deltaTime;
			// Age runs from 0 at creation to 1 at expiry; 5 s into a 20 s lifetime gives 0.25, so
			// width is 25 when m_maxWidth is 100.
			float age = (m_time - sec.time) / m_lifetime;
            int start = i * verticesPerSegment;
			int index0 = start;
			int index1 = start + 1;
			int index2 = start + 2;
			int index3 = start + 3;

			float width = m_maxWidth * age;
			if (width < 0.1f)
			{
				width = 0.1f;
			}

			// Each band is centred xOffset from the path with the given width; xOffset 3 and width
			// 2 span 2 to 4 units on each side. Indices 1 and 2 are the inner edges.
			verts[index0] = sec.point + sec.leftDir * (sec.xOffset + width / 2f);
			verts[index1] = sec.point + sec.leftDir * (sec.xOffset - width / 2f);
			verts[index2] = sec.point - sec.leftDir * (sec.xOffset - width / 2f);
			verts[index3] = sec.point - sec.leftDir * (sec.xOffset + width / 2f);

			// Outside the chart camera, vertices take the height returned by
			// OceanSelector.GetWaterHeight at their position.
			if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
			{
				verts[index0].y = OceanSelector.GetWaterHeight(verts[index0]);
				verts[index1].y = OceanSelector.GetWaterHeight(verts[index1]);
				verts[index2].y = OceanSelector.GetWaterHeight(verts[index2]);
				verts[index3].y = OceanSelector.GetWaterHeight(verts[index3]);
			}

			//have to transform points to local space
			verts[index0] = m_localSpaceTransform.MultiplyPoint(verts[index0]);
			verts[index1] = m_localSpaceTransform.MultiplyPoint(verts[index1]);
			verts[index2] = m_localSpaceTransform.MultiplyPoint(verts[index2]);
			verts[index3] = m_localSpaceTransform.MultiplyPoint(verts[index3]);

			//y mirrored so the "top" pixel of the texture uses the "far" (left in this case) edge of the wave paint
			float v = sec.time / 8f; //scroll wave
			uv[index0] = new Vector2(v, 1f); //full paint wave on the outside edge
			uv[index1] = new Vector2(v, 0f); //no wave paint in the middle
			uv[index2] = new Vector2(v, 0f);
			uv[index3] = new Vector2(v, 1f); //full paint wave on the outside edge

			//colour
			float alpha = 0;
			// With peak 0.25, alpha rises linearly to 1 at age 0.25, then falls to 0 at age 1. Age
			// 0.125 and age 0.625 both give 0.5.
			if (age < m_opacityPeak)
			{
				alpha = age * (1f / m_opacityPeak);
			}
			else
			{
				alpha = 1f - (age - m_opacityPeak) * (1f / (1f - m_opacityPeak));
			}

			//Mask Out First Segment
			if (i == 0)
			{
				alpha = 0f;
			}
			else
			{
				//Edge Fade (for smoothing turns)
				if (i <= 2)
				{
					// Segment 1 gets half alpha and segment 2 full alpha.
					alpha = alpha * (i / 2f);
                }

				float discontinuityFadeTime = 3f;
				// A gap of more than 3 seconds to the newer or older neighbour hides this segment,
				// so a break in the trail is not bridged by visible faces.
				if ((sec.time - Segments[i - 1].time) < -discontinuityFadeTime)
				{
					alpha = 0f;
				}

				if (i < Segments.Count - 1 && sec.time - Segments[i + 1].time > discontinuityFadeTime)
				{
					alpha = 0f;
				}
			}

			for (int j = 0; j < verticesPerSegment; j++)
			{
				colours[i*verticesPerSegment+j] = startColor * alpha;
			}
		}

        // Each consecutive pair of segments gives four triangles. Two form a quad joining vertices
        // 0,1 to the next segment's 0,1, and two join 2,3 to the next segment's 2,3. This leaves
        // the middle between 1 and 2 open.
        int[] faces = new int[(Segments.Count - 1) * verticesPerSegment * 3];
        for (int i = 0; i < faces.Length / 12; i++)
        {
			faces[i * (verticesPerSegment*3)] = i * verticesPerSegment;
			faces[i * (verticesPerSegment*3) + 1] = i * verticesPerSegment + 1;
			faces[i * (verticesPerSegment*3) + 2] = i * verticesPerSegment + 4;
			faces[i * (verticesPerSegment*3) + 3] = i * verticesPerSegment + 4;
			faces[i * (verticesPerSegment*3) + 4] = i * verticesPerSegment + 1;
			faces[i * (verticesPerSegment*3) + 5] = i * verticesPerSegment + 5;
			faces[i * (verticesPerSegment*3) + 6] = i * verticesPerSegment + 2;
			faces[i * (verticesPerSegment*3) + 7] = i * verticesPerSegment + 3;
			faces[i * (verticesPerSegment*3) + 8] = i * verticesPerSegment + 6;
			faces[i * (verticesPerSegment*3) + 9] = i * verticesPerSegment + 6;
			faces[i * (verticesPerSegment*3) + 10] = i * verticesPerSegment + 3;
			faces[i * (verticesPerSegment*3) + 11] = i * verticesPerSegment + 7;
        }

        m_mesh.vertices = verts;
        m_mesh.colors32 = colours;
		m_mesh.uv = uv;
        m_mesh.triangles = faces;
    }

	/// <summary>
	/// A sample of the path: point is its world position and leftDir is the world left direction at
	/// creation. Time is m_time at creation, and xOffset is the band-centre distance from point.
	/// </summary>
	public class TrailSegment
	{
		public Vector3 point;
		public Vector3 leftDir;
		public float time;
		public float xOffset;
		public int index;
	}
}

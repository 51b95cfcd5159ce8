/*
 * Picks a random thermocline depth band at load time. Each frame, it stretches and moves an
 * indicator object to show how far the submarine has gone into the band.
 */
using UnityEngine;

public class Thermocline : MonoBehaviour
{
	public static float m_startDepth;
	public static float m_thickness;
	public static float m_endDepth;

	float m_maxScale;
	Vector2 m_bounds;

	private static Thermocline instance;
	public static Thermocline Instance
	{
		get
		{
			if( instance == null )
			{
				GameObject indicatorObject = GameObject.Find( "ThermoclineIndicator" );
				if( indicatorObject )
				{
					instance = indicatorObject.GetComponent<Thermocline>();
				}
			}
			
			return instance;
		}
	}
	
	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Awake()
	{
		// Integer ranges, so the start is 100 to 169 and the thickness 10 to 39.
		m_startDepth = Random.Range( 100, 170 );
		m_thickness = Random.Range( 10, 40 );
		m_endDepth = m_startDepth + m_thickness;

		GameObject boundsObject = GameObject.Find( "ThermoclineBounds" );
		Bounds b = boundsObject.GetComponent<BoxCollider>().bounds;
		m_bounds = new Vector2( b.min.y, b.max.y );
		// Trims the top 10% of the bounds box from the indicator's travel.
		m_bounds.y -= (m_bounds.y - m_bounds.x) * 0.1f;
	}

	void Update()
	{
		float pos = Mathf.Abs( SubMovement.Instance.positiony );

		float minScale = 0.1f;
		float minYPos = m_bounds.x;

		float fadeDist = 10.0f;

		// Scale ramps up over the first 10 units below the start and shrinks over the last 10
		// above the end. With an end of 150, a depth of 145 gives a down factor of 0.5, so the
		// scale is 0.55 and the indicator sits halfway.
		float upFactor = Mathf.Clamp( pos - m_startDepth, 0.0f, fadeDist ) / fadeDist;
		float downFactor = Mathf.Clamp( pos - (m_endDepth - fadeDist), 0.0f, fadeDist ) / fadeDist;

		if( downFactor > 0.0f )
		{
			minScale = 1.0f - downFactor * 0.9f;
			minYPos = Mathf.Lerp( m_bounds.x, m_bounds.y, downFactor );
		}
		else
		{
			minScale = upFactor;
		}

		minScale = Mathf.Clamp( minScale, 0.1f, 1.0f );

		transform.localScale = new Vector3( 1.0f, minScale, 1.0f );
		transform.localPosition = new Vector3( transform.localPosition.x, minYPos, transform.localPosition.z );
	}
}

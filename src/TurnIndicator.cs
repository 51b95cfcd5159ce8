/*
 * Shows the touch-steering bearing as an arc on a disc, with the sign picking the arc's direction;
 * the disc is cleared whenever touch control is off.
 */
using UnityEngine;

public class TurnIndicator : MonoBehaviour 
{
	private DiscGenerator m_disc;
	
	private void Start()
	{
		m_disc = GetComponent<DiscGenerator>();
	}
	
	private void Update()
	{
		if (!SubMovement.m_touchControl)
		{
			m_disc.Clear();
			return;
		}
		
		float bearing = SubMovement.GetTouchBearing();
		
		if (bearing < 0)
		{
			m_disc.m_reverse = true;
		}
		else
		{
			m_disc.m_reverse = false;
		}
		
		bearing = Mathf.Abs(bearing);
		
		m_disc.SetArcDegrees(bearing);
	}	
}

/*
 * Counts up from zero to a duration and shows the remaining fraction on the child Disc's arc.
 * StartTimer restarts the count, and Clear empties the arc.
 */
using UnityEngine;

// Timer that rotates
public class RotaryTimer : MonoBehaviour {
    public float m_currentValue;
    public float m_duration;

    private DiscGenerator m_disc;

	// Use this for initialization
	void Start () {
        m_disc = transform.FindChild("Disc").GetComponent<DiscGenerator>();
        Clear();
	}
	
	// Update is called once per frame
	void Update () {
        if ( m_currentValue < m_duration ) {
            m_currentValue += Time.deltaTime;
            // For example, 1.5 seconds into a 6-second timer sets the arc to 0.75.
            SetState( 1f - m_currentValue / m_duration );
        }
	}

    public void StartTimer( float duration ) {
        m_duration = duration;
        m_currentValue = 0f;
    }

    public void SetState( float val ) {
        m_disc.SetArcLength( val );
    }

    public void Clear() {
        SetState( 0f );
    }
}

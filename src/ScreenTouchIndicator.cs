using UnityEngine;

// Spawns a marker ( on top of all other objects ) where the user has touched the screen.
public class ScreenTouchIndicator : MonoBehaviour {
    /// <summary>
    /// Seconds for one expanding pulse of the ring while the touch is held.
    /// </summary>
    private float m_ringTime = 0.5f;
    private float m_lastFrameTime;
    private float m_currentRingTime;
    private Transform m_indicator;
    private GameObject m_ring;

    /// <summary>
    /// Seconds for the ring to fade out after release.
    /// </summary>
    private float m_fadeTime = 0.8f;
    private float m_fingerRotateTime = 0.15f;
    /// <summary>
    /// Ring scale runs from 10 to 50 across each pulse.
    /// </summary>
    private Vector2 m_pingScaleRange = new Vector2( 10f, 50f );
    private Vector2 m_fadeScaleRange = new Vector2( 10f, 100f );
    
    private Vector2 m_fingerRotRange = new Vector2( -20f, 25f );
    private Transform m_fingerRotate;
    private GameObject m_finger;

    public Color m_ringColor;
    private float m_currentFingerRotateTime;

    private Vector3 posMult;

    // Different animation states
    private enum e_state : int {
        off,
        on,
        fading,
    };

    private e_state m_state;

	void Start () {
        // Keep the indicator loaded between scenes.
        DontDestroyOnLoad( this );
        
        // Get the indicator parent object
        m_indicator = transform.FindChild( "Indicator" );
        m_ring = m_indicator.FindChild( "Ring" ).gameObject;
        m_ringColor = m_ring.GetComponent<Renderer>().material.GetColor( "_TintColor" );
        m_fingerRotate = m_indicator.FindChild( "FingerRotate" );
        m_finger = m_fingerRotate.FindChild( "Finger" ).gameObject;

        // tk2dCamera is on this object, get it and use its resolution to scale the marker to the screen
        var touchCam = transform.FindChild( "TouchCamera" ).GetComponent<tk2dCamera>();
        Debug.Log( touchCam.TargetResolution + " / " + Screen.width );
        // Converts screen pixels to the tk2d camera's target resolution; a 1024 target on a 2048
        // pixel screen gives a factor of 0.5.
        posMult = new Vector3( touchCam.TargetResolution.x / Screen.width, touchCam.TargetResolution.y / Screen.height, 1 );
	}

    // Scale the mouse/touch to the target resolution
    private void SetTouchPosition() {
        var pos = Input.mousePosition;
        pos.x *= posMult.x;
        pos.y *= posMult.y;
        pos.z = -40f; // The marker should show up before other camera objects. Having it closer with no tk2dCamera flag's allows it to show up on top even if another touch indicator is far away.
        m_indicator.position = pos;
    }

    // Set the finger rotation
    private void SetFingerRotation() {
        // Clamp the rotation with some upper bounds.
        m_currentFingerRotateTime = Mathf.Clamp( m_currentFingerRotateTime, 0, m_fingerRotateTime );
        float t = m_currentFingerRotateTime / m_fingerRotateTime;

        // Set finger alpha, since it turns on with the mouse button
        Color col = Color.white;
        // The finger becomes fully opaque halfway through its rotation.
        col.a = Mathf.Clamp01( t * 2 );
        m_finger.GetComponent<Renderer>().material.SetColor( "_Color", col );

        // Set local rotation
        var fingerRot = Mathf.Lerp( m_fingerRotRange.x, m_fingerRotRange.y, t );
        m_fingerRotate.localEulerAngles = new Vector3( fingerRot, 0, 0 );
    }

    // Set the ring position/alpha
    private void SetRing( float ringValue, Vector2 scaleRange ) {
        var scale = Mathf.Lerp( scaleRange.x, scaleRange.y, ringValue );
        m_ring.transform.localScale = new Vector3( scale, scale, scale );

        // The ring fades as it grows: fully clear at the end of each pulse.
        m_ringColor.a = 1f - ringValue;
        m_ring.GetComponent<Renderer>().material.SetColor( "_TintColor", m_ringColor );
    }

    // Using late update in case the unity gestures are left roaming around from previous frames.
	void LateUpdate () {
        // Real time is used so the marker still animates when the game's time scale is zero.
        var delta = Time.realtimeSinceStartup - m_lastFrameTime;
        m_lastFrameTime = Time.realtimeSinceStartup;

        if ( Input.GetMouseButton( 0 ) ) {
            SetTouchPosition();
            m_state = e_state.on;
        }

        if ( Input.GetMouseButtonUp( 0 ) ) {
            SetTouchPosition();
            // On release the ring restarts and the finger starts fully rotated to play its reverse
            // motion.
            m_currentRingTime = 0;
            m_currentFingerRotateTime = m_fingerRotateTime;

            m_fadeScaleRange.x = m_ring.transform.localScale.x;
            m_state = e_state.fading;
        }

        bool showTouch = false;

        if ( m_state == e_state.off ) {
            // no touch input?
            showTouch = false;
        } else if ( m_state == e_state.on ) {
            showTouch = true;

            // Set the ring values
            m_currentRingTime += delta;
            // The pulse wraps back to zero so the ring keeps pinging while held.
            if ( m_currentRingTime > m_ringTime ) {
                m_currentRingTime = 0f;
            }
            var ringValue = m_currentRingTime / m_ringTime;
            SetRing( ringValue, m_pingScaleRange );


            // Set the finger rotation
            m_currentFingerRotateTime += delta;

            SetFingerRotation();

        } else if ( m_state == e_state.fading ) {
            showTouch = true;

            // Set the ring values
            m_currentRingTime += delta;
            var ringValue = m_currentRingTime / m_fadeTime;

            // This is ok because we set when mouse is pressed back to current position
            if ( ringValue > 1f ) {
                m_state = e_state.off;
            }

            SetRing( ringValue, m_fadeScaleRange );


            // Set the finger rotation
            m_currentFingerRotateTime -= delta;

            SetFingerRotation();
        }

        // Turn the indicator object on the screen
        m_indicator.gameObject.SetActive( showTouch );
	}
}

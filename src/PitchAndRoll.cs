using UnityEngine;

// Simulate a floating object by animating the position of an object from parameters
public class PitchAndRoll : MonoBehaviour {

    /// <summary>
    /// Bone that receives the pitch, roll and yaw; Start falls back to this object's own transform
    /// when none is set.
    /// </summary>
    public Transform m_rollBone;

    public float m_pitchSpeed;
    public float m_pitchAmount;

    public float m_rollSpeed;
    public float m_rollAmount;

    public float m_yawSpeed;
    public float m_yawAmount;

    public float m_translateWithWaterMesh;

    private float m_rollCycle;
    private float m_pitchCycle;
    private float m_yawCycle;

    private float m_oldRollAngle;
    private float m_oldPitchAngle;
    private float m_oldYawAngle;

    private Vector3 m_startPos;

    private WaterMesh m_waterMesh;

    /// <summary>
    /// The cycles and previous angles start at zero so the first frame's undo rotations change
    /// nothing.
    /// </summary>
    void Start () {

        m_rollCycle = 0f;
        m_oldRollAngle = 0f;

        m_pitchCycle = 0f;
        m_oldPitchAngle = 0f;

        m_yawCycle = 0f;        
        m_oldYawAngle = 0f;

        GameObject lo = GameObject.Find( "Water_Low" );
        if ( lo ) {
            m_waterMesh = lo.GetComponent<WaterMesh>();
        }

        if ( !m_rollBone ) {
            m_rollBone = transform;
        }

        // The rest position is captured once, so the water offset is applied to this point each
        // frame and never accumulates.
        m_startPos = m_rollBone.localPosition;
    }
	
	void Update () {
        if ( !m_rollBone ) {
            return;
        }
        // calculate a sine value representing our about-to-be-rotated angle for the pitch (up and down)
        m_pitchCycle += m_pitchSpeed * Time.deltaTime;
        // Wrapping by one full turn keeps the phase small over long sessions without changing the
        // sine value.
        if ( m_pitchCycle >= Mathf.PI * 2f ) {
            m_pitchCycle -= Mathf.PI * 2f;
        }
        float sineAngle = m_pitchAmount * Mathf.Sin( m_pitchCycle );
        
        // rotate the bone in reverse, to undo the old angle then apply a new angle
        m_rollBone.Rotate( -m_oldPitchAngle, 0f, 0f );
        m_rollBone.Rotate( sineAngle, 0f, 0f );

        // remember the current angle for next frame
        m_oldPitchAngle = sineAngle;

        // calculate a sine value representing our about-to-be-rotated angle for the roll (side by side)
        m_rollCycle += m_rollSpeed * Time.deltaTime;
        if ( m_rollCycle >= Mathf.PI * 2f ) {
            m_rollCycle -= Mathf.PI * 2f;
        }
        sineAngle = m_rollAmount * Mathf.Sin( m_rollCycle );

        // rotate the bone in reverse, to undo the old angle then apply a new angle
        m_rollBone.Rotate( 0f, 0f, -m_oldRollAngle );
        m_rollBone.Rotate( 0f, 0f, sineAngle );

        // remember the current angle for next frame
        m_oldRollAngle = sineAngle;

        // calculate a sine value representing our about-to-be-rotated angle for the yaw (turning left and right)
        m_yawCycle += m_yawSpeed * Time.deltaTime;
        if ( m_yawCycle >= Mathf.PI * 2f ) {
            m_yawCycle -= Mathf.PI * 2f;
        }
        sineAngle = m_yawAmount * Mathf.Sin( m_yawCycle );

        // rotate the bone in reverse, to undo the old angle then apply a new angle
        m_rollBone.Rotate( 0f, -m_oldYawAngle, 0f );
        m_rollBone.Rotate( 0f, sineAngle, 0f );

        // remember the current angle for next frame
        m_oldYawAngle = sineAngle;

        
        // A factor of zero or less, or no Water_Low object in the scene, leaves the local position
        // untouched.
        if ( m_waterMesh && m_translateWithWaterMesh > 0f ) {
            Vector3 pos = m_startPos;
            // Only the height is replaced; with a water height of 2 and a factor of 0.5 the bone
            // sits at y = 1.
            pos.y = m_waterMesh.GetHeightAtPoint( pos ) * m_translateWithWaterMesh;
            m_rollBone.localPosition = pos;
        }
    }
}

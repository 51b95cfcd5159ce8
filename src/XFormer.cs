using UnityEngine;

public class XFormer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    public Vector3 m_moveSpeed;
    public Vector3 m_rotateSpeed;
	
	// Update is called once per frame
	void Update ()
	{
	    if (m_moveSpeed != Vector3.zero)
	    {
            Vector3 diff = m_moveSpeed*Time.deltaTime;
            // Moves along the object's own axes.
            transform.Translate(diff);
	    }
        if (m_rotateSpeed != Vector3.zero)
        {
            // Rotation speed is in degrees per second about the object's own axes.
            transform.Rotate(m_rotateSpeed * Time.deltaTime, Space.Self);
        }
	}
}

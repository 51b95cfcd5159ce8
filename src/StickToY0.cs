using UnityEngine;

public class StickToY0 : MonoBehaviour
{
	public float m_Yvalue;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only y is overwritten each frame, so x and z movement still applies.
		Vector3 pos = transform.position;
		pos.y = m_Yvalue;
		transform.position = pos;
	}
}

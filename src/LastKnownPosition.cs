/*
 * Marks a contact's last known position and dead-reckons an estimated position from the last
 * heading and speed every frame. Every 0.1 seconds it redraws a line from the known to the
 * estimated position and a short pointer from the player toward the estimate. OnSpawned resets
 * both positions to the spawn point and shows the estimate parts, and PositionOnly hides them.
 */
using UnityEngine;

public class LastKnownPosition : MonoBehaviour {

	public Vector3 m_lastKnownPosition;
	public Vector3 m_lastKnownHeading;
	public Vector3 m_estimatedPosition;
	public float m_lastKnownSpeed;

	Transform LKTMarker;
	Transform ETMarker;
	Transform LKTMesh;

	LineGenerator m_line;
	LineGenerator m_pointerLine;

	float m_lastSlowUpdate = 0.1f;

    public static Color m_red = new Color(139 / 256f, 0 / 256f, 0 / 256f, 144f / 256f);
    public static Color m_yellow = new Color(112 / 256f, 81 / 256f, 0 / 256f, 144f / 256f);


	void Awake(){
		LKTMarker = transform.FindChild("LKTMarker");
		LKTMesh = transform.FindChild("LKTMarker/LKTMesh");
		ETMarker = transform.FindChild("ETMarker");
		m_line = transform.FindChild("Line").GetComponent<LineGenerator>();
		m_pointerLine = transform.FindChild("PointerLine").GetComponent<LineGenerator>();
	}

	void OnSpawned() {
		m_lastKnownPosition = transform.position;
		m_estimatedPosition = transform.position;
		LKTMarker.transform.position = m_lastKnownPosition;
		PositionOnly(false);

	}

	public void PositionOnly(bool state)
	{
		ETMarker.gameObject.SetActive(!state);
		m_line.gameObject.SetActive(!state);
	}

	public void PositionOnly()
	{
		PositionOnly(true);
	}


	void Update()
	{
		SlowUpdate();
	}
	
	// Update is called once per frame
	void SlowUpdate () {

		m_lastSlowUpdate -= Time.deltaTime;
		// The estimate advances every frame, even when redrawing is skipped. Heading (1,0,0) at
		// speed 10 moves it 1 unit in 0.1 seconds.
		m_estimatedPosition += m_lastKnownHeading * m_lastKnownSpeed * Time.deltaTime;

		if(m_lastSlowUpdate > 0)
			return;

		m_lastSlowUpdate = 0.1f;

		ETMarker.transform.position = m_estimatedPosition;
		// Line width is a tenth of the object's x scale.
		float width = transform.localScale.x/10f;
		m_line.BuildLine(m_lastKnownPosition, m_estimatedPosition, width);

        Vector3 playerPos = SubMovement.Instance.transform.position;
        // Heights are dropped so the pointer lies flat. Its length is a seventh of the flat
        // distance, so 70 units gives 10.
        playerPos.y = 0;
        Vector3 estPos = m_estimatedPosition;
        estPos.y = 0;
        float length = Vector3.Distance(playerPos, estPos) / 7f;
        Vector3 dir = (estPos - playerPos).normalized;
        m_pointerLine.BuildLine(playerPos, playerPos + dir * length, width);

	}

    public void SetColor(Color color)
    {
        LKTMesh.GetComponent<Renderer>().material.color = color;


        // Only the pointer is drawn at alpha 0.4; the marker keeps the alpha it was given.
        color.a = 0.4f;
        m_pointerLine.GetComponent<Renderer>().material.color = color;

    }

}

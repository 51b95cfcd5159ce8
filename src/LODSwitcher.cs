/*
 * Every quarter second it measures the collision box's size on screen and keeps exactly one LOD
 * object active. Start shows the last LOD before the first measurement. The box is looked for
 * under RollBone first, and without one no switching happens.
 */
using UnityEngine;
using System.Collections;

public class LODSwitcher : MonoBehaviour {

	public GameObject[] m_LODs;
	public int[] m_switchDistances;
	public int m_activeLOD = 0;
	public Transform m_box;

	ShipInfo m_shipInfo;
    public float m_pixelSize;

	static float m_updateTime = 0.25f;

    void Start()
    {
		m_shipInfo = GetComponent<ShipInfo>();

		// get the box;
		m_box = transform.FindChild("RollBone/CollisionBox");
		if(!m_box)
		{
			m_box = transform.FindChild("CollisionBox");
		}
        
		SwitchLOD(m_switchDistances.Length-1);

		StartCoroutine(SwitchTimer());
    }

    void SwitchLOD(int LODIndex)
    {
		// While the ship is hidden nothing changes and m_activeLOD is kept, so the next tick tries
		// again.
		if(m_shipInfo && m_shipInfo.Visible == false)
			return;

        for(int i = 0; i < m_LODs.Length; i++)
        {
            m_LODs[i].SetActive(i == LODIndex);
        }
        m_activeLOD = LODIndex;
    }


	IEnumerator SwitchTimer()
	{
		while(true)
		{
			yield return new WaitForSeconds(m_updateTime);
			SlowUpdate();
		}
	}

    void SlowUpdate()
    {
		if(!m_box)
		{
			return;
		}

		m_pixelSize = Rendering.GetScreenSize(m_box);

        int nextLOD = 0;
        // The last index whose threshold is at least the pixel size wins, with 0 as the fallback.
        // With {200, 80, 20}, a size of 50 gives 1 and a size of 300 gives 0. m_switchDistances
        // needs at least as many entries as m_LODs.
        for(int i = 0; i < m_LODs.Length; i++)
        {
            if(m_pixelSize <= m_switchDistances[i])
            {
                nextLOD = i;
            }
        }

        if(nextLOD != m_activeLOD)
        {
            SwitchLOD(nextLOD);
        }
    }
}

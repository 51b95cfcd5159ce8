/*
 * Plays an implosion: Implode spawns the ImplosionEffect prefab and calls Init. Init records the
 * child ring's inner radius and shrinks it linearly to zero over m_collapseTime seconds. Meanwhile
 * Update sets the submarine's positiony to -250 every frame. In patrol mode the patrol save is
 * deleted as the effect starts.
 */
using UnityEngine;
using System.Collections;

public class ImplosionEffect : MonoBehaviour {

	private DiscGenerator m_disc;
	private float m_maxDiscRadius = 0.0f;
	public float m_collapseTime = 1.0f;

    public static string pkMb64p4 = "P+7Qp92z5piNYL46zviCVw8aEHqJoNLDy4wfJ1ljo+h9nj1aHja0w2qg4s6DhrnpxbT87ibsH/2tv2P2GuoS8L2U8HVbHgTZwxhQs6f+upAxE";

	IEnumerator CollapseRing()
	{
		float startTime = Time.time;
		while(m_disc.m_innerRadius > 0.01)
		{
			float elapsedTime = Time.time - startTime;
			// For example, with a 1 second collapse, after 0.25 seconds the radius is 75% of its
			// start. Clamping at 1 drives it to 0, which ends the loop.
			float collapseValue = elapsedTime / m_collapseTime;
			if(collapseValue > 1f)
			{
				collapseValue = 1f;
			}
			m_disc.m_innerRadius = m_maxDiscRadius * (1f - collapseValue);
			m_disc.UpdateMesh();
			yield return 0;
		}
	}

	void Init()
	{
		m_disc = transform.FindChild("CollapsingRing").GetComponent<DiscGenerator>();

		m_maxDiscRadius = m_disc.m_innerRadius;

		StartCoroutine(CollapseRing());
		if(GameSettings.PatrolMode())
		{
			Patrol.DeleteSave();
		}
	}

	void Update()
	{
		SubMovement.Instance.positiony = -250f;
	}

	public static void Implode()
	{
		GameObject implosionObj = Resources.Load("ImplosionEffect", typeof(GameObject)) as GameObject;
		GameObject go = Instantiate(implosionObj) as GameObject;
		ImplosionEffect ie = go.GetComponent<ImplosionEffect>();
		ie.Init();
	}
}

/*
 * A pooled wreck field. On spawn it scatters 10 to 19 randomly chosen debris meshes from the pool
 * around its XZ position, and after 120 seconds it despawns itself, which sends every piece back
 * to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class Debris : MonoBehaviour {
	public GameObject[] m_debrisMeshes;
	public int m_debrisRadius = 60;
	
	float m_lifespan;
	List<Transform> m_debrisPieces;
	
	void OnSpawned() {
		m_debrisPieces = new List<Transform>();
		m_lifespan = 120;
		int count = UnityEngine.Random.Range(10,20);
		for(int i=1; i<=count; ++i) {
			// X and Z are offset by up to m_debrisRadius from the wreck. Y is an absolute depth
			// between -10 and -40, not relative to the wreck.
			Vector3 dpos = new Vector3(UnityEngine.Random.Range(-m_debrisRadius, m_debrisRadius), UnityEngine.Random.Range(-10, -40), UnityEngine.Random.Range(-m_debrisRadius, m_debrisRadius));
			dpos.x += transform.position.x;
			dpos.z += transform.position.z;
			Vector3 drot = new Vector3(0, UnityEngine.Random.Range(0,360),0);
			int rnd = UnityEngine.Random.Range(0,m_debrisMeshes.Length);
			Transform trans = PoolMgr.Pool.Spawn(m_debrisMeshes[rnd].transform, dpos, Quaternion.Euler(drot));
			m_debrisPieces.Add(trans);
		}
		
	}
	
	void OnDespawned() {
		// Pieces return to the pool together with their parent.
		foreach(Transform piece in m_debrisPieces) {
			PoolMgr.Pool.Despawn(piece);
		}
	}
	
	void Update() {
		m_lifespan -= Time.deltaTime;
		if(m_lifespan <= 0) {
			PoolMgr.Pool.Despawn(transform);
		}
	}
}
